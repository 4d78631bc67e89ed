/*
 * Reads altar summon settings from config tables. An item's Param1 names its reward group and its
 * Param2 gives how many rewards must be picked, and the group id looks up the reward pool. A
 * missing item yields an empty group id or a count of zero, and a missing pool yields a size of
 * zero rather than null.
 */
using System.Collections.Generic;

public static class AltarSummonHelper
{
    public static int GetRewardPoolSize(int itemId)
    {
        string groupId = GetGroupId(itemId);
        return GetRewardPoolSize(groupId);
    }

    public static int GetRewardPoolSize(string groupId)
    {
        List<ConfigAltarSummonRewardInfo> rewardPool = ConfigManager.inst.DB_ConfigAltarSummonRewardMain.GetRewardPoolByGroupId(groupId);
        // A group with no pool reports size 0 instead of failing.
        if (rewardPool == null)
        {
            return 0;
        }

        return rewardPool.Count;
    }

    public static string GetGroupId(int itemId)
    {
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
        if (itemInfo != null)
        {
            return itemInfo.Param1;
        }

        return string.Empty;
    }

    public static int GetRequiredSize(int itemId)
    {
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
        int count = 0;
        if (itemInfo != null)
        {
            // TryParse leaves count at 0 when parsing fails; for example, a Param2 of "3" gives 3,
            // while text that is not a number gives 0.
            int.TryParse(itemInfo.Param2, out count);
        }

        return count;
    }

    /// <summary>
    /// Returns the first entry of the pool for the item's group.
    /// </summary>
    public static ConfigAltarSummonRewardInfo GetTestData(int itemId)
    {
        string groupId = GetGroupId(itemId);
        List<ConfigAltarSummonRewardInfo> list = ConfigManager.inst.DB_ConfigAltarSummonRewardMain.GetRewardPoolByGroupId(groupId);
        return list[0];
    }
}
