
/// <summary>
/// One mini wonder row of ConfigMiniWonder: the wonder's level, prefab, the stronghold level range
/// that may light it up, and up to three player and three alliance benefits (id and value).
/// </summary>
public class MiniWonderData
{
    public int InternalId;
    public string ID;
    public int Level;
    public string Prefab;
    public int MinCityLevel;
    public int MaxCityLevel;

    /// <summary>
    /// benefit_id_1..3 and benefit_value_1..3; a slot with id 0 holds no benefit.
    /// </summary>
    public int[] BenefitId = new int[3];
    public double[] BenefitValue = new double[3];

    /// <summary>
    /// The first three pairs of the AllianceBenefits column.
    /// </summary>
    public int[] AllianceBenefitId = new int[3];
    public double[] AllianceBenefitValue = new double[3];
}
