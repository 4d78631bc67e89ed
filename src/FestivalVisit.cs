/*
 * Defines festival visit entries: group, limits, cooldown, cost item, drop id, up to five
 * displayed rewards and localized text. ConfigFestivalVisit parses them into a string-ID map and
 * an internal-id map. Lookups return null for unknown keys and require BuildDB to have run first.
 */
using System.Collections.Generic;
using System.Collections;

public class FestivalVisitInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    [Config(Name = "visit_group")]
    public int visitGroup;

    [Config(Name = "max_num")]
    public int maxNum;

    [Config(Name = "max_per_block")]
    public int maxPerBlock;

    [Config(Name = "max_visit")]
    public int maxVisit;

    [Config(Name = "visit_cd")]
    public int visitCD;

    [Config(Name = "item_cost_id")]
    public int itemCostId;

    [Config(Name = "drop_id")]
    public int dropGroup;

    [Config(Name = "name")]
    public string name;
    /// <summary>
    /// Translated through Utils.XLAT on every read rather than stored; LOC_Description works the
    /// same way.
    /// </summary>
    public string LOC_Name { get { return Utils.XLAT(name); } }

    /// <summary>
    /// Name and image fields with the same suffix, 1 through 5, form one displayed reward.
    /// </summary>
    [Config(Name = "reward_display_name_1")]
    public string reward_display_name_1;

    [Config(Name = "reward_display_image_1")]
    public string reward_display_image_1;

    [Config(Name = "reward_display_name_2")]
    public string reward_display_name_2;

    [Config(Name = "reward_display_image_2")]
    public string reward_display_image_2;

    [Config(Name = "reward_display_name_3")]
    public string reward_display_name_3;

    [Config(Name = "reward_display_image_3")]
    public string reward_display_image_3;

    [Config(Name = "reward_display_name_4")]
    public string reward_display_name_4;

    [Config(Name = "reward_display_image_4")]
    public string reward_display_image_4;

    [Config(Name = "reward_display_name_5")]
    public string reward_display_name_5;

    [Config(Name = "reward_display_image_5")]
    public string reward_display_image_5;

    [Config(Name = "description")]
    public string description;
    public string LOC_Description { get { return Utils.XLAT(description); } }

    [Config(Name = "type")]
    public string type;
}

public class ConfigFestivalVisit
{
    private Dictionary<string, FestivalVisitInfo> datas;
    private Dictionary<int, FestivalVisitInfo> dicByUniqueId;

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<FestivalVisitInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
    }

    /// <summary>
    /// Empties both maps without null checks, so calling it before BuildDB throws; after it,
    /// lookups return null instead.
    /// </summary>
    public void Clear()
    {
        datas.Clear();
        dicByUniqueId.Clear();
    }

    public FestivalVisitInfo GetData(string id)
    {
        if (datas.ContainsKey(id))
            return datas[id];
        return null;
    }

    /// <summary>
    /// Keyed by internal id; the overload above looks up by string ID in the other map.
    /// </summary>
    public FestivalVisitInfo GetData(int internalId)
    {
        if (dicByUniqueId.ContainsKey(internalId))
            return dicByUniqueId[internalId];
        return null;
    }
}
