/*
 * Drives the HUD entry for the seven-day event. The entry stays hidden unless the event has at
 * least seven days, shows a red dot when any day has a finished store or quest, and shows a
 * countdown to the end of day 7. Start and data-change events run UpdateUI, while the per-second
 * Oscillator event runs only RefreshTime. Handlers are added in OnEnable and removed in OnDisable,
 * but not while the engine is missing, not ready or shutting down.
 */
using UnityEngine;
using DB;
using I2.Loc;
using UI;

public class SevenDaysHUD : MonoBehaviour
{
	public GameObject rootNode;
	public GameObject redPoint;
	public UILabel remainTime;
	
	void Start()
	{
		rootNode.SetActive(false);
		UpdateUI();
	}

	private void UpdateUI()
	{
		// Day 7 is treated as the last day of the event.
		int sevenDayID = 7;
		int totalDays = DBManager.inst.DB_SevenDays.TotalDays;
		
		if (totalDays < sevenDayID)
		{
			NGUITools.SetActive(rootNode, false);
			return;
		}
		
		int day = 1;
		bool showRedPoint = false;
		bool showNode = false;
		
		// Stops at the first day with a finished store or quest. showNode ends true only when that
		// day's quest is the finished one; if no day qualifies, it ends false.
		for (int i = 0; i < totalDays; i++)
		{
			bool storeFinish = false;

			storeFinish = DBManager.inst.DB_SevenDays.IsFinih(day);
			
			showNode = DBManager.inst.DB_SevenQuests.IsFinish(day);
			
			if (storeFinish || showNode)
			{
				showRedPoint = true;
				break;
			}
			day++;
		}
		
		NGUITools.SetActive(redPoint.gameObject, showRedPoint);

		SevenDaysData data = DBManager.inst.DB_SevenDays.GetSevenDaysData(sevenDayID);
		// Once day 7 has expired, the entry stays visible only when showNode is true.
		if (data != null && data.IsExpired)
		{
			NGUITools.SetActive(rootNode, false);
			NGUITools.SetActive(rootNode, showNode);
		}
		else
		{
			NGUITools.SetActive(rootNode, true);
		}

		RefreshTime();
	}
	
	/// <summary>
	/// The time to the end is the current day's RemainTime plus whole days up to day 7. Example: on
	/// day 5 with 7200 s left, 7200+(7-5)*86400 = 180000 s. If the current day has no data, a full
	/// 86400 s is assumed for it.
	/// </summary>
	private void RefreshTime()
	{
		int sevenDayID = 7;
		SevenDaysData data = DBManager.inst.DB_SevenDays.GetSevenDaysData(sevenDayID);
		if (data == null)
		{
			return;
		}
		if (data.IsExpired)
		{
			remainTime.text = ScriptLocalization.Get("id_finished", true);
			return;
		}
		
		int currentDay = DBManager.inst.DB_SevenDays.GetCurrentDay();
		int endDay = 7;
		
		int seconds = 86400;
		SevenDaysData curData = DBManager.inst.DB_SevenDays.GetSevenDaysData (currentDay);
		if (curData != null)
		{
			seconds = curData.RemainTime;
		}
		seconds += (endDay - currentDay) * 86400;
		
		// At zero or below, shows the finished text and stops the per-second updates.
		if (seconds <= 0)
		{
			remainTime.text = ScriptLocalization.Get("id_finished", true);
			if (Oscillator.IsAvailable)
			{
				Oscillator.Instance.secondEvent -= OnSecondEvent;
			}
		}
		else
		{
			remainTime.text = Utils.FormatTime(seconds,true,false);
		}			
	}
	
	public void OnClickHandler()
	{
		UIManager.inst.OpenDlg( "Activity/SevenDaysEventDlg",null,true,true,true);
	}
	
	private void OnEnable()
	{
		AddEventHandler();
	}

	private void OnDataChange(long configId)
	{
		UpdateUI();
	}
	
	private void OnSecondEvent(int time)
	{
		RefreshTime();
	}
	
	private void AddEventHandler()
	{
		DBManager.inst.DB_SevenDays.onDataChanged += OnDataChange;
		DBManager.inst.DB_SevenQuests.onDataChanged += OnDataChange;
		Oscillator.Instance.secondEvent += OnSecondEvent;
	}
	
	private void RemoveEventHandler()
	{
		DBManager.inst.DB_SevenDays.onDataChanged -= OnDataChange;
		DBManager.inst.DB_SevenQuests.onDataChanged -= OnDataChange;
		if (Oscillator.IsAvailable)
		{
			Oscillator.Instance.secondEvent -= OnSecondEvent;
		}
	}
	
	private void OnDisable()
	{
		if (GameEngine.IsAvailable && GameEngine.IsReady() && !GameEngine.IsShuttingDown)
		{
			RemoveEventHandler();
		}
	}
}
