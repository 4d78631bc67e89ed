using WatchEntityType = WatchType;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WatchtowerMarchesItemRenderer : MonoBehaviour
{
	public UIButton m_GotoButton;
	public UIButton m_InfoButton;
	public UILabel m_ToLabel;
	public UILabel m_LeftTimeLabel;
	public UISprite m_ProgressForeground;
	public UISlider m_ProgressBar;
	public UILabel m_PurposeLabel;

	public event Action<Hashtable> OnMarchDetail;

	public UITexture iconTexture;
	public UILabel ownerNameLable;
	public UIButton ignoreBtn;
	public UIButton repatriateBtn;

	public DB.MarchData marchData
	{
		get;
		protected set;
	}

	public DB.RallyData rallyData
	{
		get;
		protected set;
	}

	private WatchEntity m_Entity;

    private Color32 COORDS_COLOR = new Color32(221, 164, 41, 255);

	public WatchEntity entity
	{
		get { return m_Entity; }
	}

	bool m_Start = false;
	
	void OnEnable()
	{
		Oscillator.Instance.secondEvent += OnSecondHandler;	//借用秒定时器来更新进度条
		if (m_Start)
	    {
			OnSecondHandler(NetServerTime.inst.ServerTimestamp);
	    }
	}

	void OnDisable()
	{
		if (Oscillator.IsAvailable)
		{
			Oscillator.Instance.secondEvent -= OnSecondHandler;	//借用秒定时器来更新进度条

		}
	}

	void OnStart()
    {
	    OnSecondHandler(NetServerTime.inst.ServerTimestamp);
        m_Start = true;
    }

	void OnSecondHandler(int timeStamp)
	{
		if (m_Entity.m_Type == WatchEntityType.March)
		{
			int t_TowerLevel = WatchtowerUtilities.GetWatchtowerLevel();
			if (t_TowerLevel >= 3)
			{
				int t_StartTime = marchData.startTime;
				int t_EndTime = marchData.endTime;

				float t_Progress = (float)(timeStamp - t_StartTime) / (float)(t_EndTime - t_StartTime);
				m_ProgressBar.value = Mathf.Clamp01(t_Progress);

				int t_IntervalTime = t_EndTime - timeStamp;
				string t_MarchingText = Utils.XLAT("watchtower_march_arriving_in");
				m_LeftTimeLabel.text = t_MarchingText + Utils.FormatTime((t_IntervalTime > 0) ? t_IntervalTime : 0,false,false);
			}
			else
			{
				m_ProgressBar.value = 0f;
				m_LeftTimeLabel.text = Utils.XLAT("watchtower_march_unlock_level3_requirement");
			}
		}
		else
		{
			int t_TowerLevel = WatchtowerUtilities.GetWatchtowerLevel();
			if (t_TowerLevel >= 3)
			{
				int t_StartTime = rallyData.waitTimeDuration.startTime;
				int t_EndTime = rallyData.waitTimeDuration.endTime;
				float t_Progress = (float)(timeStamp - t_StartTime) / (float)(t_EndTime - t_StartTime);
				m_ProgressBar.value = Mathf.Clamp01(t_Progress);

				int t_IntervalTime = t_EndTime - timeStamp;
				string t_RallyingText = Utils.XLAT("watchtower_march_rallying_time_remaining");
				m_LeftTimeLabel.text = t_RallyingText + Utils.FormatTime((t_IntervalTime > 0) ? t_IntervalTime : 0,false,false);
			}
			else
			{
				m_ProgressBar.value = 0f;
				m_LeftTimeLabel.text = Utils.XLAT("watchtower_march_unlock_level3_requirement");
			}
		}
	}

	public void SetData(WatchEntity entity, Action<Hashtable> onMarchDetail)
	{
	    OnMarchDetail += onMarchDetail;
		m_Entity = entity;

		if (m_Entity.m_Type == WatchEntityType.March)
		{
		    marchData = DB.DBManager.inst.DB_March.Get(m_Entity.m_Id);
		}
		else
		{
		    rallyData = DB.DBManager.inst.DB_Rally.Get(m_Entity.m_Id);
		}

		int t_TowerLevel = WatchtowerUtilities.GetWatchtowerLevel();

		UpdateMarchType(t_TowerLevel);
		UpdateCoordinate(t_TowerLevel);
		UpdateProgressBar(t_TowerLevel);

		UpdateIgnoreBtn();
		UpdateRepatriateBtn();

		UpdateUserInfo();
		OnSecondHandler(NetServerTime.inst.ServerTimestamp);
	}

	private void UpdateIgnoreBtn()
	{
		ignoreBtn.gameObject.SetActive(!WatchtowerUtilities.IgnorMap[entity]);

		if(marchData != null && marchData.type == DB.MarchData.MarchType.trade)
		{
			ignoreBtn.gameObject.SetActive(false);
		}
	}

	void UpdateRepatriateBtn()
	{
		if(m_Entity.m_Type == WatchEntityType.March)
		{
		    marchData = DB.DBManager.inst.DB_March.Get(m_Entity.m_Id);
		    if(marchData.type == DB.MarchData.MarchType.reinforce)
		    {
		        repatriateBtn.gameObject.SetActive(true);
		        ignoreBtn.gameObject.SetActive(false);
		    }else if(marchData.type == DB.MarchData.MarchType.fortress_reinforce)
		    {
		        repatriateBtn.gameObject.SetActive(false);
		        ignoreBtn.gameObject.SetActive(false);
		    }else if(marchData.type == DB.MarchData.MarchType.wonder_reinforce)
		    {
		        repatriateBtn.gameObject.SetActive(false);
		        ignoreBtn.gameObject.SetActive(false);
		    }else
		    {
		        repatriateBtn.gameObject.SetActive(false);
		    }
		}else
		{
		    repatriateBtn.gameObject.SetActive(false);
		}
	}

	void UpdateUserInfo()
	{
		DB.UserData userData = null;
		if(marchData != null)
		{
			userData = DB.DBManager.inst.DB_User.Get(marchData.ownerUid);
		}
		else
		{
			userData = DB.DBManager.inst.DB_User.Get(rallyData.ownerUid);
		}
		
		if(userData != null)
		{
			SetUserInfo();
		}
		else
		{
			Hashtable data = new Hashtable();
			data["uids"] = new List<long>(){marchData != null ? marchData.ownerUid : rallyData.ownerUid};
			MessageHub.inst.GetPortByAction("PVP:getIncomingMarchOwnerDefaultInfo").SendRequest(data, (bool arg1, object arg2) => 
			{
				if(arg1)
				{
					Utils.ExecuteInSecs(0.01f, SetUserInfo);
				}
			}, true);
		}
	}

	void SetUserInfo()
	{
		if(m_Entity.m_Type == WatchEntityType.March)
		{
		    marchData = DB.DBManager.inst.DB_March.Get(m_Entity.m_Id);
		    DB.UserData userData = DB.DBManager.inst.DB_User.Get(marchData.ownerUid);
		    DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(marchData.ownerAllianceId);
		    if(userData != null)
			{
			    CustomIconLoader.Instance.requestCustomIcon(iconTexture, userData.PortraitIconPath, userData.Icon, false);
			    ownerNameLable.text = (allianceData != null ? System.String.Format("({0})", allianceData.allianceAcronym): string.Empty) + userData.userName;
    		}
		}else
		{      
		    rallyData = DB.DBManager.inst.DB_Rally.Get(m_Entity.m_Id);
		    DB.UserData userData = DB.DBManager.inst.DB_User.Get(rallyData.ownerUid);
		    DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(rallyData.ownerAllianceId);
		    if(userData != null)
			{
			    CustomIconLoader.Instance.requestCustomIcon(iconTexture, userData.PortraitIconPath, userData.Icon, false);

			    ownerNameLable.text = (allianceData != null ? System.String.Format("({0})", allianceData.allianceAcronym) : string.Empty) + userData.userName;
    		}
		}
	}


	public void OnGotoClick()
	{
		if(m_Entity.m_Type == WatchEntityType.March)
		{
		    if(!MapUtils.CanGotoTarget(marchData.endLocation.K))
		    {
                UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"));
				return;
		    }
		    PVPMap.PendingGotoRequest = marchData.endLocation;
		}else
		{
		    DB.CityData cityData = DB.DBManager.inst.DB_City.Get(rallyData.ownerCityId);
		    Coordinate location;
		    DB.MarchData t_MData = DB.DBManager.inst.DB_March.Get(rallyData.rallyMarchId);
		    if(t_MData != null)
		    {
		        location = t_MData.endLocation;
		    }else
		    {
		        location = rallyData.location;
		    }
		    if(!MapUtils.CanGotoTarget(location.K))
		    {
                UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"));
				return;
		    }
		    PVPMap.PendingGotoRequest = location;
		}
        if(PlayerData.inst.IsInPit)
        {
			if(GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PitMode)
			{
				UIManager.inst.Cloud.CoverCloud(()=>{
						CitadelSystem.inst.OnLoadWorldMap(); }
						);
			}
        }else
        {
			if(GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
			{
				UIManager.inst.Cloud.CoverCloud(()=>{ CitadelSystem.inst.OnLoadWorldMap(); }
						);
			}
        }
		UIManager.inst.CloseDlg();
	}

	void UpdateMarchType(int towerLevel)
	{
	    if (towerLevel < 0)
	    {
			m_PurposeLabel.text = "Activity";
	    }else if (m_Entity.m_Type == WatchEntityType.March)
		{
		    if (marchData.type == DB.MarchData.MarchType.trade)
		    {
		        m_PurposeLabel.text = Utils.XLAT("watchtower_march_trade");
		    }
		    else if (marchData.type == DB.MarchData.MarchType.reinforce)
		    {
		        m_PurposeLabel.text = Utils.XLAT("watchtower_march_reinforce");
		    }
		    else if (marchData.type == DB.MarchData.MarchType.scout)
		    {
		        m_PurposeLabel.text = Utils.XLAT("watchtower_march_scout");
		    }
		    else if (marchData.isNormalAttack)
		    {
		        m_PurposeLabel.text = Utils.XLAT("watchtower_march_attack");
		    }
		    else if (marchData.type == DB.MarchData.MarchType.rally_attack)
		    {
		        m_PurposeLabel.text = Utils.XLAT("watchtower_march_rally");
		    }
            else if (marchData.type == DB.MarchData.MarchType.fortress_reinforce)
		    {
		        m_PurposeLabel.text = Utils.XLAT("watchtower_march_reinforce");
		    }
            else if (marchData.type == DB.MarchData.MarchType.wonder_reinforce)
		    {
		        m_PurposeLabel.text = Utils.XLAT("watchtower_march_reinforce");
		    }
		    else
		    {
		        m_PurposeLabel.text = Utils.XLAT("watchtower_march_attack");
		    }
		}else
		{
		    m_PurposeLabel.text = Utils.XLAT("watchtower_march_rallying");
		}
	}

	void UpdateCoordinate(int towerLevel)
	{
		if (towerLevel >= 0)
		{
		    Coordinate endLocation;
		    if(m_Entity.m_Type == WatchEntityType.March)
		    {
		        endLocation = marchData.endLocation;
		    }else
		    {
		        DB.CityData cityData = DB.DBManager.inst.DB_City.Get(rallyData.targetCityId);
		        DB.MarchData t_MarchData = DB.DBManager.inst.DB_March.Get(rallyData.rallyMarchId);
		        if(t_MarchData != null)
		        {
		            endLocation = t_MarchData.endLocation;
		        }else
		        {
		            endLocation = rallyData.location;
		        }
		    }
            uint rgb = Utils.GetRGBFromColor32(COORDS_COLOR);
            if(MapUtils.IsPitWorld(endLocation.K))
            {
                string kStr = "[0000ff]";
			    m_ToLabel.text = string.Format(" {0}{1}{2} X:{3}{4}{5} Y:{6}{7}{8}", 
                kStr, Utils.XLAT("id_fire_kingdom"), "[-]", kStr, endLocation.X, "[-]", kStr, endLocation.Y, "[-]");
            }else
            {
                string kStr = "[0000ff]";
			    m_ToLabel.text = string.Format(" K:{0}{1}{2} X:{3}{4}{5} Y:{6}{7}{8}", 
                kStr, endLocation.K, "[-]", kStr, endLocation.X, "[-]", kStr, endLocation.Y, "[-]");
            }
			m_GotoButton.gameObject.SetActive(true);
		}
		else
		{
			m_ToLabel.text = string.Empty;
			m_GotoButton.gameObject.SetActive(false);
		}
	}

	void UpdateProgressBar(int towerLevel)
	{
		if (towerLevel >= 3)
		{
			m_ProgressForeground.color = m_Entity.GetColor();
		}
		else
		{
			m_LeftTimeLabel.text = Utils.XLAT("watchtower_march_unlock_level3_requirement");
		}
	}

	void UpdateInfoBtn(int towerLevel)
	{

	}

	public void OnInfoClick()
	{
		Hashtable t_SendHashtable = new Hashtable();

		t_SendHashtable["city_id"] = PlayerData.inst.cityId;
		t_SendHashtable["uid"] = PlayerData.inst.uid;

		if(m_Entity.m_Type == WatchEntityType.March)
		{
		    t_SendHashtable["type"] = marchData.type.ToString();
		    t_SendHashtable["opp_uid"] = marchData.ownerUid;
		    t_SendHashtable["entity_id"] = marchData.marchId;
		}else
		{
		    t_SendHashtable["type"] = DB.MarchData.MarchType.rally.ToString();
		    t_SendHashtable["opp_uid"] = rallyData.ownerUid;
		    t_SendHashtable["entity_id"] = rallyData.rallyId;
		}
#if UNITY_EDITOR
		foreach(object key in t_SendHashtable.Keys)
		{
			Logger.Debug("Withdraw {0} : {1}", key, t_SendHashtable[key]);
		}
#endif
		HubPort t_HubPort = MessageHub.inst.GetPortByAction("PVP:getIncomingMarchDetail");
		t_HubPort.SendRequest(t_SendHashtable, (bool ret, object data) =>
		{
			Hashtable t_Detail = data as Hashtable;

			if(t_Detail == null)
				return;
#if UNITY_EDITOR
			foreach(object key in t_Detail.Keys)
			{
				Logger.Debug("Withdraw {0} : {1}", key, t_Detail[key]);
			}
#endif
            UIManager.inst.OpenPopup("WatchTowerDetailPopup", new WatchTowerDetailPopup.Parameter()
			{
				hashtable = t_Detail,
				entity = entity
			});
		},true);
	}

	public void OnIgnoreBtnClick()
	{
		ignoreBtn.gameObject.SetActive(false);
		WatchtowerUtilities.IgnorMap[entity] = true;
	}

	public void OnRepatriateBtnClick()
	{
		SendTroopHome(marchData.ownerUid);
	}

	public void SendTroopHome(long marchUid)
	{
		if(marchData != null&&marchData.state == DB.MarchData.MarchState.marching&& marchData.type == DB.MarchData.MarchType.reinforce)
		{
			UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter()
			{
				title = Utils.XLAT("id_uppercase_confirm"),
				description = Utils.XLAT("send_troops_back_description"),
				leftButtonText = Utils.XLAT("id_uppercase_no"),
				leftButtonClickEvent = null,
				rightButtonText = Utils.XLAT("id_uppercase_yes"),
				rightButtonClickEvent = () =>
				{
					MessageHub.inst.GetPortByAction("PVP:sendIncomingReinforceBack").SendRequest(
						Utils.Hash("uid",PlayerData.inst.uid,
							"march_id",marchData.marchId,
							"back_uid",marchData.ownerUid),null,true);
				}
			});
		}else
		{
		UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter()
		{
			title = Utils.XLAT("id_uppercase_confirm"),
			description = Utils.XLAT("embassy_reinforcement_send_back_description"),
			leftButtonText = Utils.XLAT("id_uppercase_no"),
			leftButtonClickEvent = null,
			rightButtonText = Utils.XLAT("id_uppercase_yes"),
			rightButtonClickEvent = () =>
			{
				MessageHub.inst.GetPortByAction("City:sendEmbassyTroopsBack").SendRequest(
					Utils.Hash("uid",PlayerData.inst.uid,
						"city_id",PlayerData.inst.cityId,
						"back_uid",marchUid),null,true);
			}
		});
		}
	}
}
