/*
 * Loads the privilege table, keyed by its "id" column, and looks rows up by string id or internal
 * id. Each PrivilegeInfo gives a localized name and a texture path built from its image name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 配置数据定义，对应配置文件
/// </summary>
public class PrivilegeInfo {
	public int internalId;
	/// <summary>
	/// 特权编号，策划填写
	/// </summary>
	[Config(Name = "id")]
	public string id;
	/// <summary>
	/// 特权名称
	/// </summary>
	[Config(Name = "name")]
	public string name;

	/// <summary>
	/// 资源名称
	/// </summary>
	[Config(Name = "image")]
	public string image;
	
	public string Name
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(name, true);
		}
	}
	public string ImagePath
	{
		get{
			// Texture path built by prefixing the image name.
			return "Texture/Benefits/" + image;
		}
	}
}

public class ConfigPrivilege {

    private Dictionary<string, PrivilegeInfo> _dataById;
    private Dictionary<int, PrivilegeInfo> _dataByInternalId;

	public void BuildDB(object res)
	{
		ConfigParse parse = new ConfigParse ();
		
		// Both dictionaries are replaced on each call, and GetData throws until BuildDB has run
		// once.
		parse.Parse <PrivilegeInfo, string>(res as Hashtable, "id", out _dataById, out _dataByInternalId);
	}

	public void Clear()
	{
		if (_dataById != null) {
			_dataById.Clear();
		}

		if (_dataByInternalId != null) {

			_dataByInternalId.Clear();
		}
	}

	public PrivilegeInfo GetData(string id)
	{
		// Both GetData overloads return null for an id that is not loaded.
		if (_dataById.ContainsKey (id)) {
			return _dataById[id];
		}
		return null;
	}

	public PrivilegeInfo GetData(int internalId)
	{
		if (_dataByInternalId.ContainsKey (internalId)) {
			return _dataByInternalId[internalId];
		}
		return null;
	}
}
