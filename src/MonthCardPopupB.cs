/*
 * Second layout of the month card popup: instead of a tier bar, it lists one tier's rewards, gold
 * first, through an icon list component. Init loads the thresholds and the player's card record
 * and builds the gift list. It then shows the days to expiry and collect availability as the bar
 * layout does. OnShow runs Init and subscribes the per-second countdown and the record-changed
 * rerun; OnHide removes both. Collecting sends a server request and, on success, animates the
 * first config entry's rewards at their base counts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI;
using DB;

public class MonthCardPopupB : UI.Popup
{

    private List<int> separator = new List<int>();

    private const string gifticon = "Texture/ItemIcons/item_month_card_gift";
    private const string dockicon = "Texture/GUI_Textures/dock-1";

    private const string headericon = "Texture/GUI_Textures/month_card_top_banner";

    private const string goldicon = "Texture/BuildingConstruction/gold_coin";
    // current count off points
    private int curProsperity = 0;

    // is active
    private bool isactive = false;
    /// <summary>
    /// Picks which tier's rewards Init lists; the lookup key is curLevel + 1 as a string, so the
    /// initial 4 reads entry "5".
    /// </summary>
    private int curLevel = 4;
    private static Action<bool, object> bgq = null;

    public UIButton collectBtn;
    public UILabel refreshTime;
    public UILabel remainingDay;

    public IconListComponent ilc;
   
    public UITexture dock;
    public UITexture header;
    //active look and feel
    public GameObject activeGroup;
    public GameObject inactiveGroup;

	public GameObject hinteffect;

    public void OnActiveButtonClicked()
    {
        UIManager.inst.OpenPopup("MonthCardPurchasePopup", null);
    }

    public void OnCollectButtonClicked()
    {
        HubPort port = MessageHub.inst.GetPortByAction("Player:monthCardRewards");
        port.SendRequest((ret, obj) =>
        {
            if (ret)
            {
                var items = ConfigManager.inst.DB_MonthCard.GetAllMonthCard();
                Dictionary<long, int> rewards = new Dictionary<long, int>();

                // Breaking after the first entry takes only that entry's reward list.
                foreach (KeyValuePair<long, MonthCardInfo> pair in items)
                {
                    rewards = pair.Value.rewards;
                    break;
                }
                foreach (KeyValuePair<long, int> pair in rewards)
                {
                    // Counts are the configured values, with no tier multiplier applied.
                    int count = pair.Value; 
                    ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem((int)pair.Key);
                    ItemRewardInfo.Data rewardItem = new ItemRewardInfo.Data();
                    rewardItem.icon = item.ImagePath;
                    rewardItem.count = count;
                    RewardsCollectionAnimator.Instance.items.Add(rewardItem);
                }
                RewardsCollectionAnimator.Instance.CollectItems(false);
            }
        });
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.CloseTopPopup(null);
    }

    /// <summary>
    /// Same mapping as the bar layout. With thresholds 0, 100, 300, 600 and 250 points, the step is
    /// 1/3 and the loop stops at 300 with two levels passed. That gives 1/3 + (150/200)/3 ≈ 0.583
    /// and curLevel 1. Prosperity at or past the last threshold yields 1 and the last index.
    /// </summary>
    private float CalculateCurrentProcess()
    {
        int numOfLevels = 0;
        float returnValue = 0;
        float division = 1.0f / (separator.Count - 1);
        for (int i = 0; i < separator.Count; ++i)
        {
            if (curProsperity < separator[i])
            {
                int max = separator[i];
                int min = separator[i - 1];
                returnValue = ((numOfLevels - 1) * division) + ((float)(curProsperity - min) / (float)(max - min)) * division;
                curLevel = i - 1;
                break;

            }
            else
            {
                //increment total lvls	
                numOfLevels++;

                //if the prosperity reaches the last level the bar is full
                if (numOfLevels == separator.Count)
                {
                    returnValue = 1.0f;
                    curLevel = i;
                }
            }
        }


        return returnValue;
    }

    private void Init()
    {
        Utils.SetPortrait(dock, dockicon);
        BuilderFactory.Instance.HandyBuild(header, headericon);
        ///init point separator
        separator.Clear();
        // The list was just cleared, so repeated Init calls from OnDBChanged rebuild it rather
        // than append duplicates.
        var item = ConfigManager.inst.DB_MonthCard.GetAllMonthCard();
        foreach (KeyValuePair<long, MonthCardInfo> pair in item)
        {
            separator.Add(pair.Value.level_req_min);
        }
        ///calculate point level
        ///init calculation
        MonthCardData data = DBManager.inst.DB_MonthCard.Get(PlayerData.inst.uid);
        curProsperity = data.prosperityvalue;

        var minfo = ConfigManager.inst.DB_MonthCard.GetMonthCardInfo((curLevel + 1).ToString());
        List<IconData> giftItems = new List<IconData>();
        // Gold comes first in the list, labelled with the tier's base_gold.
        IconData goldItem = new IconData(goldicon, new string[] { minfo.base_gold.ToString() });
        giftItems.Add(goldItem);
        foreach (KeyValuePair<long, int> pair in minfo.rewards)
        {
			var count = pair.Value;
            ItemStaticInfo titem = ConfigManager.inst.DB_Items.GetItem((int)pair.Key);
            IconData citem = new IconData(titem.ImagePath, new string[] { count.ToString() });
			// The item's internal id travels with the icon as its Data.
			citem.Data = titem.internalId;
            giftItems.Add(citem);
        }
        IconListComponentData data2 = new IconListComponentData(giftItems);
        ilc.StopAutoFillIconName();
        ilc.FeedData(data2);
        //check is activated
        isactive = NetServerTime.inst.UpdateTime < data.expiration_date;
        activeGroup.SetActive(isactive);
        inactiveGroup.SetActive(!isactive);
        // Fills the daily countdown now instead of at the first second tick.
        UpdateTime(0);
        if (isactive)
        {
            //left day
			double leftSec = data.expiration_date - NetServerTime.inst.UpdateTime;
			// Partial days count as whole ones: 86399 s left gives 0 + 1 = 1 day, shown red with
			// the hint effect on.
			var leftday = ((int)leftSec) / (24 * 60 * 60) + 1;
            remainingDay.text = leftday.ToString();

			// Colour bands: 7 or more days is green, 2 to 6 is yellow, below 2 is red; the hint
			// effect appears at 2 days or fewer.
			if (leftday >=7) {
				remainingDay.color = Color.green;
			} else if (leftday < 7 && leftday >= 2) {
				remainingDay.color = Color.yellow;
			} else {
				remainingDay.color = Color.red;
			}


			if(leftday > 2) {
				hinteffect.SetActive(false);
			} else {
				hinteffect.SetActive(true);
			}

            
            //if has collect
            bool collected = NetServerTime.inst.IsToday(data.last_award_time);
            // Collect is disabled once an award was taken today.
            collectBtn.isEnabled = !collected;

        }
    }

    void UpdateTime(int obj)
    {
        int todayLeftTime = NetServerTime.inst.TodayLeftTimeUTC();
        refreshTime.text = Utils.FormatTime(todayLeftTime, false, false);
    }

    /// <summary>
    /// Reacts only to updates for the local player's record, rebuilding the whole popup.
    /// </summary>
    void OnDBChanged(long uid)
    {
        if (uid == PlayerData.inst.uid)
        {
            //display
            Init();
        }
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Init();

        Oscillator.Instance.secondEvent += UpdateTime;
        DBManager.inst.DB_MonthCard.onDataUpdated += OnDBChanged;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= UpdateTime;
        }

        DBManager.inst.DB_MonthCard.onDataUpdated -= OnDBChanged;
    }
}
