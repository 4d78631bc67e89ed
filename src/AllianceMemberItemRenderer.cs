/*
 * Draws one alliance member row with a crown for the title, the portrait, the name, and the power
 * in an online or an offline style. SetData stores the alliance, the user and the title, then
 * draws the whole row. UpdateOnlineStatus later checks the member against a list of online channel
 * ids and redraws only the status part. Clicking the row opens the member options popup with both
 * the member's title and the viewer's title.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class AllianceMemberItemRenderer : MonoBehaviour, IMemberItemRenderer, IOnlineUpdateable {
	public UITexture m_MemberPortrait;
	public UITexture m_MemberCrown;
	public UISprite m_MemberFlag;
	public UILabel m_MemberName;
	public UILabel m_OnlinePower;
	public UILabel m_OfflinePower;
	public UILabel m_Online;
	public UILabel m_Offline;

	private DB.AllianceData m_AllianceData;
	private DB.UserData m_UserData;
	private int m_Title;

	public void SetData(DB.AllianceData allianceData, DB.UserData userData, int title) {
		m_AllianceData = allianceData;
		m_UserData = userData;
		m_Title = title;

		// Marks the viewer's own row online whatever the stored flag says, so that row never shows
		// as offline.
		if (m_UserData.uid == PlayerData.inst.uid)
			m_UserData.online = true;
		UpdateUI();
	}

	public void SetNominate(bool nominate) {
	}

	public void OnItemClick() {
		AllianceMemberOptionPopup.Parameter param = new AllianceMemberOptionPopup.Parameter();
		param.targetUserData = m_UserData;
		param.targetTitle = m_Title;
		DB.AllianceMemberData member = m_AllianceData.members.Get(PlayerData.inst.uid);
		// A viewer who is not in the member list is passed on as title 0.
		param.yourTitle = member != null ? member.title : 0;
		param.yourUserData = PlayerData.inst.userData;
		UIManager.inst.OpenPopup("Alliance/AllianceMemberOptionPopup", param);
	}

	public void UpdateOnlineStatus(List<long> onlineStatus) {
		// Starts from offline. A matching channelId sets it back to online and stamps lastLogin
		// with the server time, so when the member later drops off the list the offline time
		// counts from the last poll that still saw them.
		m_UserData.online = false;
		for (int i = 0; i < onlineStatus.Count; ++i) {
			if (onlineStatus[i] == m_UserData.channelId) {
				m_UserData.online = true;
				m_UserData.lastLogin = NetServerTime.inst.ServerTimestamp;
				break;
			}
		}
		UpdateStatus();
	}

	private void UpdateUI() {
		// Title 0 has no crown, so the crown object is hidden for it.
		m_MemberCrown.gameObject.SetActive(m_Title != 0);
		string imagePath = AllianceUtilities.GetCrownIconPath(m_Title);

		BuilderFactory.Instance.HandyBuild(m_MemberCrown, imagePath, null, true, false, string.Empty);
		Utils.SetPortrait(m_MemberPortrait, m_UserData.PortraitPath);
		m_MemberName.text = m_UserData.userName;
		UpdateStatus();
	}

	private void UpdateStatus() {
		// Crown and flag tint, label choice and power text all follow the online flag, so SetData
		// and every online poll leave the row in the same state.
		if (m_UserData.online) {
			m_MemberCrown.color = Color.white;
			m_MemberFlag.color = Color.white;
			m_Online.gameObject.SetActive(true);
			m_Offline.gameObject.SetActive(false);
			m_OnlinePower.text = Utils.FormatThousands(m_UserData.power.ToString());
		} else {
			m_MemberCrown.color = Color.blue;
			m_MemberFlag.color = Color.blue;
			m_Online.gameObject.SetActive(false);
			m_Offline.gameObject.SetActive(true);
			m_OfflinePower.text = Utils.FormatThousands(m_UserData.power.ToString());
			// Time since the last login, for example a server timestamp of 1000 and a lastLogin of
			// 400 give 600, which goes to FormatOfflineTime.
			int interval = (int)(NetServerTime.inst.ServerTimestamp - m_UserData.lastLogin);
			m_Offline.text = Utils.FormatOfflineTime(interval);
		}
	}

	GameObject IOnlineUpdateable.gameObject {
		get {
			return this.gameObject;
		}
	}
}
