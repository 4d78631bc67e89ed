using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Alliance research table (alliance_research_main) with its tiers (alliance_research_tier). A
/// research type has one row per level; a tier is unlocked from an alliance level on.
/// </summary>
public class ConfigAllianceTech
{
    private Dictionary<int, AllianceTechInfo> datas;
    private Dictionary<int, AllianceTechTier> tiers = new Dictionary<int, AllianceTechTier>();
    private int _maxTier;
    private ConfigParse parse = new ConfigParse();
    private ConfigParse tierParse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<AllianceTechInfo>(res as Hashtable, out datas);
    }

    /// <summary>
    /// Reads the tier table. Logs and keeps no tier when res is not a table.
    /// </summary>
    public void BuildTierDB(object res)
    {
        Hashtable table = res as Hashtable;
        if (table == null)
        {
            D.error("The Config({0}) load error ; tier table is not a hashtable or not exsit", this.GetType());
            return;
        }
        tierParse.Parse<AllianceTechTier>(table, out tiers);
        _maxTier = 0;
        foreach (AllianceTechTier tier in tiers.Values)
        {
            if (tier.Tier > _maxTier)
                _maxTier = tier.Tier;
        }
    }

    public AllianceTechInfo GetItem(int internalId)
    {
        AllianceTechInfo info = null;
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }

    /// <summary>
    /// The row of the same research type one level up, or null at the top level.
    /// </summary>
    public AllianceTechInfo GetNextAllianceTechInfo(int internalId)
    {
        AllianceTechInfo info = GetItem(internalId);
        if (info == null)
            return null;
        return GetTechInfoByTypeAndLevel(info.ResearchType, info.Level + 1);
    }

    public bool IsMaxLevel(int internalId)
    {
        return GetNextAllianceTechInfo(internalId) == null;
    }

    /// <summary>
    /// The donation's share of the whole level, 0..1. Exp1..Exp5 are cumulative thresholds of
    /// maxExpIndex equal steps: e.g. Exp1 100, Exp2 300 (two steps) and donation 150 give
    /// (1 + 50/200) / 2 = 0.625.
    /// </summary>
    public float GetProgressInTotal(int internalId, long donation)
    {
        AllianceTechInfo info = GetItem(internalId);
        if (info == null || info.maxExpIndex <= 0)
            return 0;
        long[] exps = new long[] { info.Exp1, info.Exp2, info.Exp3, info.Exp4, info.Exp5 };
        int steps = info.maxExpIndex < exps.Length ? info.maxExpIndex : exps.Length;
        long previous = 0;
        for (int i = 0; i < steps; i++)
        {
            if (donation < exps[i])
            {
                float inStep = exps[i] > previous ? (float)(donation - previous) / (exps[i] - previous) : 0;
                return (i + inStep) / steps;
            }
            previous = exps[i];
        }
        return 1;
    }

    public AllianceTechTier GetAllianceTechTier(int internalId)
    {
        AllianceTechTier tier = null;
        tiers.TryGetValue(internalId, out tier);
        return tier;
    }

    /// <summary>
    /// The highest tier number.
    /// </summary>
    public int maxTier
    {
        get { return _maxTier; }
    }

    /// <summary>
    /// The alliance level that unlocks the tier, or 0 when the tier or its level row is unknown.
    /// </summary>
    public int GetTierRequireLevel(int tier)
    {
        foreach (AllianceTechTier info in tiers.Values)
        {
            if (info.Tier == tier)
            {
                Alliance_LevelInfo level = ConfigManager.inst.DB_Alliance_Level.GetData(info.ReqAllianceLevel);
                return level == null ? 0 : level.Alliance_Level;
            }
        }
        return 0;
    }

    /// <summary>
    /// The research types of a tier (by tier number), each once, in config order.
    /// </summary>
    public List<string> GetResearchTypesByTier(int tier)
    {
        List<string> types = new List<string>();
        if (datas == null)
            return types;
        foreach (AllianceTechInfo info in datas.Values)
        {
            AllianceTechTier techTier = GetAllianceTechTier(info.TierId);
            if (techTier != null && techTier.Tier == tier && !types.Contains(info.ResearchType))
                types.Add(info.ResearchType);
        }
        return types;
    }

    public AllianceTechInfo GetTechInfoByTypeAndLevel(string researchType, int level)
    {
        if (datas == null)
            return null;
        foreach (AllianceTechInfo info in datas.Values)
        {
            if (info.ResearchType == researchType && info.Level == level)
                return info;
        }
        return null;
    }

    /// <summary>
    /// The lowest level's row of the research type, or null.
    /// </summary>
    public AllianceTechInfo GetMinTechInfoByType(string researchType)
    {
        AllianceTechInfo result = null;
        if (datas == null)
            return null;
        foreach (AllianceTechInfo info in datas.Values)
        {
            if (info.ResearchType == researchType && (result == null || info.Level < result.Level))
                result = info;
        }
        return result;
    }

    /// <summary>
    /// The highest level's row of the research type, or null.
    /// </summary>
    public AllianceTechInfo GetMaxTechInfoByType(string researchType)
    {
        AllianceTechInfo result = null;
        if (datas == null)
            return null;
        foreach (AllianceTechInfo info in datas.Values)
        {
            if (info.ResearchType == researchType && (result == null || info.Level > result.Level))
                result = info;
        }
        return result;
    }
}
