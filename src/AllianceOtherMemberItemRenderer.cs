/*
 * Draws a simpler member row with a crown, portrait, name and power, and has no online display. A
 * click does one of two things, chosen by the nominate flag. With the flag set, it asks for
 * confirmation and then sends a request to appoint this member king. Without it, it opens the same
 * member options popup as the regular row, with the member's and the viewer's titles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public class AllianceOtherMemberItemRenderer : MonoBehaviour, IMemberItemRenderer, IOnlineUpdateable {
	public UITexture m_MemberPortrait;
	public UITexture m_MemberCrown;
	public UILabel m_MemberName;
	public UILabel m_MemberPower;
	
	private DB.AllianceData m_AllianceData;
	private DB.UserData m_UserData;
	private int m_Title;
	private bool m_Nominate;
	
	public void SetData(DB.AllianceData allianceData, DB.UserData userData, int title) {
		m_AllianceData = allianceData;
		m_UserData = userData;
		m_Title = title;
		UpdateUI();
	}

	public void SetNominate(bool nominate) {
		m_Nominate = nominate;
	}
	
	public void OnItemClick() {
		// The nominate flag only changes what a click does. Nothing about how the row is drawn
		// depends on it.
		if (m_Nominate) {
			UIManager.inst.OpenPopup("DoubleButtonPopup",
				new DoubleButtonPopup.Parameter {
					title = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm", true),
					description = I2.Loc.ScriptLocalization.Get("throne_king_appoint_confirm", true),
					leftButtonClickEvent = null,
					rightButtonClickEvent = delegate () {
						// Sends the appoint request only after the confirm button. The other
						// button has no handler.
						Hashtable postData = new Hashtable();
						postData.Add("target_uid", m_UserData.uid);
						RequestManager.inst.SendRequest("wonder:appointKing", postData, null, true);
					}
				}
			);
		} else {
			AllianceMemberOptionPopup.Parameter param = new AllianceMemberOptionPopup.Parameter();
			param.targetUserData = m_UserData;
			param.targetTitle = m_Title;
			DB.AllianceMemberData member = m_AllianceData.members.Get(PlayerData.inst.uid);
			// A viewer missing from the member list is passed on as title 0.
			param.yourTitle = member != null ? member.title : 0;
			param.yourUserData = PlayerData.inst.userData;
			UIManager.inst.OpenPopup("Alliance/AllianceMemberOptionPopup", param);
		}
	}
	
	public void UpdateOnlineStatus(List<long> onlineStatus) {

	}
	
	private void UpdateUI() {
		string imagePath = AllianceUtilities.GetCrownIconPath(m_Title);
		
		BuilderFactory.Instance.HandyBuild(m_MemberCrown, imagePath, null, true, false, string.Empty);
		// Loads the portrait through HandyBuild directly rather than Utils.SetPortrait.
		BuilderFactory.Instance.HandyBuild(m_MemberPortrait, m_UserData.PortraitPath, null, true, false, string.Empty);
		m_MemberName.text = m_UserData.userName;
		m_MemberPower.text = Utils.FormatThousands(m_UserData.power.ToString());
	}
	
	GameObject IOnlineUpdateable.gameObject {
		get {
			return this.gameObject;
		}
	}
}
