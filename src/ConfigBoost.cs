/*
 * Loads boost rows through ConfigParse into one map keyed by the Item_InternalID field (the "id1"
 * column) and one keyed by internal ID. GetBoost and GetBoostByItemInternalId read them until
 * Clear nulls both maps.
 */
using System.Collections.Generic;
using System.Collections;

public class BoostStaticInfo
{
    public int internalId;
    
    
    [Config(Name = "id1")]
    public int Item_InternalID;
    [Config(Name = "category")]
    public BoostCategory Category;
    [Config(Name = "type")]
    public BoostType Type;
    [Config(Name = "type_loc")]
    public string Loc_Name;
    [Config(Name = "type_desc_loc")]
    public string Loc_Description = string.Empty;
    [Config(Name = "onsale")]
    public bool OnSale;
    [Config(Name = "type_image")]
    public string Image;
    [Config(Name = "id2")]
    public int ShopItemID;    
}

public class ConfigBoost
{
    /// <summary>
    /// Keyed by each row's Item_InternalID value, because that field name is the key passed to
    /// Parse in BuildDB; the two item-to-boost lookups rely on it.
    /// </summary>
    private Dictionary<int, BoostStaticInfo> item2Boost;
    private Dictionary<int, BoostStaticInfo> dicByUniqueId;

    private ConfigParse parse = new ConfigParse();	
	
	public ConfigBoost()
	{

	
	}

    public Dictionary<int, BoostStaticInfo> Item2Boosts
	{
        get { return item2Boost; }
	}

    public void BuildDB(object res)
	{
        parse.Parse<BoostStaticInfo, int>(res as Hashtable, "Item_InternalID", out item2Boost, out dicByUniqueId);		
	}

    public BoostStaticInfo GetBoost(int internalId)
	{
        if (dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }
		return null;
	}
    public BoostStaticInfo GetBoostByItemInternalId(int internalId)
    {
        if (item2Boost.ContainsKey(internalId))
        {
            return item2Boost[internalId];
        }
        return null;
    }
    /// <summary>
    /// Clear the instance.
    /// </summary>
    public void Clear()
	{
		if ( item2Boost != null )
		{
            item2Boost.Clear();
            item2Boost = null;
		}
        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
	}
}
