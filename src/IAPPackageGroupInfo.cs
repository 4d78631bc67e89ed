/*
 * IAPPackageGroupInfo describes a group of up to eight packages with a display type and timing
 * values. Duration comes from type and the data values, and two helpers map between package ids
 * and 1-based slot positions. ConfigIAP_PackageGroup parses the rows keyed by "id" into a
 * string-keyed dictionary and an int-keyed one. After Clear, both are null and Get throws.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// IAP类型
/// </summary>
public class IAPPackageGroupInfo
{
	public int internalId;
	
	[Config(Name = "id")] 
	public string id;

    [Config(Name = "type")]
    public int type;

    [Config(Name = "validate_value")]
    public int validate_value;
    //start time
    [Config(Name = "data_value1")]
    public long data_value1;
    //end time
    [Config(Name = "data_value2")]
    public long data_value2;

    [Config(Name = "name")]
    public string name;
    [Config(Name = "icon")]
    public string icon;

    [Config(Name = "graph")]
    public string graph;

    [Config(Name = "graph_background")]
    public string graphBackground;

    [Config(Name = "package_id_1")]
    public int package_id_1;
    [Config(Name = "package_id_2")]
    public int package_id_2;
    [Config(Name = "package_id_3")]
    public int package_id_3;
    [Config(Name = "package_id_4")]
    public int package_id_4;
    [Config(Name = "package_id_5")]
    public int package_id_5;
    [Config(Name = "package_id_6")]
    public int package_id_6;
    [Config(Name = "package_id_7")]
    public int package_id_7;
    [Config(Name = "package_id_8")]
    public int package_id_8;

    [Config(Name = "chest_display_rate")]
    public int chestDisplayRate;

    [Config(Name = "thumbnail_bg_color")]
    public string thumbnailBGColor;

    public long Duration
    {
        get
        {
            // Type 2 counts the data values as an inclusive day range: 10 and 12 give 3 days,
            // which is 259200. Types 3 and 4 return data_value1 unchanged, and any other type
            // gives 0.
            switch (type)
            {
                //date range
                case 2:
                    long day_count = (data_value2 - data_value1 + 1);
                    return 86400L * day_count;
                //duration on launch
                case 3:
                //duration on vip-level-up
                case 4:
                    return data_value1;
                default:
                    return 0;
            }
        }
    }

    public string GraphPath
    {
        // String concatenation treats a null graph as empty, so the result is never null.
        get { return "Texture/IAP/" + graph; }
    }
    public string GraphBackGroudPath
    {
        get { return "Texture/IAP/" + graphBackground; }
    }

    /// <summary>
    /// Slots are checked in order, so an id present in several slots returns the lowest position,
    /// and 0 means not found. An argument of 0 matches the first slot whose field is 0.
    /// </summary>
    public int GetPackagePosition(int packageId)
    {
        if (packageId == package_id_1){return 1; }
        if (packageId == package_id_2){return 2; }
        if (packageId == package_id_3){return 3; }
        if (packageId == package_id_4){return 4; }
        if (packageId == package_id_5){return 5; }
        if (packageId == package_id_6){return 6; }
        if (packageId == package_id_7){return 7; }
        if (packageId == package_id_8){return 8; }
        return 0;
    }

    public int GetPackageIdByPosition(int position)
    {
        // Positions outside 1..8 return 0.
        switch (position)
        {
            case 1: return package_id_1;
            case 2: return package_id_2;
            case 3: return package_id_3;
            case 4: return package_id_4;
            case 5: return package_id_5;
            case 6: return package_id_6;
            case 7: return package_id_7;
            case 8: return package_id_8;
        }
        return 0;
    }
}

public class ConfigIAP_PackageGroup
{
	private Dictionary<string, IAPPackageGroupInfo> m_DataByID;
	private Dictionary<int, IAPPackageGroupInfo> m_DataByInternalID;

	public void BuildDB(object result)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<IAPPackageGroupInfo, string>(result as Hashtable, "id", out m_DataByID, out m_DataByInternalID);
	}
	
	public	IAPPackageGroupInfo Get(string id)
    {
        IAPPackageGroupInfo mIAPInfo;
        m_DataByID.TryGetValue(id, out mIAPInfo);
        return mIAPInfo;
    }
	public	IAPPackageGroupInfo Get(int internalID)
	{
		IAPPackageGroupInfo mIAPInfo;
		m_DataByInternalID.TryGetValue (internalID, out mIAPInfo);
		return mIAPInfo;
	}
	
	public void Clear()
	{
		m_DataByID = null;
		m_DataByInternalID = null;
	}
}
