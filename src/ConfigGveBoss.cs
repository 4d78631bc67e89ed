/*
 * Parses GvE boss records keyed by their "id" column and returns them by string ID or internal ID,
 * giving null on a miss. Each record's Units column is handed to UnitGroup, which turns a table of
 * unit ID to count into a list. TroopCount sums those counts, and ImagePath puts the boss icon
 * folder in front of the image name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ConfigGveBossData
{
    public const string IMAGE_ROOT_PATH = "Texture/GvEBossIcon/";
    public int internalId;
    [ConfigAttribute(Name = "id")]
    public string id;
    [ConfigAttribute(Name = "name")]
    public string name;
    [ConfigAttribute(Name = "image")]
    public string image;
    [ConfigAttribute(Name = "boss_level")]
    public int boss_level = 0;
    [ConfigAttribute(Name = "refresh_time")]
    public int refresh_time;
    [ConfigAttribute(Name = "Units", CustomParse = true, CustomType = typeof(UnitGroup))]
    public UnitGroup Units;
    [ConfigAttribute(Name = "BaseRewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward BaseRewards;
    [ConfigAttribute(Name = "KillRewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward KillRewards;
    [ConfigAttribute(Name = "AdvanceRewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward AdvanceRewards;
    [ConfigAttribute(Name = "advanced_req_id")]
    public int advanced_req_id; 

    /// <summary>
    /// Example: image "boss1" gives "Texture/GvEBossIcon/boss1".
    /// </summary>
    public string ImagePath { get { return IMAGE_ROOT_PATH + image; } }
    
    public int TroopCount
    {
        get
        {
            // Example: units {101: 500, 102: 300} give a TroopCount of 800, and an empty list
            // gives 0.
            List<UnitGroup.UnitRecord> unitList = Units.GetUnitList();
            int count = 0;
            for (int i = 0; i < unitList.Count; i++)
            {
                count += unitList[i].value;
            }
            return count;
        }
    }
}

public class ConfigGveBoss
{
    private Dictionary<string, ConfigGveBossData> m_GveBossByUniqueId;
    private Dictionary<int, ConfigGveBossData> m_GveBossByInternalId;

    public ConfigGveBoss()
    {
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<ConfigGveBossData, string>(res as Hashtable, "id", out m_GveBossByUniqueId, out m_GveBossByInternalId);
    }

    public ConfigGveBossData GetData(int internalId)
    {
        ConfigGveBossData data = null;
        // TryGetValue returns null for an unknown ID instead of throwing.
        m_GveBossByInternalId.TryGetValue(internalId, out data);
        return data;
    }

    public ConfigGveBossData GetData(string id)
    {
        ConfigGveBossData data = null;
        m_GveBossByUniqueId.TryGetValue(id, out data);
        return data;
    }

    public void Clear()
    {
        if (m_GveBossByUniqueId != null)
        {
            m_GveBossByUniqueId.Clear();
            m_GveBossByUniqueId = null;
        }

        if (m_GveBossByInternalId != null)
        {
            m_GveBossByInternalId.Clear();
            m_GveBossByInternalId = null;
        }
    }
}

public class UnitGroup : ICustomParse
{
    private List<UnitRecord> m_UnitRecordList = new List<UnitRecord>();

    public void Parse(object content)
    {
        // Cleared first so that parsing into the same instance again replaces the earlier records
        // instead of adding to them.
        m_UnitRecordList.Clear();
        Hashtable table = content as Hashtable;
        // Content that is not a Hashtable leaves the list empty.
        if (table == null)
            return;

        foreach(DictionaryEntry entry in table)
        {
            UnitRecord record = new UnitRecord();
            // int.Parse throws FormatException if a key or a count is not an integer string.
            record.internalId = int.Parse(entry.Key.ToString());
            record.value = int.Parse(entry.Value.ToString());
            m_UnitRecordList.Add(record);
        }
    }

    public List<UnitRecord> GetUnitList()
    {
        return m_UnitRecordList;
    }

    public class UnitRecord
    {
        public int internalId;
        public int value;
    }
}
