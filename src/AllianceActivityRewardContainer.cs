/*
 * Builds the alliance activity reward list in a UITable as three tiers, each made of a header
 * label, a score status row and item icons. Refresh looks up the tier rewards for the current
 * round and alliance level and calls SetData once per tier, which clones the header, status and
 * item prefabs under the table. Icons are kept so Clear can dispose them, and their click, press
 * and release callbacks show or hide a tip for the item id stored in each icon's data.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllianceActivityRewardContainer : MonoBehaviour
{
    public UILabel label;
    public UILabel title;
    public GameObject normal;
    public GameObject achieved;
    public GameObject normalItem;
    public GameObject backBgItem;

    public UIScrollView scroll;
    public UITable table;

    public GameObject header;
    public AllianceActivityStepStatus status;

    /// <summary>
    /// Only icons made by GetIcon are recorded here; header and status clones are children of the
    /// table that Clear does not dispose.
    /// </summary>
    private List<Icon> icons = new System.Collections.Generic.List<Icon>();

    UILabel GetHeader()
    {
        // Clones the header template under the table and returns the UILabel on its first child,
        // so the template needs at least one child carrying a UILabel.
        GameObject clone = NGUITools.AddChild(table.gameObject, header);
        clone.SetActive(true);

        clone = clone.transform.GetChild(0).gameObject;
        return clone.GetComponent<UILabel>();
    }

    AllianceActivityStepStatus GetStatus()
    {
        GameObject clone = NGUITools.AddChild(table.gameObject, status.gameObject);
        clone.SetActive(true);
        return clone.GetComponent<AllianceActivityStepStatus>();
    }

    GameObject GetStatus (string name)
    {
        GameObject clone = NGUITools.AddChild(table.gameObject, status.gameObject);
        clone.SetActive(true);
        return clone;
    }

    Icon GetIcon(int index)
    {
        Icon icon = null;
        GameObject clone = null;
        // SetData passes the pair index 0, 2, 4, 6 or 8, so the first item of a tier uses
        // backBgItem and the later ones use normalItem.
        if (index != 0 && index % 2 == 0)
            clone = NGUITools.AddChild(table.gameObject, normalItem);
        else
            clone = NGUITools.AddChild(table.gameObject, backBgItem);
        icon = clone.GetComponent<Icon>();
        icon.OnIconClickDelegate = OnIconClick;
        icon.OnIconPressDelegate = OnIconPress;
        icon.OnIconRelaseDelegate = OnIconRelease;
        clone.SetActive(true);
        icons.Add(icon);
        return icon;
    }

    void OnIconClick(Icon icon)
    {
        if (icon.data is IconData)
        {
            IconData data = icon.data as IconData;
            int itemId = (int)data.Data;
            Utils.ShowItemTip(itemId, icon.mBorder);
        }
    }

    void OnIconPress(Icon icon)
    {
        if (icon.data is IconData)
        {
            IconData data = icon.data as IconData;
            int itemId = (int)data.Data;
            Utils.DelayShowTip(itemId, icon.mBorder);
        }
    }

    void OnIconRelease(Icon icon)
    {
        Utils.StopShowItemTip();
    }

    public void Refresh(ActivityBaseData data)
    {
        // Both casts are used without a null check, so data must be usable as both
        // RoundActivityData and AllianceActivityData.
        RoundActivityData temp = data as RoundActivityData;
        AllianceActivityData aActivity = data as AllianceActivityData;
        AllianceActivityReward reward = ConfigManager.inst.DB_AllianceActivityReward.GetCurrentStepReward(temp.CurrentRound.configId, aActivity.AllianceLevel);

        SetData(1, temp.CurrentRoundScore, reward.RequireScore1_1 ,new int[]{
            reward.ItemRewardID1_1 , reward.ItemRewardValue1_1,
            reward.ItemRewardID1_2 , reward.ItemRewardValue1_2,
            reward.ItemRewardID1_3 , reward.ItemRewardValue1_3,
            reward.ItemRewardID1_4 , reward.ItemRewardValue1_4,
            reward.ItemRewardID1_5 , reward.ItemRewardValue1_5,
        });

        SetData(2, temp.CurrentRoundScore, reward.RequireScore2_1, new int[]{
            reward.ItemRewardID2_1 , reward.ItemRewardValue2_1,
            reward.ItemRewardID2_2 , reward.ItemRewardValue2_2,
            reward.ItemRewardID2_3 , reward.ItemRewardValue2_3,
            reward.ItemRewardID2_4 , reward.ItemRewardValue2_4,
            reward.ItemRewardID2_5 , reward.ItemRewardValue2_5,
        });

        SetData(3, temp.CurrentRoundScore, reward.RequireScore3_1, new int[]{
            reward.ItemRewardID3_1 , reward.ItemRewardValue3_1,
            reward.ItemRewardID3_2 , reward.ItemRewardValue3_2,
            reward.ItemRewardID3_3 , reward.ItemRewardValue3_3,
            reward.ItemRewardID3_4 , reward.ItemRewardValue3_4,
            reward.ItemRewardID3_5 , reward.ItemRewardValue3_5,
        });

        // Repositions after all tiers are added so the table lays out the new rows, then returns
        // the scroll view to its start.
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

    void SetData(int index, long currentScore, int targetScore, params int[] items)
    {
        UILabel headerLabel = GetHeader();
        // Tier 2 reads the key "event_alliance_step_reward2"; the status text uses the base key
        // followed by a space and the target score.
        headerLabel.text = I2.Loc.ScriptLocalization.Get("event_alliance_step_reward" + index, true);
        AllianceActivityStepStatus sStatus = GetStatus();
        string content = I2.Loc.ScriptLocalization.Get("event_alliance_step_reward", true) + " " + targetScore;
        sStatus.SetData(targetScore, currentScore, content);
        // Ids missing from DB_Items are skipped, but i still advances, so the icon background
        // follows the array position.
        for (int i = 0; i < items.Length; i += 2)
        {
            ItemStaticInfo itemData = ConfigManager.inst.DB_Items.GetItem(items[i]);
            if (itemData == null)
            {
                continue;
            }
            IconData data = new IconData();
            data.image = itemData.ImagePath;
            data.contents = new string[2];
            data.contents[0] = itemData.LocName;
            data.contents[1] = items[i + 1].ToString();
            data.Data = itemData.internalId;
            Icon icon = GetIcon(i);
            icon.FeedData(data);
        }
    }
}
