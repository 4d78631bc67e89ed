/*
 * Describes one activity row whose string fields come from the config columns named in the Config
 * attributes, with getters that localize its texts and build texture paths. A holder parses the
 * activity table into string-keyed and int-keyed lookups, and neither GetData overload works until
 * BuildDB has filled them.
 */
using System.Collections;
using System.Collections.Generic;

public class ActivityMainInfo
{
	public int internalId;
	[Config(Name = "id")]
	public string ID;
	
	[Config(Name = "image")]
	public string Image;
	
	[Config(Name = "image_big")]
	public string ADImage;
	
	[Config(Name = "icon")]
	public string Icon;
	
	[Config(Name = "name")]
	public string Name;
	
	[Config(Name = "description")]
	public string Desc;
	
	[Config(Name = "description_big")]
	public string ADDesc;
	
	/// <summary>
	/// Starts as an empty string rather than null, as do Desc1 and ADDesc1.
	/// </summary>
	[Config(Name = "name_1")]
	public string Name1 = string.Empty;

	[Config(Name = "description_1")]
	public string Desc1 = string.Empty;

	[Config(Name = "description_big_1")]
	public string ADDesc1 = string.Empty;
	
	public string LocalName
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Name);
		}
	}

	public string LocalName1
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Name1);
		}
	}

	public string LocalDesc1
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Desc1);
		}
	}

	public string LocalDesc
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Desc);
		}
	}

	public string LocalADDesc
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(ADDesc);
		}
	}
	
	public string LocalADDesc1
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(ADDesc1);
		}
	}

	/// <summary>
	/// Returns Image unchanged, while IconPath and ADImagePath add a prefix to their names.
	/// </summary>
	public string ImagePath
	{
		get
		{
			return Image;
		}
	}

	public string IconPath
	{
		get
		{
			// Example: Icon "a" gives "Texture/Events/a", and a null Icon gives just
			// "Texture/Events/".
			return "Texture/Events/" + Icon;
		}
	}

	public string ADImagePath
	{
		get
		{
			return "Texture/Events/" + ADImage;
		}
	}

}

public class ConfigActivityMain 
{
	private Dictionary<string, ActivityMainInfo> datas;
	private Dictionary<int, ActivityMainInfo> dicByUniqueId;
	ConfigParse parse = new ConfigParse();

	public ConfigActivityMain()
	{
	}

	public void BuildDB(object res)
	{
		parse.Parse<ActivityMainInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// Returns null on a miss, but throws while dicByUniqueId is still null before BuildDB.
	/// </summary>
	public ActivityMainInfo GetData(int id)
	{
		if (dicByUniqueId.ContainsKey(id))
		{
			return dicByUniqueId[id];
		}
		return null;
	}

	public ActivityMainInfo GetData(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}
}
