/*
 * Loads mini wonder rows from a header-plus-rows table and indexes them by their numeric internal
 * key. BuildDB finds each column's position once from the "headers" list, then reads every
 * remaining entry as a row and fills a MiniWonderData from those positions. PushData stores each
 * record in the local dictionary and in ConfigManager.inst, keeping only the first record for any
 * internal key. GetData reads from the local dictionary only.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigMiniWonder
{
    /// <summary>
    /// Keyed by the numeric table key (InternalId), not by the string ID column, and filled only
    /// through PushData.
    /// </summary>
    Dictionary<int, MiniWonderData> m_MiniWonderDict = new Dictionary<int, MiniWonderData>();

    public ConfigMiniWonder()
    {
    }

    public void BuildDB(object result)
    {
        Hashtable root = result as Hashtable;
        if (root == null)
        {
            D.error("The Config({0}) load error ; result is not a hashtable or not exsit", this.GetType());
            return;
        }

        ArrayList headerBook = root["headers"] as ArrayList;
        if (headerBook == null)
        {
            D.error("The Config({0}) load error ; headers is not a hashtable or not exsit", this.GetType());
            return;
        }
        // Each column's position is looked up by header name once, so rows are read by index and
        // the column order in the table can change without touching this code.
        int index_id = ConfigManager.GetIndex(headerBook, "id");
        int index_level = ConfigManager.GetIndex(headerBook, "level");
        int index_prefab = ConfigManager.GetIndex(headerBook, "prefab");
        int index_cityLvMin = ConfigManager.GetIndex(headerBook, "stronghold_lv_min");
        int index_cityLvMax = ConfigManager.GetIndex(headerBook, "stronghold_lv_max");
        int index_benefitId1 = ConfigManager.GetIndex(headerBook, "benefit_id_1");
        int index_benefitId2 = ConfigManager.GetIndex(headerBook, "benefit_id_2");
        int index_benefitId3 = ConfigManager.GetIndex(headerBook, "benefit_id_3");
        int index_benefitValue1 = ConfigManager.GetIndex(headerBook, "benefit_value_1");
        int index_benefitValue2 = ConfigManager.GetIndex(headerBook, "benefit_value_2");
        int index_benefitValue3 = ConfigManager.GetIndex(headerBook, "benefit_value_3");
        int index_allianceBenefits = ConfigManager.GetIndex(headerBook, "AllianceBenefits");

        // Removing the header entry means the loop below visits only data rows; the caller's
        // Hashtable is changed as well.
        root.Remove("headers");
        foreach (object id in root.Keys)
        {
            MiniWonderData mwd = new MiniWonderData();
            // Keys that are not integers, such as "abc", are skipped; a key like "1003" becomes
            // InternalId 1003.
            if (!int.TryParse(id.ToString(), out mwd.InternalId))
            {
                continue;
            }
            ArrayList book = root[id] as ArrayList;
            if (book == null)
            {
                continue;
            }
            mwd.ID = ConfigManager.GetString(book, index_id);
            mwd.Level = ConfigManager.GetInt(book, index_level);
            mwd.Prefab = ConfigManager.GetString(book, index_prefab);
            mwd.MinCityLevel = ConfigManager.GetInt(book, index_cityLvMin);
            mwd.MaxCityLevel = ConfigManager.GetInt(book, index_cityLvMax);
            mwd.BenefitId[0] = ConfigManager.GetInt(book, index_benefitId1);
            mwd.BenefitId[1] = ConfigManager.GetInt(book, index_benefitId2);
            mwd.BenefitId[2] = ConfigManager.GetInt(book, index_benefitId3);
            mwd.BenefitValue[0] = ConfigManager.GetDouble(book, index_benefitValue1);
            mwd.BenefitValue[1] = ConfigManager.GetDouble(book, index_benefitValue2);
            mwd.BenefitValue[2] = ConfigManager.GetDouble(book, index_benefitValue3);

            // The AllianceBenefits cell is a nested table of benefit id to value; if it is missing
            // or is not a Hashtable, the alliance arrays are left untouched.
            Hashtable allianceBenefitColumn = book[index_allianceBenefits] as Hashtable;
            if (allianceBenefitColumn != null)
            {
                int count = 0;
                IDictionaryEnumerator enumerator = allianceBenefitColumn.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    // At most three pairs are copied. Hashtable enumeration order is unspecified,
                    // so when the cell holds more than three entries, which three are kept is not
                    // fixed.
                    if (count >= 3)
                    {
                        break;
                    }
                    // Keys and values must be numeric text; int.Parse and double.Parse throw
                    // otherwise, which ends the whole build.
                    mwd.AllianceBenefitId[count] = int.Parse(enumerator.Key.ToString());
                    mwd.AllianceBenefitValue[count] = double.Parse(enumerator.Value.ToString());
                    count++;
                }
            }
            this.PushData(mwd.InternalId, mwd);
        }
    }

    public void PushData(int internalId, MiniWonderData data)
    {
        // On a duplicate internal key the first record wins, and ConfigManager is not given the
        // later one.
        if (!m_MiniWonderDict.ContainsKey(internalId))
        {
            m_MiniWonderDict.Add(internalId, data);
            ConfigManager.inst.AddData(internalId, data);
        }
    }

    public void Clear()
    {
        if (m_MiniWonderDict != null)
            m_MiniWonderDict.Clear();
    }

    public MiniWonderData GetData(int id)
    {
        MiniWonderData data = null;
        // TryGetValue leaves data null when the id is absent, so callers get null rather than an
        // exception.
        m_MiniWonderDict.TryGetValue(id, out data);
        return data;
    }
}
