using System.Collections;

/// <summary>
/// One result of a hero summon ({"type", "hero_id", "item_id", "num"}): a hero ("hero"), its
/// fragments ("chip"), a hero already owned turned into fragments ("hero_to_chip"), or an item
/// ("item"), and how many.
/// </summary>
public class HeroRecruitPayloadData
{
    public string type;

    /// <summary>
    /// Internal id of the hero's config (ParliamentHeroInfo).
    /// </summary>
    public int hero_id;

    public int item_id;

    public int num;

    /// <summary>
    /// Reads a result from a Hashtable or its JSON text; false when there is none.
    /// </summary>
    public bool Decode(object orgData)
    {
        Hashtable data;
        if (!DB.DatabaseTools.CheckAndParseOrgData(orgData, out data))
            return false;
        DB.DatabaseTools.UpdateData(data, "type", ref type);
        DB.DatabaseTools.UpdateData(data, "hero_id", ref hero_id);
        DB.DatabaseTools.UpdateData(data, "item_id", ref item_id);
        DB.DatabaseTools.UpdateData(data, "num", ref num);
        return true;
    }
}
