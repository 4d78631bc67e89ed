/*
 * Turns battle records into casualty summaries and lays them out in a war report popup.
 * TroopDetail holds one participant's troop counts as numeric strings keyed by unit id, and
 * derives totals and per-type soldier lists from them. The per-type lists use unit statistics from
 * ConfigManager. WarReportDetail receives those lists per owner, plus dragon and legend tables,
 * through its Parameter in OnShow. Init then spawns one item per owner: attackers first, then the
 * defender header, then defenders. OnHide calls Reset, which destroys the spawned items and
 * re-enables the template for the next show.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UI;

public class TroopDetail
{
	public string uid;
	public string name;
	public string acronym;
	public string portrait;
	public string icon;
	public int lord_level;
	public List<Hashtable> legends;
	public Dictionary<string, string> kill_troops;
	public Dictionary<string, string> start_troops;
	public Dictionary<string, string> end_troops;
	public Dictionary<string, string> wounded_troops;
	public List<string> skills;
	private List<long> skillsInt64;
	public Hashtable dragon;
	public string legend_id;
	/// <summary>
	/// Returns 0 when legend_id is null; otherwise long.Parse throws on text that is not a whole
	/// number.
	/// </summary>
	public long LegendInt64
	{
		get
		{
			if (this.legend_id == null)
			{
				return 0;
			}

			return long.Parse(this.legend_id);
		}
	}

	/// <summary>
	/// Returns null while skills is null. The parsed list is cached on first access, so later
	/// changes to skills are not reflected.
	/// </summary>
	public List<long> SkillsInt64
	{
		get
		{
			if (this.skills == null)
			{
				return null;
			}
			if (this.skillsInt64 != null)
			{
				return this.skillsInt64;
			}
			else
			{
				this.skillsInt64 = new List<long>();
				foreach (var item in this.skills)
				{
					this.skillsInt64.Add(long.Parse(item));
				}
			}
			return this.skillsInt64;
		}
	}

	/// <summary>
	/// Sums (start - end) * Power for each unit id in start_troops. A missing end count counts as
	/// 0, so the whole stack is lost. Wounded are not subtracted here, and unit ids absent from the
	/// statistics table add nothing. Example: start "100", end "40", Power 3 gives 180.
	/// </summary>
	public long CalculatePowerLost()
	{
		if (this.start_troops == null)
			return 0;

		long power = 0;
		foreach (var s in start_troops.Keys)
		{
			string endAmount = null;
			if (this.end_troops != null)
				this.end_troops.TryGetValue(s, out endAmount);

			if (endAmount == null)
				endAmount = "0";

			Unit_StatisticsInfo unit_Statistics = ConfigManager.inst.DB_Unit_Statistics.GetData(s);
			if (unit_Statistics != null)
				power += (long.Parse(start_troops[s]) - long.Parse(endAmount)) * unit_Statistics.Power;
		}
		return power;
	}

	/// <summary>
	/// Computes start - end - wounded for each unit id in start_troops, without consulting the
	/// statistics table. Example: 100 started, 40 ended, 20 wounded gives 40 lost. Ids present only
	/// in end or wounded are ignored.
	/// </summary>
	public long CalculateTroopLost()
	{
		if (this.start_troops == null)
			return 0;

		long troopLost = 0;
		foreach (var s in start_troops.Keys)
		{
			string endAmount = null;
			string woundedAmount = null;
			if (this.end_troops != null)
				this.end_troops.TryGetValue(s, out endAmount);
			if (this.wounded_troops != null)
				this.wounded_troops.TryGetValue(s, out woundedAmount);

			troopLost += long.Parse(start_troops[s]);
			if (endAmount != null)
				troopLost -= long.Parse(endAmount);
			if (woundedAmount != null)
				troopLost -= long.Parse(woundedAmount);
		}

		return troopLost;
	}

	/// <summary>
	/// Sums every starting count, with no filter on unit type.
	/// </summary>
	public long CalculateTroop()
	{
		if (this.start_troops == null)
			return 0;

		long troop = 0;
		foreach (var s in start_troops.Values)
		{
			troop += long.Parse(s);
		}
		return troop;
	}

	/// <summary>
	/// Like the other totals, a null dictionary yields 0 and a non-numeric value makes long.Parse
	/// throw.
	/// </summary>
	public long CalculateTroopWounded()
	{
		if (this.wounded_troops == null)
			return 0;

		long troop = 0;
		foreach (var s in wounded_troops.Values)
		{
			troop += long.Parse(s);
		}
		return troop;
	}

	public long CalculateTroopSurvived()
	{
		if (this.end_troops == null)
			return 0;

		long troop = 0;
		foreach (var s in this.end_troops.Values)
		{
			troop += long.Parse(s);
		}
		return troop;
	}

	public long CalculateTroopKill()
	{
		if (this.kill_troops == null)
			return 0;

		long troopKill = 0;
		foreach (var s in kill_troops.Values)
		{
			troopKill += long.Parse(s);
		}
		return troopKill;
	}

	/// <summary>
	/// Clears the caller's dictionary first, then regroups the starting units by their statistics
	/// Type. Units missing from the statistics table are dropped.
	/// </summary>
	public void SummarizeTroopDetail(ref Dictionary<string, List<SoldierInfo.Data>> troopdetail)
	{
		troopdetail.Clear();

		if (this.start_troops == null)
			return;

		foreach (var s in start_troops.Keys)
		{
			Unit_StatisticsInfo unit_Statistics = ConfigManager.inst.DB_Unit_Statistics.GetData(s);
			if (unit_Statistics == null)
				continue;

			var type = unit_Statistics.Type;
			SoldierInfo.Data soldierData = new SoldierInfo.Data();
			soldierData.icon = unit_Statistics.Troop_ICON;
			soldierData.name = I2.Loc.ScriptLocalization.Get(unit_Statistics.Troop_Name_LOC_ID, true);
			soldierData.level = Utils.GetRomaNumeralsBelowTen(unit_Statistics.Troop_Tier);
			soldierData.priority = unit_Statistics.Priority;

			string endAmount = null;
			string woundedAmount = null;
			string killAmount = null;

			if (this.end_troops != null)
				this.end_troops.TryGetValue(s, out endAmount);
			if (endAmount == null)
				endAmount = "0";
			if (this.wounded_troops != null)
				this.wounded_troops.TryGetValue(s, out woundedAmount);
			if (woundedAmount == null)
				woundedAmount = "0";
			if (this.kill_troops != null)
				this.kill_troops.TryGetValue(s, out killAmount);
			if (killAmount == null)
				killAmount = "0";
			// Dead uses the same rule as CalculateTroopLost. Example: start 100, end 40, wounded
			// 20 gives dead 40, survived 40, wounded 20.
			soldierData.dead = long.Parse(this.start_troops[s]) - long.Parse(endAmount) - long.Parse(woundedAmount);
			soldierData.survived = long.Parse(endAmount);
			soldierData.wounded = long.Parse(woundedAmount);
			soldierData.kill = long.Parse(killAmount);
			// Units sharing a Type go into one list, which is created on first sight of that type.
			if (troopdetail.ContainsKey(type))
			{
				troopdetail[type].Add(soldierData);
			}
			else
			{
				var newlist = new List<SoldierInfo.Data>();
				newlist.Add(soldierData);
				troopdetail.Add(type, newlist);
			}
		}

		foreach (var data in troopdetail)
		{
			// Subtracting s1 from s2 orders each list by descending priority, so higher-priority
			// units come first.
			data.Value.Sort((s1, s2) => { return s2.priority - s1.priority; });
		}
	}
}



/// <summary>
/// Popup that lists attacker and defender casualties per owner, stacked vertically under a template
/// item.
/// </summary>
public class WarReportDetail : Popup
{
	public class Parameter : PopupParameter
	{
		public Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> pattackertroopdetail;
		public Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> pdefendertroopdetail;
		public Dictionary<string, Hashtable> pattackerdragon;
		public Dictionary<string, Hashtable> pdefenderdragon;      
		public Dictionary<string, List<Hashtable>> pattackerlegend;
		public Dictionary<string, List<Hashtable>> pdefenderlegend;
		public AbstractMailEntry mail;
		public bool needDragon = true;
		public bool showLegend = true;
	}

    private AbstractMailEntry mail;
	public TroopDetailItem troopDetailItem;
	public GameObject range;
	public GameObject attackerheader;
	public GameObject defenderheader;
	public UILabel notroop;

	/// <summary>
	/// Holds every clone spawned by Init so that Reset can destroy them.
	/// </summary>
	private List<GameObject> pool = new List<GameObject>();

	private bool needdragon = false;
	private bool showLegend = false;

	private Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> attackertroopdetail = new Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>>();
	private Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> defendertroopdetail = new Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>>();
	private Dictionary<string, Hashtable> attackerdragon = new Dictionary<string, Hashtable>();
	private Dictionary<string, Hashtable> defenderdragon = new Dictionary<string, Hashtable>();
	private Dictionary<string, List<Hashtable>> attackerlegend = new Dictionary<string, List<Hashtable>>();
	private Dictionary<string, List<Hashtable>> defenderlegend = new Dictionary<string, List<Hashtable>>();

	/// <summary>
	/// Lays items out top-down from the template's y. Each item is seeded before it is measured,
	/// and the next position moves down by that measured height plus 10. Example: starting at y=0
	/// with two items 100 high, the items sit at 0 and -110, and maxY ends at -220.
	/// </summary>
	void Init()
	{
		float maxY = this.troopDetailItem.transform.localPosition.y;

		foreach (var data in attackertroopdetail)
		{
			GameObject newobj = PrefabManagerEx.Instance.Spawn(this.troopDetailItem.gameObject, this.troopDetailItem.transform.parent);
			this.pool.Add(newobj);

			Vector3 pos = this.troopDetailItem.transform.localPosition;
			pos.y = maxY;
			newobj.transform.localPosition = pos;

			TroopDetailItem.Data itemdata = new TroopDetailItem.Data();
			itemdata.ownername = data.Key;
			itemdata.soldiers = data.Value;
			if (this.attackerdragon.ContainsKey(data.Key))
				itemdata.dragondata = this.attackerdragon[data.Key];
			if (this.attackerlegend.ContainsKey(data.Key))
				itemdata.legends = this.attackerlegend[data.Key];
			itemdata.needdragon = this.needdragon;
			itemdata.showLegend = this.showLegend;

			TroopDetailItem item = newobj.GetComponent<TroopDetailItem>();
			item.SeedData(itemdata);

			// The height must be measured after SeedData, because the bounds depend on the content
			// just filled in.
			float height = NGUIMath.CalculateRelativeWidgetBounds(newobj.transform).size.y;
			maxY -= height + 10;
		}
		// The attacker header is hidden when there are no attackers. Reset turns it back on.
		if (this.attackertroopdetail.Count == 0)
		{
			this.attackerheader.SetActive(false);
		}
		// Adds a 20-unit gap before the defender header. The header's own height is then
		// subtracted so defenders start below it.
		maxY -= 20;

		Vector3 headerPos = this.defenderheader.transform.localPosition;
		headerPos.y = maxY;
		this.defenderheader.transform.localPosition = headerPos;
		maxY -= NGUIMath.CalculateRelativeWidgetBounds(this.defenderheader.transform).size.y;

		float defenderY = maxY;
		bool updatetroopdetail = true;
		// A single defender entry with an empty soldier list counts as no troops, which shows the
		// notroop label instead of an empty item.
		if (this.defendertroopdetail.Count == 1)
		{
			foreach (var data in defendertroopdetail)
			{
				if (data.Value.Count == 0)
					updatetroopdetail = false;
			}
		}
		if (updatetroopdetail)
		{
			foreach (var data in defendertroopdetail)
			{
				GameObject newobj = PrefabManagerEx.Instance.Spawn(this.troopDetailItem.gameObject, this.troopDetailItem.transform.parent);
				this.pool.Add(newobj);

				Vector3 pos = this.troopDetailItem.transform.localPosition;
				pos.y = defenderY;
				newobj.transform.localPosition = pos;

				TroopDetailItem.Data itemdata = new TroopDetailItem.Data();
				// Defender owner names are passed through Utils.XLAT, but the dragon and legend
				// lookups below still use the raw key.
				itemdata.ownername = Utils.XLAT(data.Key);
				itemdata.soldiers = data.Value;
				if (this.defenderdragon.ContainsKey(data.Key))
					itemdata.dragondata = this.defenderdragon[data.Key];
				if (this.defenderlegend.ContainsKey(data.Key))
					itemdata.legends = this.defenderlegend[data.Key];
				itemdata.needdragon = this.needdragon;
				itemdata.showLegend = this.showLegend;
                // Only defender items receive the mail entry.
                itemdata.mail = mail;

				TroopDetailItem item = newobj.GetComponent<TroopDetailItem>();
				item.SeedData(itemdata);

				float height = NGUIMath.CalculateRelativeWidgetBounds(newobj.transform).size.y;
				defenderY -= height + 10;
			}
			this.notroop.gameObject.SetActive(false);
		}
		else
		{
			this.notroop.gameObject.SetActive(true);
			Vector3 pos = this.notroop.transform.localPosition;
			pos.y = defenderY - 50;
			this.notroop.transform.localPosition = pos;
		}
		// Matches the collider's height and center to the measured bounds of range, keeping its x
		// and z size.
		BoxCollider box = this.range.GetComponent<BoxCollider>();
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.range.transform);
		Vector3 size = box.size;
		size.y = bounds.size.y;
		box.size = size;
		box.center = bounds.center;

		// Clones are spawned while the template is active. Hiding it afterwards leaves only the
		// clones visible.
		HideTemplate(true);
	}

	public void OnBackBtnPressed()
	{
		UIManager.inst.ClosePopup(this.ID, null);
	}

	void Reset()
	{
		foreach (GameObject item in this.pool)
		{
			// Each clone is detached and its item reset before being handed back to
			// PrefabManagerEx.
			item.transform.parent = null;
			item.GetComponent<TroopDetailItem>().Reset();
			PrefabManagerEx.Instance.Destroy(item);
		}
		this.pool.Clear();
		HideTemplate(false);
		this.attackerheader.SetActive(true);
	}

	private void HideTemplate(bool hide)
	{
		this.troopDetailItem.gameObject.SetActive(!hide);
	}

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);

		// orgParam must be a Parameter; otherwise param is null and the field accesses below
		// throw.
		Parameter param = orgParam as Parameter;

		// Null fields keep the value from the previous show rather than clearing it. The two flags
		// below are always overwritten.
		if (param.pattackertroopdetail != null)
			this.attackertroopdetail = param.pattackertroopdetail;
		if (param.pdefendertroopdetail != null)
			this.defendertroopdetail = param.pdefendertroopdetail;
		if (param.pattackerdragon != null)
			this.attackerdragon = param.pattackerdragon;
		if (param.pdefenderdragon != null)
			this.defenderdragon = param.pdefenderdragon;
		
		if (param.pattackerlegend != null)
			this.attackerlegend = param.pattackerlegend;
		if (param.pdefenderlegend != null)
			this.defenderlegend = param.pdefenderlegend;

		if (param.mail != null)
			this.mail = param.mail;
        
		this.needdragon = param.needDragon;
		this.showLegend = param.showLegend;

		Init();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);

		Reset();
	}
}
