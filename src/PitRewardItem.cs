using System;
using UnityEngine;

/// <summary>
/// One row of the pit's rank rewards: the rank range and an icon per rewarded item with its
/// amount (not its name, which the icon would write over the amount). An icon's data carries the item id for its tips.
/// </summary>
public class PitRewardItem : MonoBehaviour
{
    public UILabel m_RankLabel;
    public Icon[] m_RewardIcons;

    public void SetData(AbyssRankRewardInfo rankReward, Action<Icon> onClick, Action<Icon> onPress, Action<Icon> onRelease)
    {
        if (rankReward.rankMin == rankReward.rankMax)
        {
            m_RankLabel.text = rankReward.rankMin.ToString();
        }
        else
        {
            m_RankLabel.text = string.Format("{0}-{1}", rankReward.rankMin, rankReward.rankMax);
        }

        int[] ids = new int[] { rankReward.rewardId1, rankReward.rewardId2, rankReward.rewardId3, rankReward.rewardId4, rankReward.rewardId5 };
        int[] values = new int[] { rankReward.rewardValue1, rankReward.rewardValue2, rankReward.rewardValue3, rankReward.rewardValue4, rankReward.rewardValue5 };
        for (int i = 0; i < m_RewardIcons.Length; i++)
        {
            Icon icon = m_RewardIcons[i];
            ItemStaticInfo info = i < ids.Length && ids[i] > 0 ? ConfigManager.inst.DB_Items.GetItem(ids[i]) : null;
            icon.gameObject.SetActive(info != null);
            if (info == null)
            {
                continue;
            }
            IconData data = new IconData(info.ImagePath, new[] { "x" + Utils.FormatThousands(values[i].ToString()) });
            data.Data = ids[i];
            icon.StopAutoFillName();
            icon.FeedData(data);
            icon.OnIconClickDelegate = onClick;
            icon.OnIconPressDelegate = onPress;
            icon.OnIconRelaseDelegate = onRelease;
        }
    }
}
