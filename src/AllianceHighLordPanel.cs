/*
 * Shows the alliance's high lord. SetDetails fills name, power, city level, portrait and title and
 * shows the panel, or hides it when member is null, and returns whether it is shown. While shown,
 * the panel subscribes to the Oscillator's per-second event. OnSecond writes the time left on the
 * temporary-highlord job only when the member holds the temporary lord title. The info button is
 * disabled for the player's own entry and otherwise passes the member to the callback.
 */
using UnityEngine;
using DB;

public class AllianceHighLordPanel : MonoBehaviour {

	public UILabel m_LordTitle;
	public UILabel m_LordName;
	public UILabel m_LordPower;
	public UILabel m_LordLevel;
	public UIButton m_InfoButton;
	public UILabel m_CountDown;
	public UITexture m_Icon;
	private AllianceMemberData m_Member;
	private JobHandle m_Job;

	// 点击用户icon回调
	private System.Action<AllianceMemberData> m_Callback;

	public bool SetDetails(AllianceMemberData member, System.Action<AllianceMemberData> callback)
	{
		m_Member = member;
		m_Callback = callback;

		bool showHighLord = (member != null);
		if (showHighLord)
		{
			// Show adds OnSecond each time it runs, so repeated SetDetails calls with a member
			// stack the handler.
			Show();
			UserData userdata = DBManager.inst.DB_User.Get(member.uid);
			CityData cityData = DBManager.inst.DB_City.GetByUid(member.uid);

			m_LordName.text = userdata.userName;
			m_LordPower.text = Utils.FormatThousands(userdata.power.ToString());
			m_LordLevel.text = cityData.level.ToString();
			CustomIconLoader.Instance.requestCustomIcon(m_Icon, userdata.PortraitIconPath, userdata.Icon);

			if (member.uid == GameEngine.Instance.PlayerData.uid)
			{
				m_InfoButton.isEnabled = false;
			}
			else
			{
				m_InfoButton.isEnabled = true;
			}

			m_LordTitle.text = PlayerData.inst.allianceData.GetTitleName(member.title);
			// The job is fetched once here. If there is none, m_Job stays null and OnSecond does
			// nothing.
			m_Job = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_TEMP_HIGHLORD);
		}
		else
		{
			Hide();
		}

		return showHighLord;
	}

	private void Show()
	{
		gameObject.SetActive(true);
		Oscillator.Instance.secondEvent += OnSecond;
	}

	private void Hide()
	{
		gameObject.SetActive(false);
		// Unsubscribes only when the Oscillator reports it is available.
		if (Oscillator.IsAvailable)
			Oscillator.Instance.secondEvent -= OnSecond;
	}

	private void OnSecond(int timestamp)
	{
		if (m_CountDown == null || m_Job == null)
			return;

		if (m_Member != null && m_Member.title == (int)Title.tempLordTitle)
		{
			int endTime = m_Job.EndTime();
			int remainTime = endTime - timestamp;
			// Negative remainders clamp to 0. For example, end 1000 at timestamp 1010 shows zero
			// time.
			remainTime = remainTime > 0 ? remainTime : 0;
			m_CountDown.text = Utils.FormatTime(remainTime, false, false);
		}
		else
		{
			m_CountDown.text = string.Empty;
		}
	}

	public void OnInfoButtonClicked()
	{
		if (m_Callback != null)
			m_Callback(m_Member);
	}
}
