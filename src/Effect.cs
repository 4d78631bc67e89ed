using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class EffectInfo
{
    public enum EffectTarget
    {
        SOURCE, 
        TARGET
    }

    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "effecttarget")]
    public string effectTarget;
    [Config(Name = "offset")]
    public string offset;
    [Config(Name = "lookattarget")]
    public int lookatTarget;
    [Config(Name = "duration")]
    public float duration;
    [Config(Name = "speedscale")]
    public float speedScale;
    [Config(Name = "fxname")]
    public string fxName;

	/// <summary>
	/// Reads up to three comma-separated numbers; missing parts become 0, e.g. "1,2" gives (1, 2,
	/// 0), and a part that is not a number throws.
	/// </summary>
	public Vector3 GetOffSet()
	{
		string[] strOffset = offset.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
		float[] offsetArray = new float[3];
		for(int i = 0; i < 3; ++i)
		{
			if(i < strOffset.Length)
			{
				offsetArray[i] = float.Parse(strOffset[i]);
			}
			else
			{
				offsetArray[i] = 0;
			}
		}

		return new Vector3(offsetArray[0], offsetArray[1], offsetArray[2]);
	}
}

public class ConfigEffect
{
    Dictionary<string, EffectInfo> _effectDatas;
    Dictionary<int, EffectInfo> _internalEffectDatas;
    ConfigParse parse = new ConfigParse();

    /// <summary>
    /// A missing or non-Hashtable resource is logged and the table stays unset.
    /// </summary>
    public void BuildDB(object res)
    {
        var _res = res as Hashtable;
        if (_res == null)
        {
            D.error("The Config({0}) load error ; res is not a hashtable or not exsit", this.GetType());
            return;
        }

        parse.Parse<EffectInfo, string>(_res, "ID", out _effectDatas, out _internalEffectDatas);
    }

    /// <summary>
    /// Returns null for an unknown number.
    /// </summary>
    public EffectInfo GetEffectInfoByInternalID(int internalID)
    {
        EffectInfo item = null;
        _internalEffectDatas.TryGetValue(internalID, out item);
        return item;
    }

    public void Clear()
    {
        if (_effectDatas != null)
        {
            _effectDatas.Clear();
        }

        if (_internalEffectDatas != null)
        {
            _internalEffectDatas.Clear();
        }
    }
}
