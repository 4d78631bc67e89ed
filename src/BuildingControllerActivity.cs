/*
 * Adds a timed notice board and an activity entry point to a building. A per-second server tick
 * shows the board for five seconds after each update interval, which is re-rolled between 120 and
 * 180 seconds every time, with a countdown to the current time-limited activity's start or end.
 * Tapping the building loads the activity data, then opens the activity dialog or shows a toast
 * that no event has started.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;
using I2.Loc;
using Ixnelix;
using Pathfinding.Serialization.JsonFx;

public class BuildingControllerActivity : BuildingControllerNew
{
	public const int SHOW_TIME = 5;
    
    int _updateTime = 0;
    bool __isShow = false;
    /// <summary>
    /// Setting the flag also shows or hides activityTextContainer, so the container always matches
    /// the flag.
    /// </summary>
    bool _isShow
    {
        get {
            return __isShow;
        }
        set
        {
            __isShow = value;
            activityTextContainer.gameObject.SetActive(value);
        }
    }
	public int UPDATE_TIME_DELAY = 120;

    public Transform activityTextContainer;
    public UILabel activityText;

    /// <summary>
    /// Removing before adding keeps repeated enabling from subscribing OnSecond twice.
    /// </summary>
    private void OnEnable()
    {
        Oscillator.Instance.secondEvent -= OnSecond;
        Oscillator.Instance.secondEvent += OnSecond;
    }

    private void OnDisable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }

    public override void InitBuilding ()
	{
		base.InitBuilding ();
		onBuildingSelected += OnBuildingSelected;
		Oscillator.Instance.secondEvent += OnSecond;
        activityText.text = string.Empty;
        _isShow = false;
    }

	public override void Dispose ()
	{
		base.Dispose ();
		onBuildingSelected -= OnBuildingSelected;
		if (Oscillator.IsAvailable)
		{
			Oscillator.Instance.secondEvent -= OnSecond;
		}	
	}

	/// <summary>
	/// Adds the sign button after the base buttons.
	/// </summary>
	public override void AddActionButton (ref List<CityCircleBtnPara> ftl)
	{
		base.AddActionButton(ref ftl);

		ftl.Add (CCBPair ["sign"]);
	}

	/// <summary>
	/// Outside the editor, reports the click as JSON before loading the activity data; the dialog
	/// or toast comes from LoadDataCallBack once the data arrives.
	/// </summary>
	private void OnBuildingSelected()
    {
		if (!Application.isEditor)
		{
			BIClick click = new BIClick();
			click.key = "Activity";
            click.value = "click";
            BIFormat format = new BIFormat();
			format.d_c1 = click;
			string content = JsonWriter.Serialize(format);
			IxnelixBi.Instance.TraceEvent("clickbuilding",content);
		}	

		ActivityManager.Intance.LoadTimeLimitActivityData(LoadDataCallBack);
    }

    private void LoadDataCallBack()
    {	
		AudioManager.Instance.PlaySound("sfx_city_click_event_center", false);
		if (ActivityManager.Intance.isActivityExist) 
		{		
			UIManager.inst.OpenDlg ("Activity/ActivityMainDlg",  null, true, true, true);
		}
		else 
		{
            string tips = ScriptLocalization.Get("event_not_started_description", true);
       	 	UIManager.inst.toast.Show(tips, null, 4f, false);
        }
    }

    public void OnSecond(int serverTime)
	{
		// Example: with _updateTime 1000 and delay 150, ticks up to 1150 keep it; tick 1151 resets
		// _updateTime to 1151 and rolls a new delay. The board shows through tick 1156 and hides
		// from 1157.
		if (serverTime - _updateTime > UPDATE_TIME_DELAY) {
			_updateTime = serverTime;
			UPDATE_TIME_DELAY = (int)(UnityEngine.Random.value * 60 + 120);
		}

		if (serverTime - _updateTime <= SHOW_TIME)
		    ShowBoard();
		else
		    HideBoard();
	}
	    
	public void ShowBoard()
    {        
	    // Text is written only when the board turns on, so the countdown stays fixed for those
	    // five seconds; without a current activity nothing happens.
	    if(!_isShow)
	    {	
			RoundActivityData currentData = ActivityManager.Intance.CurrentTimeLimitActivity;
	        if (currentData != null)
	        {	           
				_isShow = true;                		                    

				ActivityMainSubInfo mainSubInfo = ConfigManager.inst.DB_ActivityMainSub.GetData(currentData.CurrentRound.ActivitySubConfigID);
				ActivityMainInfo mainInfo = ConfigManager.inst.DB_ActivityMain.GetData(mainSubInfo.ActivityMainID);
				if (NetServerTime.inst.ServerTimestamp < currentData.StartTime)
		        {										
					var dic = new Dictionary<string, string>();
					dic.Add("1", mainInfo.LocalName);
					dic.Add("2", Utils.FormatTime1(currentData.StartTime - NetServerTime.inst.ServerTimestamp));
					dic.Add("3", Utils.XLAT("event_scrolling_begin"));
					activityText.text = ScriptLocalization.GetWithPara ("event_scrolling_event_time", dic, true);
				}
		        else if (NetServerTime.inst.ServerTimestamp < currentData.EndTime)
		        {					
					var dic = new Dictionary<string, string>();
					dic.Add("1", mainInfo.LocalName);
					dic.Add("2", Utils.FormatTime1(currentData.EndTime - NetServerTime.inst.ServerTimestamp));
					dic.Add("3", Utils.XLAT("event_scrolling_finish"));					
					activityText.text = ScriptLocalization.GetWithPara ("event_scrolling_event_time", dic, true);
				}
			}
	    }
    }

    public void HideBoard()
    {
        if(_isShow)
        {
            _isShow = false;
        }
    }
}
