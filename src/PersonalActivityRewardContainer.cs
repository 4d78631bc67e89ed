/*
 * Builds the scrolling table of personal activity reward tiers. Refresh reads every total-reward
 * tier and skips tiers whose stronghold level is not above the current activity's level. Each
 * remaining tier gets a numbered header, a status row comparing the player's stronghold level with
 * the tier's target, and one icon per known item. Item icons are tracked so Clear can dispose
 * them. Clicking an icon shows its item tip, pressing shows it after a delay, and releasing hides
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class PersonalActivityRewardContainer : MonoBehaviour
{
    public UILabel label;
    public GameObject normal;
    public GameObject achieved;
    public GameObject normalItem;
    public GameObject backBgItem;
    public UIScrollView scroll;
    public UITable table;
    public GameObject header;
    public AllianceActivityStepStatus status;

    List<Icon> icons = new List<Icon>();

    UILabel GetHeader()
    {
        // Clones the header prefab into the table and returns the UILabel on the clone's first
        // child, which SetData uses as the tier title.
        GameObject go = NGUITools.AddChild(table.gameObject, header);
        go.SetActive(true);
        go = go.transform.GetChild(0).gameObject;
        UILabel title = go.GetComponent<UILabel>();
        return title;
    }

    AllianceActivityStepStatus GetStatus()
    {
        // The local variable shadows the field of the same name, so the prefab is reached through
        // this.status.
        GameObject status = NGUITools.AddChild(this.table.gameObject, this.status.gameObject);
        status.SetActive(true);
        AllianceActivityStepStatus comp = status.GetComponent<AllianceActivityStepStatus>();
        return comp;
    }

    GameObject GetStatus(string name)
    {
        GameObject status = NGUITools.AddChild(this.table.gameObject, this.status.gameObject);
        status.SetActive(true);
        return status;
    }

    Icon GetIcon(int index)
    {
        Icon item = null;

        GameObject go = null;
        // Index 0 and odd indices use the back-background prefab, and other even indices use the
        // plain prefab. SetData passes pair offsets 0, 2, 4 and so on, so the first item of each
        // tier gets the back background and the later items the plain one.
        if (index != 0 && index % 2 == 0)
        {
            go = NGUITools.AddChild(table.gameObject, normalItem);
        }
        else
        {
            go = NGUITools.AddChild(table.gameObject, backBgItem);
        }
        item = go.GetComponent<Icon>();
        item.OnIconClickDelegate = OnIconClick;
        item.OnIconPressDelegate = OnIconPress;
        item.OnIconRelaseDelegate = OnIconRelease;
        go.SetActive(true);
        // Only icons are tracked, so Clear disposes just these.
        icons.Add(item);
        return item;
    }

    void OnIconClick(Icon icon)
    {
        IconData data = icon.data as IconData;
        if (data != null)
        {
            // Data holds the item's internalId, stored as an object and unboxed here to int.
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

    public void Refresh(ActivityBaseData data)
    {
        List<PersonalActivityReward> rewardList = ConfigManager.inst.DB_PersonalActivtyReward.GetToatalRewards();
        var currentData = ConfigManager.inst.DB_PersonalActivtyReward.GetData(ActivityManager.Intance.personalData.ActivityId);
        for (int i = 0; i < rewardList.Count; i++)
        {
            var reward = rewardList[i];
            // If no reward config matches the current activity, every tier is shown. Tier numbers
            // come from the position in the full list, so skipped tiers still use up numbers. For
            // example, with tiers at levels 5, 10 and 15 and a current level of 10, only the third
            // tier appears, numbered 3.
            if (currentData != null) 
                if (reward.StrongholdLevel <= currentData.StrongholdLevel)    
                    continue;  
            // The player's current stronghold level is compared against each tier's target level,
            // and the six id/count pairs follow as the params array.
            SetData(i+1,PlayerData.inst.CityData.mStronghold.mLevel, reward.StrongholdLevel,
                reward.ItemRewardID_1, reward.ItemRewardValue_1, reward.ItemRewardID_2, reward.ItemRewardValue_2,
                reward.ItemRewardID_3, reward.ItemRewardValue_3, reward.ItemRewardID_4, reward.ItemRewardValue_4,
                reward.ItemRewardID_5, reward.ItemRewardValue_5, reward.ItemRewardID_6, reward.ItemRewardValue_6);
        }
        // Repositions once, after all rows are added, and then resets the scroll view to match the
        // new content.
        table.repositionNow = true;
        table.Reposition();
        scroll.ResetPosition();  
    }

    public void Clear()
    {
        for (int i = 0; i < icons.Count; i++)
        {
            icons[i].Dispose();
        }
        icons.Clear();
    }

    /// <summary>
    /// items is a flat list of item id and count pairs. An id with no item definition adds no icon,
    /// and its count is skipped with it.
    /// </summary>
    void SetData(int index,int currentScore, int targetScore, params int[] items)
    {
        UILabel title = GetHeader();
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("0", Utils.GetRomaNumeralsBelowTen(index));
        title.text = ScriptLocalization.GetWithPara("event_alliance_step_reward_num", para, true);

        AllianceActivityStepStatus status = GetStatus();
        Dictionary<string, string> para2 = new Dictionary<string, string>();
        para2.Add("0", targetScore.ToString());
        var lvlStr = ScriptLocalization.GetWithPara("event_solo_event_stronghold_level", para2, true);
        // Target comes first, then current, followed by the localized stronghold-level text.
        status.SetData((int)targetScore, (int)currentScore,lvlStr);

        for (int i = 0; i < items.Length; i += 2)
        {   
            var def = ConfigManager.inst.DB_Items.GetItem(items[i]);
            if (def != null)
            {
                IconData data = new IconData();         
                data.image = def.ImagePath;
                data.contents = new string[2];
                data.contents[0] = def.LocName;
                data.contents[1] = items[i + 1].ToString();
                data.Data = def.internalId;
                // Passes the pair offset i, not the icon count, so the background choice in
                // GetIcon depends on the pair's position.
                var item = GetIcon(i );
                item.FeedData(data);
            }
        }
    }
}
