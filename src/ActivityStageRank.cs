/*
 * Fills a scrollable grid with the rank-one rewards of an activity stage, read through
 * IRankUIRewardData, and opens a popup that lists all stage rewards. UpdateUI fills the grid only
 * once; after that, the inited flag makes later calls return without refreshing, even when they
 * pass new data. Each reward icon is cloned from template1 and carries its item id, so the click,
 * press and release handlers can show, delay or stop an item tip.
 */
using UnityEngine;
using UI;

public class ActivityStageRank : MonoBehaviour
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
        var rankData = data as IRankUIRewardData;
        ClearGrid();
        var rankTopOneRewards = rankData.GetRankTopOneItems();
        var rewardDict = rankData.GetRankTopOneRewardItems();
        // The heading is formatted with rank 1, matching the top-one rewards listed below it.
        rankLabel.text = string.Format(Utils.XLAT("event_rank_num"), 1);
        for (int i = 0; i < rankTopOneRewards.Count; i++)
        {
            int item_id = rankTopOneRewards[i];
            // Every item id in the list needs an entry in the reward dictionary; the value becomes
            // the "X" count text, for example "X5".
            int value = rewardDict[item_id];
            var go = NGUITools.AddChild(grid.gameObject, template1.gameObject);
            go.SetActive(true);
            var item = ConfigManager.inst.DB_Items.GetItem(item_id);
            var icon = go.GetComponent<Icon>();
            IconData iconData = new IconData(item.ImagePath, new[] { item.LocName, "X" + value });
            iconData.Data = item_id;
            icon.FeedData(iconData);
            icon.OnIconClickDelegate = OnIconClick;
            icon.OnIconPressDelegate = OnIconPress;
            icon.OnIconRelaseDelegate = OnIconRelease;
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


    public void OnViewAllRewardBtnClick()
    {
        var param = new TimeLimitAllRewardPopup.Parameter() { isTotalReward = false, subTitleString = Utils.XLAT("event_stage_ranking_reward") };
        // The popup gets the data stored by UpdateUI, so the data is null if this panel was never
        // filled.
        param.data = data;
        UIManager.inst.OpenPopup("Activity/TimeLimitAllRewardPopup", param);
    }


    private void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }
}
