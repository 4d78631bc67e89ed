/*
 * Shows the month card status popup. Init loads the tier thresholds from config and the player's
 * card record. It turns prosperity into a bar value and a current tier, highlights that tier's
 * marker, and shows the days to expiry and whether today's reward was taken. OnShow runs Init and
 * subscribes a per-second countdown plus a record-changed handler that reruns Init; OnHide removes
 * both. Collecting sends a server request and, on success, animates rewards scaled by the current
 * tier.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI;
using DB;

public class MonthCardPopup : UI.Popup
{

    /// <summary>
    /// Minimum prosperity of each tier, in the config dictionary's enumeration order; the bar math
    /// treats them as ascending.
    /// </summary>
    private List<int> separator = new List<int>();

    public List<MonthCardItem> mcitems = new List<MonthCardItem>(5);

    private const string gifticon = "Texture/ItemIcons/item_month_card_gift";
    private const string dockicon = "Texture/GUI_Textures/dock-1";
    // current count off points
    private int curProsperity = 0;
    // point lvl
    private int curLevel = 0;
    // is active
    private bool isactive = false;

    public UIButton activeBtn;
    public UIButton collectBtn;
    public UILabel refreshTime;
    public UILabel remainingDay;
    public UILabel curPoint;
    public UISlider process;
   
    public Icon result;

    // dock
    public UITexture dock;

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
        port.SendRequest((ret, obj)=>
        {
            if (ret)
            {
                var items = ConfigManager.inst.DB_MonthCard.GetAllMonthCard();
                Dictionary<long, int> rewards = new Dictionary<long, int>();

				// Only the first config entry's reward list is used; the tier then scales its
				// counts.
				foreach (KeyValuePair<long, MonthCardInfo> pair in items)
                {
                    rewards = pair.Value.rewards; 
                    break;
                }
				foreach (KeyValuePair<long, int> pair in rewards)
                {
					// Counts are multiplied by the tier found in the last Init, so tier index 1
					// doubles each reward.
					int count = pair.Value * (curLevel + 1); 
					ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem((int)pair.Key);
					ItemRewardInfo.Data rewardItem = new ItemRewardInfo.Data();
					rewardItem.icon =  item.ImagePath;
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
    /// Maps prosperity onto the bar and sets curLevel as a side effect. With thresholds 0, 100,
    /// 300, 600 and 150 points, the step is 1/3. The loop stops at 300 with two levels passed,
    /// giving 1/3 + (50/200)/3 ≈ 0.417 and curLevel 1. At 600 or more every threshold is passed, so
    /// the bar is 1 and curLevel is 3.
    /// </summary>
    private  float CalculateCurrentProcess()
    {
                                                int numOfLevels = 0;
						float returnValue = 0;
						float division = 1.0f / (separator.Count-1);
						for (int i = 0; i < separator.Count; ++i)
						{
								if (curProsperity < separator[i])
								{
										int max = separator[i];
										int min = separator[i - 1];
										returnValue = ((numOfLevels - 1) * division) + ((float)(curProsperity - min) / (float)(max - min)) * division;
										curLevel = i-1;
										break;
								
								} else {
										//increment total lvls	
										numOfLevels++;
										
										//if the prosperity reaches the last level the bar is full
										if (numOfLevels == separator.Count)
										{
												returnValue =1.0f;
												curLevel = i;
										}
								}
						}
						
			
						return returnValue;
    }

    private void Init()
    {
        BuilderFactory.Instance.HandyBuild(dock, dockicon);
        ///init point separator
        separator.Clear();
        var item = ConfigManager.inst.DB_MonthCard.GetAllMonthCard();
        foreach (KeyValuePair<long,MonthCardInfo> pair in item)
        {
            separator.Add(pair.Value.level_req_min);
        }
        ///calculate point level
        ///init calculation
        MonthCardData data = DBManager.inst.DB_MonthCard.Get(PlayerData.inst.uid);
        curProsperity = data.prosperityvalue;
        // Must run before the marker loop below and before any collect, since both read the
        // curLevel it sets.
        process.value = CalculateCurrentProcess();

        int k = 0;
        foreach (KeyValuePair<long, MonthCardInfo> pair in item)
        {
            // mcitems is indexed in the same enumeration order as separator, so marker k matches
            // tier k.
            mcitems[k].GetComponent<Icon>().SetData(gifticon, new string[] { pair.Value.level_req_min.ToString(), "X" + pair.Value.reward_multi.ToString() });
            mcitems[k].SetActiveState(k==curLevel);
            k++;
        }
        curPoint.text = curProsperity.ToString();
        // The multiplier shown is tier index + 1, the same factor OnCollectButtonClicked applies.
        result.SetData(gifticon, new string[] { "X" + (curLevel + 1).ToString() });

      
           
       
        //check is activated
        isactive = NetServerTime.inst.UpdateTime < data.expiration_date;
        activeGroup.SetActive(isactive);
        inactiveGroup.SetActive(!isactive);
        // Fills the daily countdown at once rather than waiting for the first second tick.
        UpdateTime(0);
        if (isactive)
        {
            //left day
			double leftSec = data.expiration_date - NetServerTime.inst.UpdateTime;
			// Integer division plus one counts a partial day as a whole: 129600 s left gives 1 + 1
			// = 2 days, shown yellow with the hint effect on.
			var leftday = ((int)leftSec) / (24 * 60 * 60) + 1;
            remainingDay.text = leftday.ToString();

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
            // The button stays enabled only if the last award time is not today.
            collectBtn.isEnabled = !collected;

        }
    }

    void UpdateTime(int obj)
    {
        int todayLeftTime = NetServerTime.inst.TodayLeftTimeUTC();
        refreshTime.text = Utils.FormatTime(todayLeftTime, false, false);
    }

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
        //seconds tick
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
