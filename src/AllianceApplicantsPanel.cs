/*
 * Fills one alliance applicant row. SetDetails takes the applicant's uid, looks up their user and
 * city records, and shows name, power, city level and portrait. The accept and deny buttons send
 * the decision for the player's current alliance. When the server call returns, they raise
 * onAccept or onDeny whatever the result, so the owner can update its list.
 */
using UnityEngine;
using UI;

public class AllianceApplicantsPanel : MonoBehaviour
{
    public UITexture mIcon;
    public UILabel mName;
    public UILabel mPower;
    public UILabel mLevel;

    public System.Action onAccept;
    public System.Action onDeny;

    DB.AllianceInvitedApplyData m_Candidate;
    DB.UserData m_UserData;
    DB.CityData m_CityData;

    /// <summary>
    /// Must run before any button handler, because they all read m_Candidate.uid. It expects both a
    /// user record and a city record to exist for the uid.
    /// </summary>
    public void SetDetails(DB.AllianceInvitedApplyData candidate)
    {
        m_Candidate = candidate;
        m_UserData = DB.DBManager.inst.DB_User.Get(candidate.uid);
        m_CityData = DB.DBManager.inst.DB_City.GetByUid(candidate.uid);

        mName.text = m_UserData.userName;
        mPower.text = m_UserData.power.ToString();
        mLevel.text = m_CityData.level.ToString();

        CustomIconLoader.Instance.requestCustomIcon(mIcon, m_UserData.PortraitIconPath, m_UserData.Icon);
    }

    public void OnAcceptBtnPressed()
    {
        AllianceManager.Instance.AcceptOrDenyApplication(PlayerData.inst.allianceId, m_Candidate.uid, true, OnAccept);
    }

    /// <summary>
    /// Raises onAccept whatever ret is; the returned data is not read.
    /// </summary>
    void OnAccept(bool ret, object data)
    {
        if(onAccept != null)
        {
            onAccept();
        }
    }

    public void OnDenyBtnPressed()
    {
        AllianceManager.Instance.AcceptOrDenyApplication(PlayerData.inst.allianceId, m_Candidate.uid, false, OnDeny);
    }

    public void OnProfileBtnPressed()
    {
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter { uid = m_Candidate.uid }, true, true, true);
    }

    /// <summary>
    /// Like OnAccept, it raises onDeny regardless of ret.
    /// </summary>
    void OnDeny(bool ret, object data)
    {
        if (onDeny != null)
        {
            onDeny();
        }
    }
}
