/*
 * Runs the daily-reward building: it shows at most one of three hint objects (chest, free casino,
 * free marksman) over the building and builds the touch-circle buttons for daily rewards, casino,
 * jackpot, artifacts and marksman. InitBuilding subscribes to user data, stats and marksman
 * updates, each of which reruns ShowBuildingTipInfo, and Dispose removes the same handlers.
 * OnIconClickHandler follows the same priority as the hints, so it opens whichever reward the
 * visible hint points to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using I2.Loc;

// 每日收获
public class BuildingControllerDailyReward : BuildingControllerNew
{
	public GameObject chest;
	public GameObject freeCasino;
	public GameObject freeMarksman;

	public override void InitBuilding()
	{
		base.InitBuilding();

		onBuildingSelected += OnBuildingSelected;
		DB.DBManager.inst.DB_User.onDataChanged += OnUserDataChange;
		DB.DBManager.inst.DB_Stats.onDataChanged += OnUserStatusDataChange;
		MarksmanPayload.Instance.onMarksmanDataUpdated += OnMarksmanDataUpdated;

		ShowBuildingTipInfo();

	}
	public override void Dispose()
	{
		base.Dispose();

		onBuildingSelected -= OnBuildingSelected;
		DB.DBManager.inst.DB_User.onDataChanged -= OnUserDataChange;
		DB.DBManager.inst.DB_Stats.onDataChanged -= OnUserStatusDataChange;
		MarksmanPayload.Instance.onMarksmanDataUpdated -= OnMarksmanDataUpdated;
	}

	/// <summary>
	/// Picks one hint by priority: a ready chest wins, then a free roulette spin, then a free
	/// marksman refresh; when none applies, all three are hidden. For example, with no chest ready
	/// but both a free spin and a free refresh available, only freeCasino is shown.
	/// </summary>
	void ShowBuildingTipInfo()
	{
		if (DB.DBManager.inst.DB_DailyActives.HadReadyOpenChest())
		{
			NGUITools.SetActive(chest, true);
			NGUITools.SetActive(freeCasino, false);
			NGUITools.SetActive(freeMarksman, false);
		}
		else if (!DB.DBManager.inst.DB_DailyActives.HadReadyOpenChest() && CasinoFunHelper.Instance.isFreeSpinRoulette())
		{
			NGUITools.SetActive(chest, false);
			NGUITools.SetActive(freeCasino, true);
			NGUITools.SetActive(freeMarksman, false);
		}
		else if (MarksmanPayload.Instance.IsRefreshFree)
		{
			NGUITools.SetActive(chest, false);
			NGUITools.SetActive(freeCasino, false);
			NGUITools.SetActive(freeMarksman, true);
		}
		else
		{
			NGUITools.SetActive(chest, false);
			NGUITools.SetActive(freeCasino, false);
			NGUITools.SetActive(freeMarksman, false);
		}
	}

	/// <summary>
	/// Stat changes are filtered by name. Only names containing "casino_play" trigger a refresh;
	/// every other stat change is ignored.
	/// </summary>
	void OnUserStatusDataChange(string statsName)
	{
		if (statsName.Contains("casino_play"))
		{
			ShowBuildingTipInfo();
		}
	}


	/// <summary>
	/// User data changes for other players are ignored; only the local player's uid refreshes the
	/// hints.
	/// </summary>
	void OnUserDataChange(long uid)
	{
		if (uid == PlayerData.inst.uid)
		{
			ShowBuildingTipInfo();
		}
	}

	void OnMarksmanDataUpdated()
	{
		ShowBuildingTipInfo();
	}

    public override void AddActionButton (ref List<CityCircleBtnPara> ftl)
    {
		AudioManager.Instance.PlaySound("sfx_city_click_tavern");
        CityCircleBtnPara p = new CityCircleBtnPara (AtlasType.Gui_2, "icon_dally_rewards", "id_daily_reward", new EventDelegate (delegate() {
            OnDailyRewardClickHandler();
		})); 
		ftl.Add (p);

         p = new CityCircleBtnPara (AtlasType.Gui_2, "icon_casino", "id_fortune_teller", new EventDelegate (delegate() {
			CasinoFunHelper.Instance.ShowFirstCasinoScene();
		})); 
		ftl.Add (p);

		p = new CityCircleBtnPara(AtlasType.Gui_2, "icon_jackpot", "id_crystal_ball", new EventDelegate(delegate ()
		{
			CasinoFunHelper.Instance.ShowJackpotScene();
		}));
		// The jackpot button is built first but added only if no jackpot_min_level config exists
		// or the stronghold level reaches that value. For example, with a minimum of 10, a level 9
		// stronghold gets no jackpot button while level 10 does.
		GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("jackpot_min_level");
		if (gameConfigInfo == null || CityManager.inst.mStronghold.mLevel >= gameConfigInfo.ValueInt)
		{
			ftl.Add(p);
		}

        p = new CityCircleBtnPara (AtlasType.Gui_2, "icon_artifact", "id_artifact_map", new EventDelegate (delegate() {
			OnArtifactBoardClickHandler();
		}));  
          
		ftl.Add (p);  

		p = new CityCircleBtnPara (AtlasType.Gui_2, "icon_marksman", "id_lucky_archer", new EventDelegate (delegate() {
			MarksmanPayload.Instance.ShowFirstMarksmanScene();
		}));  
        
		ftl.Add (p);  

		CityTouchCircle.Instance.Title = ScriptLocalization.Get("tavern_name", true);

    }

    /// <summary>
    /// Refreshes daily quests on the server before opening the popup. The popup opens in the
    /// callback whatever the request result.
    /// </summary>
    public void OnDailyRewardClickHandler()
    {
		RequestManager.inst.SendRequest("Quest:refreshDailyQuest", null, (bool arg1, object arg2) => 
		{
			UIManager.inst.OpenPopup("DailyActivy/DailyActiviesPopup", null);
		});
        
    }

    /// <summary>
    /// Sends the player's world id to load artifact data. The artifact dialog opens only when the
    /// request succeeds, with the response passed as an ArrayList, which becomes null if the
    /// response is another type.
    /// </summary>
    public void OnArtifactBoardClickHandler()
    {
		Hashtable hash = new Hashtable();

		hash.Add("world_id", PlayerData.inst.userData.world_id);

        RequestManager.inst.SendRequest ("Artifact:loadArtifact", hash, (bool ret, object data) => {
            if (ret)
            {
                UIManager.inst.OpenDlg("Artifact/ArtifactDlg",
                    new ArtifactDlg.Parameter { artifactData = data as ArrayList } ,true,true);                 
            }                
        });           
    }

	/// <summary>
	/// Uses the same priority as ShowBuildingTipInfo, so a click opens what the shown hint
	/// advertises. When no hint applies, only the sound plays.
	/// </summary>
	public void OnIconClickHandler()
	{
        AudioManager.Instance.PlaySound("sfx_city_click_tavern");
        if (DB.DBManager.inst.DB_DailyActives.HadReadyOpenChest())
		{
			RequestManager.inst.SendRequest("Quest:refreshDailyQuest", null, (bool arg1, object arg2) =>
			{
				UIManager.inst.OpenPopup("DailyActivy/DailyActiviesPopup", null);
			});
		}
		else if (!DB.DBManager.inst.DB_DailyActives.HadReadyOpenChest() && CasinoFunHelper.Instance.isFreeSpinRoulette())
		{
            CasinoFunHelper.Instance.ShowFirstCasinoScene();
		}
        else if(MarksmanPayload.Instance.IsRefreshFree)
        {
            MarksmanPayload.Instance.ShowFirstMarksmanScene();
        }
    }

	void OnBuildingSelected()
	{
		CitadelSystem.inst.OpenTouchCircle();
	}
}
