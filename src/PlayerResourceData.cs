/// <summary>
/// The resources a player holds, as the upgrade dialog compares them with a building's costs.
/// </summary>
public class PlayerResourceData
{
    public double mFood;
    public double mWood;
    public double mOre;
    public double mSilver;
}
