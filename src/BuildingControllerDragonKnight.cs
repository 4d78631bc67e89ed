/*
 * Controls the dragon knight chamber building. It keeps an equipment collection UI over the
 * building in step with the player's dragon knight, refreshing it on Start, on re-enable, in
 * InitBuilding and when a forge job completes. When the dragon passes level 9 and no knight exists
 * yet, it shows a summon button over the building. The touch circle offers detail, forge, enhance
 * and armory buttons, plus speed-up and gold speed-up while a forge job runs; the gold speed-up
 * asks for confirmation in a popup before the request is sent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;
using I2.Loc;

public class BuildingControllerDragonKnight : BuildingControllerNew
{
	/// <summary>
	/// Collection UI returned by UpdateEquipmentCollectionUI and passed back into it on each
	/// refresh.
	/// </summary>
	private CollectionUI m_CollectionUI;

	/// <summary>
	/// Set by Start. Unity calls OnEnable before the first Start, so this flag makes OnEnable skip
	/// its refresh until Start has run; later re-enables do refresh.
	/// </summary>
	private bool m_Start;
	/// <summary>
	/// Summon button shown over the building. OnDragonDataChanged opens it, and a knight data
	/// change for the local player closes it.
	/// </summary>
	private CollectionUI mCollectionDragonKnight;

    private void Start()
    {
        m_Start = true;
		UpdateCollectionUI(PlayerData.inst.dragonKnightData);
    }

    private void OnEnable()
    {
		MessageHub.inst.GetPortByAction("job_complete").AddEvent(OnJobCompleted);

		if (m_Start)
		{
			UpdateCollectionUI(PlayerData.inst.dragonKnightData);
		}
    }

    private void OnDisable()
    {
		// The message hub is touched only while the engine is ready and not shutting down, so a
		// disable during teardown skips unhooking.
		if(GameEngine.IsAvailable && GameEngine.IsReady() && !GameEngine.IsShuttingDown)
		{
			MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
		}
    }

    public override void InitBuilding()
	{
		base.InitBuilding();

		onBuildingSelected += OnBuildingSelected;

		UpdateCollectionUI(PlayerData.inst.dragonKnightData);

		DB.DBManager.inst.DB_Dragon.onDataChanged += OnDragonDataChanged;
		DB.DBManager.inst.DB_DragonKnight.onDataChanged += OnDragonKnightDataChanged;
	}

	public override void Dispose()
	{
		base.Dispose();

		onBuildingSelected -= OnBuildingSelected;

		MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);

		DB.DBManager.inst.DB_Dragon.onDataChanged -= OnDragonDataChanged;
		DB.DBManager.inst.DB_DragonKnight.onDataChanged -= OnDragonKnightDataChanged;
	}

	void OnDragonKnightDataChanged(DB.DragonKnightData data)
	{
		if(data.UserId != PlayerData.inst.uid)
		{
			return;
		}
		if(null == mCollectionDragonKnight)
		{
			return;
		}
		mCollectionDragonKnight.Close();
	}

	/// <summary>
	/// Checks in order that no summon button is open, no knight exists and the change belongs to
	/// the local player. The button is then added only for a dragon above level 9, so level 10 gets
	/// it and level 9 does not. The button stays open after a click.
	/// </summary>
	void OnDragonDataChanged(long id)
	{
		if(null != mCollectionDragonKnight)
		{
			return;
		}
		
		if(null != PlayerData.inst.dragonKnightData)
		{
			return;
		}

		if(PlayerData.inst.uid != id)
		{
			return;
		}
		
		if(PlayerData.inst.dragonData.Level > 9)
		{
			CityCircleBtnPara p = new CityCircleBtnPara(AtlasType.Gui_2, "btn_dragon_knight_summon", "id_build", new EventDelegate(delegate(){
				UIManager.inst.OpenDlg("DragonKnight/DragonKnightProfileDlg", null, true, true);
			}));
			p.closeAfterClick = false;
			mCollectionDragonKnight = CollectionUIManager.Instance.OpenCollectionUI(transform, p, CollectionUI.CollectionType.TrainSoldier);
		}

		
	}

	/// <summary>
	/// Only job completion messages carrying a Hashtable whose event_type equals the dragon knight
	/// forge job refresh the collection UI; any other payload is ignored.
	/// </summary>
	private void OnJobCompleted(object orgData)
	{
		Hashtable result = orgData as Hashtable;
		if (result != null)
		{
			int event_type = 0;
			DatabaseTools.UpdateData(result, "event_type", ref event_type);

			if (event_type == (int)JobEvent.JOB_DK_FORGE)
			{
                UpdateCollectionUI(PlayerData.inst.dragonKnightData);
			}
		}
	}

    /// <summary>
    /// Only the local player's knight drives the UI; with no knight data, the current UI is left as
    /// it is.
    /// </summary>
    private void UpdateCollectionUI(DB.DragonKnightData dragonKnightData)
    {
		if (dragonKnightData == null || dragonKnightData.UserId != PlayerData.inst.uid)
		{
			return;
		}

		m_CollectionUI = UpdateEquipmentCollectionUI(m_CollectionUI, BagType.DragonKnight);
    }

	/// <summary>
	/// Buttons come from the shared CircleBtnPair map. Speed-up is added whenever the knight has a
	/// forge job id above 0. The gold speed-up button is added only while that forge job still has
	/// time left, and it carries the remaining time for its attachment.
	/// </summary>
	public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
    {
		CCBPair = CityCircleBtnCollection.Instance.CircleBtnPair;

		ftl.Add(CCBPair["dk_detail"]);

		DragonKnightData knightData = PlayerData.inst.dragonKnightData;
		if(null != knightData)
        {
          if(knightData.ForgeJobId > 0)
		  {
			ftl.Add(CCBPair["actionSpeedup"]);
            JobHandle handle = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_DK_FORGE);
			if( handle && handle.LeftTime() > 0)
			{
				GameObject prefab = AssetManager.Instance.HandyLoad("Prefab/City/GoldBoostResAttachment", null) as GameObject;
				GoldBoostResAttachment.GBRAData d = new GoldBoostResAttachment.GBRAData();
				d.remainTime = handle.LeftTime();

				CityCircleBtnPara p = new CityCircleBtnPara(AtlasType.Gui_2, "gold_speed_up", "id_gold_speedup", new EventDelegate(this, "OnUseGoldSpeedUpBtnClicked"), true, 
                                            null, prefab, d);
				ftl.Add(p);
			}
          }
        }

		ftl.Add(CCBPair["dk_forge"]);
		ftl.Add(CCBPair["dk_enhance"]);
		ftl.Add(CCBPair["dk_armory"]);
	}

	/// <summary>
	/// Prices the whole remaining time of the forge job because startTime is 0. The popup shows the
	/// cost and calls ConFirmCallBack on confirm.
	/// </summary>
	void OnUseGoldSpeedUpBtnClicked()
	{
		DragonKnightData knightData = PlayerData.inst.dragonKnightData;
		if(null != knightData)
		{
			JobHandle job = JobManager.Instance.GetUnfinishedJob(knightData.ForgeJobId);
			if (job)
			{
				int startTime = 0;
				int totalTime = job.LeftTime();
				int remainTime = totalTime - startTime;
				GoldConsumePopup.Parameter p = new GoldConsumePopup.Parameter();
				int goldNum = ItemBag.CalculateCost(remainTime);
				p.confirmButtonClickEvent	= ConFirmCallBack;
				p.lefttime = totalTime;
				p.goldNum = goldNum;
				p.freetime = startTime;
				Dictionary<string, string> para = new Dictionary<string, string>();
				para.Add("num", goldNum.ToString());
				p.description = ScriptLocalization.GetWithPara("confirm_gold_spend_upgrade_instant_desc", para, true);
				UIManager.inst.OpenPopup("GoldConsumePopup", p);
			}
		}
	}

	/// <summary>
	/// Recomputes the gold cost at confirm time from the job's current time left. No request is
	/// sent once that time has reached 0.
	/// </summary>
	void ConFirmCallBack()
	{
		DragonKnightData knightData = PlayerData.inst.dragonKnightData;
		if(null != knightData)
		{
			JobHandle job = JobManager.Instance.GetUnfinishedJob(knightData.ForgeJobId);
			if (job)
			{
				int startTime = 0;
				int totalTime = job.LeftTime();
				int remainTime = totalTime - startTime;
				if (totalTime - startTime > 0)
				{
					int gold = ItemBag.CalculateCost(totalTime - startTime);
					Hashtable postData = new Hashtable();
					postData.Add("job_id", knightData.ForgeJobId);
					postData.Add("gold", gold);
					MessageHub.inst.GetPortByAction("City:speedUpByGold").SendRequest(postData);
				}
			}
		}
	}
    /// <summary>
    /// Always reports the building as not idle.
    /// </summary>
    public override bool IsIdleState()
    {
        return false;
    } 
	void OnBuildingSelected()
	{
		CitadelSystem.inst.OpenTouchCircle ();
        CityTouchCircle.Instance.Title = Utils.XLAT("dragon_knight_chamber");
        AudioManager.Instance.StopAndPlaySound("sfx_city_click_dragon_knight_chamber");
    }
}
