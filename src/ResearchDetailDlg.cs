/*
 * Shows one research tech level (icon, current and next bonus, requirements, rewards and a running
 * timer) and lets the player start it normally or instantly with gold, speed it up, or cancel it.
 * OnOpen resolves the tech level from the parameter. OnShow checks that a university exists,
 * refreshes through UpdateUI, and subscribes to research, resource and benefit change events,
 * which OnHide and OnClose remove again. UpdateUI fills the shortage lists and calls
 * UpdateResourceAndBtnStat, which rebuilds itemHT and the two gold amounts that StartResearch and
 * the resource popup read. Requests go through the message hub, and their callbacks either refresh
 * or close the dialog.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using DB;
using I2.Loc;

public class ResearchDetailDlg : UI.Dialog
{   
	/// <summary>
	/// Filled in UpdateUI from userData.currency.gold, while mGoldValue is filled from
	/// hostPlayer.Currency.
	/// </summary>
	public UILabel		mCurrentGold;		
	/// <summary>
	/// Carries the ConstructionResearchDetailStats component that UpdateResourceAndBtnStat fills
	/// with stats, requirement rows and reward rows; its close callback hides it and closes the
	/// dialog.
	/// </summary>
	public GameObject	mBuildingInfoDlg;
	
	public UITexture researchIcon;
	/// <summary>
	/// Cancel confirmation panel: OnCancelTimerBtnPressed shows it, the yes, no and close handlers
	/// hide it, and every UpdateUI hides it again.
	/// </summary>
	public GameObject	mCancelBuildPopup;				
	public UILabel  	concelPanelContent;
	
	public UILabel currentBonus;
	public UILabel nextRank;
	public GameObject nextRankGameObject;
	public GameObject currentRankGameObject;
	/// <summary>
	/// Driven once per second by OnSecondHandler while research is in progress; its coroutines are
	/// stopped on hide, close and data change.
	/// </summary>
	public TimerHUDUIItem timerHUDUIItem;
	public GameObject timerGameObject;
	public UILabel speedUpGoldLabel;
	
	public UIScrollView requireScrollView;
	public UIScrollView rewardScrollView;
	
	/// <summary>
	/// buildQueueCount is either 0 or 1, so with this value any research already running marks the
	/// queue as full.
	/// </summary>
	private const int ALLOWED_QUEUE = 1;
	
	private string 	_refName;
	private string 	_buildingName;
	private string	_buildingIcon;
	private int		_level;
	/// <summary>
	/// Set in OnOpen and advanced to the next level of the same tech once the current one
	/// completes; when no next level exists the dialog closes or goes back.
	/// </summary>
	private TechLevel techLevel = null; 

	/// <summary>
	/// Gold to finish instantly, covering both time and resources; gold below covers resources
	/// only. Both are recomputed in UpdateResourceAndBtnStat.
	/// </summary>
	private int instBuildAmount;
	private JobHandle currentJobHandle;
	public Vector3 nextRankGameObjectNormalPosition;
    
	public UILabel researchTimeTitle;
	public UILabel mGoldValue;
	private int gold;

	public class Parameter: UI.Dialog.DialogParameter
	{
		/// <summary>
		/// Passed to ResearchManager.GetTechLevel to find the level this dialog shows.
		/// </summary>
		public int techLevelInternalID;
	}

	public override void OnOpen(UIControler.UIParameter orgParam = null) 
	{
		// The cast uses as, so a parameter of any other type becomes null and the next line
		// throws; callers must pass a ResearchDetailDlg.Parameter.
		Parameter param = orgParam as Parameter;
		techLevel = ResearchManager.inst.GetTechLevel(param.techLevelInternalID);
		UpdateUI();
	}

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		
		//If the last building was destroyed, go back to the main lord
        List<CityManager.BuildingItem> universities =  CityManager.inst.GetBuildingsByType("university");
		// With no university left there is nothing to research in, so the dialog closes with a
		// toast and skips subscribing to events.
		if(universities.Count < 1)
		{
			UIManager.inst.CloseDlg();
			UIManager.inst.toast.Show(Utils.XLAT("vip_tip_build_university_description"), null, 4.0f);
			return;
		}
        UpdateUI();

        // These handlers are paired with removals in both OnHide and OnClose; removing a handler
        // that is not subscribed does nothing in C#, so both paths can run.
        DBManager.inst.DB_Research.onDataChanged += OnDataChange;
		CityManager.inst.onResourcesUpdated += OnResourcesUpdated;
		DBManager.inst.DB_Local_Benefit.onDataChanged += OnBenefitChange;
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		// Stops the timer and the per-second handler added by UpdateUI so they stop updating
		// widgets after the dialog closes.
		timerHUDUIItem.StopAllCoroutines();
		if (Oscillator.IsAvailable)
			Oscillator.Instance.secondEvent -= OnSecondHandler;

		DBManager.inst.DB_Research.onDataChanged -= OnDataChange;
		CityManager.inst.onResourcesUpdated -= OnResourcesUpdated;
		DBManager.inst.DB_Local_Benefit.onDataChanged -= OnBenefitChange;
	}

	public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
		timerHUDUIItem.StopAllCoroutines();
		if (Oscillator.IsAvailable)
			Oscillator.Instance.secondEvent -= OnSecondHandler;
		
		DBManager.inst.DB_Research.onDataChanged -= OnDataChange;
		CityManager.inst.onResourcesUpdated -= OnResourcesUpdated;
		DBManager.inst.DB_Local_Benefit.onDataChanged -= OnBenefitChange;
    }
	
	/************************************************************
		UI Action Event
	************************************************************/
	public void OnCloseBtnClicked()
	{
		UIManager.inst.CloseDlg();
	}
	public void OnBackBtnClicked()
	{
        UIManager.inst.BackToPreDlg();
	}
	
	/************************************************************
		Request Data
	************************************************************/
	public void OnBuyGoldBtnPressed()
	{
		Utils.ShowIAPStore();
	}
	
	/************************************************************
		Private function
	************************************************************/
	
	private void OnResourcesUpdated(long food, long wood, long silver, long ore, long gold)
	{
		UpdateResourceAndBtnStat(false);
	}
	
	/// <summary>
	/// Benefits can change BenefitCost, so costs are recomputed without resetting the scroll views.
	/// If the shortage popup is open, it is closed and reopened with the new gold figure:
	/// instBuildAmount if the last StartResearch was instant, otherwise gold.
	/// </summary>
	private void OnBenefitChange(string key)
	{
		UpdateResourceAndBtnStat(false);
		if(resPopUp!= null)
		{
			resPopUp.Close();
			int goldS = instBuildAmount;
			if(!instant)
			{
				goldS = gold;
			}
			resPopUp =UI.UIManager.inst.OpenPopup("BuildingResPopUp", new BuildingResPopUp.Parameter
			{
				lackItem = m_lackitem,
				lackRes = m_lackRes,
				requireRes = itemHT,
				action = ScriptLocalization.Get("research_notenoughresource_tip", true),
				gold = goldS,
				buyResourCallBack = SendRequest,
				title = ScriptLocalization.Get("research_build_notenoughresource", true),
				content = ScriptLocalization.Get("research_build_notenoughresource_description", true),
			});
		}
	}

	/// <summary>
	/// Only a change to the shown tech level refreshes the dialog; a change to any other research
	/// row sends the player back to the previous dialog.
	/// </summary>
	void OnDataChange(long itemID)
	{
		if(techLevel != null && techLevel.InternalID == (int)itemID)
		{
			if(techLevel.IsCompleted)
			{
				techLevel = ResearchManager.inst.NextTechLevelOfSameTech(techLevel);
			}

			if(techLevel != null)
			{
				// The timer and the per-second handler are removed before the refresh because
				// UpdateUI adds OnSecondHandler again; without this the handler would be
				// subscribed twice.
				timerHUDUIItem.StopAllCoroutines();
				if (Oscillator.IsAvailable)
					Oscillator.Instance.secondEvent -= OnSecondHandler;
				// Invoke looks the method up by name after 0.5 s, so renaming UpdateUI breaks this
				// without a compile error.
				Invoke("UpdateUI", 0.5f);
			}
			else
			{
				UIManager.inst.BackToPreDlg();
			}
		}
		else
		{
			UIManager.inst.BackToPreDlg();
		}
	}

	/// <summary>
	/// Percent uses P1, so 0.125 gives 12.5 % (the spacing depends on culture). Seconds appends s,
	/// so 30 gives 30s. Boolean gives True for any value above 0. Anything else is rounded to a
	/// whole number, so 2.6 gives 3.
	/// </summary>
	public string FormattedModifier(PropertyDefinition.FormatType format, float Modifier)
	{
		if (format == PropertyDefinition.FormatType.Percent)
		{
			return string.Format("{0:P1}", Modifier);
		}
		else if (format == PropertyDefinition.FormatType.Seconds)
		{
			return string.Format("{0}s", Modifier);
		}
		else if (format == PropertyDefinition.FormatType.Boolean)
		{
			return string.Format("{0}", Modifier > 0 ? true : false);
		}
		
		return string.Format("{0:0}", Modifier);
	}
	
	public void UpdateUI()
	{
		// Returns early when the object is inactive, for example when the delayed Invoke fires
		// after the dialog has been hidden.
		if(!gameObject.activeSelf)
			return;

		// A completed level is swapped for the next level of the same tech before anything is
		// drawn.
		if(techLevel.IsCompleted)
		{
			techLevel = ResearchManager.inst.NextTechLevelOfSameTech(techLevel);
		}
		
		if(techLevel == null)
		{
			UIManager.inst.CloseDlg();
			return;
		}

		mGoldValue.text = Utils.FormatThousands(GameEngine.Instance.PlayerData.hostPlayer.Currency.ToString());
		
		currentRankGameObject.SetActive(true);
		nextRankGameObject.SetActive(true);
		
        BuilderFactory.Instance.HandyBuild(researchIcon, techLevel.Tech.IconPath, null, true);
		
		// Only the first effect feeds the current and next bonus labels.
		if (techLevel.Effects.Count > 0)
		{
			currentBonus.text = FormattedModifier(techLevel.Effects[0].Property.Format, ResearchManager.inst.CurrentBonus(techLevel));
			nextRank.text = FormattedModifier(techLevel.Effects[0].Property.Format, ResearchManager.inst.NextRank(techLevel));
		}

		researchTimeTitle.text = Utils.XLAT("prop_research_time_percent_name");
		
		if (techLevel.Effects.Count > 0)
		{
			currentRankGameObject.SetActive( true );
		}
		else
		{
			currentRankGameObject.SetActive( false );
		}
		
		// These collections are shared with the shortage popup, so they are emptied before each
		// recalculation to avoid stale shortages.
		m_lackRes.Clear ();
		m_lackitem.Clear ();
		itemHT.Clear ();
		
		int buildQueueCount = CityManager.inst.GetBuildingsInFlux();
		
		Hashtable resource_table = new Hashtable();
		DB.CityData data = DBManager.inst.DB_City.GetByUid (PlayerData.inst.uid);
		long currentVal = 0;
		int needVal = 0;
		// Each cost is adjusted by BenefitCost before it is compared with the city stock. For
		// example, an adjusted food cost of 5000 against 3200 in stock records 1800 under the food
		// icon path. Dictionary.Add throws if Costs lists the same resource type twice.
		for (int i = 0; i < techLevel.Costs.Count; i++)
		{
			switch(techLevel.Costs[i].Key)
			{
			case DB.CityResourceInfo.ResourceType.FOOD:
				resource_table[ItemBag.ItemType.food] = techLevel.Costs[i].Value;
				string food_tex = "Texture/BuildingConstruction/food_icon";
				currentVal = data.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD);
				needVal = techLevel.BenefitCost(techLevel.Costs[i].Key, techLevel.Costs[i].Value);
				if(currentVal < needVal)
				{
					m_lackRes.Add(food_tex, Convert.ToInt32(needVal - currentVal));
				}
				break;
			case DB.CityResourceInfo.ResourceType.WOOD:
				resource_table[ItemBag.ItemType.wood] = techLevel.Costs[i].Value;
				string wood_tex = "Texture/BuildingConstruction/wood_icon";
				currentVal = data.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.WOOD);
				needVal = techLevel.BenefitCost(techLevel.Costs[i].Key, techLevel.Costs[i].Value);
				if(currentVal < needVal)
				{
					m_lackRes.Add(wood_tex, Convert.ToInt32(needVal - currentVal));
				}
				break;
			case DB.CityResourceInfo.ResourceType.ORE:
				resource_table[ItemBag.ItemType.ore] = techLevel.Costs[i].Value;
				string ore_tex = "Texture/BuildingConstruction/ore_icon";
				currentVal = data.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.ORE);
				needVal = techLevel.BenefitCost(techLevel.Costs[i].Key, techLevel.Costs[i].Value);
				if(currentVal < needVal)
				{
					m_lackRes.Add(ore_tex, Convert.ToInt32(needVal - currentVal));
				}
				break;
			case DB.CityResourceInfo.ResourceType.SILVER :
				resource_table[ItemBag.ItemType.silver] = techLevel.Costs[i].Value;
				string silver_tex = "Texture/BuildingConstruction/silver_icon";
				currentVal = data.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.SILVER);
				needVal = techLevel.BenefitCost(techLevel.Costs[i].Key, techLevel.Costs[i].Value);
				if(currentVal < needVal)
				{
					m_lackRes.Add(silver_tex, Convert.ToInt32(needVal - currentVal));
				}
				break;
			}
		}
	
		Hashtable table = new Hashtable ();
		table ["resources"] = resource_table;
		
		mCurrentGold.text = Utils.FormatThousands(PlayerData.inst.userData.currency.gold.ToString());

		//Establish requirements
        UpdateResourceAndBtnStat();
		
		//process timer
		if (techLevel.State == TechLevel.ResearchState.InProgress)
		{
			long jobId = ResearchManager.inst.GetJobId(techLevel);
			currentJobHandle = JobManager.Instance.GetJob(jobId);
			if (currentJobHandle != null)
			{
				double newLeftTime = currentJobHandle.LeftTime();
				double total = currentJobHandle.Duration();
				double freeSecs = 0;
				
				timerGameObject.SetActive(true);
				timerHUDUIItem.mJobID = jobId;
				timerHUDUIItem.mFreeTimeSecs = freeSecs;
				timerHUDUIItem.SetDetails("time_bar_researching", string.Empty, TimerType.TIMER_RESEARCH, newLeftTime, total, 1);
				timerHUDUIItem.OnUpdate(0);
				// Callers that refresh again (OnDataChange, ConFirmCallBack) remove this handler
				// first, so only one subscription exists at a time.
				Oscillator.Instance.secondEvent += OnSecondHandler;
			}
		}
		else
		{
			timerGameObject.SetActive(false);
		}
		
		mCancelBuildPopup.SetActive(false);
	}	
	//更新资源和按钮的状态
	private void UpdateResourceAndBtnStat(bool resetPosition = true)
	{
		// The table collects adjusted costs for positive costs only. A resource type listed twice
		// in Costs would throw on Add.
		Hashtable table = new Hashtable ();
		if (techLevel == null)
		{
			return;
		}

		for (int i = 0; i < techLevel.Costs.Count; i++)
		{
			switch(techLevel.Costs[i].Key)
			{
			case DB.CityResourceInfo.ResourceType.FOOD:
				if(techLevel.Costs[i].Value > 0)
				table.Add(ItemBag.ItemType.food, techLevel.BenefitCost(techLevel.Costs[i].Key, techLevel.Costs[i].Value));
				break;
			case DB.CityResourceInfo.ResourceType.WOOD:
				if(techLevel.Costs[i].Value > 0)
				table.Add(ItemBag.ItemType.wood, techLevel.BenefitCost(techLevel.Costs[i].Key, techLevel.Costs[i].Value));
				break;
			case DB.CityResourceInfo.ResourceType.SILVER:
				if(techLevel.Costs[i].Value > 0)
				table.Add(ItemBag.ItemType.silver, techLevel.BenefitCost(techLevel.Costs[i].Key, techLevel.Costs[i].Value));
				break;
			case DB.CityResourceInfo.ResourceType.ORE:
				if(techLevel.Costs[i].Value > 0)
				table.Add(ItemBag.ItemType.ore, techLevel.BenefitCost(techLevel.Costs[i].Key, techLevel.Costs[i].Value));
				break;
			}
		}

		// Gold is computed twice from the same table: with time included it gives the instant
		// cost, and with time removed it gives the resources-only cost. itemHT is then left
		// holding only resources and is handed to the shortage popup as requireRes.
		itemHT.Clear();
		itemHT.Add("time", techLevel.Time);
		itemHT.Add("resources", table);
		
		instBuildAmount = ItemBag.CalculateCost(itemHT);
		itemHT.Remove("time");
		gold = ItemBag.CalculateCost(itemHT);

		//Information dlg.
		
		int buildingTime = techLevel.Time;
		// Research time after benefits through the calc_research_time formula; the detail panel
		// shows both the raw and the final time.
		int fincalBuildTime = ConfigManager.inst.DB_BenefitCalc.GetFinalData(buildingTime, "calc_research_time");
		mBuildingInfoDlg.SetActive(true);
		ConstructionResearchDetailStats detailStats = mBuildingInfoDlg.GetComponent<ConstructionResearchDetailStats>();
		// The progress text counts completed levels, so level 3 of a tech with 10 steps shows
		// 2/10.
		detailStats.SetDetails(techLevel.Tech.Image, (techLevel.Level-1) + "/" + ResearchManager.inst.GetTechSteps(techLevel.Tech), buildingTime, fincalBuildTime, instBuildAmount, techLevel.Name, techLevel.Level, techLevel.ID, () => {
			mBuildingInfoDlg.SetActive(false);
			UIManager.inst.CloseDlg();
			return;
		});
		
		//Rewards and Requirements
		ArrayList buttons = new ArrayList();
		ArrayList rewards = new ArrayList();
		GameObject info  = null;
		bool isQueueFull = false;
		bool canInstBuild = true;
		int buildQueueCount = ResearchManager.inst.CurrentResearch == null ? 0 : 1;
		
		
		
		// Any running research adds a QUEUE requirement row and sets isQueueFull, which disables
		// the normal research button below.
		if(buildQueueCount >= ALLOWED_QUEUE)
		{
			info = detailStats.AddRequirement(ConstructionResearchDetailStats.Requirement.QUEUE, null, null, buildQueueCount, ALLOWED_QUEUE);
			buttons.Add(info);
			isQueueFull = true;
			detailStats.SetQueueFull();
		}
		
		for (int i = 0; i < techLevel.RequiredBuildings.Count; i++)
		{
			if(!BuildItemRequirement(techLevel.RequiredBuildings[i], buttons, detailStats))
			{
				canInstBuild = false;
			}
		}
		for (int i = 0; i < techLevel.RequiredTechs.Count; i++)
		{
			TechLevel prerequiredLevel = ResearchManager.inst.GetTechLevel (techLevel.RequiredTechs [i]);
			// Earlier levels of the same tech are skipped so that only other techs appear as
			// prerequisites.
			if (!ResearchManager.inst.IsTheSameTech (prerequiredLevel, techLevel)) {
				if(!BuildResearchrequirement(techLevel.RequiredTechs[i], buttons, detailStats))
				{
					canInstBuild = false;
				}
			}
		}
		DB.CityData	cityData = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);
		// Rows show the current stock, the adjusted cost and the raw cost; resources with a cost
		// of zero get no row.
		for (int i = 0; i < techLevel.Costs.Count; i++)
		{
			long currentResource = 0;
			switch(techLevel.Costs[i].Key)
			{
			case DB.CityResourceInfo.ResourceType.FOOD:
				if(techLevel.Costs[i].Value >0)
				{
					currentResource = cityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD);
					info = detailStats.AddRequirement(ConstructionResearchDetailStats.Requirement.FOOD, null, null, currentResource, techLevel.BenefitCost(techLevel.Costs[i].Key, techLevel.Costs[i].Value), techLevel.Costs[i].Value);
					buttons.Add(info);
				}
				break;
			case DB.CityResourceInfo.ResourceType.WOOD:
				if(techLevel.Costs[i].Value >0)
				{
					currentResource = cityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.WOOD);
					info = detailStats.AddRequirement(ConstructionResearchDetailStats.Requirement.WOOD, null, null, currentResource, techLevel.BenefitCost(techLevel.Costs[i].Key, techLevel.Costs[i].Value), techLevel.Costs[i].Value);
					buttons.Add(info);
				}
				break;
			case DB.CityResourceInfo.ResourceType.SILVER:
				if(techLevel.Costs[i].Value >0)
				{
					currentResource = cityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.SILVER);
					info = detailStats.AddRequirement(ConstructionResearchDetailStats.Requirement.SILVER, null, null, currentResource, techLevel.BenefitCost(techLevel.Costs[i].Key, techLevel.Costs[i].Value), techLevel.Costs[i].Value);
					buttons.Add(info);
				}
				break;
			case DB.CityResourceInfo.ResourceType.ORE:
				if(techLevel.Costs[i].Value >0)
				{
					currentResource = cityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.ORE);
					info = detailStats.AddRequirement(ConstructionResearchDetailStats.Requirement.ORE, null, null, currentResource, techLevel.BenefitCost(techLevel.Costs[i].Key, techLevel.Costs[i].Value), techLevel.Costs[i].Value);
					buttons.Add(info);
				}
				break;
			}
		}
		int powerAdded = ResearchManager.inst.GetPowerAdded(techLevel);
		info = detailStats.AddRewards(ConstructionResearchDetailStats.Rewards.POWER, null, null, techLevel.Power.ToString());
		rewards.Add(info);
		
		// The i < 1 bound limits the rewards to the first effect at most.
		for (int i = 0; i < 1 && i < techLevel.Effects.Count; i++)
		{
			Effect effect = techLevel.Effects[i];
			string description = null;
			// The scout tech uses a per-level localized description, so level 2 reads
			// research_troop_scout_2_description.
			if(techLevel.Tech.ID.Equals("research_troop_scout"))
			{
				description = Utils.XLAT(string.Format("research_troop_scout_{0}_description", techLevel.Level.ToString()));
			}
			else
			{
				description = effect.FormattedModifier;
			}
			info = detailStats.AddRewards(ConstructionResearchDetailStats.Rewards.DEFAULT, null, effect.Property.InternalID.ToString(), description);
			rewards.Add(info);
		}
	
		//Determine enabled buttons
		//设置一些按钮
		detailStats.mBuildBtn.isEnabled = techLevel.PlayerHasReqBuildingLevel && techLevel.PlayerHasReqTechLevels && !isQueueFull;
		detailStats.mInstBuidBtn.isEnabled =  techLevel.State != TechLevel.ResearchState.InProgress && techLevel.PlayerHasReqBuildingLevel && techLevel.PlayerHasReqTechLevels;
		if(techLevel.State == TechLevel.ResearchState.InProgress)
			detailStats.mBuildBtn.isEnabled = false;
		// Event-driven refreshes pass false so the player's scroll position is kept.
		if (resetPosition)
		{
			requireScrollView.ResetPosition();
			rewardScrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Compares the highest built level of the required building type with the required level, adds
	/// a row either way, and returns whether the requirement is met. An image path X becomes
	/// Prefab/UI/BuildingPrefab/ui_X_l1.
	/// </summary>
	private bool BuildItemRequirement(int internaoId, ArrayList buttons, ConstructionResearchDetailStats detailStats)
	{
		bool isFinish = true;
		BuildingInfo data = ConfigManager.inst.DB_Building.GetData(internaoId);
		int level = CityManager.inst.GetHighestBuildingLevelFor(data.Type);
		if(level < data.Building_Lvl)
		{
			isFinish = false;
		}
		string image = "Prefab/UI/BuildingPrefab/ui_"+ data.Building_ImagePath + "_l1";
		GameObject info = detailStats.AddRequirement(ConstructionResearchDetailStats.Requirement.BUILDING, image,Utils.XLAT(data.Building_LOC_ID), level, data.Building_Lvl);
		buttons.Add(info);
		return isFinish;
	}
	
	/// <summary>
	/// Met when the player's current rank in that tech reaches the required level. For example,
	/// rank 2 against a required level 3 returns false, but the row is added in either case.
	/// </summary>
	private bool BuildResearchrequirement(int internalID, ArrayList buttons, ConstructionResearchDetailStats detailStats)
	{
		TechLevel prevTechLevel = ResearchManager.inst.GetTechLevel(internalID);
		string image = prevTechLevel.Tech.IconPath;
		int rank = ResearchManager.inst.Rank(prevTechLevel.Tech);
		
		GameObject info = detailStats.AddRequirement(ConstructionResearchDetailStats.Requirement.TECH, image, prevTechLevel.Name, rank, prevTechLevel.Level);
		buttons.Add(info);
		return rank >= prevTechLevel.Level;
	}
	
	/// <summary>
	/// Each tick advances the timer and recomputes the speed-up gold from the remaining time, so
	/// the label drops as the time runs out.
	/// </summary>
	private void OnSecondHandler(int timeStamp)
	{
		timerHUDUIItem.OnUpdate(timeStamp);
		if(techLevel != null)
		{
            long jobId = ResearchManager.inst.GetJobId(techLevel);

			Hashtable table = new Hashtable();
			JobHandle job = JobManager.Instance.GetJob (jobId);
			int time = job.LeftTime ();
			table.Add("time", time);

			int goldCost = ItemBag.CalculateCost(table);
			speedUpGoldLabel.text = goldCost.ToString();
		}
	}
	
	/// <summary>
	/// The price shown is fixed at the moment of the press; ConFirmCallBack prices the remaining
	/// time again when the player confirms.
	/// </summary>
	public void OnTimerSpeedUpBtnPressed()
	{
		long jobId = ResearchManager.inst.GetJobId(techLevel);
		
        GoldConsumePopup.Parameter goldConsumeParam = new GoldConsumePopup.Parameter();
		Hashtable table = new Hashtable();
		JobHandle job = JobManager.Instance.GetJob (jobId);
		int hh = job.LeftTime ();
		int time = hh;
		table.Add("time", time);
		
		int num = ItemBag.CalculateCost(table);

        goldConsumeParam.confirmButtonClickEvent = ConFirmCallBack;
        goldConsumeParam.lefttime = time;
        goldConsumeParam.goldNum = num;
        goldConsumeParam.freetime = 0;
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("num", num.ToString());
        goldConsumeParam.description = ScriptLocalization.GetWithPara("confirm_gold_spend_cooldown_instant_desc", para, true);
        UIManager.inst.OpenPopup("GoldConsumePopup", goldConsumeParam);

    }
    /// <summary>
    /// Stops the per-second updates, prices the time left at confirmation, and sends the request
    /// only if time remains. On success UpdateUI runs, which subscribes the handler again if the
    /// job is still running.
    /// </summary>
    private void ConFirmCallBack()
    {
        if(Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= OnSecondHandler;
        
        
        long jobId = ResearchManager.inst.GetJobId(techLevel);

        JobHandle job = JobManager.Instance.GetJob(jobId);

        int timeB = job.LeftTime();//speed up time need

        Hashtable paraTable = new Hashtable();

        int freetime = 0;
        timeB -= freetime;
        if (timeB > 0)
        {
            paraTable.Add("time", timeB);

            int gold = ItemBag.CalculateCost(paraTable);
            Hashtable postData = new Hashtable();
            postData.Add("job_id", jobId);
            postData.Add("gold", gold);

            RequestManager.inst.SendRequest("City:speedUpByGold", postData, (bool arg1, object arg2) =>
            {
                if (arg1)
                {
                    UpdateUI();
                }
            }, true);
        }
    }
	
	//do cancel
	public void OnCancelTimerBtnPressed()
	{
		mCancelBuildPopup.SetActive(true);
		// The tech name and level fill the placeholders of the localized text, and the
		// resource-return line is appended after a newline with the NGUI color tag [ff0000].
		concelPanelContent.text = string.Format(Utils.XLAT("research_cancel_research_description") +"\n [ff0000]" + Utils.XLAT("half_resource_return"),techLevel.Name, techLevel.Level);
	}
	
	public void OnCancelYesPressed()
	{
		mCancelBuildPopup.SetActive(false); 			
		// The panel is hidden before the request; CancelResearchCallback then closes the dialog.
		CancelResearch();
	}
	public void OnCancelNoPressed()
	{
		mCancelBuildPopup.SetActive(false);
	}
	public void OnCancelClosePressed()
	{
		mCancelBuildPopup.SetActive(false);
	}
	
	public void OnBuildPressed()
	{
		// Normal start: instant stays false, so the request pays gold only when resources are
		// short.
		StartResearch(false);
	}
	
	public void OnInstBuildPressed()
	{
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("num", instBuildAmount.ToString());
        string descriptionStr = ScriptLocalization.GetWithPara("confirm_gold_spend_research_instant_desc", para, true);
        // Shows instBuildAmount for confirmation; StartResearch(true) runs only when the player
        // confirms.
        UIManager.inst.OpenPopup("GoldConsumePopup", new GoldConsumePopup.Parameter { confirmButtonClickEvent = () => { StartResearch(true); }, description = descriptionStr, goldNum = instBuildAmount });
	}
	
	
	
	public void OnBackBtnPressed()
	{
		// Hides this dialog and opens the research tree of the same tech, keeping its last scroll
		// position.
		gameObject.SetActive(false);
		UIManager.inst.OpenDlg("Research/ResearchTreeDlg", new ResearchTreeDlg.Parameter { tree = techLevel.Tech.tree, keepLastPositon = true }, true, true, true);
	}
	
	public void OnInfoBtnPressed()
	{
		var infoParam = new ResearchDetailInfoPopup.UIParam();
		infoParam.techLevel = techLevel;
		UIManager.inst.OpenPopup("ResearchDetailInfoPopup", infoParam);

	}

	/// <summary>
	/// Mode of the last StartResearch call; GetResearchParam, StartResearchCallback and
	/// OnBenefitChange read it later.
	/// </summary>
	private bool instant;
	Hashtable itemHT = new Hashtable();
	
	/// <summary>
	/// Shortage lists refilled by UpdateUI and handed to the shortage popup; keys are icon paths
	/// and values are missing amounts.
	/// </summary>
	Dictionary<string, int> m_lackitem = new Dictionary<string, int>(1);
	Dictionary<string, long> m_lackRes = new Dictionary<string, long>();
	
	/// <summary>
	/// Set only when a normal start lacks resources; while it is non-null, OnBenefitChange reopens
	/// the popup with updated numbers.
	/// </summary>
	private UI.Popup resPopUp = null;
	/// <summary>
	/// 开始研究
	/// </summary>
	/// <param name="instant">If set to <c>true</c> instant.</param>
	public void StartResearch(bool instant)
	{

		// Checks buildings first. When resources are short, an instant start pays instBuildAmount
		// outright, while a normal start opens a popup priced at gold whose buy callback is
		// SendRequest. When resources are sufficient, an instant start pays instBuildAmount and a
		// normal start pays 0.
		this.instant = instant;
		if(!techLevel.PlayerHasReqBuildingLevel )
		{
			string tip = ScriptLocalization.Get("research_require_level_tip", true);
			UIManager.inst.toast.Show(tip, null, 4.0f);
			return;
		}
		
		if(!techLevel.PlayerHasReqCosts)//if no building res meet 
		{
			if(instant)
			{
				SendRequest(instBuildAmount);
			}
			else
			{
				int goldS = instBuildAmount;
				if(!instant)
				{
					goldS = gold;
				}

				resPopUp =UI.UIManager.inst.OpenPopup("BuildingResPopUp", new BuildingResPopUp.Parameter
				{
					lackItem = m_lackitem,
					lackRes = m_lackRes,
					requireRes = itemHT,
					action = ScriptLocalization.Get("research_notenoughresource_tip", true),
					gold = goldS,
					buyResourCallBack = SendRequest,
					title = ScriptLocalization.Get("research_build_notenoughresource", true),
					content = ScriptLocalization.Get("research_build_notenoughresource_description", true),
				});
			}

		}
		else
		{
			SendRequest (instant ? instBuildAmount : 0);
		}
	}
	
	private void SendRequest(int gold = 0)
	{
		// Research in tree 5 is refused with error 2041010 when dragonKnightData is null.
		if (techLevel.Tech.tree == 5 && PlayerData.inst.dragonKnightData == null)
		{
			Utils.ShowException(2041010);
			return;
		}

		// The gold is checked on the client before sending; a gold value of 0 skips payment
		// entirely.
		if (PlayerData.inst.hostPlayer.Currency < gold)
		{
			Utils.ShowNotEnoughGoldTip();
			return;
		}

		Hashtable postData = GetResearchParam(gold);
		HubPort port = MessageHub.inst.GetPortByAction("Research:startResearch");
		port.SendRequest(postData, StartResearchCallback, true);
	}
	
	private Hashtable GetResearchParam(int gold = 0)
	{
		DB.CityData cityData = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);
		Hashtable postData = new Hashtable();
		
		postData.Add("uid", PlayerData.inst.uid);
		postData.Add("city_id", cityData.cityId);
		postData.Add("research_id", techLevel.InternalID);
		// Reads the instant field, so StartResearch must set it before any request is built.
		postData.Add("instant", instant);
		postData.Add("gold", gold);
		return postData;
	}
	
	private void CancelResearch()
	{
		DB.CityData cityData = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);
		Hashtable postData = new Hashtable();
		
		postData.Add("uid", PlayerData.inst.uid);
		postData.Add("city_id", cityData.cityId);		
		// Cancel needs only the player, city and research ids; no gold is involved.
		postData.Add("research_id", techLevel.InternalID);

		HubPort port = MessageHub.inst.GetPortByAction("Research:cancelResearch");
		port.SendRequest(postData, CancelResearchCallback, true);
	}
	
	private void StartResearchCallback(bool ret, object data)
	{
		// A failed start leaves the dialog as it is. An instant success keeps the dialog open and
		// refreshes it, possibly to the next level, while a normal start closes it.
		if(ret)
		{
			if(instant)
			{
				UpdateUI();
			}
			else
			{
				UIManager.inst.CloseDlg();
			}
		}
	}
	
	private void CancelResearchCallback(bool ret, object data)
	{
		// Closes the dialog whether or not the cancel request succeeded.
		UIManager.inst.CloseDlg();
	}
}
