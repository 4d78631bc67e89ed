/*
 * Shows one player the alliance has invited and lets the alliance revoke that invitation.
 * SetDetails fills the name, power and city level from the local user and city tables for the
 * candidate's uid. The revoke button posts the alliance id and player id to the server and then
 * raises onRevoke.
 */
using UnityEngine;
using System;
using System.Collections;

public class AllianceInvitesRevokePanel : MonoBehaviour {
    public UITexture mIcon;
    public UILabel mName;
    public UILabel mPower;
    public UILabel mLevel;

    public Action onRevoke = null;

    private DB.AllianceInvitedApplyData m_Candidate;
    private DB.UserData m_UserData;
    private DB.CityData m_CityData;

    public void SetDetails(DB.AllianceInvitedApplyData candidate) {
        m_Candidate = candidate;
        m_UserData = DB.DBManager.inst.DB_User.Get(candidate.uid);
        m_CityData = DB.DBManager.inst.DB_City.GetByUid(candidate.uid);

        this.mName.text = m_UserData.userName; 
        this.mPower.text = m_UserData.power.ToString();
        this.mLevel.text = m_CityData.level.ToString();
        CustomIconLoader.Instance.requestCustomIcon(mIcon, m_UserData.PortraitIconPath, m_UserData.Icon, false);
    }

    /// <summary>
    /// Opens the candidate's profile by uid.
    /// </summary>
    public void OnProfilePressed() {
        UI.UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", 
            new PlayerProfileDlgDetail.Parameter() { uid = m_Candidate.uid},
            true,true,true); 
    }

    public void OnRevokeBtnPressed() {
        Hashtable post = new Hashtable();
        post.Add("alliance_id", PlayerData.inst.allianceId);
        post.Add("invite_uid", m_Candidate.uid);
        MessageHub.inst.GetPortByAction("Alliance:revokeInviteByAlliance").SendRequest(post, OnRevoke, true);
    }

    /// <summary>
    /// Raises onRevoke whatever ret is, so the owning list rebuilds after either success or
    /// failure.
    /// </summary>
    void OnRevoke(bool ret, object data) {
        if (onRevoke != null)
            onRevoke();
    }

}
