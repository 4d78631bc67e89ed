/*
 * Dialog for a seven-day event. A day tab bar picks the day, and a content bar switches between a
 * quest panel and a store panel, each filled for that day. OnOpen fills the UI and then subscribes
 * to data-change, user-update and per-second events. Each of these leads back to UpdateUI or
 * ResetTime. OnClose unsubscribes and disposes both panels. The selected day in _day is shared by
 * all methods; it is not reset on close, so reopening keeps the last chosen day.
 */
using DB;
using I2.Loc;
using UI;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Seven days dlg.
/// </summary>
public class SevenDaysDlg : Dialog
{	
	public UIButtonBar daysBar;
	public UIButtonBar contentBar;
	
	public SevenDaysQuestDetail quests;
	public SevenDaysStoreDetail stores;

	public GameObject[] btStatus;
	public GameObject[] viewStatus;

	public UILabel curreny;
	public UILabel title;
	public UILabel timeLabel;
	
	/// <summary>
	/// Maps a 1-based day to [storeFinished, questFinished]. A day is stored only when at least one
	/// of the two is true.
	/// </summary>
	private Dictionary<int,List<bool>> _daysbtStatus = new Dictionary<int, List<bool>>();
	
	/// <summary>
	/// Holds -1 until the first UpdateUI picks the current event day; after that it is the 1-based
	/// selected day.
	/// </summary>
	private int _day = -1;
	
	private void OnDaysChange(int index)
	{
		// The bar index is 0-based and the day is 1-based, so index 2 means day 3. Choosing the
		// same day again skips the refresh.
		if (_day == index + 1)
		{
			return;
		}
		
		_day = index + 1;
		
		UpdateUI();
	}

	public void OnIAPClick()
	{
		Utils.ShowNotEnoughGoldTip();
	}
	
	/// <summary>
	/// Example: if on day 3 only the store is finished, the entry is [true,false]. Then btStatus[2]
	/// is shown, and if day 3 is selected, viewStatus[0] is on and viewStatus[1] is off.
	/// viewStatus[i] reads values[i], so it must have no more than two entries, in store-then-quest
	/// order.
	/// </summary>
	private void ResetBtStatus()
	{
		_daysbtStatus.Clear();
		int totalDays = DBManager.inst.DB_SevenDays.TotalDays;
		int day = 1;
		
		for (int i = 0; i < totalDays; i++)
		{
			bool storeFinish = false;
			storeFinish = DBManager.inst.DB_SevenDays.IsFinih(day);
			
			List<bool> values = new List<bool>();
			values.Add(storeFinish);
			
			bool questFinish = DBManager.inst.DB_SevenQuests.IsFinish(day);
			values.Add(questFinish);
			
			if (storeFinish || questFinish)
			{
				_daysbtStatus.Add(day,values);
			}

			day++;
		}
		
		// btStatus[i] stands for day i+1.
		for (int i = 0; i < btStatus.Length; i++)
		{
			var hasStatus = _daysbtStatus.ContainsKey(i + 1);
			NGUITools.SetActive(btStatus[i],hasStatus);
		}
		
		for (int i = 0; i < viewStatus.Length; i++)
		{
			var hasStatus = _daysbtStatus.ContainsKey(_day);
			if (!hasStatus)
			{
				NGUITools.SetActive(viewStatus[i],hasStatus);
				continue;
			}
			
			var values = _daysbtStatus[_day];
			NGUITools.SetActive(viewStatus[i],values[i]);
		}
	}

	/// <summary>
	/// Index 0 shows the store panel and index 1 the quest panel; any other index hides both.
	/// </summary>
	private void OnViewChange(int index)
	{
		NGUITools.SetActive(quests.gameObject, index == 1);
		NGUITools.SetActive(stores.gameObject, index == 0);
		if (index == 1)
		{
			quests.SetData(_day);
		}
		if (index == 0)
		{
			stores.SetData(_day);
		}
	}

	public override void OnOpen(UIControler.UIParameter orgParam = null)
	{
		base.OnOpen(orgParam);
		
		title.text = ScriptLocalization.Get("event_7_days_title",true);
		// UpdateUI runs before the handlers are attached, so setting daysBar.SelectedIndex during
		// it cannot reach OnDaysChange.
		UpdateUI();
		AddEventHandler();
	}
	
	private void UpdateUI()
	{
		// On the first call only, selects the current event day and moves the tab bar to its
		// 0-based index.
		if (_day == -1)
		{
			_day = DBManager.inst.DB_SevenDays.GetCurrentDay();
			daysBar.SelectedIndex = _day - 1;
		}
		// Only the visible panel is refreshed; the hidden one is filled when OnViewChange shows
		// it.
		if (quests.gameObject.activeSelf)
		{
			quests.SetData(_day);
		}
		if (stores.gameObject.activeSelf)
		{
			stores.SetData(_day);
		}
		ResetBtStatus();
		curreny.text = Utils.FormatThousands(PlayerData.inst.hostPlayer.Currency.ToString());
		ResetTime();
	}
	
	/// <summary>
	/// Counts from the current day's RemainTime. Example: if day 2 has 3600 s left and day 4 is
	/// selected, the result is (4-2-1)*86400+3600 = 90000 s until day 4 starts. If day 1 is
	/// selected instead, the result is (1-2-1)*86400+3600 = -169200, which is shown as expired.
	/// </summary>
	private void ResetTime()
	{
		int currentDay = DBManager.inst.DB_SevenDays.GetCurrentDay();
		SevenDaysData data = DBManager.inst.DB_SevenDays.GetSevenDaysData(currentDay);
		int remaintime = 0;
		if (null != data)
		{
			remaintime = data.RemainTime;
		}
		int remaindTimeConverted = 0;
		// Red is kept for an expired day and for the current-day countdown; only a day that has
		// not started turns green.
		Color currentLabelColor = Color.red;
		
		if (_day == currentDay)
		{
			remaindTimeConverted = remaintime;
		}
		else
		{
			remaindTimeConverted = (_day - currentDay - 1) * 86400 + remaintime;
		}
		
		Dictionary<string, string> para = new Dictionary<string, string>();
		string scriptKey = string.Empty;
		if (remaindTimeConverted < 0)
		{
			scriptKey = "event_reward_expired";
		}
		else if (_day == currentDay)
		{
			scriptKey = "event_7_days_finishes_in_num";
			para.Add("0",Utils.FormatTime(remaindTimeConverted,true,false));
		}
		else
		{
			currentLabelColor = Color.green;
			scriptKey = "event_7_days_starts_in_num";
			para.Add("0",Utils.FormatTime(remaindTimeConverted,true,false));
		}
		
		string timeStr = ScriptLocalization.GetWithPara(scriptKey,para,true);
		timeLabel.color = currentLabelColor;
		timeLabel.text = timeStr;
	}
	
	private void OnProcess(int time)
	{
		// Runs on every Oscillator second tick so the countdown label stays current.
		ResetTime();
	}
	
	private void AddEventHandler()
	{
		DBManager.inst.DB_SevenDays.onDataChanged += OnDataChange;
		DBManager.inst.DB_SevenQuests.onDataChanged += OnDataChange;
		DBManager.inst.DB_User.onDataUpdate += OnUserDataUpdate;
		Oscillator.Instance.secondEvent += OnProcess;
		daysBar.OnSelectedHandler += OnDaysChange;
		contentBar.OnSelectedHandler += OnViewChange;
	}
	
	private void OnUserDataUpdate(long uid)
	{
		// Only updates for the host player refresh the dialog.
		if (uid == PlayerData.inst.uid)
		{
			UpdateUI();
		}
	}

	private void OnDataChange(long day)
	{
		UpdateUI();
	}
	
	private void RemoveEventHandler()
	{
		DBManager.inst.DB_SevenDays.onDataChanged -= OnDataChange;
		DBManager.inst.DB_SevenQuests.onDataChanged -= OnDataChange;
		DBManager.inst.DB_User.onDataUpdate -= OnUserDataUpdate;
		// Oscillator.Instance is touched only while IsAvailable reports it still exists.
		if (Oscillator.IsAvailable)
		{
			Oscillator.Instance.secondEvent -= OnProcess;
		}
		daysBar.OnSelectedHandler -= OnDaysChange;
		contentBar.OnSelectedHandler -= OnViewChange;
	}

	public override void OnClose(UIControler.UIParameter orgParam = null)
	{
		base.OnClose(orgParam);
		RemoveEventHandler();
		// Disposing resets each panel's cached day, so the next SetData rebuilds its rows.
		quests.Dispose();
		stores.Dispose();
	}
}
