/*
 * Fills a popup with a march's total troop count, its dragon when it carries one, and one
 * MarchTroopContainer for each troop class present in the march. OnOpen stores marchId and calls
 * UpdateUI; Check and each container look the march up again by that id. Containers are created
 * under the table by GetItem and tracked in items, which Clear empties on OnClose along with the
 * dragon display.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;

public class MarchDetailPopUp : Popup {

	public class Parameter : Popup.PopupParameter
	{
		public long marchId;
	}

	private long marchId;

	public DragonUIInfo dragon;
	public UILabel title;
	public UILabel troopsCount;
	public MarchTroopContainer troopPrefab;
	public UIScrollView scrollView;
    public UITable table;

	private List<MarchTroopContainer> items = new List<MarchTroopContainer>();

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);
		Parameter param = orgParam as Parameter;
		marchId = param.marchId;
		UpdateUI ();
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);
		Clear ();
	}

	void Clear()
	{
		for (int i = 0; i < items.Count; i++) {
			items[i].Clear();
		}
		items.Clear ();
		dragon.Clear ();
	}

	void UpdateUI()
	{
		MarchData marchData = DBManager.inst.DB_March.Get(marchId);
		troopsCount.text = marchData.troopsInfo.totalCount.ToString();
		title.text = ScriptLocalization.Get("march_info_title", true);
		NGUITools.SetActive (dragon.gameObject, marchData.withDragon);
		// Picks the dragon avatar type from the march type. Gather maps to "gather", monster and
		// world boss attacks to "attack_monster", and reinforce to "defend". The listed attack,
		// encamp and rally types, and any other type, map to "attack".
		if (marchData.withDragon) {
			string dragonAvatarType = string.Empty;
			switch(marchData.type)
			{
			case MarchData.MarchType.gather:
				dragonAvatarType = "gather";
				break;
			case MarchData.MarchType.city_attack:
			case MarchData.MarchType.encamp_attack:
			case MarchData.MarchType.gather_attack:
			case MarchData.MarchType.wonder_attack:
			case MarchData.MarchType.rally_attack:
			case MarchData.MarchType.encamp:
			case MarchData.MarchType.rally:
				dragonAvatarType = "attack";
				break;
			case MarchData.MarchType.monster_attack:
			case MarchData.MarchType.world_boss_attack:
				dragonAvatarType = "attack_monster";
				break;
			case MarchData.MarchType.reinforce:
				dragonAvatarType = "defend";
				break;
			default:
				dragonAvatarType = "attack";
				break;
			}
			dragon.SetDragon(marchData.dragonId, dragonAvatarType, (int)(marchData.dragon.tendency), marchData.dragon.level);
		}

		// Classes are tested in a fixed order (infantry, cavalry, ranged, artyfar), so containers
		// enter the table in that order, and only classes with at least one troop key get one.
		MarchTroopContainer troopContainer = null;
		if (Check(TroopType.class_infantry))
		{
			troopContainer = GetItem();
			troopContainer.SetData(TroopType.class_infantry, marchId);
		}
		if (Check(TroopType.class_cavalry))
		{
			troopContainer = GetItem();
			troopContainer.SetData(TroopType.class_cavalry, marchId);
		}
		if (Check(TroopType.class_ranged))
		{
			troopContainer = GetItem();
			troopContainer.SetData(TroopType.class_ranged, marchId);
		}
		if (Check(TroopType.class_artyfar))
		{
			troopContainer = GetItem();
			troopContainer.SetData(TroopType.class_artyfar, marchId);
		}
		// The table is flagged for repositioning now, and 0.05 seconds later the scroll view is
		// reset and the table repositioned again.
		table.repositionNow = true;
		Utils.ExecuteInSecs (0.05f, ()=> {
			scrollView.ResetPosition ();
			table.Reposition();
		});
        
	}


	/// <summary>
	/// Unsubscribes itself before repositioning, so it runs once per subscription.
	/// </summary>
	void OnReposition() {
		table.onReposition -= OnReposition;
		table.Reposition();
	}

	/// <summary>
	/// Returns true at the first troop key whose unit statistics resolve to the requested class,
	/// and false when none do.
	/// </summary>
	bool Check(TroopType trooptype)
	{
		MarchData marchData = DBManager.inst.DB_March.Get(marchId);
		foreach (var key in marchData.troopsInfo.troops.Keys) {
			var d = ConfigManager.inst.DB_Unit_Statistics.GetData(key);
			TroopType type = d.GetUnitType();
			if(type != trooptype)
				continue;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Instantiates a new container from troopPrefab under the table, with no pooling, and records
	/// it in items so Clear can reach it.
	/// </summary>
	public MarchTroopContainer GetItem()
	{
		GameObject go = NGUITools.AddChild(table.gameObject, troopPrefab.gameObject);
		MarchTroopContainer container = go.GetComponent<MarchTroopContainer>();
		NGUITools.SetActive(go, true);
		items.Add (container);
		return container;
	}

	public void OnCloseHandler()
	{
		UIManager.inst.ClosePopup(ID);
	}
}
