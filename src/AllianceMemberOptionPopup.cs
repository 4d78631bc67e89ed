/*
 * Shows the action popup for one alliance member, built from a Parameter that holds the viewer's
 * and the target's user data and titles. UpdateUI reads those four values and shows or hides each
 * action button, mostly through the AllianceUtilities permission checks. Most button handlers
 * close this popup and open a follow-up popup or dialog for the target member. Promote, demote and
 * leadership transfer work differently. They keep this popup open and pass a callback that changes
 * the stored titles, redraws the popup and plays a crown effect once the change succeeds, so the
 * popup matches the new ranks without reopening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using DB;
using UI;

public class AllianceMemberOptionPopup : Popup {
	private const string PROMOTE_EFFECT = "Prefab/VFX/fx_Alliance_up";
	private const string DEMOTE_EFFECT = "Prefab/VFX/fx_Alliance_falling";

	public UITexture m_Portrait;
	public UITexture m_Crown;
	public UIButton m_Application;
	public UIButton m_TransferLeadership;
	public UIButton m_InviteTeleport;
	public UIButton m_Promote;
	public UIButton m_Demote;
	public UIButton m_Kick;
	public UIButton m_Reinforce;
	public UIButton m_Trade;
	public UIButton m_Refuse;
	public UIButton m_Approve;
	public UIButton m_Mail;
	public UIButton m_Detail;
	public UILabel m_PlayerName;
	public RoundTable m_Left;
	public RoundTable m_Right;

	private Parameter m_Parameter;
	private GameObject m_Particle;

	public override void OnShow(UIControler.UIParameter orgParam) {
		base.OnShow(orgParam);
		// Any parameter of another type leaves m_Parameter null, and UpdateUI and every handler
		// read it.
		m_Parameter = orgParam as Parameter;

		UpdateUI();
	}

	public void OnClosePressed() {
		UIManager.inst.ClosePopup(ID);
	}

	public void OnApplication() {
		// Reads the comment without a null check. UpdateUI only enables this button when such a
		// record with a non-empty comment exists.
		DB.AllianceInvitedApplyData data = DBManager.inst.DB_AllianceInviteApply.Get(PlayerData.inst.allianceId, m_Parameter.targetUserData.uid);
		MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter();
		param.Title = ScriptLocalization.Get("alliance_application_message_title", true);
		param.Content = data.comment;
		param.Okay = ScriptLocalization.Get("id_uppercase_okay", true);
		param.OkayCallback = null;
		UIManager.inst.OpenPopup("MessageBoxWith1Button", param);
	}

	public void OnTransferLeadership() {
		AllianceTransferPopup.Parameter param = new AllianceTransferPopup.Parameter();
		param.targetUid = m_Parameter.targetUserData.uid;
		// Runs only after the transfer request returns. On success it posts the chat notice and
		// swaps the stored titles locally, so the popup redraws with the viewer at title 3 and the
		// target at 6.
		param.callback = delegate(bool ret, object data) {
			if (ret) {
				ChatMessageManager.SendAllianceMessage(ChatMessageManager.AllianceMessageType.transferLeadership, m_Parameter.targetUserData.userName, string.Empty, string.Empty);
				m_Parameter.yourTitle = 3;
				m_Parameter.targetTitle = 6;
				UpdateUI();
				PlayParticle(PROMOTE_EFFECT);	
			}
		};
		UIManager.inst.OpenPopup("Alliance/AllianceTransferPopup", param);
	}

	public void OnInviteTeleport() {
		OnClosePressed();
		AllianceInviteTeleportPopup.Parameter param = new AllianceInviteTeleportPopup.Parameter();
		param.userData = m_Parameter.targetUserData;
		UIManager.inst.OpenPopup("Alliance/AllianceInviteTeleportPopup", param);
	}

	public void OnPromote() {
		AlliancePromotePopup.Parameter param = new AlliancePromotePopup.Parameter();
		param.uid = m_Parameter.targetUserData.uid;
		param.oldTitle = m_Parameter.targetTitle;
		// The requested title is one step up from the current one, for example 2 becomes 3.
		// OnDemote mirrors this with one step down.
		param.title = m_Parameter.targetTitle + 1;
		param.name = m_Parameter.targetUserData.userName;
		param.onsuccess = delegate () {
			// Copies the title from the same param object captured by this delegate, so the stored
			// targetTitle matches what was sent.
			m_Parameter.targetTitle = param.title;
			UpdateUI();
			PlayParticle(PROMOTE_EFFECT);
		};
		UIManager.inst.OpenPopup("Alliance/AlliancePromotePopup", param);
	}

	public void OnDemote() {
		AllianceDemotePopup.Parameter param = new AllianceDemotePopup.Parameter();
		param.uid = m_Parameter.targetUserData.uid;
		param.oldTitle = m_Parameter.targetTitle;
		param.title = m_Parameter.targetTitle - 1;
		param.name = m_Parameter.targetUserData.userName;
		param.onsuccess = delegate () {
			m_Parameter.targetTitle = param.title;
			UpdateUI();
			PlayParticle(DEMOTE_EFFECT);
		};
		UIManager.inst.OpenPopup("Alliance/AllianceDemotePopup", param);	
	}

	private void PlayParticle(string path) {
		// Destroys any effect still playing before a new one is made, so at most one effect sits
		// on the crown.
		if (m_Particle) {
			GameObject.Destroy(m_Particle);
			m_Particle = null;
		}
		GameObject prefab = AssetManager.Instance.Load(path) as GameObject;
		if (prefab) {
			m_Particle = GameObject.Instantiate<GameObject>(prefab);
			// Parents the effect to the crown and resets its local position and scale, so it plays
			// centred on the crown at the crown's scale.
			m_Particle.transform.parent = m_Crown.transform;
			m_Particle.transform.localPosition = Vector3.zero;
			m_Particle.transform.localScale = Vector3.one;
		}
		// Unloads the asset by path after the copy is made, whether or not the load returned a
		// prefab.
		AssetManager.Instance.UnLoadAsset(path);
	}

	public void OnKick() {
		OnClosePressed();

		// The warning is shown only when the alliance hospital has healing data for the target.
		// Otherwise the kick popup opens straight away.
		bool hasHospitalTroops = false;
		DB.AllianceHospitalData hospitalData = DB.DBManager.inst.DB_AllianceHospital.GetMyHospitalData();
		if (hospitalData != null) {
			var healingTroopsDic = hospitalData.GetHealingData(m_Parameter.targetUserData.uid);
			if (healingTroopsDic != null)
				hasHospitalTroops = true;
		}

		if (hasHospitalTroops) {
			MessageBoxWith2Buttons.Parameter param = new MessageBoxWith2Buttons.Parameter();
			param.title = ScriptLocalization.Get("id_uppercase_warning", true);
			param.content = ScriptLocalization.Get("alliance_kick_member_hospital_troops_warning", true);
			param.yes = ScriptLocalization.Get("id_uppercase_yes", true);
			param.no = ScriptLocalization.Get("id_uppercase_no", true);
			param.yesCallback = ShowKickPopup;
			// Choosing No only closes the warning. ShowKickPopup runs only from Yes or when there
			// is nothing to warn about.
			param.noCallback = delegate () {};
			UIManager.inst.OpenPopup("MessageBoxWith2Buttons", param);
		} else {
			ShowKickPopup();
		}
	}

	private void ShowKickPopup() {
		AllianceKickPopup.Parameter param = new AllianceKickPopup.Parameter();
		param.uid = m_Parameter.targetUserData.uid;
		param.name = m_Parameter.targetUserData.userName;
		UIManager.inst.OpenPopup("Alliance/AllianceKickPopup", param);
	}

	public void OnReinforce() {
		OnClosePressed();

		// Sends the reinforcement march to the target's city, using its location and cityId from
		// the city table.
		DB.CityData targetCity = DBManager.inst.DB_City.GetByUid(m_Parameter.targetUserData.uid);

		UIManager.inst.OpenDlg("MarchAllocDlg",
			new MarchAllocDlg.Parameter() {
				marchType = MarchAllocDlg.MarchType.reinforce,
				location = targetCity.cityLocation,
				targetUid = m_Parameter.targetUserData.uid,
				targetCityId = targetCity.cityId,
			},
			true, true, true);
	}

	public void OnTrade() {
		OnClosePressed();

		// A highest marketplace level of 0 means no marketplace, which opens NoMarketplaceDlg
		// instead of the trade popup.
		int level = CityManager.inst.GetHighestBuildingLevelFor("marketplace");
		if (level > 0) {
			AllianceSendResources.Parameter param = new AllianceSendResources.Parameter();
			param.Uid = m_Parameter.targetUserData.uid;

			BuildingInfo buildingInfo = ConfigManager.inst.DB_Building.GetData("marketplace", level);
			var benefitValue = ConfigManager.inst.DB_BenefitCalc;
			float value = benefitValue.GetFinalData(0f, "calc_tradetax");
			// The tax goes through the benefit calculation from a base of 0 and is rounded to two
			// decimals, for example 0.1234 becomes 0.12.
			param.TaxPercent = Math.Round(value, 2);
			// The trade capacity starts from the marketplace's Benefit_Value_1 at the viewer's
			// highest level and then goes through the calc_trade_capacity benefit.
			param.MaxResourceLoad = benefitValue.GetFinalData((int)buildingInfo.Benefit_Value_1, "calc_trade_capacity");

			DB.CityData cityData = DBManager.inst.DB_City.GetByUid(m_Parameter.targetUserData.uid);
			param.TargetLocation = cityData.cityLocation;

			UIManager.inst.OpenPopup("AllianceSendTradePopup", param);
		} else {
			UIManager.inst.OpenDlg("NoMarketplaceDlg", null, true, true, true);
		}
	}

	public void OnRefuse() {
		OnClosePressed();
		AllianceManager.Instance.AcceptOrDenyApplication(PlayerData.inst.allianceId, m_Parameter.targetUserData.uid, false);
	}

	public void OnApprove() {
		OnClosePressed();
		AllianceManager.Instance.AcceptOrDenyApplication(PlayerData.inst.allianceId, m_Parameter.targetUserData.uid, true);
	}

	public void OnMail() {
		OnClosePressed();
		Hashtable recipients = new Hashtable();
		recipients["alliance_id"] = PlayerData.inst.allianceId;
		List<string> receivers = new List<string>();
		receivers.Add(m_Parameter.targetUserData.userName);
		// Opens mail composition with the target's user name as the only receiver.
		PlayerData.inst.mail.ComposeMail(receivers, null, null, false);
	}

	public void OnDetail() {
		OnClosePressed();
		UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter() {
			uid = m_Parameter.targetUserData.uid
		}, true, true, true);
	}


	private void UpdateUI() {
		DB.UserData target = m_Parameter.targetUserData;
		DB.UserData your = m_Parameter.yourUserData;
		int targetTitle = m_Parameter.targetTitle;
		int yourTitle = m_Parameter.yourTitle;

		DB.AllianceInvitedApplyData data = DBManager.inst.DB_AllianceInviteApply.Get(PlayerData.inst.allianceId, target.uid);
		// The application button shows only for those who may handle applications, but it can be
		// clicked only when an application record with a comment exists.
		m_Application.isEnabled = data != null && !string.IsNullOrEmpty(data.comment);

		m_Application.gameObject.SetActive(AllianceUtilities.CanHandleApplication(yourTitle, targetTitle));
		m_Refuse.gameObject.SetActive(AllianceUtilities.CanHandleApplication(yourTitle, targetTitle));
		m_Approve.gameObject.SetActive(AllianceUtilities.CanHandleApplication(yourTitle, targetTitle));
		m_InviteTeleport.gameObject.SetActive(AllianceUtilities.CanInviteTeleport(your.uid, yourTitle, target.uid, targetTitle));
		m_TransferLeadership.gameObject.SetActive(AllianceUtilities.CanTransfer(your.uid, yourTitle, target.uid, targetTitle));
		m_Promote.gameObject.SetActive(AllianceUtilities.CanPromote(your.uid, yourTitle, target.uid, targetTitle));
		m_Demote.gameObject.SetActive(AllianceUtilities.CanDemote(your.uid, yourTitle, target.uid, targetTitle));
		m_Kick.gameObject.SetActive(AllianceUtilities.CanKick(your.uid, yourTitle, target.uid, targetTitle));

		// Reinforce and trade need both players to have a non-zero title and the target to be
		// someone other than the viewer.
		m_Reinforce.gameObject.SetActive(targetTitle != 0 && your.uid != target.uid && yourTitle != 0);
		m_Trade.gameObject.SetActive(targetTitle != 0 && your.uid != target.uid && yourTitle != 0);
		// Mail and profile detail are offered for anyone except the viewer.
		m_Mail.gameObject.SetActive(your.uid != target.uid);
		m_Detail.gameObject.SetActive(your.uid != target.uid);

		Utils.SetPortrait(m_Portrait, target.PortraitPath);
		BuilderFactory.Instance.HandyBuild(m_Crown, AllianceUtilities.GetCrownIconPath(targetTitle), null, false, false, string.Empty);
		m_Crown.gameObject.SetActive(targetTitle != 0);
		m_PlayerName.text = target.userName;

		// Lays out both button columns again after the visibility changes above.
		m_Left.Reposition();
		m_Right.Reposition();
	}

	/// <summary>
	/// Carries the viewer's and the target's user data and titles. The popup changes the title
	/// fields in place after a successful promote, demote or transfer.
	/// </summary>
	public class Parameter : Popup.PopupParameter {
		public DB.UserData yourUserData;
		public int yourTitle;

		public DB.UserData targetUserData;
		public int targetTitle;
	}
}
