/*
 * Turns JSON text into per-key TroopInfo records held by a singleton. Utils.Json2Object is
 * expected to yield a Hashtable whose entries, apart from a "headers" entry, are rows stored as
 * ArrayLists. Fixed column positions give each row's key, name, icon and level. GetTroopInfo reads
 * the table afterwards and returns null for unknown keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One row's key, name, icon and level as filled in by TroopInfoManager.Initialize.
/// </summary>
public class TroopInfo
{

    public string m_Key;
    public string m_Name;
    public string m_Icon;
    public int m_Level;
}

public class TroopInfoManager
{

	private static TroopInfoManager m_Instance = null;
    private Dictionary<string, TroopInfo> m_TroopInfoDict = new Dictionary<string, TroopInfo>();

    /// <summary>
    /// Private, so Instance is the only way to obtain an object.
    /// </summary>
    private TroopInfoManager()
    {
    }

	public static TroopInfoManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new TroopInfoManager();
			}
			return m_Instance;
		}
	}
	
	public void Initialize(string text)
	{
		m_TroopInfoDict.Clear();
		if (!string.IsNullOrEmpty(text))
		{
            Hashtable data = Utils.Json2Object(text, true) as Hashtable;
            IDictionaryEnumerator enumerator = data.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string key = enumerator.Key as string;
                // The header row is matched without regard to case and is never stored as a troop.
                if (key.Equals("headers", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                ArrayList lineArray = enumerator.Value as ArrayList;
                TroopInfo info = new TroopInfo();
                // Each row must have at least 42 elements, or the index 41 read throws.
                info.m_Key = lineArray[0] as string;
                info.m_Name = lineArray[41] as string;
                info.m_Icon = lineArray[17] as string;

                info.m_Level = 0;
                // TryParse writes 0 when column 4 is missing text or is not an integer, so m_Level
                // defaults to 0.
                int.TryParse(lineArray[4] as string, out info.m_Level);
                // Duplicate keys keep the first row's record.
                if (!m_TroopInfoDict.ContainsKey(info.m_Key))
                {
                    m_TroopInfoDict.Add(info.m_Key, info);
                }
            }
		}
    }
	
	public TroopInfo GetTroopInfo(string key)
	{
		TroopInfo info = null;

		m_TroopInfoDict.TryGetValue(key, out info);
		return info;
	}
}
