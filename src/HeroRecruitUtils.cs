/*
 * Sends rare hero summon requests and builds the tip text shown for a summon type. The tip depends
 * on a pull counter kept in the player's LegendTemple record, which GetSummonCount folds into a
 * cycle of TOTAL_TIMES pulls. For type 3, GetRecruitText reads the type 3 summon group's activity
 * end time and picks one of four localized messages: inside or outside the activity window, and
 * whether the next pull is the guaranteed last one of the cycle. Summon wraps the raw server
 * response in a HeroRecruitPayload before passing it to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

/// <summary>Hero recruit utils.
/// Type - ParliamentHeroSummonGroupInfo.
/// </summary>
public static class HeroRecruitUtils
{
    /// <summary>
    /// Highest value GetSummonCount can return, since it takes the count modulo TOTAL_TIMES;
    /// reaching it selects the guaranteed text.
    /// </summary>
    public const int THE_LAST_TIME = 9; //从0开始最后一次
    /// <summary>
    /// Cycle length used as the modulus in GetSummonCount and to count the pulls left.
    /// </summary>
    public const int TOTAL_TIMES = 10; //共抽N次
    /// <summary>
    /// 稀有抽卡
    /// </summary>
    /// <param name="type">抽卡类型，传table中通用抽卡组的id</param>
    /// <param name="free">跟type相对应的活动组的抽卡是否免费</param>
    /// <param name="callback">网络回掉</param>
    public static void Summon(int type, bool free, Action<bool, HeroRecruitPayload> callback)
    {
        Hashtable postData = new Hashtable();
        postData["type"] = type;
        // The request sends the flag as the integer 1 or 0, not as a bool.
        postData["free"] = free ? 1 : 0;
        MessageHub.inst.GetPortByAction("Legend:templeSummon").SendRequest(postData, (bool ret, object orgData) =>
        {
            // The payload is built whatever ret is, so the callback must check ret before trusting
            // the payload.
            HeroRecruitPayload payload = new HeroRecruitPayload();
            payload.Initialize(orgData);
            // With a null callback the response is parsed and then dropped.
            if (callback != null)
                callback(ret, payload);
        }, true);
    }

    /// <summary>
    /// 根据提示文本不同类型的召唤提示语，默认为空
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static string GetRecruitText(int type)
    {
        //3为稀有召唤类型
        if (type == 3)
        {
            // Group "3" is looked up by a literal key, which matches the type checked above; the
            // hero is looked up even when only the non-activity branch uses it.
            ParliamentHeroSummonGroupInfo summonGroupInfo = ConfigManager.inst.DB_ParliamentHeroSummonGroup.Get("3");
            ParliamentHeroInfo heroInfo = ConfigManager.inst.DB_ParliamentHero.Get(summonGroupInfo.activityHero);
            long endTime = Utils.DateTime2ServerTime(summonGroupInfo.activityEndTime,"_");

            // Inclusive comparison, so the activity text still shows at the exact end timestamp.
            if (NetServerTime.inst.ServerTimestamp <= endTime)
            {
                // Example: SpecialSummonCount 19 gives 19 % 10 = 9, which equals THE_LAST_TIME, so
                // the guaranteed-name tip is returned.
                if (GetSummonCount() == THE_LAST_TIME)
                {
                    return ScriptLocalization.GetWithPara("hero_summon_guaranteed_purple_name_tip", new Dictionary<string, string>
                    {
                        {"0",heroInfo.Name}
                    });
                }
                // Parameter "1" is the number of pulls before the guaranteed one: a count of 4
                // gives 10 - 4 - 1 = 5. Each GetSummonCount call reads the record again.
                return ScriptLocalization.GetWithPara("hero_summon_condition_purple_probability_description", new Dictionary<string, string>
                {
                    {"0",heroInfo.Name},
                    {"1",(TOTAL_TIMES - GetSummonCount() -1).ToString() }
                });
            }
            else
            {
                // Outside the activity window the messages carry no hero name.
                if (GetSummonCount() == THE_LAST_TIME)
                {
                    return Utils.XLAT("hero_summon_guaranteed_purple_tip");
                }
                return ScriptLocalization.GetWithPara("hero_summon_master_circle_tip", new Dictionary<string, string>
                {
                    {"0",(TOTAL_TIMES - GetSummonCount() -1).ToString() }
                });
            }
        }

        // Every type other than 3 gets an empty string.
        return string.Empty;
    }

    /// <summary>
    /// 根据抽卡类型获取通用组的抽卡信息
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static ParliamentHeroSummonGroupInfo GetSummonGroupInfo(int type)
    {
        // The int type is turned into the string key the summon group table uses.
        return ConfigManager.inst.DB_ParliamentHeroSummonGroup.Get(type.ToString());
    }

    /// <summary>
    /// 获取当前稀有召唤次数的状态
    /// </summary>
    /// <returns></returns>
    public static int GetSummonCount()
    {
        // Keyed by the current player's uid; if there is no record the count is 0, the start of a
        // cycle.
        DB.LegendTempleData data = DB.DBManager.inst.DB_LegendTemple.Get(PlayerData.inst.uid);
        // Example: a stored count of 23 reports 3.
        if (data != null)
            return data.SpecialSummonCount % TOTAL_TIMES;
        return 0;
    }
}
