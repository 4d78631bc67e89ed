/*
 * Shows the player's troops by class in a dialog. It builds two TroopsData snapshots, one from the
 * city's troops and one from total troops, and renders "city/all" labels, class percentage bars, a
 * trap capacity bar and a scrollable grid of per-unit detail slots. OnShow subscribes to city
 * troop changes and refreshes at once, and OnHide removes the handler, so refreshes happen only
 * while shown and only for the player's own city. Detail slots are cloned from a template on each
 * refresh and destroyed on the next one through detailBars. Class buttons scroll the detail panel
 * relative to panelZeroPoint, which OnTableReset sets after the table lays itself out.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
using UI;
using I2.Loc;

public class ParadeGroundDlg : Dialog
{
	/// <summary>
	/// Scroll reference point, set in OnTableReset and used by _SetPanelPosition as the origin that
	/// a bar's y is subtracted from.
	/// </summary>
	public float panelZeroPoint = 0.0f;
	[SerializeField]
	protected Panel panel = null;
	/// <summary>
	/// Filled from the city's troops, while allTroopsData is filled from total troops; RefreshData
	/// refreshes both together so each "city/all" pair comes from the same moment.
	/// </summary>
	protected TroopsData cityTroopsData = new TroopsData();
	protected TroopsData allTroopsData = new TroopsData();

	[System.Serializable]
	protected class Panel
	{
		/// <summary>
		/// These arrays are indexed by TroopType cast to int, and RefreshData loops over exactly 5
		/// entries, so their length must match the troop classes below TroopType.max.
		/// </summary>
		public ParadeGroundTroopsPercentProgress[] troopProgress = new ParadeGroundTroopsPercentProgress[5];
		public UILabel[] troopCount = new UILabel[5];
		public UILabel totalTroopsCount;
		public UILabel totakUpkeepCount;
		public UILabel marchSlot;
		public UILabel trapsCount;
		public UILabel injuredTroops;
		public GameObject[] slots;

		public ParadeGroundTroopsPercentProgress trapProgress;
		public UILabel trapCount;
		public UIScrollView detailScrollView;
		public UITable detailTable;
		public ParadeGroundDlgDetailSlot detailSlotOrg;
		public UIPanel detailScrolPanel;

		public Transform[] troopBars = new Transform[5];
		public Transform trapBar;

		public UIWidget[] troopContainer = new UIWidget[5];
		public UIWidget trapContainer;
	}

	/// <summary>
	/// Groups one CityTroopsInfo by troop class and adds capacity figures read from config and
	/// player state; FreshData recomputes everything in it.
	/// </summary>
	protected class TroopsData
	{
		public Dictionary<TroopType, TroopData> troops;
		public TroopData traps;
		public int allTroopsCount{ get; private set;}
		public int maxTroopsCount{ get; private set;}
		public int allUpkeepCount{ get; private set;}
		public int allMarchCount{ get; private set;}
		public int maxMarchCount{ get; private set;}
		public int allTrapsCount{ get; private set;}
		public int maxTrapsCount{ get; private set;}
		public int allInjuredTroopsCount{ get; private set;}
		public int maxInjuredTroopsCount{ get; private set;}
		public float maxTroopsPercent{ get; private set;}

		/// <summary>
		/// Creates an entry for every TroopType below max up front, so indexing by any class later
		/// never misses.
		/// </summary>
		public TroopsData()
		{
			troops = new Dictionary<TroopType, TroopData>();
			for (int i = 0; i < (int)TroopType.max; i++)
			{
				troops.Add((TroopType)i, new TroopData());
			}
			traps = new TroopData();
		}

		/// <summary>
		/// Clears every bucket, then routes each unit id. Ids with no statistics row are skipped,
		/// ids whose class id contains "class_trap" go to traps, and the rest go to their type's
		/// bucket if it exists. It then sums counts and upkeep and sets each class's share; for
		/// example 300 infantry and 100 cavalry give 0.75 and 0.25, so maxTroopsPercent is 0.75.
		/// With no troops, every share stays 0 so nothing divides by zero.
		/// </summary>
		public void FreshData(CityTroopsInfo cityTroopsInfo)
		{
			traps.Clear();
			for (int i = 0; i < (int)TroopType.max; i++)
			{
				troops[(TroopType)i].Clear();
			}
			foreach(var key in cityTroopsInfo.troops.Keys)
			{
				Unit_StatisticsInfo data = ConfigManager.inst.DB_Unit_Statistics.GetData(key);
				if(data != null)
				{
					if(data.Troop_Class_ID.Contains("class_trap"))
					{
						traps.ResetTroop(key, cityTroopsInfo.troops[key]);
					}
					else
					{
						TroopType type = data.GetUnitType();
						if(troops.ContainsKey(type))
						{
							troops[type].ResetTroop(key, cityTroopsInfo.troops[key]);
						}
					}
				}
			}

			allTroopsCount = 0;
			allUpkeepCount = 0;
			for (int i = 0; i < (int)TroopType.max; i++)
			{
				allTroopsCount += troops[(TroopType)i].troopCount;
				allUpkeepCount += troops[(TroopType)i].upkeepCount;
			}
			// March capacity is the local benefit total passed through the benefit calculator with
			// an empty calc key.
			maxTroopsCount = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData(DBManager.inst.DB_Local_Benefit.Get("prop_march_capacity_value").total, string.Empty);

			maxTroopsPercent = 0f;
			for (int i = 0; i < (int)TroopType.max; i++)
			{
				float percent = allTroopsCount != 0 ? (float)troops[(TroopType)i].troopCount / allTroopsCount : 0f;
				troops[(TroopType)i].troopPercent = percent;
				if (percent > maxTroopsPercent) maxTroopsPercent = percent;
			}

			// The march figures do not depend on the snapshot's input: owned marches against the
			// city's march slots.
			allMarchCount = DBManager.inst.DB_March.marchOwner.Count;
			maxMarchCount = PlayerData.inst.playerCityData.marchSlot;

			allTrapsCount = traps.troopCount;
			// Trap capacity uses the fortress building row at the highest fortress level, or level
			// 0 when the lookup returns a negative level, and then applies the calc_trap_capacity
			// rule.
			maxTrapsCount = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData((int)ConfigManager.inst.DB_Building.GetData("fortress_" + (CityManager.inst.GetHighestBuildingLevelFor("fortress") < 0 ? 0 : CityManager.inst.GetHighestBuildingLevelFor("fortress"))).Benefit_Value_1, "calc_trap_capacity");
			allInjuredTroopsCount = (int)PlayerData.inst.playerCityData.hospitalTroops.totalTroopsCount;
			var hospitalLevel = PlayerData.inst.CityData.GetHighestBuildingLevelFor("hospital");
			// Healing capacity starts from the base benefit total and is then passed through
			// calc_healing_capacity.
			maxInjuredTroopsCount = (int)DBManager.inst.DB_Local_Benefit.Get("prop_healing_capacity_base_value").total;
			maxInjuredTroopsCount = ConfigManager.inst.DB_BenefitCalc.GetFinalData(maxInjuredTroopsCount, "calc_healing_capacity");

#region AllianceHospital
            var hospitalInTroops = DBManager.inst.DB_AllianceHospital.GetMyHospitalData();
            var allHospitalInfo = ConfigManager.inst.DB_AllianceBuildings.AllianceHospitalInfo;
            // The alliance hospital adds its injured troops and its Param1 capacity only once its
            // state is COMPLETE.
            if (hospitalInTroops != null && hospitalInTroops.CurrentState == AllianceHospitalData.State.COMPLETE)
            {
                allInjuredTroopsCount += (int)hospitalInTroops.GetMyInjuredTroopCount();
                maxInjuredTroopsCount += (int)allHospitalInfo.Param1;
            }
#endregion
		}

	}

	/// <summary>
	/// One class bucket: entries keyed by unit id plus running troopCount and upkeepCount totals,
	/// which ResetTroop keeps in step with the entries.
	/// </summary>
	protected class TroopData
	{
		public float troopPercent = 0;
		public int upkeepCount = 0;
		public int troopCount = 0;
		public Dictionary<string, InTroopData> troops = new Dictionary<string, InTroopData>();

		public class InTroopData
		{
			public readonly string id;
			public readonly Unit_StatisticsInfo unitInfo;
			private int _count = 0;
			/// <summary>
			/// The setter recomputes upkeep as the unit's Upkeep times count, truncated to int; for
			/// example an upkeep of 0.5 with 3 units gives 1. It reads unitInfo, so entries need a
			/// statistics row.
			/// </summary>
			public int count
			{
				get
				{
					return _count;
				}
				set
				{
					_count = value;
					upkeep = (int)(unitInfo.Upkeep * _count);
				}
			}
			public int upkeep{ get; private set;}

			public InTroopData(string inID)
			{
				id = inID;
				unitInfo= ConfigManager.inst.DB_Unit_Statistics.GetData(id);
			}
		}

		/// <summary>
		/// For a known id, the old count and upkeep are taken out of the totals before the new
		/// count is set and added back, so a call replaces the value instead of adding to it; 50
		/// changed to 80 raises troopCount by 30. An unknown id gets a fresh entry whose values are
		/// added to the totals.
		/// </summary>
		public void ResetTroop(string troopID, int inTroopCount)
		{
			if (troops.ContainsKey(troopID))
			{
				troopCount -= troops[troopID].count;
				upkeepCount -= troops[troopID].upkeep;
				troops[troopID].count = inTroopCount;
				troopCount += troops[troopID].count;
				upkeepCount += troops[troopID].upkeep;
			}
			else
			{
				troops.Add(troopID, new InTroopData(troopID));
				troops[troopID].count = inTroopCount;
				troopCount += troops[troopID].count;
				upkeepCount += troops[troopID].upkeep;
			}
			
			troops[troopID].count = inTroopCount;
		}

		/// <summary>
		/// FreshData calls this before rebuilding, so repeated refreshes start from zero instead of
		/// piling up.
		/// </summary>
		public void Clear()
		{
			this.troops.Clear();
			this.troopPercent = 0f;
			this.upkeepCount = this.troopCount = 0;
		}
	}

	[HideInInspector]
	public Vector3 panelTrans = Vector3.zero;
	public override void OnOpen(UIControler.UIParameter orgParam = null)
	{
		base.OnOpen(orgParam);
	}

	public override void OnShow(UIControler.UIParameter orgParam = null)
    {
		base.OnShow(orgParam);

		// Paired with the removal in OnHide. RefreshData runs right away so the display is current
		// without waiting for a change event.
		DBManager.inst.DB_City.onCityTroopChanged += OnDataChanged;
		RefreshData();
		// Slots are greyed only here, once per show.
		CheckSlot();
	}

	public override void OnHide(UIControler.UIParameter orgParam = null)
	{
		base.OnHide(orgParam);
		DBManager.inst.DB_City.onCityTroopChanged -= OnDataChanged;
	}

	/// <summary>
	/// Change events for any other city are ignored.
	/// </summary>
	public void OnDataChanged(long cityId)
	{
		if(cityId == PlayerData.inst.cityId)
		{
			RefreshData();
		}
	}

	public void OnEnable()
	{
	}

	/// <summary>
	/// Slot buttons pass 1-based indices to OnSlotClick.
	/// </summary>
	public void OnSlot1Click()
	{
		OnSlotClick(1);
	}

	public void OnSlot2Click()
	{
		OnSlotClick(2);
	}

	public void OnSlot3Click()
	{
		OnSlotClick(3);
	}

	/// <summary>
	/// Compares the 1-based index with the number of unlocked saved-march slots. A higher index
	/// shows an unlock help box whose description fills params 0 to 2 with three localized
	/// conditions; otherwise MarchResetDlg opens for that army index. With 2 unlocked slots, slot 3
	/// shows the box.
	/// </summary>
	public void OnSlotClick(int index)
	{
		int marchSlot = PlayerData.inst.playerCityData.GetSetMarchSlot();
		if(marchSlot < index)
		{
			var para1 = ScriptLocalization.Get ("march_save_army_unlock_condition_1", true);
			var key = "help_march_save_army_unlock_description";
			Dictionary<string, string> para = new Dictionary<string, string>();
			para.Add("0", "\n" + para1 + "\n");
			para.Add("1", ScriptLocalization.Get ("march_save_army_unlock_condition_2", true) + "\n");
			para.Add("2", ScriptLocalization.Get ("march_save_army_unlock_condition_3", true) + "\n");
			string description = ScriptLocalization.GetWithPara(key, para, true);
			string okText = ScriptLocalization.Get("exception_button", true);
			string title = ScriptLocalization.Get ("help_march_save_army_unlock_title", true);
			UIManager.inst.ShowConfirmationBox(title, description, okText, string.Empty,  ChooseConfirmationBox.ButtonState.OK_CENTER);
			return;
		}
		MarchResetDlg.Parameter param = new MarchResetDlg.Parameter();
		param.armyIndex = index;
		UIManager.inst.OpenDlg("MarchResetDlg", param);
	}

	//save march army
	private void CheckSlot()
	{
		// Slots are 0-based here, so with 2 unlocked, slots[2] and later are greyed, matching the
		// 1-based check in OnSlotClick.
		int marchSlot = PlayerData.inst.playerCityData.GetSetMarchSlot();
		for(int i = 0; i < panel.slots.Length; i ++)
		{
			if(i >= marchSlot)
			{
				GreyUtility.Grey(panel.slots[i]);
			}
		}
	}

	/// <summary>
	/// Rebuilds both snapshots and writes the header labels, each as a city value over a total or
	/// capacity. It then sets class percentages from city troops only and rebuilds the detail
	/// slots.
	/// </summary>
	public void RefreshData()
	{
		CityData cityData = PlayerData.inst.playerCityData;
		cityTroopsData.FreshData(cityData.cityTroops);
		allTroopsData.FreshData(cityData.totalTroops);

		//top info
		panel.totalTroopsCount.text = string.Format("{0}/{1}", Utils.ConvertNumberToNormalString(cityTroopsData.allTroopsCount), Utils.ConvertNumberToNormalString(allTroopsData.allTroopsCount));
		// Upkeep comes straight from totalTroops.totalUpkeep rather than from the summed TroopData
		// upkeep, and is shown per hour.
		panel.totakUpkeepCount.text = string.Format("{0}/H", Utils.FormatShortThousands((int)cityData.totalTroops.totalUpkeep));
		panel.marchSlot.text = string.Format("{0}/{1}", Utils.FormatShortThousands(cityTroopsData.allMarchCount), Utils.FormatShortThousands(cityTroopsData.maxMarchCount));
		panel.trapsCount.text = string.Format("{0}/{1}", Utils.FormatShortThousands(cityTroopsData.allTrapsCount), Utils.FormatShortThousands(cityTroopsData.maxTrapsCount));
		panel.injuredTroops.text = string.Format("{0}/{1}", Utils.FormatShortThousands(cityTroopsData.allInjuredTroopsCount), Utils.FormatShortThousands(cityTroopsData.maxInjuredTroopsCount));
		//percent troops
		float[] percents = new float[5];
		int[] count = new int[5];
		for (int i = 0; i < 5; i++)
		{
			percents[i] = 0f;
			count[i] = 0;
		}
		Unit_StatisticsInfo unitStatisticsData;
		TroopType type = TroopType.invalid;

		// Counts each class from city troops only. Unknown ids and traps are skipped, and types
		// outside 0 to 4 are dropped by the length check.
		foreach(var key in cityData.cityTroops.troops.Keys)
		{
			unitStatisticsData = ConfigManager.inst.DB_Unit_Statistics.GetData(key);
			if(unitStatisticsData == null)
			{
				continue;
			}

			if(unitStatisticsData.Troop_Class_ID.Contains("class_trap"))
			{
				continue;
			}
			type = unitStatisticsData.GetUnitType();
			if ((int)type < count.Length)
			{
				count[(int)type] += cityData.cityTroops.troops[key];	
			}
		}
		int totalcount = 0;
		int maxCount = 0;
		for (int i = 0; i < count.Length; i++)
		{
			if (count[i] > maxCount) maxCount = count[i];
			totalcount += count[i];
		}
	
		// The largest class takes the rounding remainder. Ties go to infantry, then cavalry, then
		// ranged, then artyfar, then artyclose.
		TroopType maxTroopType = TroopType.invalid;
		if (count[0] == maxCount) maxTroopType = TroopType.class_infantry;
		else if(count[2] == maxCount) maxTroopType = TroopType.class_cavalry;
		else if(count[1] == maxCount) maxTroopType = TroopType.class_ranged;
		else if(count[4] == maxCount) maxTroopType = TroopType.class_artyfar;
		else if(count[3] == maxCount) maxTroopType = TroopType.class_artyclose;

		// Every class except the largest is rounded to two decimals, and the largest gets 1 minus
		// the others, so the bars add up to exactly 1. With three classes of 1 troop each, two get
		// 0.33 and the largest gets 0.34.
		if (maxCount != 0 && maxTroopType != TroopType.invalid)
		{
			for (int i = 0; i < 5; i++)
			{
				if (i != (int)maxTroopType)
				{
					percents[i] = (int)(100f * count[i] / totalcount + 0.5f) / 100f;
				}
			}
			float max = 1f;
			for (int i = 0; i < 5; i++)
			{
				max -= percents[i];
			}
			percents[(int)maxTroopType] = max;
			// Bars are scaled against the largest share, so the biggest class fills its bar.
			float maxMaxPercent = 0f;
			for (int i = 0; i < 5; i++)
			{
				if (percents[i] > maxMaxPercent) maxMaxPercent = percents[i];
			}
			for (int i = 0; i < 5; i++)
			{
				panel.troopProgress[i].Setup(maxMaxPercent, percents[i], false);
				panel.troopCount[i].text = string.Format("{0}/{1}", Utils.FormatShortThousands(cityTroopsData.troops[(TroopType)i].troopCount), Utils.FormatShortThousands(allTroopsData.troops[(TroopType)i].troopCount));
			}
		}
		else
		{
			// With no city troops every bar is empty, but the labels still show city/all counts.
			for (int i = 0; i < 5; i++)
			{
				panel.troopProgress[i].Setup(0f, 0f, false);
				panel.troopCount[i].text = string.Format("{0}/{1}", Utils.FormatShortThousands(cityTroopsData.troops[(TroopType)i].troopCount), Utils.FormatShortThousands(allTroopsData.troops[(TroopType)i].troopCount));
			}
		}

		// The trap bar fills with traps over capacity on a fixed scale of 1; zero capacity gives 0
		// instead of dividing.
		panel.trapProgress.Setup( 1,cityTroopsData.maxTrapsCount != 0 ? (float)cityTroopsData.allTrapsCount / cityTroopsData.maxTrapsCount : 0,true);
		panel.trapCount.text = Utils.FormatShortThousands(cityTroopsData.allTrapsCount);
		#region new detail
		// Unity destroys objects only at the end of the frame, so the previous slots are detached
		// and deactivated first to keep them out of this refresh's layout.
		for(int i = 0; i < detailBars.Count; i++)
		{
			detailBars[i].transform.parent = null;
			detailBars[i].SetActive(false);
			GameObject.Destroy(detailBars[i]);
		}
		detailBars.Clear();

		// A class container is shown only when the total-troops snapshot has units of that class;
		// city counts are looked up per unit id inside it.
		for(int i = 0; i < (int)TroopType.max; i++)
		{
			if(allTroopsData.troops[(TroopType)i].troops.Count == 0)
			{
				panel.troopContainer[i].gameObject.SetActive(false);
			}
			else
			{
				panel.troopContainer[i].gameObject.SetActive(true);
				// Two slots per 200-high row, so 3 unit ids give (2/2)*200+200 = 400, which is two
				// rows.
				panel.troopContainer[i].height = ((allTroopsData.troops[(TroopType)i].troops.Count - 1) / 2) * 200 + 200;
				List<TroopData.InTroopData> sortedTroops = new List<TroopData.InTroopData>();
				foreach(var item in allTroopsData.troops[(TroopType)i].troops.Values)
				{
					sortedTroops.Add(item);
				}
				// Highest Troop_Tier first.
				sortedTroops.Sort((TroopData.InTroopData l1, TroopData.InTroopData l2) => l2.unitInfo.Troop_Tier.CompareTo(l1.unitInfo.Troop_Tier));
				for(int j = 0; j < sortedTroops.Count; j++)
				{
					GameObject container = panel.troopContainer[i].gameObject;
					GameObject slot = NGUITools.AddChild(container, panel.detailSlotOrg.gameObject);
					slot.name = i + "_" + j + "_slot";
					slot.SetActive(true);
					// Even j goes left at -350 and odd j goes right at +350; each row, j/2, steps
					// 200 down from -100.
					slot.transform.localPosition = new Vector3((j % 2 == 0 ? - 350 : 350), -100 - (j / 2) * 200, 0);
					detailBars.Add(slot);
					ParadeGroundDlgDetailSlot bar = slot.GetComponent<ParadeGroundDlgDetailSlot>();
					// Both counts stay 0 when the id or its entry is missing from that snapshot.
					int city = 0;
					int all = 0;
					if(cityTroopsData != null && cityTroopsData.troops.ContainsKey((TroopType)i) && cityTroopsData.troops[(TroopType)i] != null && cityTroopsData.troops[(TroopType)i].troops != null && cityTroopsData.troops[(TroopType)i].troops.ContainsKey(sortedTroops[j].id))
					{
						if(cityTroopsData.troops[(TroopType)i].troops[sortedTroops[j].id] != null)
						{
							city = cityTroopsData.troops[(TroopType)i].troops[sortedTroops[j].id].count;
						}
					}
					if(allTroopsData != null && allTroopsData.troops.ContainsKey((TroopType)i) && allTroopsData.troops[(TroopType)i] != null && allTroopsData.troops[(TroopType)i].troops != null && allTroopsData.troops[(TroopType)i].troops.ContainsKey(sortedTroops[j].id))
					{
						if(allTroopsData.troops[(TroopType)i].troops[sortedTroops[j].id] != null)
						{
							all = allTroopsData.troops[(TroopType)i].troops[sortedTroops[j].id].count;
						}
					}
					bar.SetupTroop(sortedTroops[j].id, city, all);
				}
			}
		}

		// Traps come from the city snapshot only and show a single count.
		if(cityTroopsData.traps.troops.Count == 0)
		{
			panel.trapContainer.gameObject.SetActive(false);
		}
		else
		{
			panel.trapContainer.gameObject.SetActive(true);
			panel.trapContainer.height = ((cityTroopsData.traps.troops.Count - 1) / 2) * 200 + 200;
		}

		List<TroopData.InTroopData> trapsList = new List<TroopData.InTroopData>();
		foreach(var item in cityTroopsData.traps.troops.Values)
		{
			trapsList.Add(item);
		}
		trapsList.Sort((TroopData.InTroopData l1, TroopData.InTroopData l2) => l2.unitInfo.Troop_Tier.CompareTo(l1.unitInfo.Troop_Tier));
		for(int i = 0; i < trapsList.Count; i++)
		{
			GameObject container = panel.trapContainer.gameObject;
			GameObject slot = NGUITools.AddChild(container, panel.detailSlotOrg.gameObject);
			slot.name = 6 + "_" + i + "_slot";
			slot.SetActive(true);
			slot.transform.localPosition = new Vector3((i % 2 == 0 ? - 350 : 350), -100 - (i / 2) * 200, 0);
			detailBars.Add(slot);
			ParadeGroundDlgDetailSlot bar = slot.GetComponent<ParadeGroundDlgDetailSlot>();
			bar.SetupTrap(trapsList[i].id, cityTroopsData.traps.troops[trapsList[i].id].count);
		}
		// Reposition lays out the table and its onReposition callback updates panelZeroPoint; the
		// scroll view then returns to its start.
		panel.detailTable.Reposition();
		panel.detailTable.onReposition += OnTableReset;
		panel.detailScrollView.ResetPosition();
		#endregion
	}

	#region button
	public void OnBackButtonClick()
	{
		UIManager.inst.BackToPreDlg();
	}

	/// <summary>
	/// The reference for jumps is the first troop bar's y plus the scroll view's own y.
	/// </summary>
	public void OnTableReset()
	{
		panelZeroPoint = panel.troopBars[0].localPosition.y + panel.detailScrollView.gameObject.transform.localPosition.y;
	}

	public void OnInfantryButtonClick()
	{
		OnTroopsClick((int)TroopType.class_infantry);
	}

	public void OnRangedButtonClick()
	{
		OnTroopsClick((int)TroopType.class_ranged);
	}

	public void OnCavalryButtonClick()
	{
		OnTroopsClick((int)TroopType.class_cavalry);
	}

	public void OnArtyCloseButtonClick()
	{
		OnTroopsClick((int)TroopType.class_artyclose);
	}

	public void OnArtyFarButtonClick()
	{
		OnTroopsClick((int)TroopType.class_artyfar);
	}

	/// <summary>
	/// troopType indexes troopBars; the class buttons pass TroopType values cast to int.
	/// </summary>
	public void OnTroopsClick(int troopType)
	{
		_SetPanelPosition(panel.troopBars[troopType].localPosition.y);
	}

	public void OnTrapClick()
	{
		_SetPanelPosition(panel.trapBar.localPosition.y);
	}
	#endregion
	/// <summary>
	/// Slots created by the latest RefreshData, destroyed at the start of the next one.
	/// </summary>
	private List<GameObject> detailBars = new List<GameObject>();
	/// <summary>
	/// Keeps the scroll view's x and targets y = panelZeroPoint minus the bar's y, then springs the
	/// panel there at strength 13; a zero point of 100 and a bar at -600 give a target of 700.
	/// </summary>
	private void _SetPanelPosition(float endPosition)
	{
		panelTrans.x = panel.detailScrollView.gameObject.transform.localPosition.x;
		panelTrans.y = panelZeroPoint - endPosition;
		SpringPanel.Begin(panel.detailScrolPanel.gameObject, panelTrans, 13);
	}
}
