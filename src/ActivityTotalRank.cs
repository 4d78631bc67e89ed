/*
 * Fills a scrollable grid with the rank-one rewards of the whole activity, taken from the round
 * data's total-rank lists. Its buttons open the rank popup or the all-rewards popup with the
 * stored data. UpdateUI fills the grid only once per component; after the first call, inited makes
 * it return, so new data is ignored. Each reward is an icon cloned from template1 and tagged with
 * its item id, whose handlers show, delay or stop an item tip.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;

public class ActivityTotalRank : MonoBehaviour
{
    public Icon template1;
    public Icon template2;
    public UIGrid grid;
    public UIScrollView scrollView;
    public UILabel rankLabel;

    private bool inited;
    private ActivityBaseData data;
    public void UpdateUI(ActivityBaseData data)
    {
        if (inited)
        {
            return;
        }
        this.data = data;
        ClearGrid();
        rankLabel.text = string.Format(Utils.XLAT("event_rank_num"), 1);
        // data must be a RoundActivityData, because the total-rank lists are read through that
        // type.
        RoundActivityData roundData = data as RoundActivityData;
        List<int> totalRankTopOneRewards =roundData.TotalRankTopOneItems;
        var totalRankTopOneRewardItems = roundData.TotalRankTopOneRewardItems;
        rankLabel.text = string.Format(Utils.XLAT("event_rank_num"), 1);
        for (int i = 0; i < totalRankTopOneRewards.Count; i++)
        {
            int item_id = totalRankTopOneRewards[i];
            // The count is looked up by item id, so every listed id needs an entry; it is shown
            // as, for example, "X5".
            int value = totalRankTopOneRewardItems[item_id];
            var go = NGUITools.AddChild(grid.gameObject, template1.gameObject);
            go.SetActive(true);
            var item = ConfigManager.inst.DB_Items.GetItem(item_id);
            var icon = go.GetComponent<Icon>();
            IconData iconData = new IconData(item.ImagePath, new[] { item.LocName, "X" + value });
            iconData.Data = item_id;
            icon.OnIconClickDelegate = OnIconClick;
            icon.OnIconPressDelegate = OnIconPress;
            icon.OnIconRelaseDelegate = OnIconRelease;
            icon.FeedData(iconData);
        }
        grid.Reposition();
        // The scroll reset is deferred by 0.01 seconds, so it runs after the grid has been
        // repositioned.
        Utils.ExecuteInSecs(0.01f, () => {
            scrollView.ResetPosition();
        });
        inited = true;
    }

    void OnIconClick(Icon icon)
    {
        var data = icon.data as IconData;
        if (data != null)
        {
            int item_id = (int)data.Data;
            Utils.ShowItemTip(item_id, icon.mBorder);
        }
    }

    void OnIconPress(Icon icon)
    {
        var data = icon.data as IconData;
        if (data != null)
        {
            int item_id = (int)data.Data;
            Utils.DelayShowTip(item_id, icon.mBorder);
        }
    }

    void OnIconRelease(Icon icon)
    {
        Utils.StopShowItemTip();
    }

    public void OnHistoryRankBtnClick()
    {
        // Opens the shared rank popup with isStepRank false and the data stored by UpdateUI.
        var param = new TimeLimitActivityRankPopup.Parameter() { isStepRank = false };
        param.data = data;
        UIManager.inst.OpenPopup("Activity/ActivityRankPopup", param);
    }

    public void OnStrongestHistoryBtnClick()
    {
        var param = new TimeLimitActivityRankPopup.Parameter() { isStepRank = false };
        param.data = data;
        UIManager.inst.OpenPopup("Activity/ActivityRankPopup", param);
    }

    public void OnAllRewardBtnClick()
    {
        // This call passes isTotalReward true with the overall-rankings subtitle; the stage panel
        // opens the same popup with false.
        var param = new TimeLimitAllRewardPopup.Parameter() { isTotalReward = true, subTitleString = Utils.XLAT("event_overall_rankings_name") };
        param.data = data;
        UIManager.inst.OpenPopup("Activity/TimeLimitAllRewardPopup", param);
    }


    private void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }
}
