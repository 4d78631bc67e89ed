/*
 * Lets the player pick troop counts per unit type and optionally the dragon for an anniversary
 * event, then either saves that choice or sends a challenge against a numbered slot. OnOpen reads
 * the parameter and picks which button pair and march time to show. OnShow subscribes the slider
 * handlers, builds and fills the troop sliders through FreshPanel, and then RefreshData loads
 * previously saved troops. The sliders in `list` hold the working counts and `troops` keeps counts
 * by type id across rebuilds, while maxTroopCount caps their total everywhere. A challenge reply
 * is decoded into attacker and defender roles, an attack animation plays, and a result popup opens
 * when that animation ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class AnniversarySendMarchDlg : Dialog
{
	/// <summary>
	/// isChangellen picks the visible button pair and the march time; slotIndex is the slot sent
	/// with the challenge and looked up for slot data.
	/// </summary>
	public class Parameter : DialogParameter
	{
		public bool isChangellen;

		public int slotIndex = -1;
	}

	/// <summary>
	/// Count for one troop type, kept in `troops` by id so that InitTroopList can carry counts over
	/// when sliders are destroyed and FreshTroopList can copy them back.
	/// </summary>
	public class TroopData
	{
		public string troopId;

		public int troopCount;
	}

	public UILabel label;

	public UILabel troopsCount;

	public UILabel troopLoads;

	public UILabel troopPower;

	public UIButton button;

	public UIButton sendBt;

	public UIButton button1;

	public UIButton sendBt1;

	public UIButton emptyBt;

	public TroopSlider troopItem;

	public UIScrollView view;

	public DragonSlider dragonSlider;

	public UILabel noTroosText;

	public UIGrid listParent;

	/// <summary>
	/// Capacity set by CalcTroopLimitCount; every routine that sets counts measures the sliders'
	/// combined total against it.
	/// </summary>
	private int maxTroopCount;

	public Dictionary<string, TroopData> troops = new Dictionary<string, TroopData>();

	public List<TroopSlider> list = new List<TroopSlider>();

	/// <summary>
	/// Divisor for the displayed load; at 1 the label shows the computed load unchanged.
	/// </summary>
	private int resourceSize = 1;

	public GameObject normal;

	public GameObject hasSlot;

	public UILabel marchTime;

	public UILabel marchTime2;

	private bool _isChangellen;

	private bool isInited;

	private bool isDragonIn;

	private int _slotIndex = 1;

	private Hashtable _battle;

	private bool _isWin;

	public GameObject[] slots;

	public UIButton[] slotBts;

	public UIButtonBar marchBar;

	public GameObject emptyMarchData;

	private AnniversaryBattleRole attakcer = new AnniversaryBattleRole();

	private AnniversaryBattleRole defender = new AnniversaryBattleRole();

	private Hashtable attackTroops = new Hashtable();

	private int desTroopCount = -1;

	private int desLoadCount = -1;

	private int orgDesLoadCount = -1;

	/// <summary>
	/// Both branches use the same label key, so only the visible button pair and the march time
	/// differ between modes. HideButtons runs first so that only one pair ends up shown.
	/// </summary>
	public override void OnOpen(UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		Parameter parameter = orgParam as Parameter;
		_isChangellen = parameter.isChangellen;
		_slotIndex = parameter.slotIndex;
		HideButtons();
		string key = string.Empty;
		if (!_isChangellen)
		{
			key = "id_uppercase_march";
			NGUITools.SetActive(button.gameObject, true);
			NGUITools.SetActive(button1.gameObject, true);
		}
		else
		{
			key = "id_uppercase_march";
			NGUITools.SetActive(sendBt.gameObject, true);
			NGUITools.SetActive(sendBt1.gameObject, true);
		}
		// Zero seconds in the normal mode, three seconds in challenge mode; both time labels get
		// the same text.
		int marchSeconds = ((!_isChangellen) ? 0 : 3);
		marchTime.text = marchTime2.text = Utils.FormatTime(marchSeconds);
		label.text = ScriptLocalization.Get(key, true);
		CheckSlot();
	}

	private void HideButtons()
	{
		NGUITools.SetActive(button.gameObject, false);
		NGUITools.SetActive(sendBt.gameObject, false);
		NGUITools.SetActive(button1.gameObject, false);
		NGUITools.SetActive(sendBt1.gameObject, false);
	}

	/// <summary>
	/// These subscriptions are undone in OnHide, so the two must stay paired or a handler would run
	/// twice. RefreshData runs after FreshPanel, so saved counts overwrite the default quick fill.
	/// </summary>
	public override void OnShow(UIParameter orgParam)
	{
		base.OnShow(orgParam);
		dragonSlider.onDragonSelectedChanged += OnDragonSelectedChanged;
		marchBar.OnSelectedHandler += OnSlockSelectedIndex;
		FreshPanel();
		RefreshData();
	}

	/// <summary>
	/// FreshTroopData runs twice so that the labels match the counts both before and after the
	/// default suggestion changes them.
	/// </summary>
	public void FreshPanel()
	{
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
		OnDefaultSuggestSelect();
		FreshTroopData();
	}

	public override void OnHide(UIParameter orgParam)
	{
		base.OnHide(orgParam);
		dragonSlider.onDragonSelectedChanged -= OnDragonSelectedChanged;
		marchBar.OnSelectedHandler -= OnSlockSelectedIndex;
		// Emptying the table means the next InitTroopList creates fresh zero-count entries for
		// every type.
		troops.Clear();
	}

	/// <summary>
	/// Saves the old sliders' counts into `troops` before destroying them, and removes the handler
	/// first so a destroyed slider cannot call back. New sliders start inactive, and FreshTroopList
	/// later shows only the types the city has more than zero of.
	/// </summary>
	public void InitTroopList()
	{
		if (list.Count > 0)
		{
			for (int i = 0; i < list.Count; i++)
			{
				string troopId = list[i].troopInfo.ID;
				if (troops.ContainsKey(troopId))
				{
					troops[troopId].troopCount = list[i].troopCount;
				}
				list[i].onValueChange -= OnTroopCountChanged;
				UnityEngine.Object.Destroy(list[i].gameObject);
			}
			list.Clear();
		}
		DB.CityTroopsInfo totalTroops = PlayerData.inst.playerCityData.totalTroops;
		if (totalTroops.troops == null)
		{
			return;
		}
		List<Unit_StatisticsInfo> infos = new List<Unit_StatisticsInfo>();
		Dictionary<string, int>.KeyCollection.Enumerator enumerator = totalTroops.troops.Keys.GetEnumerator();
		while (enumerator.MoveNext())
		{
			Unit_StatisticsInfo data = ConfigManager.inst.DB_Unit_Statistics.GetData(enumerator.Current);
			if (data != null && !(data.Type == "trap"))
			{
				infos.Add(data);
			}
		}
		// Higher tiers come first, and within a tier lower Priority comes first; tiers 3, 1, 3
		// with priorities 2, 5, 1 end up ordered (3,1), (3,2), (1,5).
		infos.Sort(delegate(Unit_StatisticsInfo a, Unit_StatisticsInfo b)
		{
			if (a.Troop_Tier == b.Troop_Tier)
			{
				return a.Priority.CompareTo(b.Priority);
			}
			return b.Troop_Tier.CompareTo(a.Troop_Tier);
		});
		for (int j = 0; j < infos.Count; j++)
		{
			GameObject go = NGUITools.AddChild(listParent.gameObject, troopItem.gameObject);
			go.name = "troop_" + (100 + j);
			go.transform.localPosition = new Vector3(0f, -250f * (j + 1), 0f);
			if (!troops.ContainsKey(infos[j].ID))
			{
				troops.Add(infos[j].ID, new TroopData
				{
					troopId = infos[j].ID
				});
			}
			TroopSlider slider = go.GetComponent<TroopSlider>();
			slider.onValueChange += OnTroopCountChanged;
			this.list.Add(slider);
			go.SetActive(false);
		}
		noTroosText.gameObject.SetActive(this.list.Count == 0);
		CalcTroopLimitCount();
		FreshTroopList();
	}

	/// <summary>
	/// Runs only outside challenge mode. It restores saved troop counts and the dragon flag from
	/// the anniversary data.
	/// </summary>
	private void RefreshData()
	{
		AnniversaryManager.AnniversaryData data = AnniversaryManager.Instance.Data;
		if (data != null && !_isChangellen)
		{
			isDragonIn = data.IsWithDragon;
			Dictionary<string, int> savedTroops = data.GetTroops();
			for (int i = 0; i < list.Count; i++)
			{
				if (savedTroops.ContainsKey(list[i].troopInfo.ID))
				{
					list[i].troopCount = savedTroops[list[i].troopInfo.ID];
				}
			}
			dragonSlider.isSelected = isDragonIn;
			// The saved dragon flag is kept only when the dragon has no march and the game is not
			// in DragonKnight mode; otherwise the flag and the slider are both forced off.
			if (PlayerData.inst.dragonData != null && PlayerData.inst.dragonData.MarchId == 0L && GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.DragonKnight)
			{
				dragonSlider.isSelected = (isDragonIn = dragonSlider.isSelected);
			}
			else
			{
				dragonSlider.isSelected = (isDragonIn = false);
			}
		}
	}

	/// <summary>
	/// If the new total exceeds capacity, the excess comes off the slider that changed. With a cap
	/// of 1000, 700 held by others, and this slider set to 500, the total is 1200 and the slider
	/// drops to 300.
	/// </summary>
	public void OnTroopCountChanged(string troopId, int count)
	{
		int totalCount = 0;
		for (int i = 0; i < list.Count; i++)
		{
			totalCount += list[i].troopCount;
		}
		if (totalCount > maxTroopCount)
		{
			int excess = totalCount - maxTroopCount;
			for (int i = list.Count - 1; i >= 0; i--)
			{
				if (list[i].troopInfo.ID == troopId)
				{
					list[i].troopCount -= excess;
					break;
				}
			}
		}
		FreshLeftTroopCount();
		FreshTroopData();
		FreshButtons();
	}

	/// <summary>
	/// The dragon changes the calc option and therefore the capacity. If the current total no
	/// longer fits, OnQuickQueueClick runs, and because the total is nonzero it clears every slider
	/// instead of refilling them.
	/// </summary>
	public void OnDragonSelectedChanged(bool isSelected)
	{
		isDragonIn = isSelected;
		CalcTroopLimitCount();
		int totalCount = 0;
		for (int i = 0; i < list.Count; i++)
		{
			totalCount += list[i].troopCount;
		}
		if (totalCount > maxTroopCount)
		{
			OnQuickQueueClick();
		}
		FreshDragonData();
		FreshTroopData();
		FreshLeftTroopCount();
	}

	/// <summary>
	/// Ignored while the tutorial runs. Otherwise the sliders are rebuilt and their counts are
	/// carried over through `troops`.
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
	/// Dragon records are keyed by the player uid. Re-running the selection handler with the
	/// current flag recomputes capacity and trims the counts.
	/// </summary>
	public void OnDragonDataChanged(long dragonId)
	{
		if (dragonId == PlayerData.inst.uid)
		{
			OnDragonSelectedChanged(isDragonIn);
			FreshDragonData();
		}
	}

	private ConfigBenefitCalc.CalcOption GetCalcOption()
	{
		if (isDragonIn)
		{
			return ConfigBenefitCalc.CalcOption.dragonAttack;
		}
		return ConfigBenefitCalc.CalcOption.none;
	}

	/// <summary>
	/// Takes the base march capacity benefit without its artifact part, runs it through
	/// calc_march_capacity with the dragon option when the dragon is in, and truncates the result
	/// to an int.
	/// </summary>
	private void CalcTroopLimitCount()
	{
		DB.BenefitInfo benefitInfo = DB.DBManager.inst.DB_Local_Benefit.Get("prop_march_capacity_base_value");
		maxTroopCount = (int)(benefitInfo.total - benefitInfo.artifact.value);
		maxTroopCount = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData(maxTroopCount, "calc_march_capacity", GetCalcOption());
	}

	/// <summary>
	/// The load multiplier is 1 plus the army load benefit, plus the dragon's share of the same
	/// property when the dragon is in. A unit with GatherCapacity 10, count 100 and multiplier 1.25
	/// adds 1250, rounded per type.
	/// </summary>
	public void FreshTroopData()
	{
		int internalID = ConfigManager.inst.DB_Properties["prop_army_load_percent"].InternalID;
		DB.BenefitInfo benefitInfo = DB.DBManager.inst.DB_Local_Benefit.Get(internalID);
		float loadMultiplier = 1f;
		if (benefitInfo != null)
		{
			loadMultiplier += benefitInfo.total;
		}
		if (isDragonIn)
		{
			DB.DragonData dragonData = DB.DBManager.inst.DB_Dragon.Get(PlayerData.inst.uid);
			if (dragonData != null)
			{
				loadMultiplier += dragonData.benefits.GetBenefit(internalID);
			}
		}
		int totalCount = 0;
		int totalLoad = 0;
		int totalPower = 0;
		for (int i = 0; i < list.Count; i++)
		{
			totalCount += list[i].troopCount;
			totalLoad += Mathf.RoundToInt((float)list[i].troopInfo.GatherCapacity * list[i].troopCount * loadMultiplier);
			totalPower += list[i].troopInfo.Power * list[i].troopCount;
		}
		// Shown as selected count over capacity.
		troopsCount.text = $"{Utils.FormatThousands(totalCount.ToString())} / {Utils.FormatThousands(maxTroopCount.ToString())}";
		troopLoads.text = Utils.FormatThousands((totalLoad / resourceSize).ToString());
		troopPower.text = Utils.FormatThousands(totalPower.ToString());
		FreshButtons();
	}

	public void FreshDragonData()
	{
		dragonSlider.Refresh("attack", true);
	}

	/// <summary>
	/// Builds the same filtered and sorted list as InitTroopList, so entry j lines up with slider
	/// j; it expects the sliders to have been built from the same troop keys. Each slider gets its
	/// type, its city maximum and its stored count. This method only activates sliders and never
	/// hides one.
	/// </summary>
	public void FreshTroopList()
	{
		DB.CityTroopsInfo totalTroops = PlayerData.inst.playerCityData.totalTroops;
		if (totalTroops.troops == null)
		{
			return;
		}
		List<Unit_StatisticsInfo> infos = new List<Unit_StatisticsInfo>();
		Dictionary<string, int>.KeyCollection.Enumerator enumerator = totalTroops.troops.Keys.GetEnumerator();
		while (enumerator.MoveNext())
		{
			Unit_StatisticsInfo data = ConfigManager.inst.DB_Unit_Statistics.GetData(enumerator.Current);
			if (data != null && !(data.Type == "trap"))
			{
				infos.Add(data);
			}
		}
		infos.Sort(delegate(Unit_StatisticsInfo a, Unit_StatisticsInfo b)
		{
			if (a.Troop_Tier == b.Troop_Tier)
			{
				return a.Priority.CompareTo(b.Priority);
			}
			return b.Troop_Tier.CompareTo(a.Troop_Tier);
		});
		for (int j = 0; j < infos.Count; j++)
		{
			if (totalTroops.troops[infos[j].ID] > 0)
			{
				this.list[j].gameObject.SetActive(true);
			}
			TroopSlider slider = this.list[j];
			slider.troopInfo = infos[j];
			slider.troopMaxCount = totalTroops.troops[infos[j].ID];
			slider.troopCount = troops[infos[j].ID].troopCount;
		}
	}

	/// <summary>
	/// Each slider's target is its own count plus the capacity still free. With a cap of 1000 and a
	/// total of 600, a slider holding 200 gets a target of 600.
	/// </summary>
	private void FreshLeftTroopCount()
	{
		int totalCount = 0;
		for (int i = 0; i < list.Count; i++)
		{
			totalCount += list[i].troopCount;
		}
		int leftCount = maxTroopCount - totalCount;
		for (int j = 0; j < list.Count; j++)
		{
			list[j].targetCount = list[j].troopCount + leftCount;
		}
	}

	/// <summary>
	/// All four buttons are enabled together as soon as any slider holds a positive count, and
	/// disabled together otherwise.
	/// </summary>
	public void FreshButtons()
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].troopCount > 0)
			{
				sendBt.isEnabled = true;
				sendBt1.isEnabled = true;
				button.isEnabled = true;
				button1.isEnabled = true;
				return;
			}
		}
		sendBt.isEnabled = false;
		sendBt1.isEnabled = false;
		button.isEnabled = false;
		button1.isEnabled = false;
	}

	/// <summary>
	/// Sends only the types with a positive count, keyed by troop id, with the dragon flag as 1 or
	/// 0.
	/// </summary>
	public void Save()
	{
		Hashtable selectedTroops = new Hashtable();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].troopCount > 0)
			{
				selectedTroops.Add(list[i].troopInfo.ID, list[i].troopCount);
			}
		}
		Hashtable postData = new Hashtable();
		postData.Add("uid", PlayerData.inst.uid);
		postData.Add("dragon", isDragonIn ? 1 : 0);
		postData.Add("troops", selectedTroops);
		RequestManager.inst.SendRequest("anniversary:saveKingsConflictTroops", postData, OnSaveCallBack);
	}

	/// <summary>
	/// On success the code shows a notice, hands the reply to the anniversary manager, and leaves
	/// the dialog. A failure does nothing here.
	/// </summary>
	private void OnSaveCallBack(bool success, object result)
	{
		if (success)
		{
			string description = ScriptLocalization.Get("event_1_year_tournament_benefits_description");
			string title = ScriptLocalization.Get("id_uppercase_notice");
			string confirmText = ScriptLocalization.Get("id_uppercase_confirm");
			UIManager.inst.ShowConfirmationBox(title, description, confirmText, confirmText);
			AnniversaryManager.Instance.SetUp(result);
			UIManager.inst.BackToPreDlg();
		}
	}

	/// <summary>
	/// With slot data, the request carries that slot's update time and uid. Without it, kuid is
	/// 6000000000 plus the slot index, so slot 2 sends 6000000002.
	/// </summary>
	public void SendMarch()
	{
		Hashtable selectedTroops = new Hashtable();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].troopCount > 0)
			{
				selectedTroops.Add(list[i].troopInfo.ID, list[i].troopCount);
			}
		}
		AnniversaryManager.AnniversarySlotData slotData = AnniversaryManager.Instance.GetSlotData(_slotIndex);
		Hashtable postData = new Hashtable();
		postData.Add("uid", PlayerData.inst.uid);
		postData.Add("slot", _slotIndex);
		if (slotData != null)
		{
			postData.Add("updated_at", slotData.UpdateTime);
			postData.Add("kuid", slotData.Uid);
		}
		else
		{
			long kuid = 6000000000L;
			kuid += _slotIndex;
			postData.Add("kuid", kuid);
		}
		postData.Add("dragon", isDragonIn ? 1 : 0);
		postData.Add("troops", selectedTroops);
		RequestManager.inst.SendRequest("anniversary:challengeKing", postData, OnChallengeCallBack);
	}

	/// <summary>
	/// The reply goes to the manager before the success check, so it is applied even on failure. A
	/// failure then leaves the dialog. On success, a battle table is decoded and the defender's
	/// world id falls back to the attacker's when it is zero or negative.
	/// </summary>
	private void OnChallengeCallBack(bool success, object result)
	{
		AnniversaryManager.Instance.SetUp(result);
		if (!success)
		{
			UIManager.inst.BackToPreDlg();
			return;
		}
		Hashtable resultData = result as Hashtable;
		if (resultData != null && resultData.ContainsKey("battle") && resultData["battle"] != null)
		{
			Hashtable battle = resultData["battle"] as Hashtable;
			if (battle != null)
			{
				_battle = battle;
				ParseBattleResult();
				AnniversaryManager.AnniversarySlotData slotData = AnniversaryManager.Instance.GetSlotData(_slotIndex);
				attakcer.worldId = PlayerData.inst.userData.world_id;
				defender.worldId = slotData.WorldId;
				if (defender.worldId <= 0)
				{
					defender.worldId = attakcer.worldId;
				}
				ShowAnimation();
			}
		}
	}

	/// <summary>
	/// attackTroops keeps its earlier value when the attacker detail is missing. A missing defender
	/// detail reads as null, which GetTroops turns into an empty table.
	/// </summary>
	private void ParseBattleResult()
	{
		if (_battle.ContainsKey("attacker") && _battle["attacker"] != null)
		{
			attakcer.Decode(_battle["attacker"]);
		}
		if (_battle.ContainsKey("defender") && _battle["defender"] != null)
		{
			defender.Decode(_battle["defender"]);
		}
		long winnerUid = 0L;
		if (_battle.ContainsKey("winner_uid") && _battle["winner_uid"] != null)
		{
			string s = _battle["winner_uid"].ToString();
			long.TryParse(s, out winnerUid);
		}
		// If winner_uid is missing or does not parse, winnerUid stays 0 and counts as a loss
		// unless the attacker's uid is 0.
		_isWin = winnerUid == attakcer.uid;
		if (_battle.ContainsKey("attacker_troop_detail") && _battle["attacker_troop_detail"] != null)
		{
			attackTroops = GetTroops(_battle["attacker_troop_detail"]);
		}
		attakcer.troopPower = GetTroopPower(attackTroops);
		defender.troopPower = GetTroopPower(GetTroops(_battle["defender_troop_detail"]));
	}

	/// <summary>
	/// Expects a list of tables and returns the first non-null start_troops it finds, or an empty
	/// table when there is none.
	/// </summary>
	private Hashtable GetTroops(object orgData)
	{
		ArrayList details = orgData as ArrayList;
		Hashtable startTroops = new Hashtable();
		if (details != null)
		{
			for (int i = 0; i < details.Count; i++)
			{
				Hashtable detail = details[i] as Hashtable;
				if (detail != null && detail.ContainsKey("start_troops") && detail["start_troops"] != null)
				{
					startTroops = detail["start_troops"] as Hashtable;
					break;
				}
			}
		}
		return startTroops;
	}

	/// <summary>
	/// Removes itself from the event, so it runs once per animation. The slot name comes from
	/// config keyed by the slot index as a string, and stays empty when there is no entry.
	/// </summary>
	private void ShowResult()
	{
		AttackShowManager.Instance.onAttackShowTerminate -= ShowResult;
		AnniversaryChampionMainInfo data = ConfigManager.inst.DB_AnniversaryChampionMain.GetData(_slotIndex + string.Empty);
		string slotName = string.Empty;
		if (data != null)
		{
			slotName = data.LocalName;
		}
		AnniversaryBattleResultPopup.Parameter parameter = new AnniversaryBattleResultPopup.Parameter();
		parameter.isVictory = _isWin;
		parameter.selfBattleRole = attakcer;
		parameter.otherBattleRole = defender;
		parameter.slotName = slotName;
		UIManager.inst.OpenPopup("Report/BattleResultPopup", parameter);
	}

	/// <summary>
	/// Starts from 1, so an empty or null table gives 1. Counts are parsed from their string form,
	/// and entries that fail to parse or have no unit config are skipped. For example, 100 units of
	/// power 5 give 501.
	/// </summary>
	private int GetTroopPower(Hashtable troops)
	{
		int power = 1;
		if (troops != null)
		{
			IEnumerator enumerator = troops.Keys.GetEnumerator();
			while (enumerator.MoveNext())
			{
				string unitId = enumerator.Current.ToString();
				string countText = troops[enumerator.Current].ToString();
				int count = 0;
				if (int.TryParse(countText, out count))
				{
					Unit_StatisticsInfo data = ConfigManager.inst.DB_Unit_Statistics.GetData(unitId);
					if (data != null)
					{
						power += data.Power * count;
					}
				}
			}
		}
		return power;
	}

	/// <summary>
	/// Leaves this dialog before opening the animation. A defender uid above the same 6000000000
	/// base used for kuid sets the alliance code to -1. Removing the handler before adding it keeps
	/// ShowResult from being registered twice.
	/// </summary>
	private void ShowAnimation()
	{
		UIManager.inst.BackToPreDlg();
		AttackShowPara attackShowPara = new AttackShowPara();
		int allianceCode = defender.symbolCode;
		if (defender.uid > 6000000000L)
		{
			allianceCode = -1;
		}
		attackShowPara.dragon = attakcer.dragon;
		attackShowPara.targetAllianceCode = allianceCode;
		attackShowPara.targetLevel = defender.city_level;
		attackShowPara.targetName = defender.Name;
		attackShowPara.troops = attackTroops;
		AttackShowManager.Instance.onAttackShowTerminate -= ShowResult;
		AttackShowManager.Instance.onAttackShowTerminate += ShowResult;
		UIManager.inst.OpenPopup("Report/AnniversaryAttackShowPopup", new AnniversaryAttackShowPopup.Parameter
		{
			para = attackShowPara
		});
	}

	/// <summary>
	/// With no march presets, only the normal panel shows. Otherwise the preset bar appears if any
	/// preset from 1 to the slot count exists. Slot buttons past the unlocked count are disabled
	/// and greyed, with slot numbers starting at 1.
	/// </summary>
	private void CheckSlot()
	{
		int marchSlotCount = PlayerData.inst.playerCityData.GetSetMarchSlot();
		if (marchSlotCount == 0)
		{
			NGUITools.SetActive(normal, true);
			NGUITools.SetActive(hasSlot, false);
			return;
		}
		bool hasMarchSet = false;
		for (int i = 0; i < marchSlotCount; i++)
		{
			DB.CityData.MarchSetData marchSetData = PlayerData.inst.playerCityData.GetMarchSetData(i + 1);
			if (marchSetData != null)
			{
				hasMarchSet = true;
				break;
			}
		}
		NGUITools.SetActive(marchBar.gameObject, hasMarchSet);
		NGUITools.SetActive(emptyMarchData.gameObject, !hasMarchSet);
		if (emptyBt != null)
		{
			emptyBt.isEnabled = false;
		}
		for (int j = 0; j < slots.Length; j++)
		{
			if (j + 1 > marchSlotCount)
			{
				slotBts[j].isEnabled = false;
				GreyUtility.Grey(slots[j]);
			}
		}
	}

	/// <summary>
	/// The bar reports a zero-based index, while slots are numbered from 1.
	/// </summary>
	public void OnSlockSelectedIndex(int index)
	{
		OnSlotClick(index + 1);
	}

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
	/// Slots past the unlocked count are ignored. The preset's dragon flag applies only while the
	/// dragon has no march, and capacity is recalculated afterwards because the flag changes it.
	/// Types missing from the preset are set to 0, and a missing preset only refreshes the labels.
	/// </summary>
	public void OnSlotClick(int index)
	{
		if (PlayerData.inst.playerCityData.GetSetMarchSlot() < index)
		{
			return;
		}
		DB.CityData.MarchSetData marchSetData = PlayerData.inst.playerCityData.GetMarchSetData(index);
		if (marchSetData != null)
		{
			DB.DragonData dragonData = PlayerData.inst.dragonData;
			if (dragonData != null && dragonData.MarchId <= 0)
			{
				dragonSlider.isSelected = marchSetData.isDragonIn;
				isDragonIn = marchSetData.isDragonIn;
			}
			CalcTroopLimitCount();
			int leftCapacity = maxTroopCount;
			Dictionary<string, int> presetTroops = marchSetData.troops;
			DB.CityData cityData = PlayerData.inst.playerCityData;
			DB.CityTroopsInfo cityTroops = cityData.cityTroops;
			for (int i = 0; i < list.Count; i++)
			{
				if (presetTroops.ContainsKey(list[i].troopInfo.ID))
				{
					int count = presetTroops[list[i].troopInfo.ID];
					// A preset count is capped by the troops currently in the city, and then by
					// the capacity still left. Once the remaining capacity reaches zero, later
					// types get the leftover, which is zero.
					if (cityTroops.troops.ContainsKey(list[i].troopInfo.ID))
					{
						count = Mathf.Min(count, cityTroops.troops[list[i].troopInfo.ID]);
					}
					count = Mathf.Min(count, leftCapacity);
					leftCapacity -= count;
					list[i].troopCount = count;
				}
				else
				{
					list[i].troopCount = 0;
				}
			}
		}
		FreshTroopData();
		FreshButtons();
	}

	/// <summary>
	/// Works as a toggle and clears the preset bar selection. If anything is selected, every slider
	/// is cleared. Otherwise sliders are filled to their maximum in list order, highest tier first,
	/// until capacity runs out; with a cap of 1000 and maxima of 400, 300 and 500, the result is
	/// 400, 300 and 300.
	/// </summary>
	public void OnQuickQueueClick()
	{
		int leftCapacity = 0;
		int totalCount = 0;
		marchBar.SelectedIndex = -1;
		for (int i = 0; i < list.Count; i++)
		{
			totalCount += list[i].troopCount;
		}
		if (totalCount != 0)
		{
			for (int j = 0; j < list.Count; j++)
			{
				list[j].Zero();
			}
		}
		else
		{
			leftCapacity = maxTroopCount - totalCount;
			for (int k = 0; k < list.Count; k++)
			{
				if (leftCapacity == 0)
				{
					break;
				}
				if (list[k].troopMaxCount - list[k].troopCount == 0)
				{
					continue;
				}
				if (list[k].troopMaxCount - list[k].troopCount < leftCapacity)
				{
					leftCapacity -= list[k].troopMaxCount - list[k].troopCount;
					list[k].Max();
					continue;
				}
				list[k].troopCount += leftCapacity;
				leftCapacity = 0;
				break;
			}
		}
		FreshTroopData();
	}

	/// <summary>
	/// Free slots are the unlocked march slots minus the marches in progress, and nothing happens
	/// at zero. Each type gets ceil(ratio × its maximum), where ratio is the capped share
	/// ceil(total / free) divided by the total. With 900 troops and 3 free slots, maxima of 600 and
	/// 300 become 200 and 100. Once the running total would reach capacity, the current slider gets
	/// the remainder and the loop stops.
	/// </summary>
	public void OnBoostButtonClick()
	{
		int freeSlotCount = PlayerData.inst.playerCityData.marchSlot - DB.DBManager.inst.DB_March.marchOwner.Count;
		marchBar.SelectedIndex = -1;
		if (freeSlotCount == 0)
		{
			return;
		}
		int totalCount = 0;
		for (int i = 0; i < list.Count; i++)
		{
			totalCount += list[i].troopMaxCount;
		}
		int marchShare = Mathf.CeilToInt((float)totalCount / freeSlotCount);
		if (marchShare > maxTroopCount)
		{
			marchShare = maxTroopCount;
		}
		float ratio = (float)marchShare / totalCount;
		totalCount = 0;
		for (int j = 0; j < list.Count; j++)
		{
			int count = Mathf.CeilToInt(ratio * list[j].troopMaxCount);
			if (totalCount + count < maxTroopCount)
			{
				list[j].troopCount = count;
				totalCount += count;
				continue;
			}
			list[j].troopCount = maxTroopCount - totalCount;
			break;
		}
		FreshTroopData();
	}

	/// <summary>
	/// The dragon is selected by default when it has no march and the mode is not DragonKnight.
	/// Zeroing every slider first makes OnQuickQueueClick take its fill branch instead of its clear
	/// branch.
	/// </summary>
	private void OnDefaultSuggestSelect()
	{
		if (PlayerData.inst.dragonData != null && PlayerData.inst.dragonData.MarchId == 0L && GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.DragonKnight)
		{
			dragonSlider.isSelected = (isDragonIn = true);
		}
		else
		{
			dragonSlider.isSelected = (isDragonIn = false);
		}
		CalcTroopLimitCount();
		for (int i = 0; i < list.Count; i++)
		{
			list[i].Zero();
		}
		OnQuickQueueClick();
	}
}
