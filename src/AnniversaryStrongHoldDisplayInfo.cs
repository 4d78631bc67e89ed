/*
 * Stronghold-level-to-castle-image config rows and their lookup table. BuildDB parses the raw
 * config, and the two Get overloads read it by level string or by internalId.
 */
using System.Collections;
using System.Collections.Generic;

public class AnniversaryStrongHoldDisplayInfo {
	public int internalId;

	[Config(Name = "level")]
	public string level;

	[Config(Name = "image")]
	public string image;
}

public class ConfigAnniversaryStrongHoldDisplay
{
	private Dictionary<string, AnniversaryStrongHoldDisplayInfo> m_DataByLevel;
	private Dictionary<int, AnniversaryStrongHoldDisplayInfo> m_DataByInternalID;

	public void BuildDB(object result)
	{
		ConfigParse parse = new ConfigParse();
		// Get called before BuildDB or after Clear throws, because the dictionaries are then null.
		parse.Parse<AnniversaryStrongHoldDisplayInfo, string>(result as Hashtable, "level", out m_DataByLevel, out m_DataByInternalID);
	}

	public AnniversaryStrongHoldDisplayInfo Get(string id)
	{
		AnniversaryStrongHoldDisplayInfo info;
		m_DataByLevel.TryGetValue(id, out info);
		return info;
	}

	public AnniversaryStrongHoldDisplayInfo Get(int internalId)
	{
		AnniversaryStrongHoldDisplayInfo info;
		m_DataByInternalID.TryGetValue(internalId, out info);
		return info;
	}

	public void Clear()
	{
		if (m_DataByLevel != null)
		{
			m_DataByLevel.Clear ();
			m_DataByLevel = null;
		}
		if (m_DataByInternalID != null)
		{
			m_DataByInternalID.Clear ();
			m_DataByInternalID = null;
		}
	}
}
