/*
 * Loads the active talent slot table and serves it three ways: by string ID and by internal id
 * through the two dictionaries ConfigParse fills, and by slot number through a list that BuildDB
 * builds afterwards. BuildDB must run before any lookup. The slot list has one entry for each slot
 * from 0 up to the highest activeSlotId, and a blank record fills any slot that no row names.
 * Clear drops the dictionaries but leaves the slot list and slotCount as they were.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 驯龙骑士战斗技能主动技能类型定义
/// </summary>
public class DragonKnightTalentActiveInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "skill_id")]
    public int talentId;
    [Config(Name = "active_slot_id")]
    public int activeSlotId;
    [Config(Name = "priority")]
    public int priority;
    [Config(Name = "description")]
    public string description;
    [Config(Name = "skill_priority")]
    public int skillPriority;
}

public class ConfigDragonKnightTalentActive
{
    private Dictionary<string, DragonKnightTalentActiveInfo> datas;
    private Dictionary<int, DragonKnightTalentActiveInfo> dicByUniqueId;

    private List<DragonKnightTalentActiveInfo> listBySlotId;

    public int slotCount { get; private set; }

    ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<DragonKnightTalentActiveInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);

        listBySlotId = new List<DragonKnightTalentActiveInfo>();

        var it = datas.Values.GetEnumerator();
        while (it.MoveNext())
        {
            // The first pass sets slotCount to the highest activeSlotId; for example, slots 1, 2
            // and 4 give 4.
            if (it.Current.activeSlotId > slotCount)
            {
                slotCount = it.Current.activeSlotId;
            }
        }

        // Indexes 0 through slotCount each get a blank record with talentId 0, so any index in
        // that range can be read without a null check; with slots 1, 2 and 4, indexes 0 and 3 stay
        // blank.
        listBySlotId = new List<DragonKnightTalentActiveInfo>(slotCount + 1);
        for (int i = 0; i <= slotCount; i++)
        {
            listBySlotId.Add(new DragonKnightTalentActiveInfo());
        }

        var it1 = datas.Values.GetEnumerator();
        while (it1.MoveNext())
        {
            // Slot ids must be 0 or more; if two rows share a slot, the one enumerated last stays.
            listBySlotId[it1.Current.activeSlotId] = it1.Current;
        }
    }

    public DragonKnightTalentActiveInfo GetItemBySkillId(int talentId)
    {
        // This is a linear search that returns the lowest slot whose talentId matches; blank
        // entries carry talentId 0.
        for (int i = 0; i < listBySlotId.Count; i++)
        {
            if (listBySlotId[i].talentId == talentId)
            {
                return listBySlotId[i];
            }
        }

        return null;
    }

    public void Clear()
    {
        if (datas != null)
        {
            datas.Clear();
            datas = null;
        }

        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
    }

    public bool Contains(int internalId)
    {
        return dicByUniqueId.ContainsKey(internalId);
    }

    public bool Contains(string id)
    {
        return datas.ContainsKey(id);
    }

    public DragonKnightTalentActiveInfo GetItem(int internalId)
    {
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }

        return null;
    }

    public DragonKnightTalentActiveInfo GetItem(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }

        return null;
    }

    public DragonKnightTalentActiveInfo GetSkillBySlotIndex(int index)
    {
        // Only the upper bound is checked, so the index must not be negative.
        if (index <= slotCount)
        {
            return listBySlotId[index];
        }

        return null;
    }
}
