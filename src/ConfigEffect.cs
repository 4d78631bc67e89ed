/*
 * Parses skill display effect rows from a Hashtable resource into a dictionary keyed by internal
 * id. The lookup returns null for a missing id or before BuildDB has run.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Skill display effects by internal id.
/// </summary>
public class ConfigEffect
{
	private Dictionary<int, EffectInfo> datas;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<EffectInfo>(res as Hashtable, out datas);
	}

	public EffectInfo GetEffectInfoByInternalID(int internalId)
	{
		EffectInfo info = null;
		if (datas != null)
			datas.TryGetValue(internalId, out info);
		return info;
	}
}
