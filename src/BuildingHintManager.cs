/*
 * Periodically points the player at an idle building. Init reads a stronghold level limit, a daily
 * show limit and a check interval from game config and hooks OnSecond to the per-second tick. At
 * each interval, NeedCheckState decides whether to look, and CheckIdleBuildings opens a hint
 * bubble on the first idle building it finds. The daily count lives in player prefs under
 * recordcount and is incremented by BuildingHintPopup when rewards are claimed, while Hashint
 * stays true as long as a bubble is up and blocks further checks.
 */
using UnityEngine;

using System.Collections;
using UI;
using Hashtable = System.Collections.Hashtable;

public class BuildingHintManager : MonoBehaviour
{
	const string path = "Prefab/UI/Dialogs/Tutorial/";
	public  const string talkmode = "TalkMode";
    const string recordtime = "idleBuildingShowTime";
    public const string recordcount= "idleBuildingShowCount";
    
	int	 refreshtime;
	int currenttick;
	int strongholdlevel;
	int maxcount;
	bool hashint;

	private static BuildingHintManager _instance = null;
	/// <summary>
	/// Created on first access as a new GameObject carrying this component.
	/// </summary>
	public static BuildingHintManager Instance {
		get {
			if (_instance == null) {
				GameObject tmpObject = new GameObject();
				_instance = tmpObject.AddComponent<BuildingHintManager>();
				tmpObject.name = "BuildingHintManager";
			} 
			return _instance;
		}
	}

	public void Init()
	{
		strongholdlevel = ConfigManager.inst.DB_GameConfig.GetData("building_idle_max_level").ValueInt;
        maxcount = ConfigManager.inst.DB_GameConfig.GetData("building_idle_max_times").ValueInt;
		Oscillator.Instance.secondEvent += OnSecond;
		refreshtime = ConfigManager.inst.DB_GameConfig.GetData("building_idle_interval").ValueInt;

	}

	public void Dispose()
	{
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
	}

	public bool Hashint
	{
		get{ return hashint;}
		set{ hashint = value;}
	}

	public void CheckIdleBuildings()
	{
        int i = 0;
        BuildingControllerNew bc = null;
        // i and bc are declared outside the loop so the match found before the break can be moved
        // to the end of the list afterwards.
        for (; i < CitadelSystem.inst.GobBuildings.Count; i++)
        {
            var building = CitadelSystem.inst.GobBuildings[i];
            if (null == building) continue;
            bc = building.GetComponent<BuildingControllerNew>();
            if (null != bc && bc.IsIdleState())
			{
                BuildingIdleInfo bii = ConfigManager.inst.DB_BuildingIdle.GetBuildingIdleInfoByBuildingType(bc.mBuildingItem.mType);
                // The click handler clears hashint so checks can resume, then opens
                // BuildingHintPopup for this building's type.
                CityCircleBtnPara btn1 = new CityCircleBtnPara(AtlasType.Gui_2, "btn_idle", "id_train", new EventDelegate(() => {
                    hashint = false;
                    UIManager.inst.OpenPopup("BuildingHintPopup", new BuildingHintPopup.Parameter { buildingType = bii.buildingtype });
                    bc.RefreshStats();
                }));
                CollectionUIManager.Instance.OpenCollectionUI(bc.transform, btn1, CollectionUI.CollectionType.IdleHint);
                hashint = true;
                break;
			}
		}
		if(hashint)
        {
            //把idle建筑放到视角最前面 
		    CitadelSystem.inst.GobBuildings.RemoveAt(i);
		    CitadelSystem.inst.GobBuildings.Add(bc.gameObject);
		}
	}

    void OnSecond(int time)
	{
		currenttick++;
		// Fires once every refreshtime seconds. A refreshtime of zero or below never matches,
		// because the tick is already 1 when first compared.
		if(currenttick == refreshtime)
		{
			if(NeedCheckState())
			{
				CheckIdleBuildings();
			}
			currenttick = 0;
		}
	}

	bool NeedCheckState()
    {
        // Hints are only offered while the stronghold level is below the configured limit.
        bool stronghold = strongholdlevel > CitadelSystem.inst.MStronghold.mBuildingItem.mLevel;
        bool recordOk = false; 
        // On the very first check the time is stored, the count starts at 0 and the check may go
        // ahead.
        if (!PlayerPrefsEx.HasKey("idleBuildingShowTime"))
        {
            PlayerPrefsEx.SetString("idleBuildingShowTime", NetServerTime.inst.UpdateTime.ToString());
            PlayerPrefsEx.SetInt(recordcount,0);
            recordOk=true;
        }
        else
        {
            double lasttime = double.Parse(PlayerPrefsEx.GetString("idleBuildingShowTime"));
            bool istoday = NetServerTime.inst.IsToday(lasttime);
            if (istoday)
            {
                int count= PlayerPrefsEx.GetInt(recordcount);
                // On the same day, checks are allowed until the count reaches maxcount; with
                // maxcount 3, counts 0, 1 and 2 pass.
                recordOk = count < maxcount;
            }
            else 
            {
                 // A new day restarts the count at 0.
                 PlayerPrefsEx.SetString("idleBuildingShowTime", NetServerTime.inst.UpdateTime.ToString());
                 PlayerPrefsEx.SetInt(recordcount, 0);
                 recordOk = true;
            }
        }
        return stronghold && recordOk && !hashint;
    }
}
