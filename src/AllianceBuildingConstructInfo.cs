/*
 * Status panel of the detail dialog: SeedData stores an InfoData and shows its text lines through
 * defaultGroup, and shows timeGroup with a formatted remaining time only when showtime is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllianceBuildingConstructInfo : MonoBehaviour
{
	public Icon defaultGroup;
	public GameObject timeGroup;

	public UILabel remainTime;

	bool hasInited;
	InfoData data;

	/// <summary>
	/// The caller sets the order of content; remaintime is formatted only while showtime is true.
	/// </summary>
	public class InfoData
	{
		public bool showtime = false;
		public int remaintime;
		public List<string> content = new List<string>();
		public bool updateTime = true;
	}

	public void SeedData(InfoData infodata)
	{
		data = infodata;
		UpdateData();
	}

	void UpdateData()
	{
		if (data.showtime)
		{
			timeGroup.SetActive (true);
			remainTime.text = Utils.FormatTime (data.remaintime,true,false);
		}
		else
		{
			timeGroup.SetActive (false);
		}
		defaultGroup.SetData(null,data.content.ToArray());
	}

	void UpdateRemainTime()
	{
	}

	public void Clear()
	{
		// Only detaches the per-second handler; the stored data stays.
		RemoveEventHandler();
	}

	void AddEventHandler()
	{
		hasInited = true;
		Oscillator.Instance.secondEvent += Process;
	}
	void Process(int time)
	{
		if(data != null && data.updateTime)
		{
			UpdateRemainTime();
		}
	}

	void RemoveEventHandler()
	{
		hasInited = false;
		if(Oscillator.IsAvailable)
		{
			Oscillator.Instance.secondEvent -= Process;
		}
	}
}
