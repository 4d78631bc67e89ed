/*
 * Loads NPC store items and offers lookup by string ID or internal id. BuildDB hands the table to
 * ConfigParse, which fills both maps at once. Clear sets both maps to null, so BuildDB must run
 * again before either GetData overload is used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NpcStoreInfo
{
	public int internalId;
	[ConfigAttribute(Name = "id")]
	public string ID;

	[ConfigAttribute(Name = "item_type")]
	public string itemType;
	
	[ConfigAttribute(Name = "item_id")]
	public int itemId;
	
	[ConfigAttribute(Name = "item_value")]
	public int itemValue;
	
	[ConfigAttribute(Name = "cost_type")]
	public string costType;
	
	[ConfigAttribute(Name = "init_cost_value")]
	public int costInitValue;
	
	[ConfigAttribute(Name = "current_cost_value")]
    public int costCurrentValue;

    [ConfigAttribute(Name = "image")]
    public string image;

    [ConfigAttribute(Name = "description")]
    public string description;

    [ConfigAttribute(Name = "discount_level")]
    public int descountLevel;

    /// <summary>
    /// Builds a resource path under Texture/ItemIcons; for example, image "gold" gives
    /// "Texture/ItemIcons/gold".
    /// </summary>
    public string imagePath
    {
        get 
        {
            return string.Format("Texture/ItemIcons/{0}",image);
        }
    }
}

public class ConfigNpcStore
{
	private Dictionary<string, NpcStoreInfo> datas;
	private Dictionary<int, NpcStoreInfo> dicByUniqueId;

	private ConfigParse parse = new ConfigParse();
	public ConfigNpcStore()
	{

	}

	public void BuildDB(object res)
	{
		// The out parameters replace any maps left by an earlier build.
		parse.Parse<NpcStoreInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);		
	}

    public NpcStoreInfo GetData(int internalId)
    {
        // A miss returns null rather than throwing.
        if (dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }
        return null;
    }

    public NpcStoreInfo GetData(string ID)
    {
        if (datas.ContainsKey(ID))
        {
            return datas[ID];
        }
        return null;
    }

    public void Clear()
    {
        if (datas != null)
        {
            datas.Clear();
            datas = null;
        }
        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
    }  
}
