/// <summary>
/// A plain record for one level of an enhance curve, holding essence totals, differences and sell
/// value, a benefit increase, and critical chance and value.
/// </summary>
public class EnhanceCurveInfo
{
    public const int InvalidID = 0;

    public int InternalId;
    public string ID;
    public int Curve;
    public int Level;
    public int EssenceTotal;
    public int EssenceDiff;
    public int EssenceSell;
    public double BenefitIncreasePercentage;
    public double CriticalChance;
    public int CriticalValue;
}
