/*
 * Renders one achievement row: name, description, reward count, progress bar, stars, and either a
 * claim button or a finished marker. SetData stores the id, and UpdateUI reads the config and the
 * player's achievement record. While the achievement is unclaimed, the row subscribes to the
 * once-per-second Oscillator tick, so RefreshProgress keeps the bar, stars and claim button
 * current. Claiming stops the ticking, queues the reward for the collection animation and sends
 * the collect request. On success the animation plays and the owner is asked to re-sort through
 * OnResortHandler.
 */
using DB;
using I2.Loc;
using UnityEngine;

public class AchievementItemRenderer : MonoBehaviour
{
    /// <summary>
    /// Set by the owning dialog; invoked only after a successful claim.
    /// </summary>
    public System.Action OnResortHandler;
    public QuestIconRenderer icon;
    public UILabel achievementName;
    public UILabel desc;
    public UIButton claim;
    public UIProgressBar progressValue;
    public UILabel progressContent;
    public UILabel rewardCount;
    public GameObject finishGo;
    public GameObject rewards;

    public StarGroup stars;
    public int AchievementId { get; private set; }
    public int GroupId { get; private set; }

    private int achievementid;

    public void SetData(int id)
    {
        achievementid = id;
        UpdateUI();
    }

    void UpdateUI()
    {
        AchievementInfo info = ConfigManager.inst.DB_Achievement.GetData(achievementid);
        AchievementMainInfo Mainifno = ConfigManager.inst.DB_AchievementMain.GetData(info.GroupID);
        AchievementId = achievementid;
        GroupId = info.GroupID;
        var present = Utils.GetBasePresentByID(achievementid);
        present.Refresh();
        string progressContentStr = present.GetProgressContent();
        // Progress text is expected as "current/total". The part after the slash becomes argument
        // 1 of the description; without a slash the argument stays empty.
        string[] ss = progressContentStr.Split('/');
        string totalCount = string.Empty;
        if (ss.Length > 1)
            totalCount = ss[1];
        // A total of "1" is replaced by the configured Value when that is larger, so "0/1" with
        // Value 10 shows 10.
        if (totalCount == "1" && info.Value > 1)
            totalCount = info.Value.ToString();

        icon.SetData(achievementid);
        achievementName.text = ScriptLocalization.Get(Mainifno.LocName, true);

        var args = new System.Collections.Generic.Dictionary<string, string>();
        args.Add("1", totalCount);
        if (Mainifno.Category == "equip")
        {
            // For equip achievements, the text after the first '=' in the formula is appended to
            // "equip_color_", localized and passed as argument 2. A formula without '=' adds no
            // second argument.
            var index = info.Formula.IndexOf("=");
            if (index > -1)
            {
                var str = info.Formula.Substring(index + 1, info.Formula.Length - index - 1);
                var key = "equip_color_" + str;
                str = ScriptLocalization.Get(key, true);
                args.Add("2", str);
            }
        }
        desc.text = I2.Loc.ScriptLocalization.GetWithPara(Mainifno.LocDesc, args, true);
        rewardCount.text = info.ItemCount.ToString();

        var data = DBManager.inst.DB_Achievements.Get(achievementid);
        if (!data.IsClaim)
        {
            
            NGUITools.SetActive(rewards, true);
            NGUITools.SetActive(finishGo, false);
            RefreshProgress();
            // Removing before adding keeps the row subscribed at most once when SetData is called
            // again on the same row.
            RemoveEventHandler();
            AddEventHandler();
        }
        else
        {

            RemoveEventHandler();
            FinishHandler();
        }
    }

    public void OnClaimHandler()
    {
        RemoveEventHandler();
        NGUITools.SetActive(rewards, false);
        RewardsCollectionAnimator.Instance.Clear();
        AchievementInfo info = ConfigManager.inst.DB_Achievement.GetData(achievementid);
        // An Item_ID of 0 queues no item, so the animation has nothing to show for this claim.
        if (info.Item_ID != 0)
        {
            var itemId = info.Item_ID;
            // Despite its name, this holds the reward count, which becomes the animated item's
            // count.
            var iconPath = info.ItemCount;
            var itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
            var itemdata = new ItemRewardInfo.Data();
            itemdata.count = iconPath;
            itemdata.icon = itemStaticInfo.ImagePath;
            RewardsCollectionAnimator.Instance.items.Add(itemdata);
        }

        RequestManager.inst.SendRequest("Achievement:collectReward", Utils.Hash(
            "city_id", PlayerData.inst.cityId,
            "achievement_id", achievementid),
        delegate (bool arg1, object arg2)
        {
            if (arg1)
            {
                AudioManager.Instance.PlaySound("sfx_claim", false);
                RewardsCollectionAnimator.Instance.CollectItems();
                if (OnResortHandler != null)
                    OnResortHandler();
            }
        }, true);
    }

    private void OnDisable()
    {
        RemoveEventHandler();
    }

    public void Clear()
    {
        RemoveEventHandler();

    }
    private void AddEventHandler()
    {
        // Subscribes only once the game engine reports ready. Before that, the row shows the state
        // set by UpdateUI but does not tick.
        if (GameEngine.IsReady())
        {
            Oscillator.Instance.secondEvent += Process;
        }
    }

    private void Process(int tiem)
    {
        RefreshProgress();
    }

    private void RemoveEventHandler()
    {
        // The IsAvailable guard keeps unsubscribing from reaching Oscillator.Instance when it is
        // unavailable, which matters because OnDisable also calls this.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= Process;
        }
    }

    private void FinishHandler()
    {
        var data = DBManager.inst.DB_Achievements.Get(achievementid);
        stars.SetCount(data.MaxStarCount);
        NGUITools.SetActive(claim.gameObject, false);
        NGUITools.SetActive(rewards, false);
        NGUITools.SetActive(finishGo, true);
        var present = data.Present;
        if (present != null)
        {
            progressValue.value = present.GetProgressBarValue();
            progressContent.text = present.GetProgressContent();
        }

    }

    private void RefreshProgress()
    {
        var data = DBManager.inst.DB_Achievements.Get(achievementid);

        if (data.IsClaim)
        {
            RemoveEventHandler();
            FinishHandler();
        }
        else
        {
            AchievementInfo info = ConfigManager.inst.DB_Achievement.GetData(achievementid);
            stars.SetCount(data.CurrentStarCount);
            if (data != null)
            {
                rewardCount.text = info.ItemCount.ToString();
                var present = data.Present;
                if (present != null)
                {
                    progressValue.value = present.GetProgressBarValue();
                    progressContent.text = present.GetProgressContent();
                    // The claim button shows exactly when the present reports completion. At that
                    // point the parent grid is repositioned so the row can move within the custom
                    // sort.
                    NGUITools.SetActive(claim.gameObject, present.IsFinish);
                    if (present.IsFinish)
                    {
                        present.Refresh();
                        transform.parent.gameObject.GetComponent<UIGrid>().Reposition();
                    }
                }
            }
        }
    }
}
