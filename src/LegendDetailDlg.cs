/*
 * Shows one legend's details in a dialog: portrait, level and XP progress, power, troop-type
 * icons, story, and a skill list whose items call back into OnUpgradeSkill. OnShow takes the
 * LegendData from its parameter, builds the UI and subscribes to user data, legend data and a
 * per-second tick. OnHide releases textures and unsubscribes. Skill points are derived locally
 * from server time and the user's skillPointRecoverTime: FixElapseTime writes the count back into
 * PlayerData, and UpdateRemainTime refreshes the countdown every second. Actions such as upgrading
 * a skill, adding XP, disbanding and buying points pass client-side checks first, then go through
 * MessageHub ports or popups.
 */
using UnityEngine;
using UI;
using System.Collections;
using DB;
using I2.Loc;
public class LegendDetailDlg : Dialog
{
    /// <summary>
    /// Shop key looked up in DB_Shop when the player buys skill points.
    /// </summary>
    private const string ADD_POINt_SMALL = "shopitem_hero_skill_point";
    /// <summary>
    /// Cap on skill points; it also sets the per-point recovery period through _onePointKillTime.
    /// </summary>
    static int MAX_POINT = 20;
	public UITexture legendIcon;
	public LegendSkillItem[] skills;
	private DB.LegendData _legendData;

	public UILabel remainTime;
    public UILabel remainSkillPoint;
    public UILabel legendName;
	public UILabel legenLevel;
	public UILabel currentXp;
	public UILabel maxXp;
	public UILabel power;
	public UIProgressBar upgradeProgressBar;
	

	public GameObject recoverContainer;
	public UIButton dismissButton;
    public GameObject content;
    
    public GameObject      skillInfo;
    public UILabel         skillDetailTitle;
    public UILabel         skillDetail;

    public GameObject      skillList;
    public GameObject      legendHistory;

    public GameObject      skillListNormalBt;
    public GameObject      skillListSelectedBt;
    public GameObject      legendHistroyNormalBt;
    public GameObject      legendHistroySelectedBt;
    public GameObject      infantry;
    public GameObject      ranged;
    public GameObject      cavalry;
    public GameObject      siege;
    public UIGrid          grid;
    public UILabel         legendStroy;
    public UILabel         title;
    /// <summary>
    /// Starts at -1 so the first assignment of 0 in OnShow counts as a change and sets up the tabs.
    /// </summary>
    private int _selectedIndex = -1;
	public override void OnShow (UIControler.UIParameter orgParam)
	{
		LegendDetailDlgParameter param = orgParam as LegendDetailDlgParameter;
		// With no matching parameter the previous _legendData is kept; UpdateUI dereferences it,
		// so the first show needs one.
		if(param != null)
		{
	        _legendData = param.legendData;
		}
		// Handlers added here are removed in OnHide, so each show and hide pair subscribes exactly
		// once.
		UpdateUI();
		AddEventHandler();

		base.OnShow(orgParam);

        SelectedIndex = 0;
	}



	public void OnSkillInfoClick(long skillid)
	{
    }

    public void OnCloseSkillInfo()
    {
    }


	public override void OnHide (UIControler.UIParameter orgParam)
	{
        base.OnHide(orgParam);

        Clear();
        RemoveEventHandler();
	}
	
	

    public void OnAddBtnPress()
    {
        BuySkillPoint();
    }

    /// <summary>
    /// Opens the buy-and-use popup for the skill point shop entry; a successful use shows only a
    /// toast here.
    /// </summary>
    void BuySkillPoint()
    {
        ShopStaticInfo shopData = ConfigManager.inst.DB_Shop.GetShopData(ADD_POINt_SMALL);
        StoreBuyAndUseDialog.StoreBuyAndUseDialogParamer shopDlgParam = new StoreBuyAndUseDialog.StoreBuyAndUseDialogParamer();
        shopDlgParam.shopStaticInfo = shopData;
        shopDlgParam.onUsecallBackFun = useItemCallBack;
        UIManager.inst.OpenPopup("BuyAndUsePopup", shopDlgParam);
    }

    private void useItemCallBack(bool success, object result)
    {
		if(success)
		{
	        string message = ScriptLocalization.Get("toast_addskillpoint_success", true);
            UIManager.inst.toast.Show(message);
		}
    }

    /// <summary>
    /// A marching legend is blocked with a toast before the XP dialog opens.
    /// </summary>
    public void AddExp()
    {
        if (DBManager.inst.DB_Legend.CheckLegendIsMarching(_legendData.LegendID))
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("toast_legend_marching", true));
            return;
        }
        LegendAddExpAndDevourDialog.Parameter param = new LegendAddExpAndDevourDialog.Parameter();
        param.legendData = _legendData;
        UIManager.inst.OpenDlg("Legend/LegendAddExpAndDevourDialog", param,true,true,true);
    }

    /// <summary>
    /// Sent without a callback, so nothing in this dialog reacts to the result.
    /// </summary>
    public void OnAddSkillPointPress(long skillId, int cout)
    {
        Hashtable postData = new Hashtable();
        postData.Add("skill_id", skillId);
        postData.Add("legend_id", _legendData.LegendID);
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("point_amount", cout);
        MessageHub.inst.GetPortByAction("Legend:assignSkillPoint").SendRequest(postData, null, true);
    }

    /// <summary>
    /// Marching legends cannot be disbanded. Otherwise a confirm popup opens where only the right
    /// button has a handler, ConfirmDisbandLegend.
    /// </summary>
    public void OnDisbandBtnPress()
    {
        if (DBManager.inst.DB_Legend.CheckLegendIsMarching(_legendData.LegendID))
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("toast_legend_marching", true));
            return;
        }
        string description = ScriptLocalization.Get("hero_altar_dismis_hero_description", true);
        string confirmLabel = ScriptLocalization.Get("confirm_disband_yesbtlabel", true);
        string cancelLabel = ScriptLocalization.Get("confirm_disband_notlabel", true);
        string titleText = ScriptLocalization.Get("hero_altar_uppercase_dismiss_hero", true);
        UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter {
            setType = DoubleButtonPopup.SetType.title | DoubleButtonPopup.SetType.leftButtonText | DoubleButtonPopup.SetType.rightButtonText | DoubleButtonPopup.SetType.leftButtonEvent | DoubleButtonPopup.SetType.rightButtonEvent | DoubleButtonPopup.SetType.description,
			title = titleText,
            leftButtonText = cancelLabel,
            leftButtonClickEvent = null,
            rightButtonText = confirmLabel,
            rightButtonClickEvent = ConfirmDisbandLegend,
            description = description
        });
    }

    void ConfirmDisbandLegend()
    {
        BuildingController dragonLair = CitadelSystem.inst.GetBuildingByType("dragon_lair");
 
        // The disband request names the city, the dragon_lair building, the legend and the user.
        Hashtable postData = new Hashtable();
        postData.Add("city_id", CityManager.inst.GetCityID());
        postData.Add("building_id", dragonLair.mBuildingID);
        postData.Add("legend_id", _legendData.LegendID);
        postData.Add("uid", PlayerData.inst.uid);
        MessageHub.inst.GetPortByAction("Legend:disband").SendRequest(postData, DismissCallBack, true);
    }

    private void DismissCallBack(bool success, object result)
    {
        // On success the dismiss button is disabled before returning to the previous dialog.
        if (success)
        {
            dismissButton.isEnabled = false;
            UIManager.inst.toast.Show(ScriptLocalization.Get("toast_dismisslegend_success", true));
			UIManager.inst.BackToPreDlg();
        }
    }

    /// <summary>
    /// Checks run in this order: marching, not under recruit, skill points, then silver. The first
    /// failing check gives its own feedback and stops; the upgrade request is sent only when all of
    /// them pass.
    /// </summary>
    void OnUpgradeSkill(long skillId)
    {
        if (DBManager.inst.DB_Legend.CheckLegendIsMarching(_legendData.LegendID))
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("toast_legend_marching", true));
            return;
        }

        if (!DBManager.inst.DB_Legend.CheckLegendIsUnderRecruit(_legendData.LegendID))
        {
            string description = ScriptLocalization.Get("legend_no_recruit", true);

            string confirmity = ScriptLocalization.Get("legend_detail_oklabel", true);
                string titleText = ScriptLocalization.Get("legend_detail_titlelabel", true);
                UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter
            {
                setType = SingleButtonPopup.SetType.title | SingleButtonPopup.SetType.description | SingleButtonPopup.SetType.buttonText | SingleButtonPopup.SetType.buttonEvent,
                title = titleText,
                buttonText = confirmity,
                description = description
            });
            return;
        }
        Hashtable postData = new Hashtable();
        LegendSkillInfo skillInfo = ConfigManager.inst.DB_LegendSkill.GetSkillInfo((int)skillId);
        // Too few skill points routes the player into the buy-skill-point popup instead.
        if (skillInfo.skillPoints > PlayerData.inst.userData.skillPoint)
        {
            OnAddBtnPress();
            return;
        }
        if (!skillInfo.cost.IsSilverEnough())
        {
			GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.SILVER);
            return;
        }

        
        postData.Add("skill_id", skillId);
        postData.Add("legend_id", _legendData.LegendID);
        postData.Add("uid", PlayerData.inst.uid);
        MessageHub.inst.GetPortByAction("Legend:upgradeSkill").SendRequest(postData, UpgardeSkillCallBack, true);

    }

    private void UpgardeSkillCallBack(bool success, object result)
    {
        if(success)
        {
			string message = ScriptLocalization.Get("toast_legendupgradeskill_success", true);
            UIManager.inst.toast.Show(message);
        }
    }

	/// <summary>
	/// Called at the start of UpdateUI so a rebuild drops the previous textures, and again from
	/// OnHide.
	/// </summary>
	void Clear()
	{
		BuilderFactory.Instance.Release(legendIcon);

		foreach (LegendSkillItem item in skills) {
			item.Clear();
		}
	}

	void AddEventHandler()
	{
		DBManager.inst.DB_User.onDataChanged += OnUserDataChanged;
		Oscillator.Instance.secondEvent += Process;
        DBManager.inst.DB_Legend.onDataChanged += AddLegendDataChangeHandler;
	}

	/// <summary>
	/// The legend DB reports changes for any legend; only this dialog's legend triggers a full
	/// rebuild.
	/// </summary>
	private void AddLegendDataChangeHandler(long legendId)
	{
		if(_legendData.LegendID == legendId)
		{
			UpdateUI();
		}
	}

	void RemoveEventHandler()
	{
		DBManager.inst.DB_User.onDataChanged -= OnUserDataChanged;
		DBManager.inst.DB_Legend.onDataChanged -= AddLegendDataChangeHandler;
        // The per-second handler is unsubscribed only when Oscillator reports itself available.
        if (Oscillator.IsAvailable)
        {
		    Oscillator.Instance.secondEvent -= Process;
        }
	}

	void Process(int time)
	{
        UpdateRemainTime();
	}

	void OnUserDataChanged(long uid)
	{
            // Recomputes the derived count first so the label matches the current server time.
            FixElapseTime();
            remainSkillPoint.text = PlayerData.inst.userData.skillPoint.ToString();
	}

    public void OnTimeInfoPress()
    {
    }

    public void SelectedSkillList()
    {
       SelectedIndex = 0;
    }

    public void SelectedLegendHistory()
    {
       SelectedIndex = 1;
    }

    public int SelectedIndex
    {
        get
        {
            return _selectedIndex;
        }
        protected set
        {
            // Acts only on a real change, so clicking the already selected tab does nothing;
            // outside callers reach it through SelectedSkillList and SelectedLegendHistory.
            if (_selectedIndex != value)
            {
                _selectedIndex = value;
                ChangeTabContent();
            }
        }
    }

    void ChangeTabContent()
    {
        // Index 0 shows the skill list; any other value shows the history tab.
        if (SelectedIndex == 0)
        {
            NGUITools.SetActive(skillList.gameObject, true);
            NGUITools.SetActive(legendHistory.gameObject, false);
            NGUITools.SetActive(skillListSelectedBt.gameObject,true);
            NGUITools.SetActive(legendHistroySelectedBt.gameObject,false);
        }
        else
        {
            NGUITools.SetActive(skillList.gameObject, false);
            NGUITools.SetActive(legendHistory.gameObject, true);
            NGUITools.SetActive(skillListSelectedBt.gameObject,false);
            NGUITools.SetActive(legendHistroySelectedBt.gameObject,true);
        }
    }

	void UpdateUI()
	{
		Clear ();
        title.text = ScriptLocalization.Get("hero_check_title", true);
		string  uiPath = Utils.GetUITextPath();
        dismissButton.isEnabled = DBManager.inst.DB_Legend.CheckLegendIsAviable(_legendData.LegendID);
		LegendInfo legendInfo = ConfigManager.inst.DB_Legend.GetLegendInfo(_legendData.LegendID);
		LegendPointInfo legendPointInfo = ConfigManager.inst.DB_LegendPoint.GetLegendPointInfo(_legendData.LegendID);
		BuilderFactory.Instance.HandyBuild(legendIcon,legendInfo.Image,null, true,false, string.Empty);
		if (_legendData.Skills != null)
		{
			// Each skill id fills the skill item at the same index, so skills needs at least as
			// many items as _legendData.Skills.
			for(int i = 0; i < _legendData.Skills.Length; ++i)
			{
				LegendSkillInfo legendSkillInfo = ConfigManager.inst.DB_LegendSkill.GetSkillInfo(_legendData.Skills[i]);
				LegendSkillItem item = skills[i];
				item.SetData(legendSkillInfo,_legendData);
				item.UpdagteSkillHandler = OnUpgradeSkill;
			}
		}
        FixElapseTime();
        remainSkillPoint.text = PlayerData.inst.userData.skillPoint.ToString();
        remainTime.text = string.Empty;
        // Seconds until the recover time; FixElapseTime treats this as the time needed to refill
        // every missing point.
        long nextSkillPointTime = PlayerData.inst.userData.skillPointRecoverTime - NetServerTime.inst.ServerTimestamp;

        if (nextSkillPointTime > 0)
        {
            NGUITools.SetActive(recoverContainer, true);
            // The remainder is the time to the next point, for example 2500 % 1200 = 100 seconds.
            // An exact multiple leaves the text empty here until the next tick.
            nextSkillPointTime %= _onePointKillTime;
            if (nextSkillPointTime > 0)
            {
                remainTime.text = Utils.FormatTime((int)nextSkillPointTime, false, false);
            }
        }
        else
        {
            NGUITools.SetActive(recoverContainer, false);
        }
        legendName.text = legendInfo.Loc_Name;
        int levelUpXp = 0;
        int legendLevel = ConfigManager.inst.DB_LegendPoint.GetLegendLevelByXP(_legendData.Xp,out levelUpXp);
        legenLevel.text = legendLevel.ToString();
        // When GetLegendLevelByXP gives no next-level XP, Xp itself is used, so the bar is full
        // and reads Xp/Xp; with Xp 0 the progress stays 0 and the text is "0/0".
        if (levelUpXp <= 0)
        {
            levelUpXp = (int)_legendData.Xp;
        }
        float progress = 0.0f;
        if(levelUpXp > 0)
        {
            progress = (float)_legendData.Xp / levelUpXp;
        }
        upgradeProgressBar.value = progress;
        currentXp.text = _legendData.Xp.ToString() + "/" + levelUpXp.ToString() ;
        power.text = (_legendData.Power).ToString();

        // Each troop-type icon shows only when the legend's value for that type is positive.
        NGUITools.SetActive(infantry,(legendInfo.Infantry > 0));
        NGUITools.SetActive(ranged,(legendInfo.Ranged > 0));
        NGUITools.SetActive(cavalry,(legendInfo.Cavalry > 0));
        NGUITools.SetActive(siege,(legendInfo.Siege > 0));
        legendStroy.text = legendInfo.Loc_Desc;
        // Repositioning after the icons toggle closes the gaps left by hidden ones.
        grid.repositionNow = true;
        grid.Reposition();
	}

    /// <summary>
    /// Missing points are the remaining seconds divided by 1200, rounded up, and the point count is
    /// 20 minus that. For example, 2500 seconds gives 2 with remainder 100, rounded up to 3, so 17
    /// points; zero or negative time gives 20. The result overwrites PlayerData's skillPoint.
    /// </summary>
    void FixElapseTime()
    {
        long nextSkillPointTime = PlayerData.inst.userData.skillPointRecoverTime - NetServerTime.inst.ServerTimestamp;
        int remainSkillPointTime = MAX_POINT;
        if (nextSkillPointTime > 0)
        {
            remainSkillPointTime = (int)nextSkillPointTime / _onePointKillTime;
            if (nextSkillPointTime % _onePointKillTime > 0)
            {
                remainSkillPointTime++;
            }
        }
        else
        {
            remainSkillPointTime = 0;
        }
        PlayerData.inst.userData.skillPoint = MAX_POINT - remainSkillPointTime;
    }

    /// <summary>
    /// Instance field built from the static MAX_POINT: 20 * 60 = 1200 seconds per skill point.
    /// </summary>
    int _onePointKillTime = MAX_POINT * 60;
    /// <summary>
    /// Runs every second through Process. When the remainder is 0 and points are below the cap, a
    /// full 1200-second period is shown; that check uses the skillPoint value from before the
    /// FixElapseTime call below.
    /// </summary>
    private void UpdateRemainTime() 
    {
        long nextSkillPointTime = PlayerData.inst.userData.skillPointRecoverTime - NetServerTime.inst.ServerTimestamp;

        if (nextSkillPointTime > 0)
        {
            NGUITools.SetActive(recoverContainer,true);
            nextSkillPointTime %= _onePointKillTime;
            if (nextSkillPointTime > 0)
            {
                remainTime.text = Utils.FormatTime((int)nextSkillPointTime, false, false);
            }
            else if (PlayerData.inst.userData.skillPoint < MAX_POINT)
            {
                remainTime.text = Utils.FormatTime(_onePointKillTime, false, false);
            }
        }
        else
        {
            remainTime.text = string.Empty;
            NGUITools.SetActive(recoverContainer, false);
        }
        FixElapseTime();
        remainSkillPoint.text = PlayerData.inst.userData.skillPoint.ToString();   
    }


    /// <summary>
    /// Carries the LegendData that OnShow displays.
    /// </summary>
    public class LegendDetailDlgParameter : Dialog.DialogParameter
    {
        public DB.LegendData legendData;
    }
}
