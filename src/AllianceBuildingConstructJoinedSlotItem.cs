/*
 * One row for a stationed march: it shows the owner's name and portrait, the troop total, whether
 * a dragon is present and an expandable troop detail, and it sets up a recall or send-home button.
 * SetData reads the march and then its owner from the DB, and a missing record stops the fill at
 * that point. Tip and button visibility compare the alliance of the map's SelectedTile with the
 * march's alliance and the player's. Clicking toggles the expanded content, resizes the background
 * after a short delay, and then notifies the container through OnOpenCallBackDelegate.
 */
using System;
using DB;
using I2.Loc;
using UnityEngine;

public class AllianceBuildingConstructJoinedSlotItem : MonoBehaviour
{
	public UITexture playerIcon;
	public UILabel playerName;
	public UILabel troopsCount;
	public UIButton speedUpBt;
	public UILabel btnsts;
	public UILabel tip;

	public UISprite dragonIcon;
	public GameObject noDragon;

	public GameObject OpenContent;
	public UISprite normalBg;
	public UISprite arrow;

	public DragonUIInfo dragonInfo;
	public MarchTroopsUIInfo marchInfo;
	public UITable childContainer;

	long march_id;
	bool isOpen;
	bool firstTime = true;

	public Action OnOpenCallBackDelegate;
	

	/// <summary>
	/// The id is stored before the lookup, so click and recall handlers still see it even if the
	/// record is missing.
	/// </summary>
	public void SetData(long march_id)
	{
		this.march_id = march_id;

		MarchData marchdata = DBManager.inst.DB_March.Get(march_id);
		if (marchdata == null)
			return;

		troopsCount.text = marchdata.troopsInfo.totalCount.ToString();

		UserData userdata = DBManager.inst.DB_User.Get(marchdata.ownerUid);
		if (userdata == null)
			return;

		playerName.text = userdata.userName;
		var portrait_icon_path = UserData.GetPortraitIconPath (userdata.portrait);
		CustomIconLoader.Instance.requestCustomIcon (playerIcon, portrait_icon_path, userdata.Icon);

		RefreshTroops ();
		RefreshDragon ();
		// The table is laid out again after the troop and dragon children change.
		childContainer.repositionNow = true;
		childContainer.Reposition ();

		UpdateCallBackBtnState();
		UpdateLabelState ();
	}

	/// <summary>
	/// The tip shows only when the march's alliance equals the selected building's alliance; an
	/// unrecognized tile type gives 0, which matches only a march whose alliance id is also 0.
	/// </summary>
	void UpdateLabelState()
	{
		var marchData = DBManager.inst.DB_March.Get(march_id);
		if (marchData == null)
		{
			return;
		}
		var selectedTile = PVPSystem.Instance.Map.SelectedTile;
		long allianceId = 0;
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
		if (marchData.ownerAllianceId == allianceId)
		{
			NGUITools.SetActive(tip.gameObject, true);
		}
		else
		{
			NGUITools.SetActive(tip.gameObject, false);
		}
	}

	/// <summary>
	/// Sets the button's text and visibility. If the player has no alliance, or the march or the
	/// building belongs to another alliance, only the march owner keeps the button, labelled as a
	/// recall; for anyone else it is hidden.
	/// </summary>
	void UpdateCallBackBtnState()
	{
		int marchPersonTitle = 0;
		int leaderTitle = 0;
		var alliance = PlayerData.inst.allianceData;
		var march = DBManager.inst.DB_March.Get(march_id);
		if(march == null)
		{
			return;
		}
		var selectedTile = PVPSystem.Instance.Map.SelectedTile;
		long allianceId = 0;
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
		if (alliance == null || march.ownerAllianceId != alliance.allianceId || allianceId != alliance.allianceId)
		{
			if (march.ownerUid == PlayerData.inst.uid)
			{
				btnsts.text = ScriptLocalization.Get("march_callback" , true);
			}
			else
			{
				NGUITools.SetActive(speedUpBt.gameObject , false);
			}
			return;
		}
		if (alliance != null && allianceId == alliance.allianceId && march.ownerAllianceId != alliance.allianceId)
		{
			btnsts.text = ScriptLocalization.Get("watchtower_march_send_back_reinforcements_button" , true);
			return;
		}
		if (alliance != null)
		{
			var time = alliance.members.Get(PlayerData.inst.uid);
			if (time != null)
			{
				marchPersonTitle = time.title;
			}
			var time1 = alliance.members.Get(march.ownerUid);
			if (time1 != null)
			{
				leaderTitle = time1.title;
			}
		}
		// Rank rules: title 5 or higher enables the button for any march, and title 4 only for
		// owners with a lower title. Example: an R4 viewing an R3's march gets it enabled, but not
		// for another R4's march.
		if (5 <= marchPersonTitle)
		{
			speedUpBt.isEnabled = true;
		}
		else if (marchPersonTitle == 4)
		{
			if (leaderTitle < marchPersonTitle)
			{
				speedUpBt.isEnabled = true;
			}
			else
			{
				speedUpBt.isEnabled = false;
			}
		}
		else if (march.ownerUid == PlayerData.inst.uid)
		{
			speedUpBt.isEnabled = true;
		}
		else
		{
			speedUpBt.isEnabled = false;
		}
		// The player's own march is always enabled, whatever the player's title.
		if (march.ownerUid == PlayerData.inst.uid)
		{
			speedUpBt.isEnabled = true;
		}
		var data = selectedTile.SuperMineData;
		if (speedUpBt.isEnabled)
		{
			if (march.ownerUid == PlayerData.inst.uid)
			{
				btnsts.text = ScriptLocalization.Get("march_callback", true);
			}
			else
			{
				btnsts.text = ScriptLocalization.Get("watchtower_march_send_back_reinforcements_button", true);
			}
			// Another member's march is hidden when the selected tile has super-mine data in the
			// COMPLETE state.
			if (march.ownerUid != PlayerData.inst.uid && data != null && data.CurrentState == AllianceSuperMineData.State.COMPLETE)
			{
				NGUITools.SetActive(speedUpBt.gameObject , false);
			}
		}
		else
		{
			NGUITools.SetActive(speedUpBt.gameObject , false);
		}
	}

	/// <summary>
	/// The setter acts only on a change: it turns the arrow to -90 degrees around Z when open and
	/// back to zero when closed.
	/// </summary>
	public bool IsOpen
	{
		get
		{
			return isOpen;
		}
		set
		{
			if( isOpen != value )
			{
				isOpen = value;
				if(isOpen)
				{
					arrow.transform.localEulerAngles = new Vector3(0,0,-90);
				}
				else
				{
					arrow.transform.localEulerAngles = Vector3.zero;
				}
			}
		}
	}
	/// <summary>
	/// Ignored until SetData has given a positive march id.
	/// </summary>
	public void OnClickHandler()
	{
		if (march_id <= 0)
			return;

		IsOpen = !IsOpen;

		NGUITools.SetActive(OpenContent,IsOpen);

		// The background is hidden during the change, and the delayed callback sizes it 0.01 s
		// later so that NGUI bounds reflect the new content.
		NGUITools.SetActive(normalBg.gameObject, false);

		MarchData marchdata = DBManager.inst.DB_March.Get(march_id);
		Utils.ExecuteInSecs (0.01f, new System.Action (delegate
		{
			if (!IsOpen)
			{
				// Closed height is fixed at 255; open height is the measured bounds on the first
				// opening and the bounds plus 80 on later ones.
				normalBg.height = 255;
			}
			else
			{
				Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds (this.transform); 
				if(firstTime)
				{
					firstTime = false;
					normalBg.height = (int)bounds.size.y;
				}else{
					normalBg.height = (int)bounds.size.y + 80;
				}
			}

			NGUITools.SetActive(normalBg.gameObject, true);

			normalBg.ResizeCollider();

			NGUITools.AddWidgetCollider (this.transform.parent.gameObject);
			childContainer.Reposition ();
			if (OnOpenCallBackDelegate != null)
			{
				OnOpenCallBackDelegate();
			}
		}));
	}
	
	void RefreshTroops()
	{
		marchInfo.SetData (march_id);
	}

	/// <summary>
	/// Shows either the small dragon icon or the no-dragon marker; the large dragon panel stays
	/// hidden because showBigDragonIcon is false.
	/// </summary>
	void RefreshDragon()
	{
		var marchdata = DBManager.inst.DB_March.Get (march_id);

		string portaitLook = "attack";

		NGUITools.SetActive (dragonIcon.gameObject , marchdata.withDragon);
		NGUITools.SetActive(noDragon, !marchdata.withDragon);
		bool showBigDragonIcon = false;

		NGUITools.SetActive (dragonInfo.gameObject, showBigDragonIcon);
		if (showBigDragonIcon)
		{
			dragonInfo.SetDragon (marchdata.dragonId, portaitLook, (int)marchdata.dragon.tendency, (int)marchdata.dragon.level);
		}
	}

	/// <summary>
	/// The player's own march is recalled by id. Another player's march is sent home with the
	/// selected tile's type, the building id read from SelectedTile, and the owner uid; an unlisted
	/// type sends id 0.
	/// </summary>
	public void RecallMarch()
	{
		var data = DBManager.inst.DB_March.Get (march_id);
		if (data.ownerUid == PlayerData.inst.uid)
		{
			GameEngine.Instance.marchSystem.Recall(march_id);
		}
		else
		{
			var selectedtile = PVPSystem.Instance.Map.SelectedTile;
			long buildingId = 0;
			if (selectedtile.TileType == TileType.AllianceWarehouse)
			{
				buildingId = selectedtile.WareHouseData.WarehouseId;
			}
			else if (selectedtile.TileType == TileType.AllianceSuperMine)
			{
				buildingId = selectedtile.SuperMineData.SuperMineId;
			}
			else if (selectedtile.TileType == TileType.AllianceHospital)
			{
				buildingId = selectedtile.HospitalData.BuildingID;
			}
			else if (selectedtile.TileType == TileType.AllianceTemple)
			{
				buildingId = selectedtile.TempleData.templeId;
			}
			else if (selectedtile.TileType == TileType.AlliancePortal)
			{
				buildingId = selectedtile.PortalData.PortalId;
			}
			GameEngine.Instance.marchSystem.SendAllianceBuildingTroopHome(selectedtile.TileType, buildingId, data.ownerUid);
		}
	}

	/// <summary>
	/// Only detaches the open callback.
	/// </summary>
	public void Clear()
	{
		OnOpenCallBackDelegate = null;
	}
}
