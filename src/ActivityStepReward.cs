/*
 * Shows the point-target rewards of the current round. UpdateUI sets the progress bar, pairs each
 * reward item with a target score and fills up to five fixed icons with the item name, its score
 * threshold with thousands separators, and its count. Update rewrites the remaining-time label
 * every frame from the stored activity data, so UpdateUI must have run before the first frame
 * update.
 */
using UnityEngine;

public class ActivityStepReward : MonoBehaviour
{
    public UIWidget step1;
    public UIWidget step2;
    public UIWidget stepParent;
    public Icon stepReward1;
    public Icon stepReward2;
    public Icon stepReward3;
    public Icon stepReward4;
    public Icon stepReward5;
    public UIButton helpBtn;
    public UILabel nameLabel;
    public UILabel timeLabel;
    public UIProgressBar progressSlider;

    private int requireScore3;
    private RoundActivityData activityData;

    public void UpdateUI(RoundActivityData activityData)
    {
        this.activityData = activityData;
        
        progressSlider.value = activityData.ProgressValue;
        var rewardItems = activityData.CurrentRoundRewardItems;
        var itemList = activityData.CurrentItems;
        var scoreList = activityData.CurrentRoundTargetScores;
        // times is how many items share one score. With 6 items and 3 scores it is 2, so items 0–1
        // get score 0, items 2–3 get score 1 and items 4–5 get score 2. With fewer items than
        // scores the division gives 0, and Max raises it to 1.
        int times = Mathf.Max(1, itemList.Count / scoreList.Count);
        int scoreIndex = 0;
        for (int i = 0; i < itemList.Count; i++)
        {
            // The score index is clamped to the last score, and each count is looked up in the
            // dictionary by item id.
            SetItem(i, scoreList[Mathf.Min(scoreIndex, scoreList.Count - 1)], itemList[i], rewardItems[itemList[i]]);
            // scoreIndex moves on after every `times` items; when the item count is not a multiple
            // of the score count, extra items use the last score.
            if ((i + 1) % times == 0)
            {
                scoreIndex++;
            }
        }
        nameLabel.text = Utils.XLAT("event_points_target_bonus");
    }

    private void SetItem(int index, int score, int itemId, int value)
    {
        Icon reward = null;
        // Indexes above 4 match no case, so reward stays null and the item is skipped; at most
        // five items are shown.
        switch (index)
        {
            case 0:
                reward = stepReward1;
                break;
            case 1:
                reward = stepReward2;
                break;
            case 2:
                reward = stepReward3;
                break;
            case 3:
                reward = stepReward4;
                break;
            case 4:
                reward = stepReward5;
                break;
        }
        if (reward != null)
        {
            ItemStaticInfo itemData = ConfigManager.inst.DB_Items.GetItem(itemId);
            IconData data = new IconData(itemData.ImagePath, new[] { itemData.LocName, Utils.FormatThousands(score.ToString()), "X" + value });
            data.Data = itemId;
            reward.OnIconClickDelegate = OnIconClick;
            reward.OnIconPressDelegate = OnIconPress;
            reward.OnIconRelaseDelegate = OnIconRelease;
            reward.FeedData(data);
        }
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


    private void Update()
    {
        // Formats RemainTime from the data stored in UpdateUI; this runs every frame.
        timeLabel.text = Utils.FormatTime(activityData.RemainTime, false, false);
    }
    private void OnDispose()
    {
        stepReward1.Dispose();
        stepReward2.Dispose();
        stepReward3.Dispose();
    }
}
