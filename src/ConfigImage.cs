/*
 * Maps image ids to the atlas that holds each image. An image with no atlas name, or no row at
 * all, is treated as a standalone UI texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Image信息
/// </summary>
public class ConfigImage
{
	private Dictionary<string, ImageInfo> _datas;
	private ConfigParse parse = new ConfigParse ();
	
	public void BuildDB (object sources)
	{
		parse.Parse<ImageInfo, string> (sources as Hashtable, "ID", out _datas);
	}
	
	public ImageInfo  GetData (string id)
	{
		if(_datas == null)
			return null;
		if (_datas.ContainsKey (id)) {
			return _datas [id];
		}
		return null;
	}

	public bool IsUITexure(string imageName)
	{
		// Unknown ids also return true, because GetAltasName gives string.Empty for them.
		string altasName = GetAltasName(imageName);
		return string.IsNullOrEmpty(altasName);
	}

	public string GetAltasName(string id)
    {
		ImageInfo data = GetData(id);
		if(data!=null)
		{
			return data.AltasName;
		}
		return string.Empty;
	}
}
