/*
 * Gathers static helpers for parliament heroes (legend cards). Most of them join a hero's config
 * row with its quality row, and with the player's card data where one exists, falling back to
 * fixed defaults when a lookup misses. Others send server requests for the hero list and for
 * position appointment, derive level-ups from XP and count assigned heroes per suit group. The
 * rest compute the checks for free summons, open positions and heroes ready to summon or star up.
 * Nothing is cached, so every call reads the current config and card tables.
 */
using DB;
using System;
using System.Collections.Generic;
using System.Collections;

public class HeroCardUtils
{

    public static void LoadHeroCardData(Action<bool, object> callback = null)
    {
        // Sends a request and reports through callback, if one is given.
        MessageHub.inst.GetPortByAction("legend:getHeroList").SendRequest(null, callback);
    }

    public static void LoadHeroCardDataByLoader()
    {
        // The hero list is fetched only when parliament is unlocked by stronghold level or the
        // player is in an alliance (allianceId above 0).
        var canLoadHeroData = IsParliamentUnlocked() || PlayerData.inst.allianceId > 0;
        if (!canLoadHeroData)
        {
            return;
        }
        MessageHub.inst.GetPortByAction("legend:getHeroList").SendLoader();
    }

    /// <summary>
    /// Posts uid, legend_id and position to the appoint action; ResignPosition posts the same
    /// fields without legend_id.
    /// </summary>
    public static void AppointPosition(long uid, int legendId, int position, Action<bool, object> callback = null)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", uid);
        postData.Add("legend_id", legendId);
        postData.Add("position", position);
        MessageHub.inst.GetPortByAction("Legend:appointLegend").SendRequest(postData, callback);
    }

    public static void ResignPosition(long uid, int position, Action<bool, object> callback = null)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", uid);
        postData.Add("position", position);
        MessageHub.inst.GetPortByAction("Legend:resignLegend").SendRequest(postData, callback);
    }

    public static string GetHeroTitle(int legendId)
    {
        ParliamentHeroInfo parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(legendId);
        if (parliamentHeroInfo != null)
        {
            // The parliament table is keyed by the hero's position as a string; if either lookup
            // fails, the title is an empty string.
            var parliamentInfo = ConfigManager.inst.DB_Parliament.Get(parliamentHeroInfo.ParliamentPosition.ToString());
            if (parliamentInfo != null)
                return parliamentInfo.Name;
        }
        return string.Empty;
    }

    /// <summary>
    /// Both this and GetHeroMaxStars fall back to 1 when the hero or quality row is missing.
    /// </summary>
    public static int GetHeroMaxLevel(int legendId)
    {
        ParliamentHeroInfo parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(legendId);
        if (parliamentHeroInfo != null)
        {
            ParliamentHeroQualityInfo qualityInfo = ConfigManager.inst.DB_ParliamentHeroQuality.Get(parliamentHeroInfo.quality.ToString());
            if (qualityInfo != null)
                return qualityInfo.maxLevel;
        }
        return 1;
    }

    public static int GetHeroMaxStars(int legendId)
    {
        ParliamentHeroInfo parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(legendId);
        if (parliamentHeroInfo != null)
        {
            ParliamentHeroQualityInfo qualityInfo = ConfigManager.inst.DB_ParliamentHeroQuality.Get(parliamentHeroInfo.quality.ToString());
            if (qualityInfo != null)
                return qualityInfo.maxStar;
        }
        return 1;
    }

    /// <summary>
    /// Prefers the player's card. An unowned hero reports its quality's initial star count, and
    /// missing config gives 1.
    /// </summary>
    public static int GetCurrentStars(int legendId)
    {
        LegendCardData legendCardData = DBManager.inst.DB_LegendCard.GetLegendCardData(PlayerData.inst.uid, legendId);
        if (legendCardData != null)
        {
            return legendCardData.Star;
        }
        else
        {
            ParliamentHeroInfo parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(legendId);
            if (parliamentHeroInfo != null)
            {
                ParliamentHeroQualityInfo qualityInfo = ConfigManager.inst.DB_ParliamentHeroQuality.Get(parliamentHeroInfo.quality.ToString());
                if (qualityInfo != null)
                    return qualityInfo.initialStar;
            }
        }
        return 1;
    }

    /// <summary>
    /// Full means the current stars reach or exceed the quality's max; missing config counts as not
    /// full.
    /// </summary>
    public static bool IsHeroStarFull(int legendId)
    {
        ParliamentHeroInfo parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(legendId);
        if (parliamentHeroInfo != null)
        {
            ParliamentHeroQualityInfo qualityInfo = ConfigManager.inst.DB_ParliamentHeroQuality.Get(parliamentHeroInfo.quality.ToString());
            if (qualityInfo != null)
                return qualityInfo.maxStar <= GetCurrentStars(legendId);
        }
        return false;
    }

    /// <summary>
    /// The fragment count is read from the hero's config object, not from the player's card.
    /// </summary>
    public static int GetCurrentFragments(int legendId)
    {
        ParliamentHeroInfo parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(legendId);
        if (parliamentHeroInfo != null)
        {
            return parliamentHeroInfo.ChipCount;
        }
        return 0;
    }

    /// <summary>
    /// The star table is keyed by the current star count as a string. Its row gives the fragments
    /// needed for the next star, or 0 when the row is absent.
    /// </summary>
    public static int GetNextStarFragments(int legendId)
    {
        ParliamentHeroStarInfo starInfo = ConfigManager.inst.DB_ParliamentHeroStar.Get(GetCurrentStars(legendId).ToString());
        if (starInfo != null)
        {
            return starInfo.nextStarChipReq;
        }
        return 0;
    }

    /// <summary>
    /// Leaves newLevel and newExp unchanged when the card is null. Leftover XP carries over each
    /// level. Example: level 3 with 50 XP, add 200, need 100 then 120: level 5 with 30 XP. The loop
    /// stops on reaching max level. Past max level, or when config is missing, the requirement is
    /// 0 and the loop stops.
    /// </summary>
    public static void HeroCardAddExp(LegendCardData legendCardData, long addExp, ref int newLevel, ref long newExp)
    {
        if (legendCardData == null)
            return;

        newLevel = legendCardData.Level;
        newExp = legendCardData.CurrentLevelXP + addExp;
        var legendId = legendCardData.LegendId;
        long requiredExp;
        // The requirement is recomputed after each level gained, since each level reads its own
        // table row.
        while ((requiredExp = GetRequiredExpToNextLevel(legendId, newLevel)) > 0 && newExp >= requiredExp)
        {
            newExp -= requiredExp;
            newLevel++;
            if (GetHeroMaxLevel(legendId) == newLevel)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Level n uses the level table row for n + 1, scaled by the quality's rate and truncated;
    /// requireExp 100 and rate 1.5 give 150. Any missing row gives 0, which HeroCardAddExp reads as
    /// no further level.
    /// </summary>
    public static long GetRequiredExpToNextLevel(int legendId, int level)
    {
        ParliamentHeroInfo parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(legendId);
        if (parliamentHeroInfo == null)
            return 0;
        ParliamentHeroQualityInfo qualityInfo = ConfigManager.inst.DB_ParliamentHeroQuality.Get(parliamentHeroInfo.quality.ToString());
        if (qualityInfo == null)
            return 0;
        ParliamentHeroLevelInfo levelInfo = ConfigManager.inst.DB_ParliamentHeroLevel.GetByLevel(level + 1);
        if (levelInfo == null)
            return 0;
        return (long)(levelInfo.requireExp * qualityInfo.expReqRate);
    }

    /// <summary>
    /// Counts the player's assigned cards whose hero shares the given hero's suit group, the given
    /// hero included if it is assigned; two assigned heroes in that group give 2. Missing hero
    /// config or a missing card list gives 0.
    /// </summary>
    public static int GetCurrentHeroSuitActiveCount(int legendId)
    {
        ParliamentHeroInfo parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(legendId);
        if (parliamentHeroInfo != null)
        {
            List<LegendCardData> legendInfoDatas = DBManager.inst.DB_LegendCard.GetLegendCardDataListByUid(PlayerData.inst.uid);
            if (legendInfoDatas != null)
            {
                int count = 0;
                for (int i = 0; i < legendInfoDatas.Count; ++i)
                {
                    ParliamentHeroInfo info = ConfigManager.inst.DB_ParliamentHero.Get(legendInfoDatas[i].LegendId);
                    if (legendInfoDatas[i].PositionAssigned 
                        && info != null
                        && info.heroSuitGroup == parliamentHeroInfo.heroSuitGroup)
                    {
                        count++;
                    }
                }
                return count;
            }
        }
        return 0;
    }

    /// <summary>
    /// Same count, but keyed by suit group id; cards without a config row are skipped.
    /// </summary>
    public static int GetSuitActiveCount(int suitGroupId)
    {
        var count = 0;
        var legendCards = DBManager.inst.DB_LegendCard.GetLegendCardDataListByUid(PlayerData.inst.uid);
        foreach (var legend in legendCards)
        {
            if(!legend.PositionAssigned)
                continue;

            var info = ConfigManager.inst.DB_ParliamentHero.Get(legend.LegendId);
            if(info == null)
                continue;

            if (info.heroSuitGroup == suitGroupId)
                ++count;
        }
        return count;
    }

    /// <summary>
    /// The plus shows when the stronghold level meets the position's unlock level and at least one
    /// card is listed for that position.
    /// </summary>
    public static bool ShouldPositionShowPlus(ParliamentInfo info)
    {
        var castleLevelMeetReq = PlayerData.inst.CityData.mStronghold.mLevel >= info.unlockLevel;
        var hasHeroForPosition = DBManager.inst.DB_LegendCard.GetLegendListByPosition(info.GetPosition()).Count > 0;
        return castleLevelMeetReq && hasHeroForPosition;
    }

    /// <summary>
    /// True when any free-summon cooldown entry has reached server time; no temple data gives
    /// false.
    /// </summary>
    public static bool HasFreeSummon()
    {
        var templeData = DBManager.inst.DB_LegendTemple.GetLegendTempleData();
        if (templeData != null)
        {
            foreach (var pair in templeData.FreeCD)
            {
                if (pair.Value <= NetServerTime.inst.ServerTimestamp)
                    return true;
            }
        }
        return false;
    }

    public static bool IsPositionAssigned(int position)
    {
        var legendList = DBManager.inst.DB_LegendCard.GetLegendCardDataListByUid(PlayerData.inst.uid);
        if (legendList != null)
        {
            // Matches on the card's original position, counting only cards that are currently
            // assigned.
            var info = legendList.Find(x => x.OriginPosition == position && x.PositionAssigned);
            return info != null;
        }
        return false;
    }

    /// <summary>
    /// True when some position shows the plus yet has no assigned card, meaning an appointment can
    /// be made now.
    /// </summary>
    public static bool HasParliamentPositionAssign()
    {
        var infos = ConfigManager.inst.DB_Parliament.GetParliamentInfoList();
        if (infos != null)
        {
            var info = infos.Find(x => ShouldPositionShowPlus(x) && !IsPositionAssigned(x.GetPosition()));
            return info != null;
        }
        return false;
    }

    /// <summary>
    /// True as soon as one hero can act. That is either an owned hero with enough fragments for its
    /// next star, not yet full and at or above the level that star needs, or an unowned hero whose
    /// fragments meet its quality's summon cost.
    /// </summary>
    public static bool HasHeroInventoryAvailable()
    {
        var heros = ConfigManager.inst.DB_ParliamentHero.GetParliamentHeroInfoList();
        if (heros != null)
        {
            for (int i = 0; i < heros.Count; i++)
            {
                var legend = DBManager.inst.DB_LegendCard.GetLegendCardData(PlayerData.inst.uid, heros[i].internalId);
                var chipAmount = heros[i].ChipCount;
                if (legend != null)
                {
                    var nextStarInfo = ConfigManager.inst.DB_ParliamentHeroStar.Get(GetCurrentStars(legend.LegendId).ToString());
                    if (chipAmount >= GetNextStarFragments(legend.LegendId) && !IsHeroStarFull(legend.LegendId) && nextStarInfo != null && legend.Level >= nextStarInfo.nextNeedLevel)
                        return true;
                }
                else
                {
                    var quality = ConfigManager.inst.DB_ParliamentHeroQuality.Get(heros[i].quality.ToString());
                    if (quality != null && chipAmount >= quality.summonChipsReq)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Picks the threshold reached from an ascending threshold list. With suits [2, 4, 6], count 1
    /// returns 1 (below the first threshold), 4 returns 4, 5 returns 4 and 3 returns 2. Count 7
    /// returns 7, since no threshold lies above it. A null or empty list returns the count
    /// unchanged.
    /// </summary>
    public static int GetStartSuitCount(int currentActiveSuitCount, int[] suits)
    {
        if (suits != null && suits.Length > 0)
        {
            if (currentActiveSuitCount < suits[0])
            {
                return currentActiveSuitCount;
            }
            for (var i = 0; i < suits.Length; i++)
            {
                if (currentActiveSuitCount == suits[i])
                {
                    return suits[i];
                }
                if (currentActiveSuitCount < suits[i] && i > 0)
                {
                    return suits[i - 1];
                }
            }
        }
        return currentActiveSuitCount;
    }

    /// <summary>
    /// Locked only when the config row exists and its value exceeds the stronghold level; with no
    /// row, parliament counts as unlocked.
    /// </summary>
    public static bool IsParliamentUnlocked()
    {
        var unlockData = ConfigManager.inst.DB_GameConfig.GetData("parliament_unlock_level");
        if (unlockData != null && unlockData.ValueInt > PlayerData.inst.CityData.mStronghold.mLevel)
        {
            return false;
        }
        return true;
    }
}
