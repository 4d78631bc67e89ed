/*
 * Popup listing an activity's reward groups. OnShow reads the activity data, the total-reward flag
 * and the subtitle from the parameter, fetches the reward groups from ActivityManager, and
 * rebuilds the table. Each group adds a subtitle row with its title, followed by one icon per item
 * showing its name and an "X" count. Item icons show a tip on click, a delayed tip on press and
 * hide it on release.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class TimeLimitAllRewardPopup : UI.Popup
{
    public class Parameter : UI.Popup.PopupParameter
    {
        public string subTitleString;
        public ActivityBaseData data;
        public bool isTotalReward = true;
    }

    ActivityMainInfo mainInfo;
    List<RoundActivityRankRewardUIBaseData> rewardInfos;
    public UITable table;
    public UIScrollView scrollView;
    public Icon template1;
    public Icon template2;
    public Icon subTitle;
    public UILabel subTitleLabel;
    bool isTotalReward;
    
    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // orgParam must be a Parameter, and it is cast again for each field read.
        isTotalReward = (orgParam as Parameter).isTotalReward;
        rewardInfos = ActivityManager.Intance.GetRoundReward((orgParam as Parameter).data, isTotalReward);
        subTitleLabel.text = (orgParam as Parameter).subTitleString;
        UpdateUI();
    }
     
    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void UpdateUI()
    {
        // Old rows are removed first, so showing the popup again does not stack duplicates.
        ClearTable();
        for (int i = 0; i < rewardInfos.Count;i++)
        {
            AddReward(rewardInfos[i]);
        }
        table.Reposition();
        // The scroll reset runs 0.01 seconds later, not in the same call as Reposition.
        Utils.ExecuteInSecs(0.01f, () => {
            scrollView.ResetPosition();
        });
    }
 
    private void AddReward(RoundActivityRankRewardUIBaseData reward)
    {
        GameObject go = NGUITools.AddChild(table.gameObject, subTitle.gameObject);
        go.SetActive(true);
        // The subtitle row has no image, only the group title as its single text.
        go.GetComponent<Icon>().FeedData(new IconData(string.Empty, new string[] { reward.Title }));

        List<int> items = reward.CurrentItems;
        Dictionary<int, int> rewardItems = reward.CurrentRewardItems;
        for (int i = 0; i < items.Count; i++)
        {
            int itemID = items[i];
            // Each listed item id must be a key of CurrentRewardItems, which holds its count. For
            // example, a count of 5 is shown as "X5".
            int count = rewardItems[itemID];
            GameObject item = NGUITools.AddChild(table.gameObject, template1.gameObject);
            item.SetActive(true);
            // Read without a null check, so each id must exist in the item table.
            ItemStaticInfo dt = ConfigManager.inst.DB_Items.GetItem(itemID);
            IconData iconData = new IconData(dt.ImagePath, new string[] { dt.LocName, "X" + count.ToString() });

            // Holds the item id so the click and press handlers can unbox it for the tip.
            iconData.Data = itemID;
            Icon icon = item.GetComponent<Icon>();
            icon.OnIconClickDelegate = this.OnIconClick;
            icon.OnIconPressDelegate = this.OnIconPress;
            icon.OnIconRelaseDelegate = this.OnIconRelease;
            icon.FeedData(iconData);
        }
    }

    void OnIconClick(Icon icon)
    {
        IconData data = icon.data as IconData;
        if (data != null)
        {
            int id = (int)data.Data;
            Utils.ShowItemTip(id, icon.mBorder);
        }
    }

    void OnIconPress(Icon icon)
    {
        IconData data = icon.data as IconData;
        if (data != null)
        {
            int id = (int)data.Data;
            Utils.DelayShowTip(id, icon.mBorder);
        }
    }

    void OnIconRelease(Icon icon)
    {
        Utils.StopShowItemTip();
    }
    
    void ClearTable()
    {
        // Unity's Destroy takes effect at the end of the frame, so childCount stays the same while
        // this loop runs and every child is visited.
        for(int i=0;i<table.transform.childCount;i++)
        {
            Destroy(table.transform.GetChild(i).gameObject);
        }
    }

}    
