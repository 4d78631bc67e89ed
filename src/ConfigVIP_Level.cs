/*
 * Builds the VIP level table: each row becomes a VIP_Level_Info holding its point requirement and
 * a list of Effects made from 21 benefit columns and 10 privilege columns. ConfigVIP_Level keeps
 * these by internal id in datas and by the level number parsed from the id in levelDatas,
 * registering each with ConfigManager as it is added. Lookups then answer which level a point
 * total reaches, the lowest level granting a benefit, and the level needed to lift a benefit to a
 * target; the last two walk levels in ascending Level order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;

public class VIP_Level_Info : IGameData, System.IComparable<VIP_Level_Info>
{
    public string req_id_1;
    public int req_value_1;
    public List<Effect> Effects = new List<Effect>();
    private int _internalID;
    private string _id;
    private int _level;

    public VIP_Level_Info(int internalID, string id, string req_id, int req_value)
    {
        _internalID = internalID;
        _id = id;
        req_id_1 = req_id;
        req_value_1 = req_value;
    }

    // NOTE: this is a built in assumption about the id's of a VIP Level
    // Id Format: "vip_level_<int>" where the <int> is the level
    private static readonly string levelIdPrefix = "vip_level_"; 

    public int InternalID
    {
        get { return _internalID; }
    }

    public string ID
    {
        get { return _id; }
    }

    public string Name
    {
        get { return _id; }
    }

    public int Level
    {
        get
        {
            // 0 doubles as "not yet parsed", so level 0 is parsed again on every read. Substring
            // skips as many characters as the prefix has without checking them: "vip_level_5"
            // gives 5, while a shorter id or a non-numeric rest throws.
            if (_level == 0)
            {
                _level = int.Parse(_id.Substring(levelIdPrefix.Length));
            }
            return _level;
        }
    }

    public int CompareTo(VIP_Level_Info other)
    {
        // Orders by req_value_1 ascending only, with a null other placed first.
        return other == null ? 1 : req_value_1.CompareTo(other.req_value_1);
    }

    public bool ContainsPrivilege(string id)
    {
        for (int i = 0; i < Effects.Count; ++i)
        {
            PrivilegeInfo p = Effects[i].Privilege;
            if (p != null)
            {
                if (p.id == id)
                    return true;
            }
        }
        return false;
    }

    public Effect GetSameEffect(Effect other)
    {
        for (int i = 0; i < Effects.Count; ++i)
        {
            // Returns the first effect that shares either a property or a privilege internal id
            // with other; a zero id in other never matches, so other with property 0 and privilege
            // 7 only finds an effect whose privilege id is 7.
            if (Effects[i].PropertyInternalID == other.PropertyInternalID && other.PropertyInternalID != 0)
            {
                return Effects[i];
            }
            else if (Effects[i].PrivilegeInternalID == other.PrivilegeInternalID && other.PrivilegeInternalID != 0)
            {
                return Effects[i];
            }
        }
        return null;
    }
}

public class ConfigVIP_Level
{
    /// <summary>
    /// Column counts: benefit_id_1 to benefit_id_21 with matching benefit_value columns, and
    /// vip_right_1 to vip_right_10.
    /// </summary>
    private const int benefitCount = 21;
    private const int privilegeCount = 10;

    public Dictionary<int, VIP_Level_Info> datas = new Dictionary<int, VIP_Level_Info>();

    public Dictionary<int, VIP_Level_Info> levelDatas = new Dictionary<int, VIP_Level_Info>();

    private List<VIP_Level_Info> _vipLevels;

    public void BuildDB(System.Object res)
    {
        System.Collections.Hashtable data = res as System.Collections.Hashtable;
        if (data == null)
        {
            D.error("The Config({0}) load error ; res is not a hashtable or not exist", this.GetType());
            return;
        }

        System.Collections.ArrayList headers = data["headers"] as System.Collections.ArrayList;
        if (headers == null)
        {
            D.error("The Config({0}) load error ; headers is not a hashtable or not exist", this.GetType());
            return;
        }

        int idIndex = ConfigManager.GetIndex(headers, "id");
        int req_id_1 = ConfigManager.GetIndex(headers, "req_id_1");
        int req_value_1 = ConfigManager.GetIndex(headers, "req_value_1");

        int[] benefitIdIndex = new int[benefitCount];
        int[] benefitValueIndex = new int[benefitCount];

        for (int j = 0; j < benefitCount; j++)
        {
            benefitIdIndex[j] = ConfigManager.GetIndex(headers, string.Format("benefit_id_{0}", j + 1));
            benefitValueIndex[j] = ConfigManager.GetIndex(headers, string.Format("benefit_value_{0}", j + 1));
        }

        int[] privilegeIndex = new int[privilegeCount];
        for (int j = 0; j < privilegeCount; j++)
        {
            privilegeIndex[j] = ConfigManager.GetIndex(headers, string.Format("vip_right_{0}", j + 1));
        }
        // Removed before the foreach so the table is not changed while it is being enumerated.
        data.Remove("headers");

        foreach (var key in data.Keys)
        {
            int newId = 0;
            if (!int.TryParse(key.ToString(), out newId))
                continue;

            System.Collections.ArrayList row = data[key] as System.Collections.ArrayList;

            if (row == null) continue;

            VIP_Level_Info info = new VIP_Level_Info(newId,
                ConfigManager.GetString(row, idIndex),
                ConfigManager.GetString(row, req_id_1),
                ConfigManager.GetInt(row, req_value_1));

            for (int i = 0; i < benefitCount; ++i)
            {
                int benefitId = ConfigManager.GetInt(row, benefitIdIndex[i]);
                float modifier = ConfigManager.GetFloat(row, benefitValueIndex[i]);
                // Benefit columns become effects with the benefit id in the first position and the
                // column value as modifier; only ids above 0 produce an effect.
                if (benefitId > 0) info.Effects.Add(new Effect(benefitId, 0, modifier, Effect.SourceType.VIP, info.InternalID));
            }

            for (int i = 0; i < privilegeCount; ++i)
            {
                int privilegeId = ConfigManager.GetInt(row, privilegeIndex[i]);
                // Privilege columns become effects with the id in the second position and a fixed
                // modifier of 1.
                if (privilegeId > 0) info.Effects.Add(new Effect(0, privilegeId, 1, Effect.SourceType.VIP, info.InternalID));
            }

            Add(info);
        }
    }

    public Dictionary<int, VIP_Level_Info>.ValueCollection Values
    {
        get { return datas.Values; }
    }

    private void Add(VIP_Level_Info data)
    {
        // A repeated internal id keeps the first row. Reading Level here parses the id, so a
        // malformed id throws, and two rows sharing a level but not an internal id make
        // levelDatas.Add throw.
        if (!datas.ContainsKey(data.InternalID))
        {
            datas.Add(data.InternalID, data);
            ConfigManager.inst.AddData(data.InternalID, data);
            levelDatas.Add(data.Level, data);
        }
    }

    public void Clear()
    {
        levelDatas.Clear();
        datas.Clear();
    }

    public VIP_Level_Info GetData(int internalId)
    {
        if (datas.ContainsKey(internalId))
        {
            return datas[internalId];
        }
        return null;
    }

    public VIP_Level_Info VIPInfoForPoints(int vipPoints)
    {
        // The sorted list is built once, from whatever datas holds on the first call, and reused
        // afterwards.
        if (_vipLevels == null)
        {
            _vipLevels = new List<VIP_Level_Info>(datas.Values);
            _vipLevels.Sort();
        }

        if (_vipLevels.Count == 0)
            return null;

        // there should always be a zero level
        VIP_Level_Info level = _vipLevels[0];
        // Advances while the points still reach the next threshold. With req_value_1 of 0, 100 and
        // 500, 250 points stop at index 2 and return the 100 level; points below the first
        // threshold still get the first level.
        for (int index = 1; index < _vipLevels.Count && vipPoints >= _vipLevels[index].req_value_1; index++)
        {
            level = _vipLevels[index];
        }
        return level;
    }

    /// <summary>
    /// 通过权益id找到获得这个权益的最低等级的vip
    /// </summary>
    /// <param name="benefitId"></param>
    /// <returns></returns>
    public int GetVipLevelByBenefitId(string benefitId)
    {
        List<VIP_Level_Info> vipLevelInfoList = new List<VIP_Level_Info>(levelDatas.Values);
        // Ascending Level, so the first match is the lowest level; within a level only the first
        // effect with this property ID is checked, and it counts only if its Modifier is above 0.
        // Returns -1 when no level qualifies.
        vipLevelInfoList.Sort((a, b) => a.Level.CompareTo(b.Level));
        for (int i = 0; i < vipLevelInfoList.Count; i++)
        {
            VIP_Level_Info vipInfo = vipLevelInfoList[i];
            List<Effect> effectList = vipInfo.Effects;
            if (effectList == null)
                continue;

            Effect findEffect = effectList.Find((x) => x.Property != null && x.Property.ID == benefitId);
            if (findEffect != null && findEffect.Modifier > 0)
            {
                return vipInfo.Level;
            }
        }
        return -1;
    }

    /// <summary>
    /// 通过权益id，基础权益值，目标值，找到达到提升目标权益值需要的VIP等级
    /// </summary>
    /// <param name="baseBenefit"></param>
    /// <param name="saveBenefit"></param>
    /// <param name="targetValue"></param>
    /// <returns></returns>
    public int GetVipLevelByBenefitNeed(string baseBenefit, string saveBenefit, float targetValue)
    {
        float baseData = DBManager.inst.DB_Local_Benefit.Get(baseBenefit).total;
        // The current benefit total, run through the save benefit's calculation; if it already
        // meets the target, the player's current VIP level is returned.
        float calcData = ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseData, saveBenefit);
        int curLevel = PlayerData.inst.hostPlayer.VIPLevel;
        if (calcData >= targetValue)
        {
            return curLevel;
        }
       

        List<VIP_Level_Info> vipLevelInfoList = new List<VIP_Level_Info>(levelDatas.Values);
        vipLevelInfoList.Sort((a, b) => a.Level.CompareTo(b.Level));
        for (int i = 0; i < vipLevelInfoList.Count; i++)
        {
            VIP_Level_Info vipInfo = vipLevelInfoList[i];
            List<Effect> effectList = vipInfo.Effects;
            if (effectList == null)
                continue;

            Effect findBaseEffect = effectList.Find((x) => x.Property != null && x.Property.ID == baseBenefit);
            // Modifiers add onto calcData across levels: from 10 with target 15, a level adding 2
            // leaves 12 and the next adding 4 reaches 16, so that next level is returned.
            if (findBaseEffect != null) { calcData += findBaseEffect.Modifier; }
            Effect findSaveEffect = effectList.Find((x) => x.Property != null && x.Property.ID == saveBenefit);
            if (findSaveEffect != null) { calcData += findSaveEffect.Modifier; }

            if (calcData >= targetValue)
            {
                return vipInfo.Level;
            }
        }
        // No level reaches the target, so the current level is returned, as in the early exit
        // above.
        return curLevel;
    }
}
