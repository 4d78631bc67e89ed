/*
 * Builds equipment records by hand from a hashtable. That hashtable holds a "headers" list of
 * column names plus rows keyed by internal-id text. Column positions are resolved by name once,
 * then each row becomes a Hero_EquipmentData with up to MAX_BENEFIT_COUNT benefits. PushData
 * stores each record in the internal-id dictionary, maps its string id to that internal id, and
 * registers it with ConfigManager.inst. String lookups go through that map and then into the
 * internal-id dictionary, so the two must stay in step.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigHero_Equipment
{
    public Dictionary<int, Hero_EquipmentData> datas;
    
    public ConfigHero_Equipment()
    {
        datas = new Dictionary<int, Hero_EquipmentData>();
        dicByUniqueId = new Dictionary<string, int>();
    }

    /// <summary>
    /// Maps a string id to an internal id, not to the record, so GetData(string) needs both
    /// dictionaries.
    /// </summary>
    Dictionary<string, int> dicByUniqueId;

    public void BuildDB(object res)
    {
        Hashtable table = res as Hashtable;
        // When the input is not a Hashtable, the method logs an error and returns with both
        // dictionaries unchanged.
        if (table == null)
        {
            D.error("The Config({0}) load error ; res is not a hashtable or not exsit", GetType());
            return;
        }

        ArrayList headers = table["headers"] as ArrayList;
        if (headers == null)
        {
            D.error("The Config({0}) load error ; headers is not a hashtable or not exsit", GetType());
            return;
        }

        int col_id = ConfigManager.GetIndex(headers, "id");
        int col_type = ConfigManager.GetIndex(headers, "type");
        int col_quality = ConfigManager.GetIndex(headers, "quality");
        int col_essence = ConfigManager.GetIndex(headers, "essence");
        int[] col_BenefitIDs = new int[Hero_EquipmentData.Benefit.MAX_BENEFIT_COUNT];
        int[] col_BenefitMins = new int[Hero_EquipmentData.Benefit.MAX_BENEFIT_COUNT];
        int[] col_BenefitMaxs = new int[Hero_EquipmentData.Benefit.MAX_BENEFIT_COUNT];

        for (int i = 0; i < Hero_EquipmentData.Benefit.MAX_BENEFIT_COUNT; ++i)
        {
            // Column names are the prefix plus a 1-based index, so i = 0 reads "benefit_id_1",
            // "benefit_min_1" and "benefit_max_1".
            col_BenefitIDs[i] = ConfigManager.GetIndex(headers, Hero_EquipmentData.Benefit.BENEFIT_ID_NAME_PRE + (i + 1));
            col_BenefitMins[i] = ConfigManager.GetIndex(headers, Hero_EquipmentData.Benefit.BENEFIT_MIN_NAME_PRE + (i + 1));
            col_BenefitMaxs[i] = ConfigManager.GetIndex(headers, Hero_EquipmentData.Benefit.BENEFIT_MAX_NAME_PRE + (i + 1));
        }

        int col_setid = ConfigManager.GetIndex(headers, "set_id");
        int col_loc_name = ConfigManager.GetIndex(headers, "loc_name_id");
        int col_loc_description = ConfigManager.GetIndex(headers, "loc_description_id");
        int col_asset_filename = ConfigManager.GetIndex(headers, "asset_filename");
        int col_prefab1 = ConfigManager.GetIndex(headers, "prefab1");
        int col_prefab2 = ConfigManager.GetIndex(headers, "prefab2");

        // Removes the header entry from the caller's hashtable before the loop, so every remaining
        // key is treated as a data row.
        table.Remove("headers");
        foreach (var key in table.Keys)
        {
            int internalId;
            Hero_EquipmentData data = new Hero_EquipmentData();
            // Keys whose text is not an integer are skipped.
            if (!int.TryParse(key.ToString(), out internalId))
            {
                continue;
            }

            ArrayList row = table[key] as ArrayList;
            if (row == null)
            {
                continue;
            }

            data.InternalID = internalId;
            data.ID = ConfigManager.GetString(row, col_id);
        

            data.Essence = ConfigManager.GetInt(row, col_essence);
            for (int i = 0; i < Hero_EquipmentData.Benefit.MAX_BENEFIT_COUNT; ++i)
            {
                // A benefit is added only when its id cell is non-empty, so the list holds filled
                // slots in column order. For example, if benefit_id_1 is empty and benefit_id_2 is
                // filled, benefits[0] comes from the second column group.
                if (!string.IsNullOrEmpty(ConfigManager.GetString(row, col_BenefitIDs[i])))
                {
                    Hero_EquipmentData.Benefit benefit = new Hero_EquipmentData.Benefit();
                    benefit.benefitId = ConfigManager.GetInt(row, col_BenefitIDs[i]);
                    benefit.minValue = ConfigManager.GetFloat(row, col_BenefitMins[i]);
                    benefit.maxValue = ConfigManager.GetFloat(row, col_BenefitMaxs[i]);
                    data.benefits.Add(benefit);
                }
            }
            data.SetInternalID = ConfigManager.GetInt(row, col_setid);

            data.LOC_Name_ID = ConfigManager.GetString(row, col_loc_name);
            data.LOC_Description_ID = ConfigManager.GetString(row, col_loc_description);
            data.Asset_Filename = ConfigManager.GetString(row, col_asset_filename);
            data.Prefab1 = ConfigManager.GetString(row, col_prefab1);
            data.Prefab2 = ConfigManager.GetString(row, col_prefab2);

            PushData(data.InternalID, data.ID, data);
        }
    }

    public Dictionary<int, Hero_EquipmentData>.ValueCollection Values
    {
        get { return datas.Values; }
    }

    void PushData(int internalId, string uniqueId, Hero_EquipmentData data)
    {
        // The first record seen for an internal id wins, and later rows with that id are dropped,
        // including from ConfigManager. Hashtable enumeration order is unspecified, so which
        // duplicate counts as first is not fixed. A string id reused by another internal id keeps
        // pointing at the first one.
        if(!datas.ContainsKey(internalId))
        {
            datas.Add(internalId, data);
            if (!dicByUniqueId.ContainsKey(uniqueId))
            {
                dicByUniqueId.Add(uniqueId, internalId);
            }
            ConfigManager.inst.AddData(internalId, data);
        }
    }
    
    /// <summary>
    /// Empties the dictionaries but keeps them, so lookups after Clear return null or string.Empty
    /// instead of throwing. Entries already passed to ConfigManager are left alone.
    /// </summary>
    public void Clear()
    {
        if (datas != null)
        {
            datas.Clear();
        }

        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
        }
    }
  
    public Hero_EquipmentData GetData(int internalId)
    {
        if(datas.ContainsKey(internalId))
        {
           return  datas[internalId];
        }

        return null;
    }

    public Hero_EquipmentData GetData(string uniqueId)
    {
        // An unknown id returns null before the second lookup, which is why that lookup can index
        // datas directly.
        if (!dicByUniqueId.ContainsKey(uniqueId))
        {
            return null;
        }

        return datas[dicByUniqueId[uniqueId]];
    }

    public string GetEquipmentAlter(int inInternalId)
    {
        Hero_EquipmentData data;
        // Returns string.Empty when the internal id is unknown or maps to a null record.
        if(datas.TryGetValue(inInternalId, out data) && data != null)
            return data.Asset_AlterName;

        return string.Empty;
    }
    
    public string GetEquipmentName(int inInternalId)
    {
        Hero_EquipmentData data;
        if(datas.TryGetValue(inInternalId, out data) && data != null)
            return data.Asset_Filename;

        return string.Empty;
    }

    public string GetGemsSpriteName(int inInternalId)
    {
        // Gem sprites use the same Asset_Filename column as the equipment asset name.
        return GetEquipmentName(inInternalId);
    }

    public void GetAllCustomization(List<Hero_EquipmentData> ioHeadList, List<Hero_EquipmentData> ioHairList)
    {
    }

}
