/// <summary>
/// One benefit compared between the player (value1) and the scouted player (value2), by the
/// benefit's property id.
/// </summary>
public class BenefitComparisonElement
{
    public string ID;
    public float value1;
    public float value2;

    public BenefitComparisonElement(string id, float value1, float value2)
    {
        ID = id;
        this.value1 = value1;
        this.value2 = value2;
    }
}
