/*
 * Shows one alliance building tile from the PVP map: a status panel with state, durability, troop
 * counts and any remaining job time, and a list of the marches stationed there. OnOpen takes the
 * coordinate and tile type from its Parameter, focuses the map on the tile, fills the UI and
 * subscribes to the DB table for that tile type plus a per-second tick. OnClose clears the child
 * widgets and detaches the same handlers with the same switch. An update at this coordinate
 * redraws everything, a removal closes the dialog, and each tick rebuilds only the status panel.
 * The demolish button depends on alliance ownership and member rank, and confirming it sends a
 * take-back request.
 */
using System.Collections;
using System.Text;
using DB;
using I2.Loc;
using UI;

public class AllianceBuildingConstructDetailDlg : Dialog
{
	public AllianceBuildingConstructInfo info;
	public AllianceBuildingConstructSlotContainer container;

	public UILabel title;
	public UILabel hint;

	public UIWidget m_FocusTarget;

	public UIButton demolishBtn;

	/// <summary>
	/// Set only from the open parameter; if OnOpen receives no Parameter, these keep whatever
	/// values they already had.
	/// </summary>
	Coordinate allianceBuildingCoor;
	TileType tileType;
	/// <summary>
	/// Set in OnDestroy so that UpdateUI returns early once the Unity object is gone.
	/// </summary>
	bool isDestroy;

	/// <summary>
	/// Open argument: cor is the tile coordinate (sent as k, x, y by ConfirmDemolish), and type
	/// selects which per-type data record and DB table the dialog uses.
	/// </summary>
	public class Parameter : DialogParameter
	{
		public Coordinate cor;
		public  TileType type;
	}

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);

		var param = orgParam as AllianceBuildingConstructDetailDlg.Parameter;
		if (param != null)
		{
			allianceBuildingCoor = param.cor;
			tileType = param.type;
		}

		// Converts the tile coordinate to a world position and focuses the map there, passing
		// m_FocusTarget to FocusTile.
		var worldPos = PVPMapData.MapData.ConvertTileKXYToWorldPosition(allianceBuildingCoor);
		PVPSystem.Instance.Map.FocusTile(worldPos, m_FocusTarget);

		UIManager.inst.CloseKingdomTouchCircle();
		UpdateUI();
		// Subscriptions switch on tileType, so they must come after it is set; RemoveEventHandler
		// needs the same tileType to detach the same handlers.
		AddEventHandler();		
	}

	void OnDestroy()
	{
		isDestroy = true;
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		Clear();
		RemoveEventHandler();
	}
	
	public void OnCloseHandler()
	{
		UIManager.inst.CloseDlg();
	}

	void Clear()
	{
		info.Clear();
		container.Clear();
	}

	void UpdateUI()
	{
		// Event callbacks can still arrive after destruction; this stops them from touching
		// destroyed widgets.
		if (isDestroy)
		{
			return;
		}
		UpdateInfoData();
		UpdateItemsData();
		
		title.text = GetTitle();
		hint.text = GetHintByTileType(tileType);
		UpdateDemolishBtnState();
	}

	/// <summary>
	/// Fills the march list and decides whether an extra empty join slot is added. The slot is
	/// hidden when the first stationed march belongs to another alliance, or when the building's
	/// alliance is not the player's. Example: a portal of alliance 12, viewed by a member of 12,
	/// with marches [a, b] where a is from 12, gives rows a, b and one empty slot.
	/// </summary>
	void UpdateItemsData()
	{
		var marchIds = AllianceBuildUtils.GetAllianceBuildingMarchData(tileType, allianceBuildingCoor);

		bool showEmptySlot = true;
		if (marchIds.Count != 0)
		{
			// Only the first march's alliance is checked; if that march record is missing, the
			// list is left as it was.
			var data = DBManager.inst.DB_March.Get(marchIds[0]);
			if(data == null)
			{
				return;
			}

			if(data.ownerAllianceId != PlayerData.inst.allianceId)
			{
				showEmptySlot = false;
			}
		}

		TileData d = PVPMapData.MapData.GetReferenceAt(allianceBuildingCoor);
		long allianceId = 0;
		if (d.TileType == TileType.AllianceWarehouse)
		{
			allianceId = d.WareHouseData.AllianceId;
		}else if (d.TileType == TileType.AllianceSuperMine)
		{
			allianceId = d.SuperMineData.AllianceId;
		}else if (d.TileType == TileType.AllianceHospital)
		{
			allianceId = d.HospitalData.AllianceID;
		}else if (d.TileType == TileType.AllianceTemple)
		{
			allianceId = d.TempleData.allianceId;
			// A temple is skipped unless either its allianceId or its OwnerAllianceID matches the
			// player's alliance.
			if (d.TempleData.OwnerAllianceID != PlayerData.inst.allianceId &&
			    d.TempleData.allianceId != PlayerData.inst.allianceId)
			{
				return;
			}
		}
		else if(d.TileType == TileType.AlliancePortal)
		{
			allianceId = d.PortalData.AllianceId;
		}
		// Tile types outside the five listed leave allianceId at 0, which hides the empty slot for
		// a player whose alliance id is nonzero.
		if (allianceId != PlayerData.inst.allianceId)
		{
			showEmptySlot = false;
		}
		
		container.SetData (marchIds,showEmptySlot);
	}

	/// <summary>
	/// Builds the status lines in a fixed order (state, durability as current/full, troops as
	/// current/max) plus an optional countdown, and hands them to info. Each case puts the record's
	/// ConfigId in totalDruation and the building id in id for the durability calls. A missing
	/// sub-record passes errorString to D.error and leaves both values at 0. Example: durability
	/// 350 of 1000 and troops 3 of 5 give the lines "350/1000" and "3/5".
	/// </summary>
	void UpdateInfoData()
	{
		int totalDruation = 0;
		long id = 0;
		TileData d = PVPMapData.MapData.GetReferenceAt(allianceBuildingCoor);
		string errorString = "The tile type data of {0} is NULL, the coordinate is {1}.";
		if (d == null)
		{
			// With no tile at the coordinate, nothing is sent and the panel keeps its last data.
			return;
		}
		switch (tileType)
		{
		case TileType.AllianceWarehouse:
		{
			if (d.WareHouseData == null)
			{
				D.error(errorString, new object[]{ tileType.ToString(),allianceBuildingCoor.ToString() });
			}
			else
			{
				totalDruation = d.WareHouseData.ConfigId;
				id = d.WareHouseData.WarehouseId;
			}
		}
			break;
		case TileType.AllianceSuperMine:
		{
			if (d.SuperMineData == null)
			{
				D.error(errorString, new object[] { tileType.ToString(), allianceBuildingCoor.ToString() });
			}
			else
			{
				totalDruation = d.SuperMineData.ConfigId;
				id = d.SuperMineData.SuperMineId;
			}
		}
			break;
		case TileType.AlliancePortal:
		{
			if (d.PortalData == null)
			{
				D.error(errorString , new object[]{ tileType.ToString(),allianceBuildingCoor.ToString() });
			}
			else
			{
				totalDruation = d.PortalData.ConfigId;
				id = d.PortalData.PortalId; 
			}

		}
			break;
		case TileType.AllianceHospital:
		{
			if (d.HospitalData == null)
			{
				D.error(errorString, new object[]{ tileType.ToString(),allianceBuildingCoor.ToString() });
			}
			else
			{
				totalDruation = d.HospitalData.ConfigId;
				id = d.HospitalData.BuildingID;
			}
		}
			break;
		case TileType.AllianceTemple:
		{
			if (d.TempleData == null)
			{
				D.error(errorString, new object[]{ tileType.ToString(),allianceBuildingCoor.ToString() });
			}
			else
			{
				totalDruation = d.TempleData.ConfigId;
				id = d.TempleData.templeId;
			}
		}
			break;
		default:
			break;
		}

		var stateString = AllianceBuildUtils.GetAllianceBuildingStateString (allianceBuildingCoor, tileType);
		var duration = AllianceBuildUtils.CalcAllianceBuildingDurability(totalDruation, id).ToString() + "/" + AllianceBuildUtils.GetFullDurability(totalDruation).ToString();
		var troopsCount = AllianceBuildUtils.GetAllianceBuildingCurrentTroopCount(allianceBuildingCoor , tileType).ToString() + "/" + AllianceBuildUtils.GetAllianceBuildingMaxTroopCount( allianceBuildingCoor , tileType).ToString();
		AllianceBuildingConstructInfo.InfoData infoData = new AllianceBuildingConstructInfo.InfoData();

		infoData.content.Add(stateString);
		infoData.content.Add(duration);
		infoData.content.Add(troopsCount);
		var timeLeft = AllianceBuildUtils.GetBuildingJobRemainedTime (allianceBuildingCoor,tileType);
		// A remaining time of zero or less hides the countdown.
		if(timeLeft > 0)
		{
			infoData.showtime = true;
			infoData.remaintime = timeLeft;
		}
		else
		{
			infoData.showtime = false;
		}

		if (info != null)
		{
			info.SeedData (infoData);
		}
	}

	/// <summary>
	/// Subscribes only to the table that matches tileType; a type outside the five cases gets only
	/// the per-second tick.
	/// </summary>
	void AddEventHandler()
	{
		switch (tileType)
		{
		case TileType.AllianceWarehouse:
			DBManager.inst.DB_AllianceWarehouse.onDataUpdate += OnWareHouseUpdated;
			DBManager.inst.DB_AllianceWarehouse.onDataRemove += OnWareHouseRemoved;
			break;
		case TileType.AllianceSuperMine:
			DBManager.inst.DB_AllianceSuperMine.onDataUpdate += OnSuperMineUpdated;
			DBManager.inst.DB_AllianceSuperMine.onDataRemove += OnSuperMineRemoved;
			break;
		case TileType.AlliancePortal:
			DBManager.inst.DB_AlliancePortal.onDataUpdate += OnPortalUpdated;
			DBManager.inst.DB_AlliancePortal.onDataRemove += OnPortalRemoved;
			break;
		case TileType.AllianceHospital:
			DBManager.inst.DB_AllianceHospital.onDataUpdate += OnHospitalUpdated;
			DBManager.inst.DB_AllianceHospital.onDataRemove +=OnHospitalRemoved;
			break;
		case TileType.AllianceTemple:
			DBManager.inst.DB_AllianceTemple.onDataUpdate +=OnTempleUpdated;
			DBManager.inst.DB_AllianceTemple.onDataRemoved +=OnTempleRemoved;
			break;
		default:
			break;
		}
		// The tick refreshes durability and time each second even when no DB event arrives.
		Oscillator.Instance.secondEvent += Process;
	}

	void RemoveEventHandler()
	{
		switch (tileType)
		{
		case TileType.AllianceWarehouse:
			DBManager.inst.DB_AllianceWarehouse.onDataUpdate -= OnWareHouseUpdated;
			DBManager.inst.DB_AllianceWarehouse.onDataRemove -= OnWareHouseRemoved;
			break;
		case TileType.AllianceSuperMine:
			DBManager.inst.DB_AllianceSuperMine.onDataUpdate -= OnSuperMineUpdated;
			DBManager.inst.DB_AllianceSuperMine.onDataRemove -= OnSuperMineRemoved;
			break;
		case TileType.AlliancePortal:
			DBManager.inst.DB_AlliancePortal.onDataUpdate -= OnPortalUpdated;
			DBManager.inst.DB_AlliancePortal.onDataRemove -= OnPortalRemoved;
			break;
		case TileType.AllianceHospital:
			DBManager.inst.DB_AllianceHospital.onDataUpdate -= OnHospitalUpdated;
			DBManager.inst.DB_AllianceHospital.onDataRemove -= OnHospitalRemoved;
			break;
		case TileType.AllianceTemple:
			DBManager.inst.DB_AllianceTemple.onDataUpdate -= OnTempleUpdated;
			DBManager.inst.DB_AllianceTemple.onDataRemoved -= OnTempleRemoved;
			break;
		default:
			break;
		}
		// IsAvailable is checked first so Instance is not touched when the Oscillator is
		// unavailable.
		if(Oscillator.IsAvailable)
		{
			Oscillator.Instance.secondEvent -= Process;
		}
	}

	/// <summary>
	/// Per-second tick: rebuilds only the status panel, not the march list, title, hint or button.
	/// </summary>
	void Process(int time)
	{
		UpdateInfoData();
	}

	/// <summary>
	/// Table events fire for every building of that type, so each handler filters by location: a
	/// removal here closes the dialog, and an update redraws it.
	/// </summary>
	void OnWareHouseRemoved(AllianceWareHouseData obj)
	{
		if (allianceBuildingCoor.Equals(obj.Location))
		{
			OnCloseHandler();
		}
	}
	void OnWareHouseUpdated(AllianceWareHouseData obj)
	{
		if (allianceBuildingCoor.Equals(obj.Location))
		{
			UpdateUI();
		}
	}
	void OnSuperMineRemoved(AllianceSuperMineData obj)
	{
		if (allianceBuildingCoor.Equals(obj.Location))
		{
			OnCloseHandler();
		}
	}
	void OnSuperMineUpdated(AllianceSuperMineData obj)
	{
		if (allianceBuildingCoor.Equals(obj.Location))
		{
			UpdateUI();
		}
	}
	void OnPortalRemoved(AlliancePortalData obj)
	{
		if (allianceBuildingCoor.Equals(obj.Location))
		{
			OnCloseHandler();
		}
	}
	void OnPortalUpdated(AlliancePortalData obj)
	{
		if (allianceBuildingCoor.Equals(obj.Location))
		{
			UpdateUI();
		}
	}
	void OnHospitalRemoved(AllianceHospitalData obj)
	{
		if (allianceBuildingCoor.Equals(obj.Location))
		{
			OnCloseHandler();
		}
	}
	void OnHospitalUpdated(AllianceHospitalData obj)
	{
		if (allianceBuildingCoor.Equals(obj.Location))
		{
			UpdateUI();
		}
	}
	void OnTempleRemoved(AllianceTempleData obj)
	{
		if (allianceBuildingCoor.Equals(obj.Location))
		{
			OnCloseHandler();
		}
	}
	void OnTempleUpdated(AllianceTempleData obj)
	{
		if (allianceBuildingCoor.Equals(obj.Location))
		{
			UpdateUI();
		}
	}

	/// <summary>
	/// Chooses a localization key by type. A temple whose allianceId is not the player's alliance
	/// returns the demolish tip instead. Unknown types look up an empty key.
	/// </summary>
	string GetHintByTileType(TileType tileType)
	{
		string hint = string.Empty;
		string locKey = string.Empty;
		switch (tileType)
		{
		case TileType.AllianceWarehouse:
			locKey = "alliance_city_storage_brief_description";
			break;
		case TileType.AllianceSuperMine:
			locKey = "alliance_resource_building_gather_speed_tip";
			break;
		case TileType.AlliancePortal:
			locKey = "alliance_fort_troop_construction_speed_tip";
			break;
		case TileType.AllianceHospital:
			locKey = "alliance_hospital_lose_troops_tip";
			break;
		case TileType.AllianceTemple:
			var d = PVPMapData.MapData.GetReferenceAt(allianceBuildingCoor);
			if (d.TempleData.allianceId != PlayerData.inst.allianceId)
			{
				hint = ScriptLocalization.Get("alliance_fort_troop_demolish_tip", true);
				return hint;
			}
			locKey = "alliance_fort_troop_construction_speed_tip";
			break;
		default:
			locKey = string.Empty;
			break;
		}
		hint = ScriptLocalization.Get(locKey , true);
		return hint;
	}

	/// <summary>
	/// Inserts the localized building name into the confirmation text. Only the YES button acts,
	/// through ConfirmDemolish; no callback is given for cancel.
	/// </summary>
	public void OnDemolishBtnClicked()
	{
		var buildingName = AllianceBuildUtils.GetAllianceBuildingName(tileType,allianceBuildingCoor);
		var buildingNameLocalize = ScriptLocalization.Get(buildingName, true);
		var boxContent = string.Format(ScriptLocalization.Get("alliance_buildings_confirm_demolish_description" , true) , buildingNameLocalize);
		var title = ScriptLocalization.Get("alliance_buildings_confirm_placement_button" , true);
		var okButton = ScriptLocalization.Get("id_uppercase_confirm" , true);
		var cancelButton = ScriptLocalization.Get("id_uppercase_cancel" , true);
		UIManager.inst.ShowConfirmationBox (title, boxContent, okButton, cancelButton, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, ConfirmDemolish, null);
	}

	/// <summary>
	/// Puts the owner's acronym in parentheses before the building name when that alliance is in
	/// the local DB, e.g. "(ABC)" followed by the name; otherwise only the name is shown.
	/// </summary>
	string GetTitle()
	{
	    TileData data = PVPMapData.MapData.GetReferenceAt(allianceBuildingCoor);
		var alliance = DBManager.inst.DB_Alliance.Get(data.AllianceID);

		var sb = new StringBuilder();
		if (alliance != null)
		{
			sb.Append("(" + alliance.allianceAcronym + ")");
		}

		var title = AllianceBuildUtils.GetAllianceBuildingName(tileType,allianceBuildingCoor);
		sb.Append(title);
		return sb.ToString();
	}

	/// <summary>
	/// Ownership is read from the map's SelectedTile, not from the dialog's coordinate. The button
	/// is enabled only when that alliance is the player's, and then by rank: R5 or R4 for
	/// warehouse, super mine, portal and temple, and only R5 for the hospital.
	/// </summary>
	void UpdateDemolishBtnState()
	{
		var selectedTile = PVPSystem.Instance.Map.SelectedTile;
		long allianceId = 0;
		// A tile of any other type leaves allianceId at 0, so the button stays disabled for it.
		if (selectedTile.TileType == TileType.AllianceWarehouse)
		{
			allianceId = selectedTile.WareHouseData.AllianceId;
		}else if (selectedTile.TileType == TileType.AllianceSuperMine)
		{
			allianceId = selectedTile.SuperMineData.AllianceId;
		}else if (selectedTile.TileType == TileType.AllianceHospital)
		{
			allianceId = selectedTile.HospitalData.AllianceID;
		}else if (selectedTile.TileType == TileType.AllianceTemple)
		{
			allianceId = selectedTile.TempleData.allianceId;
		}else if (selectedTile.TileType == TileType.AlliancePortal)
		{
			allianceId = selectedTile.PortalData.AllianceId;
		}
		
		var alliance = PlayerData.inst.allianceData;
		if(alliance == null || allianceId != alliance.allianceId)
		{
			demolishBtn.isEnabled = false;
			return;
		}

		bool canDemolish = false;
		switch (tileType)
		{
		case TileType.AllianceWarehouse:
		case TileType.AllianceSuperMine:
		case TileType.AlliancePortal:
		case TileType.AllianceTemple:
			canDemolish = Utils.IsR5Member() || Utils.IsR4Member();
			break;
		case TileType.AllianceHospital:
			canDemolish = Utils.IsR5Member();
			break;
		default:
			break;
		}

		demolishBtn.isEnabled = canDemolish;
	}

	/// <summary>
	/// Sends the coordinate as k, x and y. Temples use their own action and every other type uses
	/// the generic building action. No response callback is passed, and the dialog closes right
	/// after sending.
	/// </summary>
	void ConfirmDemolish()
	{
		Hashtable postData = new Hashtable();
		postData["k"] = allianceBuildingCoor.K;
		postData["x"] = allianceBuildingCoor.X;
		postData["y"] = allianceBuildingCoor.Y;
		switch (tileType)
		{
		case TileType.AllianceTemple:
			MessageHub.inst.GetPortByAction("Map:takeBackAllianceTemple").SendRequest(postData,null); 
			break;
		default:
			MessageHub.inst.GetPortByAction("Map:takeBackAllianceBuilding").SendRequest(postData, null);
			break;
		}
		OnCloseButtonPress();
	}
}
