/*
 * A row in the alliance invite search results. SetDetails fills the labels and portrait and stores
 * the member id, which the invite and profile buttons then use. A successful invite fires
 * onInviteSucceed.
 */
using UnityEngine;
using System.Collections;
using UI;

public class AllianceInviteSearchPanel : MonoBehaviour
{
    public UITexture mIcon;
    public UILabel mName;
    public UILabel mPower;
    public UILabel mLevel;
    /// <summary>
    /// Stays -1 until SetDetails runs.
    /// </summary>
    private int                 m_MemberID  = -1;
    public System.Action onInviteSucceed = null;
    public void SetDetails(int memberID, string name, int power, int level, int portrait)
    {
        m_MemberID = memberID;
        mName.text = name;
        mPower.text = power.ToString();
        mLevel.text = level.ToString();

        // The portrait texture path is built from the portrait number.
        string textureName = "Texture/Hero/Portrait_Icon/" + "player_portrait_icon_" + portrait;
        BuilderFactory.Instance.HandyBuild(mIcon, textureName, null);
    }

    public void OnInviteBtnPressed()
    {
        Hashtable postData = new Hashtable();
        postData.Add("alliance_id", PlayerData.inst.allianceId);
        postData.Add("invite_uid", m_MemberID);
        MessageHub.inst.GetPortByAction("Alliance:allianceSendInvite").SendRequest(postData, AllianceInvitedMemberCallback);
    }

    public void OnInfoBtnPressed()
    {
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter { uid = m_MemberID });
    }

    /// <summary>
    /// Only a successful reply fires onInviteSucceed; a failed reply does nothing.
    /// </summary>
    private void AllianceInvitedMemberCallback(bool ret, object data)
    {
        if (ret)
        {
            if (null != onInviteSucceed)
                onInviteSucceed();
        }
		
    }
}
