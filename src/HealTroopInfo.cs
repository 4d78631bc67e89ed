/// <summary>
/// A unit type's ID, hospital total and count queued for healing.
/// </summary>
public class HealTroopInfo
{
    public string ID;
    public int total;
    public int healing;
    
    public HealTroopInfo(string id, int total, int healing)
    {
        this.ID = id;
        this.total = total;
        this.healing = healing;
    }
}
