using System.Collections.Generic;

/// <summary>
/// The casino wheel's slots for the player (casino_roulette): for each group the row of the
/// highest minimum level the stronghold has reached, in group order, the slots spread evenly
/// around the wheel. A spin costs the "casino_roulette_cost" game config in talus (copper coins).
/// </summary>
public class RouletteRewardInfo
{
    private static RouletteRewardInfo _instance;

    public static RouletteRewardInfo Instance
    {
        get
        {
            if (_instance == null)
                _instance = new RouletteRewardInfo();
            return _instance;
        }
    }

    private readonly List<RouletteRewardItem> _items = new List<RouletteRewardItem>();

    public int NeedTalusToSpinOnce
    {
        get
        {
            GameConfigInfo cost = ConfigManager.inst.DB_GameConfig.GetData("casino_roulette_cost");
            return cost != null ? cost.ValueInt : 0;
        }
    }

    /// <summary>
    /// Builds the slots again for the stronghold's current level.
    /// </summary>
    public void Initialize()
    {
        _items.Clear();
        int level = PlayerData.inst.playerCityData.level;
        Dictionary<int, CasinoRouletteInfo> byGroup = new Dictionary<int, CasinoRouletteInfo>();
        List<CasinoRouletteInfo> rows = ConfigManager.inst.DB_CasinoRoulette.GetCasinoRouletteInfoList();
        for (int i = 0; i < rows.Count; i++)
        {
            CasinoRouletteInfo row = rows[i];
            CasinoRouletteInfo chosen;
            if (row.minLevel > level)
                continue;
            if (!byGroup.TryGetValue(row.groupId, out chosen) || row.minLevel > chosen.minLevel)
                byGroup[row.groupId] = row;
        }
        List<int> groups = new List<int>(byGroup.Keys);
        groups.Sort();
        float slotAngle = groups.Count > 0 ? 360f / groups.Count : 0f;
        for (int i = 0; i < groups.Count; i++)
        {
            CasinoRouletteInfo row = byGroup[groups[i]];
            _items.Add(new RouletteRewardItem
            {
                groupId = row.groupId,
                rewardItemType = row.type,
                rewardItemName = row.reward,
                rewardItemCount = row.value,
                stopAngle = (row.groupId - 1) * slotAngle,
            });
        }
    }

    public List<RouletteRewardItem> GetRouletteRewardItemList()
    {
        return _items;
    }
}
