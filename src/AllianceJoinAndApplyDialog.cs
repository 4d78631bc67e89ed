/*
 * Shows one alliance's details and, depending on the viewer, the join, apply or cancel-application
 * controls. OnOpen takes the alliance and the view-only flag from the parameter, draws the UI and
 * subscribes to invite/apply data changes and to the accept-apply push; OnClose removes both
 * handlers. Button handlers call AllianceManager, and their callbacks redraw, reload or close the
 * dialog. Links open the member list, the comment board and a mail to the leader.
 */
using UI;
using System.Collections;
using System.Collections.Generic;
using DB;
using UnityEngine;
using I2.Loc;

public class AllianceJoinAndApplyDialog : Dialog
{
    public class Parameter : UI.Dialog.DialogParameter
    {
        public AllianceData allianceData = null;
        public bool justView = false;//当不是自己联盟，不可申请加入时 为true 只查看信息
    }

    public AllianceSymbol m_AllianceSymbol;
    public UILabel m_AllianceName;
    public UILabel m_LeaderName;
    public UILabel m_Power;
    public UILabel m_MemberCount;
    public UILabel m_Language;
    public UILabel m_GiftLevel;
    public UILabel m_Message;

    public UILabel m_PowerRequired;
    public UILabel m_LevelRequired;

    public GameObject m_PowerRoot;
    public GameObject m_LevelRoot;

    public UITable m_Table;

    public UIButton m_JoinButton;
    public UIButton m_ApplyButton;
    public UIButton m_CancelButton;

    public UIButton m_ContactLeaderButton;

    public GameObject m_AppliedTip;

    private AllianceData m_AllianceData;
    private bool m_JustView;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter parma = orgParam as Parameter;
        // OnOpen requires a Parameter instance; its alliance is the one the whole dialog reads
        // from.
        m_AllianceData = parma.allianceData;
        m_JustView = parma.justView;
        UpdateUI();
        // These subscriptions must stay paired with the removals in OnClose, or the handlers would
        // keep running after the dialog is closed.
        DBManager.inst.DB_AllianceInviteApply.onDataChanged += OnAllianceInviteApplyChanged;

        AllianceManager.Instance.onPushAcceptApply += OnAcceptApply;
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        DBManager.inst.DB_AllianceInviteApply.onDataChanged -= OnAllianceInviteApplyChanged;

        AllianceManager.Instance.onPushAcceptApply -= OnAcceptApply;
    }

    void OnAcceptApply(object data)
    {
        // An accepted-application push closes the topmost dialog, whatever the data.
        UIManager.inst.CloseDlg();
    }

    /// <summary>
    /// Set when a join fails; Update then fetches fresh alliance details once.
    /// </summary>
    private bool m_NeedReload = false;

    void Update()
    {
        if (m_NeedReload)
        {
            m_NeedReload = false;
            System.Collections.Hashtable postData = new System.Collections.Hashtable();
            postData["alliance_id"] = m_AllianceData.allianceId;
            // The reply is not inspected; the UI is redrawn from m_AllianceData whether or not the
            // request succeeded.
            MessageHub.inst.GetPortByAction("Alliance:getAllianceDetailInfo").SendRequest(postData,
                (bool ret, object data) =>
                {
                    UpdateUI();
                }
                );
        }
    }

    void OnAllianceInviteApplyChanged(long uid, long allianceId)
    {
        // Only changes for the alliance on show trigger a redraw; the uid is ignored.
        if (allianceId == m_AllianceData.allianceId)
        {
            UpdateUI();
        }
    }

    void UpdateUI()
    {
        if (m_AllianceData != null)
        {
            // The creator cannot contact themselves, so the button is disabled when the viewer is
            // the creator.
            m_ContactLeaderButton.isEnabled = m_AllianceData.creatorId != PlayerData.inst.uid;

            m_AllianceSymbol.SetSymbols(m_AllianceData.allianceSymbolCode);
            m_AllianceName.text = string.Format("[{0}] {1}", m_AllianceData.allianceAcronym, m_AllianceData.allianceName);
            m_Language.text = Language.Instance.GetLanguageName(m_AllianceData.language);
            m_Power.text = Utils.FormatThousands(m_AllianceData.power.ToString());
            m_MemberCount.text = string.Format("{0}/{1}", m_AllianceData.memberCount, m_AllianceData.memberMax);
            // Gift points are cast to int before the gift-level table turns them into a level.
            int level = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints((int)m_AllianceData.giftPoints);
            m_GiftLevel.text = level.ToString();

            long userId = m_AllianceData.creatorId;
            UserData user = DBManager.inst.DB_User.Get(userId);
            // If the creator is not cached locally, the leader label keeps its previous text and
            // only a warning is logged.
            if (user != null)
            {
                m_LeaderName.text = user.userName;
            }
            else
            {
                D.warn("Bad user data.");
            }
            if (!string.IsNullOrEmpty(m_AllianceData.publicMessage))
            {
                m_Message.text = m_AllianceData.publicMessage;
            }
            else
            {
                m_Message.text = ScriptLocalization.Get("alliance_no_motto_description");
            }

            m_PowerRequired.text = Utils.FormatThousands(m_AllianceData.powerLimit.ToString());
            m_LevelRequired.text = Utils.FormatThousands(m_AllianceData.levelLimit.ToString());

            // In view-only mode, or for an alliance on another world, every action button and both
            // requirement rows are hidden.
            if (m_JustView || m_AllianceData.worldId != PlayerData.inst.userData.world_id)
            {
                m_CancelButton.gameObject.SetActive(false);
                m_AppliedTip.gameObject.SetActive(false);
                m_ApplyButton.gameObject.SetActive(false);
                m_JoinButton.gameObject.SetActive(false);
                m_PowerRoot.SetActive(false);
                m_LevelRoot.SetActive(false);
            }
            else
            {
                bool applied = DBManager.inst.DB_AllianceInviteApply.IsApplied(m_AllianceData.allianceId);

                // Four cases: private and applied shows cancel plus the applied tip; private and
                // not applied shows apply; public and not applied shows join; public and applied
                // shows none of these.
                m_CancelButton.gameObject.SetActive(m_AllianceData.isPirvate && applied);
                m_AppliedTip.gameObject.SetActive(m_AllianceData.isPirvate && applied);
                m_ApplyButton.gameObject.SetActive(!applied && m_AllianceData.isPirvate);
                m_JoinButton.gameObject.SetActive(!applied && !m_AllianceData.isPirvate);

                // Requirement rows appear only before applying and only when a limit is set: power
                // above 0 or level above 1.
                m_PowerRoot.SetActive(!applied && m_AllianceData.powerLimit > 0);
                m_LevelRoot.SetActive(!applied && m_AllianceData.levelLimit > 1);
                // Repositioned after toggling rows so the layout follows the rows just shown or
                // hidden.
                m_Table.Reposition();
            }
        }
        else
        {
            D.warn("Bad alliance data.");
        }

    }

    public void OnJoinClick()
    {
        AllianceManager.Instance.JoinAlliance(m_AllianceData.allianceId, JoinAllianceCallback);
    }

    public void OnApplyClick()
    {
        AllianceManager.Instance.Apply(m_AllianceData.allianceId, ApplyAllianceCallback);
    }

    public void OnCancelClick()
    {
        AllianceManager.Instance.RevokeApplication(m_AllianceData.allianceId, OnRevokeApplication);
    }

    public void OnAllianceMember()
    {
        AllianceOtherMemberDialog.Parameter param = new AllianceOtherMemberDialog.Parameter();
        param.allianceData = m_AllianceData;
        UIManager.inst.OpenDlg("Alliance/AllianceOtherMemberDialog", param, true, true, true);
    }

    public void OnAllianceBoard()
    {
        AllianceBoardDialog.Parameter param = new AllianceBoardDialog.Parameter();
        param.allianceData = m_AllianceData;
        UIManager.inst.OpenDlg("Alliance/AllianceBoardDialog", param, true, true, true);
    }

    public void OnContactLeader()
    {
        long userId = m_AllianceData.creatorId;
        // The mail is addressed by the leader's user name, so nothing opens if that user is not
        // cached.
        UserData user = DBManager.inst.DB_User.Get(userId);
        if (user != null)
        {
            List<string> roomList = new List<string>();
            roomList.Add(user.userName);
            MailComposeDlg.Parameter param = new MailComposeDlg.Parameter();
            param.recipents = roomList;
            UIManager.inst.OpenDlg("Mail/MailComposeDlg", param, true, true, true);
        }
    }

    void OnRevokeApplication(bool ret, object data)
    {
        // Redraws regardless of the result; the applied state is re-read from the invite/apply
        // store.
        UpdateUI();
    }

    void JoinAllianceCallback(bool ret, object data)
    {
        if (ret)
        {
            UIManager.inst.CloseDlg();
            // The toast names the alliance stored under the player's alliance id after joining.
            AllianceData data1 = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["Alliance_Name"] = data1.allianceName;
            ToastData toast_data = ConfigManager.inst.DB_Toast.GetData("toast_alliance_join");
            ToastArgs arg = new UI.ToastArgs(toast_data, dict);
            ToastManager.Instance.AddToast("BASIC_TOAST", arg);
        }
        else
        {
            // On failure, a detail reload is scheduled for Update instead of redrawing here.
            m_NeedReload = true;
        }
    }

    void ApplyAllianceCallback(bool ret, object data)
    {
        if (ret)
        {
            // On success, opens the application popup for this alliance and shows a toast; a
            // failed apply changes nothing.
            AllianceApplication.Parameter param = new AllianceApplication.Parameter();
            param.allianceId = m_AllianceData.allianceId;
            UIManager.inst.OpenPopup("Alliance/AllianceApplication", param);
            AllianceData data1 = DBManager.inst.DB_Alliance.Get(m_AllianceData.allianceId);
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["Alliance_Name"] = data1.allianceName;
            ToastData toast_data = ConfigManager.inst.DB_Toast.GetData("toast_alliance_application");
            ToastArgs arg = new UI.ToastArgs(toast_data, dict);
            ToastManager.Instance.AddToast("BASIC_TOAST", arg);
        }
    }
}
