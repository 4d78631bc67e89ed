/*
 * Singleton that holds the client's trial state received from the server: the current Day and
 * Deadline, per-day progress and reward flags, per-group completion, claimed chest battle ids and
 * shop info. The request methods send messages through MessageHub. Status and combat replies go
 * through Decode, battle status replies go through UpdateChestData, and benefit and capacity
 * replies are passed to the caller unchanged. The query methods combine this state with the
 * ConfigManager tables, using the day-to-group mappings and each group's or layer's ordered battle
 * list, to work out the next battle, monster state and chest state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;

public enum MerlinMonsterStatus
{
    defeated,
    locked,
    can_attack,
}

public enum MerlinChestStatus
{
    can_claim,
    claimed,
    not_ready
}

public class BenefitTraceData
{
    public List<int> buildings;
    public List<int> equipments;
    public List<int> gems;
    public List<int> skills;
    public List<int> tech;
}


public class MerlinDailyInfo
{
    /// <summary>
    /// number is the day's progress count, used as an index into the group's battle list;
    /// rewardable is read as a flag.
    /// </summary>
    public int number;
    public int rewardable = 0;
}

public class MerlinTrialsHelper
{
    /// <summary>
    /// Days run from 0 to MAX_DAY - 1, matching the seven weekday names in GetDayString.
    /// </summary>
    public const int MAX_DAY = 7;

    private Hashtable _mysteryShopInfo;

    private readonly List<MerlinDailyInfo> _dailyInfos = new List<MerlinDailyInfo>();
    /// <summary>
    /// Battle ids whose chests have been claimed, per group; a group's list is replaced as a whole
    /// by UpdateChestData.
    /// </summary>
    private readonly Dictionary<int, List<int>> _cliamedChestDic = new Dictionary<int, List<int>>();
    /// <summary>
    /// Completion flags per group, written by Decode and SetGroupComplete; a missing group counts
    /// as incomplete.
    /// </summary>
    private readonly Dictionary<int, bool> _groupCompleteDict = new Dictionary<int, bool>();

    private MerlinTrialsHelper() { }
    private static readonly MerlinTrialsHelper _instance = new MerlinTrialsHelper();

    public static MerlinTrialsHelper inst
    {
        get
        {
            return _instance;
        }
    }

    public event Action<int> onGroupComplete;

    public int Day { get; private set; }
    public int Deadline { get; private set; }

    #region Public Function
    public int GetCompleteNumbers(int day)
    {
        if (_dailyInfos == null || day >= _dailyInfos.Count || day < 0)
        {
            return 0;
        }
        return _dailyInfos[day].number;
    }

    public bool IsGroupComplete(int groupId)
    {
        if (_groupCompleteDict.ContainsKey(groupId))
        {
            return _groupCompleteDict[groupId];
        }
        return false;
    }

	/// <summary>
	/// Unlike Decode, this raises onGroupComplete after setting the flag.
	/// </summary>
	public void SetGroupComplete(int groupId)
    {
        _groupCompleteDict[groupId] = true;
        if(null != onGroupComplete)
        {
            onGroupComplete(groupId);
        }
    }

    public int GetTotalBattleCount(int groupId)
    {
        var configs = ConfigManager.inst.DB_MerlinTrialsMain.GetAllByGroup(groupId);
        if (configs == null)
            return 0;
        return configs.Count;
    }

    public bool IsLastBattleOfLevel(int battleId)
    {
        var trialConfig = ConfigManager.inst.DB_MerlinTrialsMain.Get(battleId);
        var configs = ConfigManager.inst.DB_MerlinTrialsMain.GetAllByLayerId(trialConfig.trialId, trialConfig.layerId);
        // Assumes the layer's list is ordered so that its final entry is the layer's last battle.
        return configs[configs.Count - 1].internalId == battleId;
    }

    public bool IsLastBattleOfGroup(int battleId)
    {
        var trialConfig = ConfigManager.inst.DB_MerlinTrialsMain.Get(battleId);
        var configs = ConfigManager.inst.DB_MerlinTrialsMain.GetAllByGroup(trialConfig.trialId);
        return configs[configs.Count - 1].internalId == battleId;
    }

    /// <summary>
    /// The completed count is used as an index into the group's battle list, clamped to its ends;
    /// with 5 battles, a count of 2 returns configs[2], a count of 7 returns configs[4], and a
    /// count of 0 returns configs[0].
    /// </summary>
    public MerlinTrialsMainInfo LatestAvaliableTrialConfig(int group)
    {
        var day = ConfigManager.inst.DB_MerlinTrialsGroup.Group2Day(group);
        var complete = GetCompleteNumbers(day);
        var configs = ConfigManager.inst.DB_MerlinTrialsMain.GetAllByGroup(group);
        if (configs == null || configs.Count == 0)
        {
            D.error("MerlinTrials cannot find MerlinTrialsMain by groupId {0}", group);
            return null;
        }
        if (complete <= 0)
        {
            return configs[0];
        }
        if (complete >= configs.Count)
        {
            return configs[configs.Count - 1];
        }
        return configs[complete];
    }

    public MerlinTrialsMainInfo MaxAvaliableTrialConfig(int group, int level)
    {
        var layerId = ConfigManager.inst.DB_MerlinTrialsLayer.GetLayerId(group, level);
        var configs = ConfigManager.inst.DB_MerlinTrialsMain.GetAllByLayerId(group, layerId);
        var trialConfig = LatestAvaliableTrialConfig(group);
        // The result is the layer's last battle, capped at the latest available one; if the player
        // has not reached the layer's end, the latest available battle is returned.
        if (configs[configs.Count - 1].number > trialConfig.number)
        {
            return trialConfig;
        }
        return configs[configs.Count - 1];
    }

    public MerlinTrialsLayerInfo LatestLevelConfig(int group)
    {
        var trialConfig = LatestAvaliableTrialConfig(group);
        return ConfigManager.inst.DB_MerlinTrialsLayer.Get(trialConfig.layerId);
    }

    public void UpdateLastNumber(int battleId)
    {
        var battle = ConfigManager.inst.DB_MerlinTrialsMain.Get(battleId);
        if (battle == null)
            return;
        var group = ConfigManager.inst.DB_MerlinTrialsGroup.Get(battle.trialId);
        if (group == null)
            return;
        // Progress is stored under the group's first open day, and it is only ever raised, never
        // lowered.
        var day = group.OpenDays[0];
        if (_dailyInfos == null || day >= _dailyInfos.Count || day < 0)
            return;
        if (battle.number > _dailyInfos[day].number)
        {
            _dailyInfos[day].number = battle.number;
        }
    }

    public bool IsRewardable(int day)
    {
        if (_dailyInfos == null || day >= _dailyInfos.Count || day < 0)
        {
            return false;
        }

        return _dailyInfos[day].rewardable != 0;
    }

    public bool IsOpenDay(int battleId)
    {
        var battle = ConfigManager.inst.DB_MerlinTrialsMain.Get(battleId);
        if (battle == null)
            return false;
        // True only when the battle belongs to the group scheduled for the current Day.
        var group = ConfigManager.inst.DB_MerlinTrialsGroup.Day2Group(Day);
        return battle.trialId == group;
    }

    public string GetDayString(int day)
    {
        switch (day)
        {
            case 1:
                return Utils.XLAT("id_monday");
            case 2:
                return Utils.XLAT("id_tuesday");
            case 3:
                return Utils.XLAT("id_wednesday");
            case 4:
                return Utils.XLAT("id_thursday");
            case 5:
                return Utils.XLAT("id_friday");
            case 6:
                return Utils.XLAT("id_saturday");
            // Any value outside 1 to 6, including 0, gives Sunday.
            default:
                return Utils.XLAT("id_sunday");
        }
    }

    public MerlinMonsterStatus GetMonsterStatus(int battleId)
    {
        var battleConfig = ConfigManager.inst.DB_MerlinTrialsMain.Get(battleId);
        var trialConfig = LatestAvaliableTrialConfig(battleConfig.trialId);
        // Battles numbered below the latest available one are defeated and those above are locked;
        // for an equal number the group flag decides, because once every battle is done the latest
        // available config stays clamped at the last battle.
        if (battleConfig.number < trialConfig.number)
        {
            return MerlinMonsterStatus.defeated;
        }
        else if (battleConfig.number > trialConfig.number)
        {
            return MerlinMonsterStatus.locked;
        }
        else if (IsGroupComplete(battleConfig.trialId))
        {
            return MerlinMonsterStatus.defeated;
        }
        return MerlinMonsterStatus.can_attack;
    }

    public bool HasUnclaimedChest(int groupId, int level)
    {
        var layerId = ConfigManager.inst.DB_MerlinTrialsLayer.GetLayerId(groupId, level);
        var trialConfigs = ConfigManager.inst.DB_MerlinTrialsMain.GetAllByLayerId(groupId, layerId);
        if (trialConfigs == null)
        {
            return false;
        }
        foreach (var trialConfig in trialConfigs)
        {
            if (GetChestStatus(trialConfig.internalId) == MerlinChestStatus.can_claim)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Worked example: with 3 battles completed, a battle numbered 4 is not_ready, and one numbered
    /// 3 is claimed only if its id is in the group's claimed list, otherwise can_claim.
    /// </summary>
    public MerlinChestStatus GetChestStatus(int battleId)
    {
        var battleConfig = ConfigManager.inst.DB_MerlinTrialsMain.Get(battleId);
        var groupId = battleConfig.trialId;
        var day = ConfigManager.inst.DB_MerlinTrialsGroup.Group2Day(groupId);
        var unlockedNumber = GetCompleteNumbers(day);
        if (battleConfig.number > unlockedNumber)
        {
            return MerlinChestStatus.not_ready;
        }
        if (_cliamedChestDic.ContainsKey(groupId))
        {
            var list = _cliamedChestDic[groupId];
            for (int i = 0, length = list.Count; i < length; ++i)
            {
                if (battleId == list[i])
                {
                    return MerlinChestStatus.claimed;
                }
            }
        }

        return MerlinChestStatus.can_claim;
    }

    public void RequestMerlinStatus(Action callback)
    {
        if (callback == null)
        {
            // Without a callback the request goes through SendLoader; either way a failed result
            // skips Decode and the callback.
            MessageHub.inst.GetPortByAction("Merlin:getStatus").SendLoader(null, (bool result, object response) =>
            {
                if (!result)
                    return;

                Decode(response as Hashtable);
            }, true, false);
        }
        else
        {
            MessageHub.inst.GetPortByAction("Merlin:getStatus").SendRequest((Hashtable)null, (result, response) =>
            {
                if (!result)
                    return;

                Decode(response as Hashtable);
                callback();
            }, true);
        }
    }

    public void RequestBenefits(int day, Action<object> callback)
    {
        var param = Utils.Hash(
            "uid", PlayerData.inst.uid,
            "day", day);
        MessageHub.inst.GetPortByAction("Merlin:getBenefit").SendRequest(param, (result, response) =>
        {
            if (!result)
                return;

            Hashtable data = response as Hashtable;
            // The callback receives only the value under "benefits" and is not invoked when that
            // key is absent or the request fails.
            if (!data.ContainsKey("benefits"))
                return;

            if (callback != null)
            {
                callback(data["benefits"]);
            }
        }, true);
    }

    public void RequestCapacityInfo(int battleId, Action<object> callback)
    {
        var param = Utils.Hash(
            "battleId", battleId,
            "uid", PlayerData.inst.uid);
        MessageHub.inst.GetPortByAction("Merlin:getCapacity").SendRequest(param, (ret, response) =>
        {
            if (!ret)
                return;

            if (callback != null)
            {
                callback(response);
            }
        }, true);
    }

    public void RequestCombat(int battleId, Action<object> callback)
    {
        var param = Utils.Hash("battleId", battleId, "uid", PlayerData.inst.uid);
        MessageHub.inst.GetPortByAction("Merlin:combat").SendRequest(param, (ret, resposne) =>
        {
            if (!ret)
                return;
            // The combat reply is decoded first, so Day and the daily progress are updated before
            // the caller sees the raw response.
            Decode(resposne as Hashtable);
            if (callback != null)
            {
                callback(resposne);
            }
        }, true);

    }

    public void RequestBattleStatus(int groupId, Action<object> callback)
    {
        var param = Utils.Hash("groupId", groupId);
        MessageHub.inst.GetPortByAction("Merlin:getBattleStatus").SendRequest(param, (ret, response) =>
        {
            if (!ret)
                return;

            // Chest data is refreshed before the callback, so GetChestStatus reflects the reply
            // inside it.
            UpdateChestData(groupId, response as Hashtable);
            if (callback != null)
            {
                callback(response);
            }
        }, true);
    }

    public void UpdateChestData(int groupId, Hashtable data)
    {
        if (data == null)
        {
            return;
        }
        // The group's list is replaced only when "rewardedBattles" is present, and an entry that
        // fails to parse is stored as 0.
        if (data.ContainsKey("rewardedBattles"))
        {
            if (!_cliamedChestDic.ContainsKey(groupId))
            {
                _cliamedChestDic.Add(groupId, new List<int>());
            }
            _cliamedChestDic[groupId].Clear();

            ArrayList list = data["rewardedBattles"] as ArrayList;
            foreach (var item in list)
            {
                int cid = 0;
                int.TryParse(item.ToString(), out cid);
                _cliamedChestDic[groupId].Add(cid);
            }
        }
    }

    #endregion

    #region 魔术商店
    public int GetMysteryShopEndTime(int battleId)
    {
        if (_mysteryShopInfo != null)
        {
            int expires = 0;
            if (_mysteryShopInfo.ContainsKey("expires"))
            {
                // The value under "expires" is returned, or 0 when it is missing or unparsable,
                // and it is compared with the server timestamp in ShouldShowMysteryShop.
                int.TryParse(_mysteryShopInfo["expires"].ToString(), out expires);
            }
            return expires;
        }

        return 0;
    }

    public bool ShouldShowMysteryShop(int battleId)
    {
        return GetMysteryShopEndTime(battleId) > NetServerTime.inst.ServerTimestamp;
    }

    public bool HasDailyReward
    {
        get
        {
            if (_dailyInfos != null)
            {
                foreach (var item in _dailyInfos)
                {
                    // Only a rewardable value of exactly 1 counts here, while IsRewardable accepts
                    // any nonzero value.
                    if (item.rewardable == 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    #endregion

    #region Private Function

    private void Decode(Hashtable orgData)
    {
        if (orgData == null)
        {
            return;
        }

        int newDay = 0;
        // Day and Deadline change only when DatabaseTools.UpdateData reports the key, so a partial
        // reply keeps the earlier values.
        if (DatabaseTools.UpdateData(orgData, "day", ref newDay))
        {
            Day = newDay;
        }

        int deadline = 0;
        if (DatabaseTools.UpdateData(orgData, "deadline", ref deadline))
        {
            Deadline = deadline;
        }

        if (orgData.ContainsKey("shop"))
        {
            _mysteryShopInfo = orgData["shop"] as Hashtable;
        }

        if (orgData.ContainsKey("daily"))
        {
            ArrayList daily = orgData["daily"] as ArrayList;
            // The daily list is rebuilt from scratch, and the position in the array is the day
            // index.
            _dailyInfos.Clear();
            for (int i = 0, len = daily.Count; i < len; ++i)
            {
                Hashtable ht = daily[i] as Hashtable;
                var info = new MerlinDailyInfo();
                DatabaseTools.UpdateData(ht, "number", ref info.number);
                DatabaseTools.UpdateData(ht, "rewardable", ref info.rewardable);
                var groupId = ConfigManager.inst.DB_MerlinTrialsGroup.Day2Group(i);
                // A group is marked complete when its progress equals its total battle count, for
                // example 10 of 10; this path writes the flag directly and does not raise
                // onGroupComplete.
                _groupCompleteDict[groupId] = info.number == GetTotalBattleCount(groupId);
                _dailyInfos.Add(info);
            }
        }
    }

    #endregion
}
