/*
 * Popup of actions on the author of a board comment. OnShow stores the payload, and UpdateUI shows
 * the author's name and compares the viewer's and the author's alliance titles to show or hide the
 * invite and kick buttons. It then resizes the frame to fit the grid. Each action first closes the
 * popup and then acts on the stored payload's uid or name. Because of ExecuteInEditMode, ticking
 * m_ResizeNow makes Update run a single resize.
 */
using UI;
using System.Collections;
using System.Collections.Generic;
using DB;
using UnityEngine;

[ExecuteInEditMode]
public class AllianceBoardMenuPopup : Popup
{
    public class Parameter : UI.Popup.PopupParameter
    {
        public AllianceBoardPayload payload;
    }

    /// <summary>
    /// Inspector toggle; Update clears it after one resize.
    /// </summary>
    public bool m_ResizeNow;
    public UIGrid m_Grid;
    public UISprite m_Frame;

    public UILabel m_PlayerName;

    public UIButton m_Invite;
    public UIButton m_View;
    public UIButton m_Mail;
    public UIButton m_Block;
    public UIButton m_Kick;

    private Parameter m_Parameter;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        m_Parameter = orgParam as Parameter;
        UpdateUI();
    }

    void UpdateUI()
    {
        m_PlayerName.text = m_Parameter.payload.name;
        long myUid = PlayerData.inst.uid;
        long otherUid = m_Parameter.payload.uid;
        // Both titles stay 0 when the player has no alliance data or when either uid is missing
        // from its member list.
        int myTitle = 0;
        int otherTitle = 0;
        if (PlayerData.inst.allianceData != null)
        {
            AllianceMemberData otherMember = PlayerData.inst.allianceData.members.Get(otherUid);
            if (otherMember != null)
                otherTitle = otherMember.title;
            AllianceMemberData myMember = PlayerData.inst.allianceData.members.Get(myUid);
            if (myMember != null)
                myTitle = myMember.title;
        }
        m_Invite.gameObject.SetActive(AllianceUtilities.CanInvite(myUid, myTitle, otherUid, otherTitle));
        // The block button is always hidden here; the view and mail buttons are left as the prefab
        // sets them.
        m_Block.gameObject.SetActive(false);
        m_Kick.gameObject.SetActive(AllianceUtilities.CanKick(myUid, myTitle, otherUid, otherTitle));
        Resize();
    }

    void Update()
    {
        if (m_ResizeNow)
        {
            m_ResizeNow = false;
            Resize();
        }
    }

    void Resize()
    {
        m_Grid.Reposition();
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(m_Grid.transform);
        // The frame height is the grid's laid-out height plus 200 units; for example, bounds from
        // -300 to 0 give 500. The grid is repositioned first so the bounds reflect the current
        // layout.
        m_Frame.height = (int)(bounds.max.y - bounds.min.y + 200.0f);
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnInviteAlliance()
    {
        // m_Parameter stays set after closing, so the payload can still be read below.
        this.OnClosePressed();
        AllianceInviteConfirmPopup.Parameter param = new AllianceInviteConfirmPopup.Parameter();
        param.uid = m_Parameter.payload.uid;
        UIManager.inst.OpenPopup("Alliance/AllianceInviteConfirmPopup", param);
    }

    public void OnViewLord()
    {
        this.OnClosePressed();
        PlayerProfileDlgDetail.Parameter param = new PlayerProfileDlgDetail.Parameter();
        param.uid = m_Parameter.payload.uid;
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", param, true, true, true);
    }

    public void OnSendMail()
    {
        this.OnClosePressed();
        List<string> roomList = new List<string>();
        roomList.Add(m_Parameter.payload.name);
        MailComposeDlg.Parameter param = new MailComposeDlg.Parameter();
        // The mail is addressed by the author's display name, not by uid.
        param.recipents = roomList;
        UIManager.inst.OpenDlg("Mail/MailComposeDlg", param, true, true, true);
    }

    public void OnBlockLord()
    {
        this.OnClosePressed();
        Hashtable playLoad = new Hashtable();
        // Uses the local player's alliance id, with the comment author's uid as the banned member.
        playLoad.Add("alliance_id", PlayerData.inst.allianceId);
        playLoad.Add("banned_uid", m_Parameter.payload.uid);
        playLoad.Add("operate", "ban");
        MessageHub.inst.GetPortByAction("Alliance:banByAdmin").SendRequest(playLoad, null);
    }

    public void OnKickOut()
    {
        this.OnClosePressed();
        AllianceManager.Instance.Kick(m_Parameter.payload.uid, null);
    }
}
