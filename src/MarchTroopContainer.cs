/*
 * Shows the troops of one march, for a single troop class or for every class, as an IconGroup of
 * unit icons ordered by tier and priority, with optional owner details and a recall or send-home
 * button. SetData stores the march id and class; the button logic and OnMarchRecall later look the
 * march up again by that id. After the icons are built, the button's visibility and enabled state
 * are set from alliance membership, member titles and the selected map tile. The button is then
 * moved down by the troop table's height. Pressing it recalls the player's own march or sends
 * another player's troops home, then invokes onMarchRecalled.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
using I2.Loc;
using System;

public class MarchTroopContainer : MonoBehaviour 
{
	private const string TEXTURE_PATH_PRE = "Texture/Unit/portrait_unit_";

	public UISprite typeIcon;
	public UILabel title;
    public UILabel marchOwnerName;
    public UILabel marchOwnerLevel;
    public UILabel marchOwnerTroopsCount;
	public UILabel repatriateText;
	public UIButton repatriateButton;
    public UITable marchTroopTable;
    public GameObject marchOwnerRoot;
    public Action<MarchData.MarchType> onMarchRecalled;
	public IconGroup group;
	private TroopType troopType = TroopType.invalid;
	private long marchId;
    private bool showMarchOwnerInfo;
    
	/// <summary>
	/// When true, the selected tile's owning alliance takes part in the button checks and supplies
	/// the wonder tower id for sending troops home. When false, the button is hidden and wonder
	/// reinforcements are not sent home.
	/// </summary>
	public bool useTileData = true;

    /// <summary>
    /// The icon and title are set from type before the march is read, so a missing march still
    /// shows the class header but no troops or button.
    /// </summary>
    public void SetData(TroopType type, long marchId, bool showMarchOwnerInfo = false, bool showAllTroopType = false)
	{
		this.marchId = marchId;
		troopType = type;
        this.showMarchOwnerInfo = showMarchOwnerInfo;
        
		if(typeIcon != null)
		{
			typeIcon.spriteName = GetTroopTypeIconName();
		}
		if(title != null)
		{
			title.text = GetTroopTypeName();
		}

        MarchData marchData = DBManager.inst.DB_March.Get(marchId);
        if (marchData == null)
            return;
        
        if (showMarchOwnerInfo)
        {
            if (marchOwnerName != null)
            {
                var ownerUser = DBManager.inst.DB_User.Get(marchData.ownerUid);
                marchOwnerName.text = ownerUser != null ? ownerUser.userName : string.Empty;
            }

            if (marchOwnerLevel != null)
            {
                var ownerHero = DBManager.inst.DB_hero.Get(marchData.ownerUid);
                marchOwnerLevel.text = ownerHero != null ? Utils.XLAT("id_lv") + ownerHero.level : string.Empty;
            }

            if (marchOwnerTroopsCount != null)
            {
                marchOwnerTroopsCount.text = Utils.XLAT("alliance_fort_troops") + Utils.FormatThousands(marchData.troopsInfo.totalCount.ToString());
            }

            // The owner section is shown only when both the name label and the troop-count label
            // exist.
            NGUITools.SetActive(marchOwnerRoot, (marchOwnerName != null && marchOwnerTroopsCount != null));
        }
        else if (!showMarchOwnerInfo)
        {
            NGUITools.SetActive(marchOwnerRoot, false);
        }

        //show the troops 
		List<IconData> list = new List<IconData>();

        Dictionary<Unit_StatisticsInfo, int> troopCounts = new Dictionary<Unit_StatisticsInfo, int>();
        List<Unit_StatisticsInfo> listUnitStatistics = new List<Unit_StatisticsInfo>();
        
		foreach (var key in marchData.troopsInfo.troops.Keys) {
			var d = ConfigManager.inst.DB_Unit_Statistics.GetData(key);
			TroopType type_temp = d.GetUnitType();
			// With showAllTroopType set, every unit is kept whatever its class.
			if(type_temp != type && !showAllTroopType)
				continue;
            
            int count = marchData.troopsInfo.troops[key].Count;
            troopCounts.Add(d, count);
            listUnitStatistics.Add(d);
		}


        //add the unit into the list
        listUnitStatistics.Sort(CompareHandler);
        // After sorting and reversing, higher tiers come first and, within a tier, lower Priority
        // comes first; for example, tiers 1, 3, 2 end up as 3, 2, 1.
        listUnitStatistics.Reverse();
        for (int i = 0; i < listUnitStatistics.Count; i++)
        {
            Unit_StatisticsInfo d = listUnitStatistics[i];
            int count = troopCounts[d];
            IconData data = new IconData();
            data.image = string.Format("{0}{1}", TEXTURE_PATH_PRE, d.Image);
            // Each icon carries three texts: the localised name, the count, and the tier as a
            // Roman numeral.
            data.contents = new string[3];
            data.contents[0] = ScriptLocalization.Get(string.Format("{0}{1}", d.ID, "_name"), true);
            data.contents[1] = count.ToString();
			data.contents[2] = Utils.GetRomaNumeralsBelowTen(d.Troop_Tier);
            list.Add(data);
        }
		group.CreateIcon(list);

		UpdateRepatriateButtonStatus ();
		UpdateRepatriateButtonPosition ();
	}

    /// <summary>
    /// Orders by Troop_Tier ascending and, within one tier, by Priority descending; the Reverse in
    /// SetData flips both orders.
    /// </summary>
    private int CompareHandler(Unit_StatisticsInfo a, Unit_StatisticsInfo b)
    {
        if (a.Troop_Tier == b.Troop_Tier)
        {
            return b.Priority.CompareTo(a.Priority);
        }
        else
        {
            if (b.Troop_Tier < a.Troop_Tier)
                return 1;
            else
                return -1;
        }
    }

	public void Clear()
	{
		group.Dispose ();
	}

	/// <summary>
	/// A class other than the four listed leaves the name empty.
	/// </summary>
	private string GetTroopTypeIconName()
	{
		string name = string.Empty;
		switch(troopType)
		{
		case TroopType.class_infantry:
			name = "icon_parade_ground_infantry_01";
			break;
		case TroopType.class_ranged:
			name = "icon_parade_ground_ranged_01";
			break;
		case TroopType.class_cavalry:
			name = "icon_parade_ground_cavalry_01";
			break;
		case TroopType.class_artyfar:
			name = "icon_parade_ground_seige_01";
			break;
		}
		return name;
	}
	
	private string GetTroopTypeName()
	{
		string name = string.Empty;
		switch(troopType)
		{
		case TroopType.class_infantry:
			name = "march_info_infantry_title";
			break;
		case TroopType.class_ranged:
			name = "march_info_ranged_title";
			break;
		case TroopType.class_cavalry:
			name = "march_info_cavalry_title";
			break;
		case TroopType.class_artyfar:
			name = "march_info_siege_title";
			break;
		}
		return ScriptLocalization.Get(name, true);
	}

	private void UpdateRepatriateButtonStatus()
	{
		if(repatriateButton != null)
		{
			int playerTitle = 0;
			int marchTitle = 0;
			AllianceData alliance = PlayerData.inst.allianceData;
			MarchData marchData = DBManager.inst.DB_March.Get(marchId);
			if(marchData == null)
				return;

			// Stays 0 when tile data is off or the tile is not a wonder, wonder tower or city.
			long tileAllianceId = 0;
			if(useTileData)
			{
				TileData tile = PVPSystem.Instance.Map.SelectedTile;
				switch(tile.TileType)
				{
				case TileType.Wonder:
					tileAllianceId = tile.WonderData.OWNER_ALLIANCE_ID;
					break;
				case TileType.WonderTower:
					tileAllianceId = tile.WonderTowerData.OWNER_ALLIANCE_ID;
					break;
				case TileType.City:
					tileAllianceId = tile.AllianceID;
					break;
				}
			}
            
			// Leaves early in four cases: the player has no alliance, the march or the tile
			// belongs to another alliance, or the march is someone else's reinforcement. In that
			// case the button is hidden only if the march is not the player's or tile data is off;
			// otherwise its current state is kept.
			if(alliance == null || 
			   marchData.ownerAllianceId != alliance.allianceId ||
			   tileAllianceId  != alliance.allianceId ||
				(marchData.type == MarchData.MarchType.reinforce && marchData.ownerUid != PlayerData.inst.uid))
			{
				if(marchData.ownerUid != PlayerData.inst.uid || !useTileData)
				{
					NGUITools.SetActive(repatriateButton.transform.parent.gameObject, false);
				}
				return;
			}

			if(alliance != null)
			{
				AllianceMemberData playerMemberData = alliance.members.Get(PlayerData.inst.uid);
				if(playerMemberData != null)
				{
					playerTitle = playerMemberData.title;
				}
				AllianceMemberData marchOwnerMemberData = alliance.members.Get(marchData.ownerUid);
				if(marchOwnerMemberData != null)
				{
					marchTitle = marchOwnerMemberData.title;
				}
			}

			// Title 5 and above may send back any march, title 4 only marches whose owner has a
			// lower title, and lower titles only their own. For example, a title 4 player may send
			// back a title 3 member but not another title 4 member.
			if(playerTitle >= 5)
			{
				repatriateButton.isEnabled = true;
			}
			else if(playerTitle == 4)
			{
				repatriateButton.isEnabled = marchTitle < playerTitle;
			}
			else
			{
				repatriateButton.isEnabled = marchData.ownerUid == PlayerData.inst.uid;
			}
			// The player's own march is enabled whatever the title and gets a blue palette and the
			// recall text.
			if(marchData.ownerUid == PlayerData.inst.uid)
			{
				repatriateText.text = Utils.XLAT("march_callback");
				repatriateButton.isEnabled = true;
				repatriateButton.defaultColor = new UnityEngine.Color(0.21960784313f,0.7372549020f,0.99215686274f);
				repatriateButton.hover = new UnityEngine.Color(0.14509803921f,0.50588235294f,0.68235294117f);
				repatriateButton.pressed = new UnityEngine.Color(0.14509803921f,0.50588235294f,0.68235294117f);
				repatriateButton.disabledColor = new UnityEngine.Color(0.21960784313f,0.7372549020f,0.99215686274f);
				repatriateButton.UpdateColor(true);
			}
			else
			{
				repatriateText.text = Utils.XLAT("alliance_fort_send_troops_back_button");
			}
			// The parent row is visible only while the button is enabled, and is hidden outright
			// without tile data.
			NGUITools.SetActive(repatriateButton.transform.parent.gameObject, repatriateButton.isEnabled);
			if(!useTileData)
			{
				NGUITools.SetActive(repatriateButton.transform.parent.gameObject, false);
			}
		}
	}

	/// <summary>
	/// Lays out the troop table immediately so its bounds include the new icons, then moves the
	/// button down from its current position by the table's height.
	/// </summary>
	private void UpdateRepatriateButtonPosition()
	{
		if(repatriateButton != null)
		{
            marchTroopTable.repositionNow = true;
            marchTroopTable.Reposition();
			Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(marchTroopTable.transform);
            repatriateButton.transform.localPosition = new Vector3(repatriateButton.transform.localPosition.x, repatriateButton.transform.localPosition.y - bound.size.y, repatriateButton.transform.localPosition.z);
		}
	}

	/// <summary>
	/// Own marches are recalled by march id, and other non-wonder marches are sent home by march
	/// id. Wonder reinforcements are sent home by tower id and owner uid, only when tile data is
	/// on; the tower id is 0 unless the selected tile is a wonder tower. The callback runs whenever
	/// the march exists.
	/// </summary>
	public void OnMarchRecall()
	{
		MarchData marchData = DBManager.inst.DB_March.Get(marchId);
		if(marchData == null)
			return;

		if(marchData.ownerUid == PlayerData.inst.uid)
		{
			GameEngine.Instance.marchSystem.Recall(marchId);
		}
		else
		{
			if(marchData.type == MarchData.MarchType.wonder_reinforce)
			{
				if(useTileData)
				{
					TileData tile = PVPSystem.Instance.Map.SelectedTile;
					long towerId = 0;
					if(tile.TileType == TileType.WonderTower)
					{
						towerId = tile.WonderTowerData.TOWER_ID;
					}
					GameEngine.Instance.marchSystem.SendWonderTroopsHome(towerId, marchData.ownerUid);
				}
			}
			else
			{
				GameEngine.Instance.marchSystem.SendTroopHome(marchId);
			}

		}

		if(onMarchRecalled != null)
		{
			onMarchRecalled(marchData.type);
		}
	}
}
