/*
 * Switches alliance recruitment between open and closed. The two buttons show the current state,
 * and pressing the visible one swaps them and saves at once, keeping the language and public
 * message.
 */
using UnityEngine;
using DB;
using UI;

public class AllianceChangeRecruitmentHeader : AllianceCustomizeHeader
{
	[SerializeField] GameObject m_PublicButton;
	[SerializeField] GameObject m_PrivateButton;

	protected override void UpdateUI()
	{
		base.UpdateUI();
		m_PublicButton.SetActive(!allianceData.isPirvate);
		m_PrivateButton.SetActive(allianceData.isPirvate);
	}

	public void OnPublicPressed()
	{
		m_PublicButton.SetActive(false);
		m_PrivateButton.SetActive(true);
		SendRequest();
	}

	public void OnPrivatePressed()
	{
		m_PublicButton.SetActive(true);
		m_PrivateButton.SetActive(false);
		SendRequest();
	}

	/// <summary>
	/// The active button, not allianceData, decides what is sent and what the success toast
	/// reports.
	/// </summary>
	bool IsPrivate
	{
		get
		{
			return m_PrivateButton.activeSelf;
		}
	}

	void SendRequest()
	{
		AllianceManager.Instance.SetupAllianceInfo(allianceData.language, allianceData.publicMessage, IsPrivate, SetupAllianceCallback);
	}

	void SetupAllianceCallback(bool ret, object data)
	{
		if (ret)
		{
			string open = Utils.XLAT("alliance_settings_uppercase_open_button");
			string close = Utils.XLAT("alliance_settings_uppercase_closed_button");
			string toast = Utils.XLAT("toast_alliance_open_recruitment_changed");
			UIManager.inst.toast.Show(string.Format(toast, IsPrivate ? close : open), null, 4f);
		}
	}
}
