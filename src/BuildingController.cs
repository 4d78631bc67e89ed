/*
 * Drives one building in the city view: it keeps the building's level and map slot in step with
 * its CityManager.BuildingItem, refreshes upgrade, working and idle effects about once a second
 * from Update, and builds the circle-menu buttons shown when the building is tapped. Selection
 * lives in static fields, so one building is selected at a time across all controllers; OnClick
 * and SelectBuilding both clear it through UnselectBuilding before writing the new one. Job state
 * comes from JobManager and research state from ResearchManager. Derived classes supply level
 * visuals through SetLevel and may extend the button lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using I2.Loc;

public class BuildingController : MonoBehaviour
{
	/// <summary>
	/// Capability flags set per building in the Inspector; AddActionButton reads CanTrainTroops,
	/// CanRally, CanTrade and CanWatchtower in that order, and only the first true one adds its
	/// function button.
	/// </summary>
	public bool CanPVEFight = false;
	public bool CanResearch = false;
	public bool CanHospital = false;
	public bool CanRally = false;
	public bool CanReinforce = false;
	public bool CanTrade = false;
	public bool CanHero = false;
	public bool CanDefense = false;
	public bool CanWatchtower = false;

	public bool CanMove = true;
	public bool CanDeconstruct = true;
	public bool CanUpgrade = true;
	public bool CanTrainTroops = true;

	public const string workingEffect = "fx_decoration_light";
	public const string updateFinishEffectNormal = "fx_jianzhushengji_small";
	public const string updateFinishEffectBig = "fx_jianzhushengji_big";

	/// <summary>
	/// Server id sent by SwapBuilding, -1 until assigned; IsID compares against mBuildingItem.mID
	/// instead.
	/// </summary>
	[HideInInspector] public long mBuildingID = -1;
	[HideInInspector] public CityManager.BuildingItem mBuildingItem;

	public CityPlotController.PLOT_TYPE mZone;

	public delegate void OnBuildingSelected ();
	public delegate void OnRefreshCollider ();

	public event OnBuildingSelected onBuildingSelected;
	public event OnRefreshCollider onRefreshCollider;

	public GameObject mLevelNr;
	public GameObject mUpgradeAnim;
	public GameObject mWachtowerWarningAnim;
	public GameObject mCanUpgradeIcon;
	public BuildingDecoration mbuildingDecoration;

	/// <summary>
	/// Level cache: RefreshStats and UpgradeFinished reload it from mBuildingItem.mLevel, while
	/// IncLevel and DecLevel change it locally.
	/// </summary>
	protected int _level = 1;
	private bool mValidPosition = true;
	private bool mPressed = false;
	/// <summary>
	/// Seconds accumulated by Update; the periodic checks run each time it passes 1.
	/// </summary>
	private float _upgradeCheck = 0;
	private int slotID = 0;
	private int mLastValidSlotId = 0;

	/// <summary>
	/// Shared selection state, one building for every controller instance, cleared together by
	/// UnselectBuilding.
	/// </summary>
	private static CityManager.BuildingItem _mSelectedBuildingItem;
	static private BuildingController _mSelectedBuildingController;
	static private GameObject _mSelectedBuilding = null;

	[HideInInspector] static public IEnumerator mGlowCR = null;

	public int SlotID
	{
		get { return slotID; }
	}

	[HideInInspector]
	static public GameObject mSelectedBuilding
	{
		get { return _mSelectedBuilding; }
		set { _mSelectedBuilding = value; }
	}

	[HideInInspector]
	static public CityManager.BuildingItem mSelectedBuildingItem
	{
		get { return _mSelectedBuildingItem; }
		set
		{
			_mSelectedBuildingItem = value;
		}
	}

	[HideInInspector]
	static public BuildingController mSelectedBuildingController
	{
		get { return _mSelectedBuildingController; }
		set
		{
			_mSelectedBuildingController = value;
		}
	}


	/// <summary>
	/// Same glory-table test as AddAdditionActionButton: true when any glory entry exists for this
	/// building's type and the feature is open for the player.
	/// </summary>
	public bool IsBuildingGloryMenuShow
	{
		get
		{
			if (mBuildingItem == null)
				return false;

			var list = ConfigManager.inst.DB_BuildingGloryMain.GetBuildingGloryMainInfoList ();
			list = list.FindAll (x => {
				return x.BuildingType == mBuildingItem.mType;
			});

			if (list != null && list.Count > 0 && PlayerData.inst.BuildingGloryOpen)
				return true;

			return false;
		}
	}

	void Start ()
	{
	}

	void OnDestroy ()
	{
	}

	/// <summary>
	/// Closes the touch circle and clears all three selection fields, so a caller that reselects
	/// starts from an empty selection.
	/// </summary>
	static public void UnselectBuilding ()
	{
		UI.UIManager.inst.CloseCityTouchCircle ();
		mSelectedBuilding = null;
		mSelectedBuildingController = null;
		mSelectedBuildingItem = null;
	}

	public void IncLevel ()
	{
		_level++;
		SetLevel (_level);
	}

	/// <summary>
	/// Level is floored at 0, but SetLevel is still called, so the visuals refresh even when the
	/// value did not change.
	/// </summary>
	public void DecLevel ()
	{
		if (_level > 0)
			_level--;
		SetLevel (_level);
	}

	public virtual void SetLevel (int value, bool loadanim = true)
	{
	}

	/// <summary>
	/// Records the slot as both current and last valid, hides that plot marker and moves onto the
	/// plot; a zero plot position leaves the transform where it was.
	/// </summary>
	public void SetMapLocation (int slotid)
	{
		mLastValidSlotId = slotID = slotid;
		CityPlotController.SetVisible (slotid, false);
		Vector3 pos = CityPlotController.GetPlotPos (slotid);
		if (Vector3.zero != pos) {
			transform.position = pos;
		}
		// Depth follows height: z becomes local y minus 2000, so y = 150 gives z = -1850 and y =
		// 100 gives -1900.
		pos = transform.localPosition;
		pos.z = pos.y;
		pos.z -= 2000f;
		transform.localPosition = pos;
	}

	public bool IsID (long ID)
	{		
		if (mBuildingItem != null)
			return mBuildingItem.mID == ID;
		return false;
	}


	/// <summary>
	/// Shows the upgrade animation only while the building job id refers to a job that exists and
	/// is not finished, then resyncs the level from the item.
	/// </summary>
	public virtual void RefreshStats ()
	{
		if (mBuildingItem != null) {
			if (null != mUpgradeAnim) {
				if (0 == mBuildingItem.mBuildingJobID)
					mUpgradeAnim.SetActive (false);
				else {
					JobHandle job = JobManager.Instance.GetJob (mBuildingItem.mBuildingJobID);
					if (job != null && !job.IsFinished ())
						mUpgradeAnim.SetActive (true);
					else
						mUpgradeAnim.SetActive (false);
				}
			}
			_level = mBuildingItem.mLevel;
			SetLevel (_level);
		}
	}

	GameObject idleEffect;
	void Update ()
	{
		if (GameEngine.IsAvailable) {
			// Throttles the checks to about once a second; subtracting 1 keeps the remainder, so
			// frames of 0.4 s reach 1.2 and leave 0.2 for the next round. The accumulator keeps
			// growing while mBuildingItem is null.
			if ((_upgradeCheck += Time.deltaTime) > 1 && mBuildingItem != null) {
				_upgradeCheck -= 1;
				// The upgrade icon needs both the next level's requirements and queue room. Queue
				// room is tested against the build time after benefit modifiers, and stays false
				// when no config exists for the next level, as at max level.
				bool Enough_Res = BuildDlg.IsRequirementsOk (mBuildingItem.mType, mBuildingItem.mLevel + 1);
				
				BuildingInfo buildingInfo = ConfigManager.inst.DB_Building.GetData (mBuildingItem.mType, mBuildingItem.mLevel + 1);
				bool hasQueueRoom = false;
				if (buildingInfo != null) {
					double baseTime = buildingInfo.Build_Time;
					double finalTime = ConfigManager.inst.DB_BenefitCalc.GetFinalData((int)baseTime, "calc_construction_time");
					hasQueueRoom = !BuildQueueManager.Instance.IsBuildQueueFull(finalTime);
				}

				if(CanShowDecoration())
				{
					ShowDecoration();
				}

				if (null != mCanUpgradeIcon) {
					mCanUpgradeIcon.SetActive (Enough_Res && hasQueueRoom);
				}
				// Only these work building types get effects: the working light while training or
				// researching, and an idle effect spawned when no child with the idle name exists,
				// never for the fortress. While working or building, the stored idle effect is
				// destroyed only if the named child and the reference both exist.
				if (IsWorkBuilding ()) {
					if (IsWorking ()) {
						ShowWorkingEffect(true);

						var idle = transform.FindChild ("fx_jianzhukongxian");
						if(null != idle && null != idleEffect)
						{
							PrefabManagerEx.Instance.Destroy (idleEffect);
						}

					} else if (IsBuilding ()) {
						ShowWorkingEffect(false);

						var idle = transform.FindChild ("fx_jianzhukongxian");
						if(null != idle && null != idleEffect)
						{
							PrefabManagerEx.Instance.Destroy (idleEffect);
						}
					} else {
						ShowWorkingEffect(false);
						var idle = transform.FindChild ("fx_jianzhukongxian");
						if(null == idle && "fortress" != mBuildingItem.mType)
						{
							idleEffect = PrefabManagerEx.Instance.Spawn (CitadelSystem.inst.idleEffectGOB, transform);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Looks the working effect up by child name on each call; a building without that child is
	/// left unchanged.
	/// </summary>
	void ShowWorkingEffect(bool show)
	{
		GameObject fx = Utils.FindChild (gameObject, workingEffect);
		if (null != fx) {
			fx.SetActive (show);
		}
	}


	/// <summary>
	/// Only the stronghold shows the city decoration, refreshed on each Update tick while the
	/// engine is ready.
	/// </summary>
	private bool CanShowDecoration ()
	{
		if(mBuildingItem.mType == "stronghold")
		{
			return true;
		}

		return false;
	}


	private void ShowDecoration()
	{
		if(mbuildingDecoration != null && GameEngine.IsReady())
		{
			mbuildingDecoration.UpdateUI(PlayerData.inst.playerCityData.decoration, 1f);
		}
	}

	/// <summary>
	/// Ignored only when building interaction is locked and the engine is unavailable at the same
	/// time. The selection is replaced before onBuildingSelected fires, so handlers can read the
	/// static selection fields.
	/// </summary>
	public void OnClick ()
	{
		if (GameDataManager.inst.IsBuildingLocked () && !GameEngine.IsAvailable)
			return;

		UnselectBuilding ();
		mSelectedBuilding = this.gameObject;
		mSelectedBuildingItem = mBuildingItem;
		mSelectedBuildingController = this;
		if (onBuildingSelected != null)
			onBuildingSelected ();

		LinkerHub.Instance.DisposeHint (transform);
	}

	protected Dictionary<string, CityCircleBtnPara> CCBPair = null;
	/// <summary>
	/// Fills ftl in display order: info first, then speed-up or upgrade, then the type's function
	/// button. Entries come from the shared CityCircleBtnCollection dictionary, so setting isActive
	/// changes the shared button object. Example: an idle non-stronghold building at level 3 of 20,
	/// with CanTrainTroops left true, gets info, upgrade and trainTroops.
	/// </summary>
	public virtual void AddActionButton (ref List<CityCircleBtnPara> ftl)
	{
		int maxLevel = ConfigManager.inst._DB_Building.GetMaxLevelByType (mBuildingItem.mType);
		bool addUpgrade = mBuildingItem.mLevel < maxLevel;
		// Deconstruct here means level above 0 and not already deconstructing; it adds no button
		// itself and instead gates the function buttons below.
		bool addDeconstruct = mBuildingItem.mLevel > 0;
		bool isWorking = false;
		long jobID = mBuildingItem.mBuildingJobID;
		int remainTime = 0;
		if (jobID > 0) {
			JobHandle job = JobManager.Instance.GetUnfinishedJob (jobID);
			if (job != null) {
				// Building time left is reduced by the free speed-up time; the training and
				// research overrides below use their job's full time left.
				remainTime = job.LeftTime () - CityManager.inst.GetFreeSpeedUpTime ();
				isWorking = true;
				JobEvent jEvent = job.GetJobEvent ();
				if (JobEvent.JOB_BUILDING_DECONSTRUCTION == jEvent)
					addDeconstruct = false;
			}
		}
		// Training time replaces building time when the training job is unfinished.
		bool isTraining = IsTraining ();
		if (isTraining) {
			jobID = mBuildingItem.mTrainingJobID;
			if (jobID > 0) {
				JobHandle job = JobManager.Instance.GetUnfinishedJob (jobID);
				if (job != null) {
					remainTime = job.LeftTime ();
				}
			}
		}
		int gold = ItemBag.CalculateCost (remainTime, 0);
		// Research is global, so any university counts while a research is in progress; its time
		// left overrides remainTime for the speed-up data.
		bool isResearching = ResearchManager.inst.CurrentResearch != null && mBuildingItem.mType == "university";
		if (isResearching) {
			long researchJobID = ResearchManager.inst.GetJobId (ResearchManager.inst.CurrentResearch);
			JobHandle job = JobManager.Instance.GetJob (researchJobID);
			remainTime = job == null ? 0 : job.LeftTime ();
		}

		// While any job runs the menu offers speed-up instead of upgrade; the gold speed-up button
		// is added only while time remains.
		bool UpgradingNotNeedBoost = isWorking || isTraining || isResearching;

		CCBPair = CityCircleBtnCollection.Instance.CircleBtnPair;
		ftl.Add (CCBPair ["buildinginfo"]);
		CCBPair ["buildinginfo"].isActive = true;

		if (UpgradingNotNeedBoost) {
			// With dragon data the dragon lair behaves like other busy buildings. Without it,
			// speed-up depends on its own unfinished building job, which also suppresses upgrade;
			// otherwise upgrade can still appear while it trains.
			if (mBuildingItem.mType == "dragon_lair") {
				if (PlayerData.inst.dragonData != null) {
					GameObject asset = AssetManager.Instance.HandyLoad ("Prefab/City/GoldBoostResAttachment") as GameObject;

					GoldBoostResAttachment.GBRAData data = new GoldBoostResAttachment.GBRAData ();
					data.remainTime = remainTime;
					CityCircleBtnPara goldSpeedupBtn = new CityCircleBtnPara (AtlasType.Gui_2, "gold_speed_up", "id_gold_speedup",
						new EventDelegate (CityTouchCircle.Instance, "OnUseGoldSpeedUpBtnClicked"), true, attachRes: asset, attachResData: data, forceEnable:false); 
					ftl.Add (CCBPair ["actionSpeedup"]);
					if (remainTime > 0) {
						ftl.Add (goldSpeedupBtn);
					}
				} else {
					jobID = mBuildingItem.mBuildingJobID;
					if (jobID > 0) {
						JobHandle job = JobManager.Instance.GetUnfinishedJob (jobID);
						if (job != null) {
							addUpgrade = false;
							GameObject asset = AssetManager.Instance.HandyLoad ("Prefab/City/GoldBoostResAttachment") as GameObject;

							GoldBoostResAttachment.GBRAData data = new GoldBoostResAttachment.GBRAData ();
							data.remainTime = remainTime;
							CityCircleBtnPara goldSpeedupBtn = new CityCircleBtnPara (AtlasType.Gui_2, "gold_speed_up", "id_gold_speedup",
								new EventDelegate (CityTouchCircle.Instance, "OnUseGoldSpeedUpBtnClicked"), true, attachRes: asset, attachResData: data, forceEnable:false); 
							ftl.Add (CCBPair ["actionSpeedup"]);
							if (remainTime > 0) {
								ftl.Add (goldSpeedupBtn);
							}
						}
					}

					if(addUpgrade)
					{
						ftl.Add (CCBPair ["buildingupgrade"]);
						CCBPair ["buildingupgrade"].isActive = true;	
					}
				}
				
			} else {			

				GameObject asset = AssetManager.Instance.HandyLoad ("Prefab/City/GoldBoostResAttachment") as GameObject;

				GoldBoostResAttachment.GBRAData data = new GoldBoostResAttachment.GBRAData ();
				data.remainTime = remainTime;
				CityCircleBtnPara goldSpeedupBtn = new CityCircleBtnPara (AtlasType.Gui_2, "gold_speed_up", "id_gold_speedup",
					new EventDelegate (CityTouchCircle.Instance, "OnUseGoldSpeedUpBtnClicked"), true, attachRes: asset, attachResData: data, forceEnable:false); 
				ftl.Add (CCBPair ["actionSpeedup"]);
				if (remainTime > 0) {
					ftl.Add (goldSpeedupBtn);
				}
			}


		} else {
			if (addUpgrade) {
				ftl.Add (CCBPair ["buildingupgrade"]);
				CCBPair ["buildingupgrade"].isActive = true;
			}
		}

		// Stronghold buttons are added unconditionally; for other buildings the chain stops at the
		// first true flag, and each function button also needs addDeconstruct.
		if (mBuildingItem.mType == "stronghold") {
			ftl.Add (CCBPair ["cityinfo"]);
			ftl.Add (CCBPair ["decoration"]);
			ftl.Add (CCBPair ["cityBoost"]);
		} else if (CanTrainTroops) {
			if(addDeconstruct)
			{
				if (mBuildingItem.mType == "fortress") {
					ftl.Add (CCBPair ["buildTraps"]);
				} else {
					ftl.Add (CCBPair ["trainTroops"]);
				}
			}
		} else if (CanRally) {
			if(addDeconstruct)
			{
				ftl.Add (CCBPair ["buildingrally"]);
			}
		} else if (CanTrade) {
			if(addDeconstruct)
			{
				ftl.Add (CCBPair ["buildingtrade"]);
			}
		} else if (CanWatchtower && addDeconstruct) 
		{
			ftl.Add (CCBPair ["watchtower"]);
		}
	}

	/// <summary>
	/// Adds the glory button when the glory table has entries for this type and the feature is
	/// open. The list is sorted by level so mGloryLevel indexes the current entry. The button is
	/// force-enabled when the building meets the next entry's minimum level and the per-user flag
	/// for this building id and level is not 1.
	/// </summary>
	public virtual void AddAdditionActionButton(ref List<CityCircleBtnPara> ftl)
	{
		if (mBuildingItem == null)
			return;
		
		var list = ConfigManager.inst.DB_BuildingGloryMain.GetBuildingGloryMainInfoList ();
		 list = list.FindAll (x => {
			return x.BuildingType == mBuildingItem.mType;
		});
				
		if (list != null && list.Count > 0 && PlayerData.inst.BuildingGloryOpen) {
			
			list.Sort ((BuildingGloryMainInfo a, BuildingGloryMainInfo b) => {
				return a.level.CompareTo (b.level);
			});
			
			var isUpgradeGlory = false;
			if (mBuildingItem.mGloryLevel >= 0 && mBuildingItem.mGloryLevel < list.Count && list [mBuildingItem.mGloryLevel].NextBuildingGloryMainInfo != null) {
				isUpgradeGlory = mBuildingItem.mLevel >= list [mBuildingItem.mGloryLevel].NextBuildingGloryMainInfo.ReqBuildingMinLevel && PlayerPrefsEx.GetIntByUid (string.Concat (new object[]{ "building_glory_upgrade_", mBuildingItem.mBuildingId, "_", mBuildingItem.mLevel }), 0) != 1;
			}
			
			// The click handler checks the lowest glory entry: below its minimum level it shows a
			// toast with that level, otherwise it opens the upgrade dialog.
			var gloryBtn = new CityCircleBtnPara (AtlasType.Gui_2, "icon_glory_upgrade", "id_prestige_level", 
			                                      new EventDelegate (delegate {
				if(mBuildingItem.mLevel < list[0].ReqBuildingMinLevel)
				{
					var dic = new Dictionary<string, string>();
					dic.Add("0", list[0].ReqBuildingMinLevel.ToString());
					
					UIManager.inst.toast.Show(ScriptLocalization.GetWithPara("toast_prestige_insufficient_level", dic), null, 4F, true);
				}else
				{
					OnUpgradeGloryClicked();
				}
			}), true,  attachRes: null, attachResData: null, forceEnable: isUpgradeGlory);

			ftl.Add (gloryBtn);
		}
	}

	internal void OnUpgradeGloryClicked()
	{		
		UIManager.inst.OpenDlg ("BuildingGlory/BuildingGloryUpgradeDlg", new BuildingGloryUpgradeDlg.Parameter () {
			buildingItem = mBuildingItem
		}, true, true, true);
	}

	/// <summary>
	/// Same selection steps as OnClick, without the lock check, the event or the hint disposal.
	/// </summary>
	public void SelectBuilding ()
	{
		UnselectBuilding ();
		mSelectedBuilding = this.gameObject;
		mSelectedBuildingItem = mBuildingItem;
		mSelectedBuildingController = this;
	}

	public void ShowUpgradeAnim ()
	{
		if (mUpgradeAnim != null)
			mUpgradeAnim.SetActive (true);
	}

	internal void HideUpgradeAnim ()
	{
		if (mUpgradeAnim != null)
			mUpgradeAnim.SetActive (false);
	}

	public void ShowWatchTowerWarningAnim ()
	{
		if (mWachtowerWarningAnim != null) {
			mWachtowerWarningAnim.SetActive (true);
		}
	}

	/// <summary>
	/// Hides the upgrade animation and resyncs the level. With isUpgrade it also plays the
	/// completion sound and effect, traces events at stronghold levels 4, 5, 10 and 15, and runs
	/// the tutorial trigger and type-specific popups.
	/// </summary>
	public void UpgradeFinished (bool isUpgrade)
	{
		if (mUpgradeAnim != null)
			mUpgradeAnim.SetActive (false);
		if (mBuildingItem != null) {
			_level = mBuildingItem.mLevel;
			SetLevel (_level);
		}
		if (isUpgrade) {
			AudioManager.Instance.PlaySound ("sfx_building_complete", false);

			if (mBuildingItem.mType == "stronghold") {
				VfxManager.Instance.CreateAndPlay ("Prefab/VFX/" + updateFinishEffectBig, transform);
				// Milestones are checked against the level just reloaded from mBuildingItem.
				if(_level == 15) {
					TrackEvent.Instance.Trace ("stronghold_level_15", TrackEvent.Type.Facebook);
				}
				if(_level == 10) {
					TrackEvent.Instance.Trace ("stronghold_level_10", TrackEvent.Type.Adjust);
				}
				if(_level == 4) {
					TrackEvent.Instance.Trace ("stronghold_level_4", TrackEvent.Type.Adjust);
				}
				if(_level == 5) {
					TrackEvent.Instance.Trace ("stronghold_level_5", TrackEvent.Type.Adjust);
				}
				TrackEvent.Instance.TraceEventToFB("Stronghold Level", "level", _level.ToString());

				AccountManager.Instance.ShowRecommendReview();
			} else {
				VfxManager.Instance.CreateAndPlay ("Prefab/VFX/" + updateFinishEffectNormal, transform);
			}
			NewTutorial.Instance.CheckTrigger (this);

			if (mBuildingItem.mType == "walls" && _level == 5) {
				AccountManager.Instance.ShowBindPop();
			}
		}
	}

	/// <summary>
	/// Working means training or, for the university, a research in progress; building jobs are
	/// checked separately by IsBuilding.
	/// </summary>
	public bool IsWorking ()
	{
		if (mBuildingItem == null)
			return false;
		bool isTraining = IsTraining ();
		bool isResearching = ResearchManager.inst.CurrentResearch != null && mBuildingItem.mType == "university";
		bool isWorking = isTraining || isResearching;
		return isWorking;
	}

	public bool IsWorkBuilding ()
	{
		if (mBuildingItem == null)
			return false;
		if ("barracks" == mBuildingItem.mType || "sanctum" == mBuildingItem.mType 
			|| "range" == mBuildingItem.mType || "stables" == mBuildingItem.mType 
			|| "workshop" == mBuildingItem.mType  || "university" == mBuildingItem.mType
			|| "forge" == mBuildingItem.mType || "fortress" == mBuildingItem.mType) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Resource building controllers never count as training; any other building needs an
	/// unfinished training job.
	/// </summary>
	public bool IsTraining ()
	{
		if (mBuildingItem == null)
			return false;
		if (this is BuildingControllerResource)
			return false;
		bool isTraining = false;
		long jobID = mBuildingItem.mTrainingJobID;
		if (jobID > 0) {
			JobHandle job = JobManager.Instance.GetUnfinishedJob (jobID);
			if (job != null) {
				isTraining = true;
			}
		}
		return isTraining;
	}

	public bool IsBuilding ()
	{
		if (mBuildingItem == null)
			return false;
		bool isBuilding = false;
		long jobID = mBuildingItem.mBuildingJobID;
		if (jobID > 0) {
			JobHandle job = JobManager.Instance.GetUnfinishedJob (jobID);
			if (job != null) {
				isBuilding = true;
			}
		}
		return isBuilding;
	}

	/// <summary>
	/// Serializable so it can be edited in the Inspector: a texture with a scale defaulting to 1.2.
	/// </summary>
	[Serializable]
	public class BuildingStage
	{
		public UITexture mObject;
		public float mScale = 1.2f;
	}

	public virtual void OnChanged()
	{

	}

	/// <summary>
	/// Asks the server to move this building into bc's slot; on the response both buildings
	/// exchange slots. tempSlotId is needed because SetMapLocation overwrites slotID before bc is
	/// moved.
	/// </summary>
	public void SwapBuilding(BuildingController bc)
	{
		Hashtable postData = Utils.Hash("building_id", mBuildingID, "slot_id", bc.slotID);
		
		MessageHub.inst.GetPortByAction("City:moveObject").SendRequest(postData,
		               (bool ret, object data) =>
		               {                		                   
		                   int tempSlotId = slotID;
			               	SetMapLocation(bc.slotID);
			               	bc.SetMapLocation(tempSlotId);

			               VfxManager.Instance.CreateAndPlay("Prefab/VFX/" + updateFinishEffectNormal, transform);
			               VfxManager.Instance.CreateAndPlay("Prefab/VFX/" + updateFinishEffectNormal, bc.transform);
		               },
		               true);
	}

}
