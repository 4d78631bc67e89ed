/*
 * Shows a radial menu of up to six buttons around a tapped map tile or a marching troop, under a
 * title area with coordinates, resource or durability counts, owner or march status. The single
 * instance is built lazily from a prefab, and Init pools the buttons once. Para must be set before
 * Open. Open calls UpdateData to fill the buttons from Para.tList and compute their targets, then
 * animates them outward with iTween and subscribes to the Oscillator's per-second event so that
 * the bookmark, count and gather progress keep refreshing. Close undoes this: it resets the
 * buttons, empties Para.tList, hides the map highlight and unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class KingdomTouchCircle : SceneUI
{
	/// <summary>
	/// Cached singleton, created and initialised by the Instance getter on first access.
	/// </summary>
	static KingdomTouchCircle _instance;

	public UILabel lblCoord;
	public UILabel lblResCount;
	public UISprite usResType;
	public UILabel lblAllianceName;
	public UILabel lblType;
	public UILabel lblTargetPos;
	public KingdomTouchCircleBtn btnTemplate;
	public GameObject titleGroup;
	public GameObject tileG;
	public GameObject ownerG;
	public UILabel owner;
	
	public GameObject troopG;
	
	public UISprite bookmarkIcon;
	public GameObject addButton;
	public GameObject editButton;

	/// <summary>
	/// Pool of maxBtn buttons cloned once in Init; btnTarPos holds the target local position for
	/// each button in use.
	/// </summary>
	List<KingdomTouchCircleBtn> btnList;
	List<Vector3> btnTarPos;
	/// <summary>
	/// Used both as the distance of each button from the centre and as how far the title group
	/// drops below it.
	/// </summary>
	public float radius = 200f;//扇形半径
	public float openTime = 1f;
	/// <summary>
	/// Pool size; options in Para.tList beyond this count get no button.
	/// </summary>
	int maxBtn = 6;
	/// <summary>
	/// Original local position of lblCoord, captured in Init; it is restored when a count row is
	/// shown and raised by 10 units when the row is hidden.
	/// </summary>
	Vector3 corOldPos;
	KingdomCirclePara para = new KingdomCirclePara();
	/// <summary>
	/// Degrees of arc left empty, centred straight down, when six or more buttons are laid out.
	/// </summary>
	public float angleRetain = 100f;
	
	public static KingdomTouchCircle Instance
	{
		get
		{
			if(_instance == null) {
				Object prefab = AssetManager.Instance.HandyLoad("Prefab/Kingdom/KingdomTouchCircle", null);
				GameObject obj = Object.Instantiate(prefab) as GameObject;
				_instance = obj.GetComponent<KingdomTouchCircle>();
				if(null == _instance) {
					// Thrown when the prefab lacks this component; Init never runs in that case.
					throw new System.ArgumentException("lost of KingdomTouchCircle");
				}
				// Runs only when the instance is first created, so the button pool is built once.
				_instance.Init();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Lets callers test for the instance without triggering its creation through Instance.
	/// </summary>
	public static bool IsAvailable
	{
		get
		{
			return _instance != null;
		}
	}

	public KingdomCirclePara Para
	{
		set
		{
			para = value;
		}
		get
		{
			return para;
		}
	}

	/// <summary>
	/// Clones the template maxBtn times under the same parent and scale, then hides the template.
	/// Reset zeroes and hides the clones, and the whole menu starts inactive until Open.
	/// </summary>
	public void Init()
	{
		btnList = new List<KingdomTouchCircleBtn>(maxBtn);
		for(int i = 0; i < maxBtn;i++)
		{
			KingdomTouchCircleBtn btn = Object.Instantiate(btnTemplate) as KingdomTouchCircleBtn;
			btn.transform.parent = btnTemplate.transform.parent;
			btn.transform.localScale = btnTemplate.transform.localScale;
			btnList.Add(btn);
		}
		Reset();
		btnTemplate.gameObject.SetActive(false);
		corOldPos = lblCoord.transform.localPosition;
		gameObject.SetActive(false);
        
        KingdomCircleBtnCollection.Instance.Create();
	}

	/// <summary>
	/// Acts only while the engine is ready and the menu is in tile mode. The icon is the generic
	/// one when the tile has no bookmark, otherwise the one for the bookmark's type. Pit mode hides
	/// the add, edit and icon controls; elsewhere add shows only without a bookmark and edit only
	/// with one.
	/// </summary>
	void UpdateTileBookmarkButton()
	{
		if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown && GameEngine.IsReady ()) 
		{
			if (Para.mode == CircleMode.Tile) 
			{
				DB.Bookmark data = DB.DBManager.inst.DB_Bookmark.Get(Para.tData.Location);
				if (data == null) 
				{
					bookmarkIcon.spriteName = "icon_bookmark";
				} 
				else 
				{
					bookmarkIcon.spriteName = Utils.GetIconSpriteName(data.type);
				}

				if(GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PitMode)
				{
					addButton.SetActive(false);
					editButton.SetActive(false);
					bookmarkIcon.transform.parent.gameObject.SetActive(false);
				}
				else
				{
					addButton.SetActive (data==null);
					editButton.SetActive (data!=null);
					bookmarkIcon.transform.parent.gameObject.SetActive(true);
				}
			}
		}
	}

	//初始化数据
	bool UpdateData()
	{
		// A null Para, or tile mode with no options, closes the menu and returns false so that
		// Open skips the animation; troop mode may continue with an empty list.
		if (Para == null || (Para.mode == CircleMode.Tile && Para.tList.Count == 0)) 
		{
			Close ();
			return false;
		}

		// Filled only up to btnList.Count, so with eight options only six targets exist. The
		// starting values are the buttons' current positions (zero after Reset) and are
		// overwritten by CalcBtnPosition.
		btnTarPos = new List<Vector3> (Para.tList.Count);//创建N个节点
		for (int i = 0; i < Para.tList.Count && i < btnList.Count; i++) 
		{
			btnTarPos.Add (btnList [i].transform.localPosition);
			btnList [i].gameObject.SetActive (true);
			btnList [i].GetComponent<KingdomTouchCircleBtn>().Init (Para.tList[i]);
		}

		// Required because CalcBtnPosition writes btnTarPos[0] for any count below six and would
		// fail on an empty list.
		if (Para.tList.Count > 0) 
		{
			CalcBtnPosition ();
		}

		if (Para.mode == CircleMode.Tile) 
		{
            UpdateTileBookmarkButton();

			tileG.SetActive (true);
			troopG.SetActive (false);

			string lblConTxt = "X:" + Para.tData.Location.X + ",Y:" + Para.tData.Location.Y;
			lblCoord.text = lblConTxt;

            UpdateResourceData();
		} 
		else if (Para.mode == CircleMode.Troop) 
		{
			tileG.SetActive (false);
			troopG.SetActive(true);

			// The name is prefixed with the alliance acronym in parentheses when the alliance
			// record is found, e.g. "(ABC)" then the owner name, and the result is used as a
			// localization key.
			DB.AllianceData data = DB.DBManager.inst.DB_Alliance.Get(Para.marchData.ownerAllianceId);
			System.Text.StringBuilder nameAndAllianceName = new System.Text.StringBuilder();
			if(data != null)
			{
				nameAndAllianceName.Append("(" + data.allianceAcronym + ")");
			}
			nameAndAllianceName.Append(Para.marchData.ownerUserName);
			lblAllianceName.text = ScriptLocalization.Get(nameAndAllianceName.ToString());

			// These checks are independent, so when several flags are set the last match wins
			// (returning, then encamping, then marching); when none is set the previous text
			// stays.
			if(Para.marchData.IsAttack)
			{
				lblType.text = ScriptLocalization.Get("time_bar_marching");
			}
			if(Para.marchData.IsEncamp)
			{
				lblType.text =  ScriptLocalization.Get("time_bar_uppercase_encamping");
			}
			if(Para.marchData.IsReturn)
			{
				lblType.text = ScriptLocalization.Get("time_bar_uppercase_returning");
			}

			Coordinate targetCoord = Para.marchData.targetLocation;
			// The [u] tags are NGUI underline markup around the localized "to" text and the target
			// coordinates.
			lblTargetPos.text = "[u]" + ScriptLocalization.Get("id_to") + " " + "X:" + targetCoord.X + ", Y:" + targetCoord.Y + "[/u]";
		}

		return true;
	}

	public void OnCoordClickHandler()
	{
		Debug.Log("goto");
		
		// Reads marchData, so this handler is meaningful only in troop mode.
		PVPSystem.Instance.Map.GotoLocation(Para.marchData.targetLocation);
	}
	
	/// <summary>
	/// Picks the icon and count by tile type. Every shown-count branch moves lblCoord back to
	/// corOldPos, and the final branch hides the count and raises the label by 10 units. Owner info
	/// appears only for resource and pit-mine tiles owned by someone other than the local player
	/// (owner ID nonzero and not equal to the player's uid).
	/// </summary>
	void UpdateResourceData()
	{
		if (para.tData == null)
		{
			return;
		}
		// Treats every TileType value from Resource1 through Resource4, plus PitMine, as a
		// gatherable tile.
		if ((para.tData.TileType >= TileType.Resource1 && para.tData.TileType <= TileType.Resource4) || para.tData.TileType == TileType.PitMine) 
		{
			usResType.gameObject.SetActive(true);
			lblResCount.gameObject.SetActive(true);
			
			switch(para.tData.TileType)
			{
			case TileType.Resource1:
				usResType.spriteName = "food_icon";
				break;
			case TileType.Resource2:
				usResType.spriteName = "wood_icon";
				break;
			case TileType.Resource3:
				usResType.spriteName = "ore_icon";
				break;
			case TileType.Resource4:
				usResType.spriteName = "silver_icon";
				break;
			case TileType.PitMine:
				usResType.spriteName = "dragon_fossil_icon";
				break;
			}
			
			// Raw tile value; UpdateGatherProgress runs right after this in UpdateUIInfo and can
			// replace it with a remaining-amount estimate.
			lblResCount.text = Utils.FormatThousands (para.tData.Value.ToString());
			lblCoord.transform.localPosition = corOldPos;
			if (para.tData.OwnerID != PlayerData.inst.uid && para.tData.OwnerID != 0) 
			{
				ownerG.SetActive (true);
				DB.UserData user = DB.DBManager.inst.DB_User.Get(para.tData.OwnerID);
				string allianceAcronym = null;
				if (user.allianceId != 0)
				{
					DB.AllianceData alliance = DB.DBManager.inst.DB_Alliance.Get(user.allianceId);
					if (alliance != null)
					{
						allianceAcronym = alliance.allianceAcronym;
					}
				}
				// Produces "(acronym)name" when the owner's alliance is found, otherwise just the
				// user name.
				string ownerText = " ";
				if (allianceAcronym == null)
					ownerText = user.userName;
				else 
					ownerText = "(" + allianceAcronym + ")" + user.userName;
				owner.text = ownerText;
			}
			else 
			{
				ownerG.SetActive(false);
			}
		}
		else if (para.tData.TileType == TileType.AllianceFortress) 
		{
			usResType.gameObject.SetActive(true);
			lblResCount.gameObject.SetActive(true);
			
			usResType.spriteName = "icon_fort_guard";
			lblResCount.text = Utils.FormatThousands( AllianceBuildUtils.CalcCurrentFortressDurabilityByFortressData(para.tData.FortressData).ToString());
			lblCoord.transform.localPosition = corOldPos;
			ownerG.SetActive(false);
		}
		else if (para.tData.TileType == TileType.AllianceWarehouse) 
		{
			usResType.gameObject.SetActive(true);
			lblResCount.gameObject.SetActive(true);
			
			usResType.spriteName = "icon_fort_guard";
			lblResCount.text = Utils.FormatThousands( para.tData.WareHouseData.Durability.ToString());
			lblCoord.transform.localPosition = corOldPos;
			ownerG.SetActive(false);
		}
		else if (para.tData.TileType == TileType.AllianceSuperMine) 
		{
			usResType.gameObject.SetActive(true);
			lblResCount.gameObject.SetActive(true);
			ownerG.SetActive(false);
			lblCoord.transform.localPosition = corOldPos;
			// A completed super mine shows gathered resources with an icon named after the
			// configured resource type; otherwise it shows durability with the fort icon.
			if(para.tData.SuperMineData.CurrentState == DB.AllianceSuperMineData.State.COMPLETE)
			{
				int configId = para.tData.SuperMineData.ConfigId;
				long resource = AllianceBuildUtils.GetSuperMineGatheredResources(configId);
				
				lblResCount.text = Utils.FormatThousands(resource.ToString());
				
				AllianceBuildingStaticInfo info =ConfigManager.inst.DB_AllianceBuildings.Get(configId);
				usResType.spriteName = info.ResourceType + "_icon";
			}
			else
			{
				usResType.spriteName = "icon_fort_guard";
				lblResCount.text = Utils.FormatThousands( para.tData.SuperMineData.Durability.ToString());
			}
		}
		else if (para.tData.TileType == TileType.AllianceHospital) 
		{
			usResType.gameObject.SetActive(true);
			lblResCount.gameObject.SetActive(true);
			
			usResType.spriteName = "icon_fort_guard";
			lblResCount.text = Utils.FormatThousands( para.tData.HospitalData.Durability.ToString());
			lblCoord.transform.localPosition = corOldPos;
			ownerG.SetActive(false);
		}
		else 
		{
			usResType.gameObject.SetActive(false);
			lblResCount.gameObject.SetActive(false);
			lblCoord.transform.localPosition = corOldPos+ new Vector3(0,10);
			ownerG.SetActive(false);
		}
	}
	
	/// <summary>
	/// For a gatherable tile with a running march job, it estimates what is left as value - load *
	/// progress. Load is capped at the tile value and progress = 1 - left/total. Example: value
	/// 10000, load 4000, total 100, left 25 gives progress 0.75 and a display of 7000.
	/// </summary>
	void UpdateGatherProgress()
	{
		if (para.mode == CircleMode.Tile) 
		{
			if ((para.tData.TileType >= TileType.Resource1 && para.tData.TileType <= TileType.Resource4) || para.tData.TileType == TileType.PitMine)
			{
				DB.MarchData data = DB.DBManager.inst.DB_March.Get(para.tData.MarchID);
				if (data != null)
				{
					JobHandle job = JobManager.Instance.GetJob(data.jobId);
					if (job != null && !job.IsFinished()) 
					{
						int load = data.CalculateTroopLoad();
						load = Mathf.Min (load, para.tData.Value);
						int total = job.Duration();
						int leftTime = job.LeftTime();
						float pp = 1 - (leftTime / (float)total);
						
						int per = (int)(para.tData.Value - load * pp);

                        lblResCount.text = Utils.FormatThousands(per.ToString());
					}
				}
			}
			else if(para.tData.TileType == TileType.AllianceSuperMine)
			{
				if (para.tData.SuperMineData != null && para.tData.SuperMineData.CurrentState == DB.AllianceSuperMineData.State.COMPLETE)
				{
					// For the player's own alliance the remaining amount comes from the config ID.
					// For other alliances it is Amount minus total gathered from the database
					// record, shown as "0" when it reaches zero or below.
					if(para.tData.SuperMineData.AllianceId == PlayerData.inst.allianceId)
					{
						int superMineID = para.tData.SuperMineData.ConfigId;
						
						lblResCount.text = Utils.FormatThousands( AllianceBuildUtils.GetSuperMineRemainingResources(superMineID).ToString());
					}
					else
					{
						long resource = para.tData.SuperMineData.Amount;
						DB.AllianceSuperMineData data = DB.DBManager.inst.DB_AllianceSuperMine.Get(para.tData.ResourceId);
						if (data != null)
						{
							resource = data.Amount - AllianceBuildUtils.GetSuperMineTotalGatheredResources(data);
						}
						lblResCount.text = Utils.FormatThousands( resource <= 0 ? "0" : resource.ToString());
					}
				}
			}
		}
	}
	
	/// <summary>
	/// One button sits straight up at (0, radius). For two to five buttons, they are spread evenly
	/// over the upper semicircle from (-radius, 0) to (radius, 0); with count 3 the step is 90° and
	/// the middle button lands at (0, radius). For six or more, they are spread over 360 -
	/// angleRetain degrees starting at -(180 - angleRetain)/2. With 100 and six buttons the angles
	/// are -40, 12, 64, 116, 168 and 220, which leaves a 100° gap centred straight below, where the
	/// title sits.
	/// </summary>
	void CalcBtnPosition()
	{
		int count = btnTarPos.Count;
		if(count == 1)
		{
			btnTarPos[0] = new Vector3(0, radius, 0);
		}
		else if(count < 6)
		{
			btnTarPos[0] = new Vector3(-radius, 0, 0);
			btnTarPos[count - 1] = new Vector3(radius, 0, 0);
			
			float step = ( 180f / ( count - 1 ) ) / 360f * 2 * Mathf.PI ;
			for(int i = 1; i < count - 1 ; i++)
			{
				float x = -Mathf.Cos(step * i ) * radius;
				float y = Mathf.Sin(step * i ) * radius;
				btnTarPos[i] = new Vector3(x, y);
			}
		}
		else
		{
			float anglePer = (360 - angleRetain) / (count - 1);
			float angleCurrent = - (180 - angleRetain) / 2;
			for(int i = 0; i < count; i++)
			{
				float x = -Mathf.Cos(angleCurrent / 360f * 2 * Mathf.PI) * radius;
				float y = Mathf.Sin(angleCurrent / 360f * 2 * Mathf.PI) * radius;
				btnTarPos[i] = new Vector3(x, y);
				angleCurrent += anglePer;
			}
		}
	}
	
	void PlayBtnAnimation()
	{
		// Tweens a value from 0 to 1 over openTime and calls CircleAnimation on each update;
		// easeOutBack briefly overshoots, so the buttons pass their final radius before settling.
		Hashtable param = iTween.Hash ("from", 0, "to", 1, "time", openTime, "easetype", iTween.EaseType.easeOutBack,
		                               "onupdate", "CircleAnimation", "oncomplete", "OnAnimationComplete");
		iTween.ValueTo(gameObject, param);
	}
	
	void OnAnimationComplete()
	{
		// Snaps everything to exactly the final layout in case the last tween update stopped short
		// of 1.
		CircleAnimation (1);
	}
	
	void CircleAnimation(float value)
	{
		for (int i = btnTarPos.Count - 1; i >= 0; i--) 
		{
			GameObject obj = btnList[i].gameObject;
			obj.SetActive(true);
			// Each target is scaled by the tween value, so the buttons grow out from the centre
			// together.
			obj.transform.localPosition = btnTarPos[i]*value;
		}
		// The title group slides down to -radius along with the buttons; z is held at 1.
		titleGroup.transform.localPosition = new Vector3(0 , -radius*value, 1);
	}
	
	/// <summary>
	/// Places the buttons and title at their final positions without animation.
	/// </summary>
	void ForceToTargetPlace()
	{
		for (int i = 0; i < btnTarPos.Count; i++) 
		{
			GameObject obj = btnList[i].gameObject;
			obj.transform.localPosition = btnTarPos[i];
		}
		titleGroup.transform.localPosition = new Vector3(0 , -radius);
	}
	
	/// <summary>
	/// Hides and recentres every pooled button and the title group. It clears the targets and also
	/// empties tList on the current Para object, so the options list passed in is emptied.
	/// </summary>
	void Reset()
	{
		for (int i = 0; i < btnList.Count; i++) 
		{
			btnList[i].transform.localPosition = Vector3.zero; //2016.1.26,Initialize the position
			btnList[i].gameObject.SetActive(false);
		}
		titleGroup.transform.localPosition = Vector3.zero;
		if (btnTarPos != null) 
		{
			btnTarPos.Clear ();
		}
		if (Para != null) 
		{
            Para.tList.Clear ();
		}
	}

    public void OnBookmarkButtonPressed()
    {
        // Opens the update popup when the tile already has a bookmark, otherwise the create popup
        // with the tile data.
        var tileData = PVPMapData.MapData.GetReferenceAt(Para.tData.Location);
        
	    DB.Bookmark bookmark = DB.DBManager.inst.DB_Bookmark.Get(tileData.Location);
        if (bookmark != null)
        {
            UI.UIManager.inst.OpenPopup("Bookmark/BookmarkUpdatePopup", new BookmarkUpdatePopup.Parameter()
            {
                bookmark = bookmark,
            });
        }
        else
        {
            UI.UIManager.inst.OpenPopup("Bookmark/BookmarkCreatePopup", new BookmarkCreatePopup.Parameter()
            {
                tileData = tileData
            });
        }
    }

	public override void Open(Transform parent)
	{		
		base.Open(parent);
		
		if(UpdateData())
		{
			PlayBtnAnimation();
		}
		// Refreshes the counts immediately instead of waiting for the first per-second tick.
		UpdateUIInfo (0);
		// Each Open adds one handler; it must be balanced by Close or the refresh runs more than
		// once per tick.
		AddEventHandler();
	}
	
	public override void Close()
	{
		base.Close();
		Reset();
        if (PVPSystem.Instance.IsAvailable && PVPSystem.Instance.Map != null)
        {
            PVPSystem.Instance.Map.HideHighlight();
        }
		RemoveEventHandle();
	}
	
	void Start()
	{
	}
	
	void Update () 
	{
		if(Para.mode == CircleMode.Troop)
		{
			// In troop mode the tile camera is pointed at this menu's position every frame.
			UI.UIManager.inst.tileCamera.SetTargetLookPosition(transform.position);
		}
		
		ScaleInKingdom ();
	}
	void AddEventHandler()
	{
		Oscillator.Instance.secondEvent += UpdateUIInfo;
	}

	
	void RemoveEventHandle()
	{
		// Unsubscribes only when an Oscillator exists.
		if (Oscillator.IsAvailable) 
		{
			Oscillator.Instance.secondEvent -= UpdateUIInfo;
		}
	}

	void UpdateUIInfo(int time)
	{
        // Order matters: UpdateGatherProgress runs after UpdateResourceData so that its estimate
        // overwrites the raw count.
        UpdateTileBookmarkButton();
		UpdateResourceData();
		UpdateGatherProgress();
	}
}
