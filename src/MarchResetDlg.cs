/*
 * Edits one saved troop formation, chosen by army index: each unit type gets a TroopSlider for its
 * count, an optional dragon changes the capacity, and Save posts every formation to the server.
 * OnOpen reads the index and the dragon flag. OnShow subscribes to the dragon slider, runs
 * FreshPanel, then runs SetData to load the saved counts into the sliders. The troops dictionary
 * keeps each unit id's chosen count across slider rebuilds and is cleared on hide. Every slider
 * change goes through OnTroopCountChanged, which trims the total to maxTroopCount and refreshes
 * the remaining-capacity targets, the totals and the save button.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using DB;

public class MarchResetDlg : UI.Dialog
{

	/// <summary>
	/// Per-unit count that survives InitTroopList rebuilds, keyed by unit id in troops.
	/// </summary>
	public class TroopData
	{
		public string troopId;
		public int troopCount;
	}

	public class Parameter : UI.Dialog.DialogParameter
	{
		/// <summary>
		/// 编组信息
		/// </summary>
		public int armyIndex = 1;
	}

	private int _armyIndex = 1;

	public UILabel label;

	public UILabel troopsCount;
	public UILabel troopLoads;
	public UILabel troopPower;

	public UIButton button;
	public TroopSlider troopItem;
	public UIScrollView view;

	public DragonSlider dragonSlider;

	public UILabel noTroosText;
	public UIGrid listParent;

	/// <summary>
	/// Keyed by unit id. FreshTroopList reads counts from here, so every listed id needs an entry.
	/// </summary>
	public Dictionary<string, TroopData> troops = new Dictionary<string, TroopData>();


	/// <summary>
	/// Formation capacity in troops, recomputed by CalcTroopLimitCount from the base benefit and
	/// the dragon flag.
	/// </summary>
	private int maxTroopCount;

	private bool isInited = false;
	private bool isDragonIn = false;
	/// <summary>
	/// Sliders in the same sorted order FreshTroopList uses, so index i in both refers to the same
	/// unit.
	/// </summary>
	public List<TroopSlider> list = new List<TroopSlider>();

	/// <summary>
	/// Divisor for the load label; at 1 the load is shown unscaled.
	/// </summary>
	private int resourceSize
	{
		get
		{
			return 1;
		}
	}

	public override void OnOpen(UI.UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);

		Parameter parameter = orgParam as Parameter;
		// orgParam must be a Parameter, because the cast result is dereferenced without a null
		// check.
		this._armyIndex = parameter.armyIndex;

		string locTitle = "march_save_army_num_title";
		System.Collections.Generic.Dictionary<string, string> titleParameter = new System.Collections.Generic.Dictionary<string, string>();
		titleParameter.Add("0", _armyIndex.ToString());

		// Seeds isDragonIn from the saved formation, so the first capacity calculation in OnShow
		// uses the saved dragon choice. With no saved data, the previous value stays.
		var data = PlayerData.inst.CityData.MyCityData.GetMarchSetData(_armyIndex);
		if (data != null)
		{
			this.isDragonIn = data.isDragonIn;
		}
		this.label.text = I2.Loc.ScriptLocalization.GetWithPara(locTitle, titleParameter, true);
	}

	public override void OnShow(UI.UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);

		dragonSlider.onDragonSelectedChanged += OnDragonSelectedChanged;

		// FreshPanel builds the sliders first, so SetData has a list to write the saved counts
		// into.
		FreshPanel();

		SetData(this._armyIndex);
	}

	public void FreshPanel()
	{
		// isInited starts false and is not set in this class, so each FreshPanel call rebuilds the
		// slider list.
		if (!isInited)
		{
			InitTroopList();
		}

		FreshDragonData();
		CalcTroopLimitCount();
		FreshLeftTroopCount();
		FreshTroopList();
		FreshTroopData();
		FreshButtons();
		FreshTroopData();
	}

	public override void OnHide(UI.UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);

		dragonSlider.onDragonSelectedChanged -= OnDragonSelectedChanged;

		troops.Clear();
	}

	// Init Troops
	public void InitTroopList()
	{
		// Before the old sliders are destroyed, their counts are copied into troops so the rebuilt
		// sliders can restore them.
		if (list.Count > 0)
		{
			for (int i = 0; i < list.Count; ++i)
			{
				string key = list[i].troopInfo.ID;
				if (troops.ContainsKey(key))
				{
					troops[key].troopCount = list[i].troopCount;
				}

				list[i].onValueChange -= OnTroopCountChanged;

				UnityEngine.Object.Destroy(list[i].gameObject);
			}

			list.Clear();
		}

		// calc troops
		var tmpTotalTroop = PlayerData.inst.playerCityData.totalTroops;


		// A null troop table leaves the list empty and skips the no-troops label update.
		if (tmpTotalTroop.troops == null)
		{
			return;
		}

		var troopInfoList = new List<Unit_StatisticsInfo>();

		var iter = tmpTotalTroop.troops.Keys.GetEnumerator();
		while (iter.MoveNext())
		{
			var info = ConfigManager.inst.DB_Unit_Statistics.GetData(iter.Current);


			// Traps are excluded, and only units with config data become sliders.
			if (info != null && info.Type != "trap")
			{
				troopInfoList.Add(info);
			}
		}

		// Sorts by higher tier first, then by ascending Priority within a tier. FreshTroopList
		// sorts the same way, so indices line up. Example: (tier 3, priority 2), (1, 1), (3, 1)
		// sort to (3, 1), (3, 2), (1, 1).
		troopInfoList.Sort((Unit_StatisticsInfo a, Unit_StatisticsInfo b) =>
		{
			if (a.Troop_Tier == b.Troop_Tier)
			{
				return a.Priority.CompareTo(b.Priority);
			}
			else
			{
				return b.Troop_Tier.CompareTo(a.Troop_Tier);
			}
		});

		for (int i = 0; i < troopInfoList.Count; ++i)
		{

			GameObject go = NGUITools.AddChild(listParent.gameObject, troopItem.gameObject);
			go.name = "troop_" + (100 + i);
			go.transform.localPosition = new Vector3(0, -250 * (i + 1), 0);

			if (!troops.ContainsKey(troopInfoList[i].ID))
			{
				troops.Add(troopInfoList[i].ID, new TroopData() { troopId = troopInfoList[i].ID });
			}

			TroopSlider troopSlider = go.GetComponent<TroopSlider>();
			troopSlider.onValueChange += OnTroopCountChanged;

			list.Add(troopSlider);

			// Rows start hidden; FreshTroopList shows those with a positive owned count.
			go.SetActive(false);
		}

		noTroosText.gameObject.SetActive(list.Count == 0);

		CalcTroopLimitCount();
		FreshTroopList();
	}

	private void SetData(int index)
	{
		// Saved counts replace slider counts only for unit ids present in the formation; other
		// sliders keep their current counts. The saved dragon flag is also reapplied to the dragon
		// slider.
		DB.CityData.MarchSetData marchSetData = PlayerData.inst.CityData.MyCityData.GetMarchSetData(index);
		if (marchSetData != null)
		{
			isDragonIn = marchSetData.isDragonIn;
			Dictionary<string, int> marchTroops = marchSetData.troops;
			for (int i = 0; i < list.Count; ++i)
			{
				if (marchTroops.ContainsKey(list[i].troopInfo.ID))
				{
					list[i].troopCount = marchTroops[list[i].troopInfo.ID];
				}
			}
		}

		dragonSlider.isSelected = isDragonIn;
	}

	/// <summary>
	/// Sums all slider counts. If the sum exceeds the limit, the slider that changed is reduced by
	/// the excess. Example: with a max of 1000, sliders at 600 and 500 after the second was raised
	/// give an excess of 100, so the 500 becomes 400. The troopCount setter clamps at zero.
	/// </summary>
	public void OnTroopCountChanged(string troopId, int count)
	{
		int currentCount = 0;


		for (int i = 0; i < list.Count; ++i)
		{
			currentCount += list[i].troopCount;
		}

		// 如果超出限制 则尽量减少最后一个
		if (currentCount > maxTroopCount)
		{
			int overCount = currentCount - maxTroopCount;

			// Searches from the end for the slider whose id matches the changed one.
			for (int i = list.Count - 1; i >= 0; --i)
			{
				if (list[i].troopInfo.ID == troopId)
				{
					list[i].troopCount -= overCount;
					break;
				}
			}

			currentCount = maxTroopCount;
		}

		FreshLeftTroopCount();
		FreshTroopData();
		FreshButtons();
	}

	/// <summary>
	/// Toggling the dragon changes the capacity, so the targets and the count label are refreshed
	/// against the new maxTroopCount. Existing counts are not trimmed here.
	/// </summary>
	public void OnDragonSelectedChanged(bool isSelected)
	{
		this.isDragonIn = isSelected;
		CalcTroopLimitCount();

		int currentCount = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			currentCount += list[i].troopCount;
		}

		FreshDragonData();
		FreshTroopData();
		FreshLeftTroopCount();
	}

	/// <summary>
	/// Ignored for other cities and while the tutorial runs. Otherwise it rebuilds the sliders,
	/// keeping the counts through troops.
	/// </summary>
	public void OnCityDataChanged(long cityId)
	{
		if (cityId == PlayerData.inst.cityId && !TutorialManager.Instance.IsRunning)
		{
			InitTroopList();
			FreshTroopData();
			FreshButtons();
		}
	}

	/// <summary>
	/// Matches the dragon by the player's uid, the same key FreshTroopData uses to look up the
	/// dragon record. It re-runs the dragon toggle with the current flag to recompute capacity.
	/// </summary>
	public void OnDragonDataChanged(long dragonId)
    {
		if (dragonId == PlayerData.inst.uid)
		{
			OnDragonSelectedChanged(isDragonIn);
			FreshDragonData();
		}
    }

    /// <summary>
    /// 刷新数据
    /// </summary>
    private void CalcTroopLimitCount()
	{
		// Takes the base capacity from the local benefit and passes it through the capacity
		// formula; the dragonAll option is used only when the dragon is in.
		maxTroopCount = (int)DBManager.inst.DB_Local_Benefit.Get("prop_march_capacity_base_value").total;
		if (isDragonIn)
		{
			maxTroopCount = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)maxTroopCount, "calc_march_capacity", ConfigBenefitCalc.CalcOption.dragonAll);
		}
		else
		{
			maxTroopCount = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)maxTroopCount, "calc_march_capacity");
		}
	}


	/// <summary>
	/// 刷新数据
	/// </summary>
	public void FreshTroopData()
	{
		// percent starts at 1, adds the load-percent benefit and, with the dragon in, adds the
		// dragon's load benefit. Example: a benefit of 0.2 and a dragon bonus of 0.1 give 1.3, so
		// 100 units with capacity 10 show a load of 1300.
		int progId = ConfigManager.inst.DB_Properties["prop_army_load_percent"].InternalID;

		DB.BenefitInfo benefit = DBManager.inst.DB_Local_Benefit.Get(progId);
		float percent = 1;

		if (benefit != null)
		{
			percent += benefit.total;
		}

		if (isDragonIn)
		{
			DB.DragonData dragonData = DBManager.inst.DB_Dragon.Get(PlayerData.inst.uid);
			if (dragonData != null)
			{
				percent += dragonData.benefits.GetBenefit(progId);
			}
		}

		int currentCount = 0;
		int currentLoads = 0;
		int currentPower = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			ConfigBenefitCalc.UnitFinalStruct data = ConfigManager.inst.DB_BenefitCalc.GetUnitFinalData(list[i].troopInfo.ID, ConfigBenefitCalc.UnitCalcType.load);

			currentCount += list[i].troopCount;
			currentLoads += Mathf.RoundToInt(list[i].troopInfo.GatherCapacity * list[i].troopCount * percent);
			currentPower += list[i].troopInfo.Power * list[i].troopCount;
		}

		troopsCount.text = string.Format("{0} / {1}", Utils.FormatThousands(currentCount.ToString()), Utils.FormatThousands(maxTroopCount.ToString()));
		troopLoads.text = Utils.FormatThousands((currentLoads / resourceSize).ToString());
		troopPower.text = Utils.FormatThousands(currentPower.ToString());

		FreshButtons();
	}

	public void FreshDragonData()
	{
		dragonSlider.JustShow();
	}

	public void FreshTroopList()
	{
		var tmpTotalTroop = PlayerData.inst.playerCityData.totalTroops;

		if (tmpTotalTroop.troops == null)
		{
			return;
		}

		var troopInfoList = new List<Unit_StatisticsInfo>();

		var iter = tmpTotalTroop.troops.Keys.GetEnumerator();
		while (iter.MoveNext())
		{
			var info = ConfigManager.inst.DB_Unit_Statistics.GetData(iter.Current);


			if (info != null && info.Type != "trap")
			{
				troopInfoList.Add(info);
			}
		}

		troopInfoList.Sort((Unit_StatisticsInfo a, Unit_StatisticsInfo b) =>
		{
			if (a.Troop_Tier == b.Troop_Tier)
			{
				return a.Priority.CompareTo(b.Priority);
			}
			else
			{
				return b.Troop_Tier.CompareTo(a.Troop_Tier);
			}
		});

		for (int i = 0; i < troopInfoList.Count; ++i)
		{
			// Indexing list[i] relies on InitTroopList having made one slider per sorted unit from
			// the same troop table.
			if (tmpTotalTroop.troops[troopInfoList[i].ID] > 0)
			{
				list[i].gameObject.SetActive(true);
			}

			TroopSlider troopSlider = list[i];
			troopSlider.troopInfo = troopInfoList[i];
			// The max is the owned count, so a slider value of 1.0 means all owned troops of that
			// type.
			troopSlider.troopMaxCount = tmpTotalTroop.troops[troopInfoList[i].ID];

			// Restores the preserved count; the key exists because InitTroopList added an entry
			// for every listed id.
			troopSlider.troopCount = troops[troopInfoList[i].ID].troopCount;
		}
	}

	private void FreshLeftTroopCount()
	{
		int currentCount = 0;


		for (int i = 0; i < list.Count; ++i)
		{
			currentCount += list[i].troopCount;
		}

		// Spare capacity. Each slider's target is its own count plus the spare, capped at its
		// owned max by the targetCount setter. Example: with a max of 1000 and counts of 300 and
		// 200, the spare is 500, so the targets are 800 and 700 unless fewer troops are owned.
		int leftTroopsCount = this.maxTroopCount - currentCount;

		for (int i = 0; i < list.Count; ++i)
		{
			list[i].targetCount = list[i].troopCount + leftTroopsCount;
		}
	}

	/// <summary>
	/// Save is enabled as soon as any slider has a positive count.
	/// </summary>
	public void FreshButtons()
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i].troopCount > 0)
			{
				button.isEnabled = true;
				return;
			}
		}

		button.isEnabled = false;
	}

	/// <summary>
	/// The request carries every formation. This one is rebuilt from the sliders, leaving out zero
	/// counts, and every other slot up to GetSetMarchSlot is copied from its saved data, keyed by
	/// 1-based index.
	/// </summary>
	public void Save()
	{
		Hashtable arms = new Hashtable();
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i].troopCount > 0)
			{
				arms.Add(list[i].troopInfo.ID, list[i].troopCount);
			}
		}

		Hashtable castle_rally = new Hashtable();
		castle_rally.Add("is_dragon_in", isDragonIn);
		castle_rally.Add("troops", arms);

		Hashtable marchSetting = new Hashtable();
		marchSetting.Add(this._armyIndex, castle_rally);

		var slot = PlayerData.inst.playerCityData.GetSetMarchSlot();
		// Slots are 1-based, so key = i + 1. The edited index is skipped because it was already
		// added.
		for (int i = 0; i < slot; ++i)
		{
			int key = i + 1;
			if (key == this._armyIndex)
			{
				continue;
			}

			DB.CityData.MarchSetData marchSetData = PlayerData.inst.playerCityData.GetMarchSetData(key);
			if (marchSetData != null)
			{
				marchSetting.Add(key, marchSetData.GetOrginData());
			}
		}

		Hashtable postData = new Hashtable();
		postData.Add("uid", PlayerData.inst.uid);
		postData.Add("troop_marshalling", marchSetting);

		RequestManager.inst.SendRequest("city:setTroopMarshalling", postData, OnSaveCallBack, true);
	}

	/// <summary>
	/// On failure, the dialog stays open and no message is shown.
	/// </summary>
	private void OnSaveCallBack(bool success, object result)
	{
		if (success)
		{
			var toast = I2.Loc.ScriptLocalization.Get("toast_march_save_army_success", true);
			UI.UIManager.inst.toast.Show(toast, null, 4.0f);
			UI.UIManager.inst.BackToPreDlg();
		}
	}
}
