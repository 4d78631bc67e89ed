/*
 * Base type whose two reward-map properties return null unless a subclass overrides them.
 */
using UnityEngine;
using DB;
using System.Collections.Generic;

public class ActivityRewardInfoData
{
    public ActivityRewardInfoData()
    {
    }
    public virtual Dictionary<int, int> RewardItems
    {
        get { return null; }
    }
    public virtual Dictionary<int, int> TopOneRewardItems
    {
        get { return null; }
    }
}
