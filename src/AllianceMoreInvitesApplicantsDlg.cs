/*
 * Keeps two lists for the current player, both built from the same invite/apply records: alliance
 * invitations received (status invited) and applications sent (status asking). OnShow hides both
 * badges, hooks the tab monitor, selects tab 0, rebuilds both lists and then subscribes to
 * AllianceManager events. OnHide detaches those events. Each rebuild destroys the rows tracked in
 * its page's mSearchResultList, clears the list and fills it again from the database. Row buttons
 * send AllianceManager requests, and their success callbacks rebuild the affected list. While the
 * player belongs to an alliance, both lists stay empty and show their no-data message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DB;
using UI;

public class AllianceMoreInvitesApplicantsDlg : Dialog
{
    /// <summary>
    /// Inspector-wired widgets for the received-invites tab. mSearchResultList is runtime state
    /// that tracks the spawned rows so the next rebuild can destroy them.
    /// </summary>
    [Serializable]
    public class AllianceInvitesPage
    {
        public GameObject mAllianceInvitesItemPrefab;
        public GameObject mNoDataMessage;
        public UITable mItemsTable;
        public UIScrollView mScrollView;
        public GameObject mBadge;

        [HideInInspector]
        public List<GameObject> mSearchResultList = new List<GameObject>();
    };

    /// <summary>
    /// Same layout for the sent-applications tab. Its row prefab must carry an
    /// AllianceInvitesPanel, because UpdateSentApplications fetches that component from each copy.
    /// </summary>
    [Serializable]
    public class ApplicationsSentPage
    {
        public GameObject mApplicantItemPrefab;
        public GameObject mNoDataMessage;
        public UITable mItemsTable;
        public UIScrollView mScrollView;
        public GameObject mBadge;

        [HideInInspector]
        public List<GameObject> mSearchResultList = new List<GameObject>();
    };

    public GameObject mInvitesRoot;
    public GameObject mApplicantsRoot;
    public AllianceInvitesPage mAllianceInvitesPage = new AllianceInvitesPage();
    public ApplicationsSentPage mApplicationsSentPage = new ApplicationsSentPage();

    /// <summary>
    /// The tab handler is attached before SetCurrentTab(0, true), so if that call raises
    /// onTabSelected it reaches OnTabSelected. Both lists are still rebuilt explicitly, so the
    /// badge of the tab that is not selected also gets its count.
    /// </summary>
    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
        mAllianceInvitesPage.mBadge.SetActive(false);
        mApplicationsSentPage.mBadge.SetActive(false);
        PageTabsMonitor tabMonitor = base.gameObject.transform.GetComponentInChildren<PageTabsMonitor>();
        tabMonitor.onTabSelected += OnTabSelected;
        tabMonitor.SetCurrentTab(0, true);
        UpdateReceivedInvites();
        UpdateSentApplications();
        RegisterListeners();
    }

    /// <summary>
    /// Detaches the AllianceManager handlers added in OnShow, so a hidden dialog stops rebuilding
    /// lists on server events.
    /// </summary>
    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        UnregisterListeners();
    }

    /// <summary>
    /// Each subscription pairs with a handler that rebuilds one or both lists; UnregisterListeners
    /// must remove exactly these three.
    /// </summary>
    private void RegisterListeners()
    {
        AllianceManager.Instance.onPushDenyApplication += OnServerPushDenyApplication;
        AllianceManager.Instance.onInviteChanged += OnInviteChanged;
        AllianceManager.Instance.onJoin += OnJoinAlliance;
    }

    private void UnregisterListeners()
    {
        AllianceManager.Instance.onPushDenyApplication -= OnServerPushDenyApplication;
        AllianceManager.Instance.onInviteChanged -= OnInviteChanged;
        AllianceManager.Instance.onJoin -= OnJoinAlliance;
    }

    /// <summary>
    /// After a join, allianceId is nonzero, so both rebuilds take their early-return branch and
    /// leave the lists empty with the no-data messages shown.
    /// </summary>
    void OnJoinAlliance()
    {
        UpdateSentApplications();
        UpdateReceivedInvites();
    }

    /// <summary>
    /// The pushed payload is ignored; a denied application only changes the sent list, which is
    /// re-read from the database.
    /// </summary>
    void OnServerPushDenyApplication(object data)
    {
        UpdateSentApplications();
    }

    private void OnInviteChanged()
    {
        UpdateReceivedInvites();
    }

    /// <summary>
    /// Rebuilds the received-invites tab from the records stored for the player's uid and returns
    /// early for alliance members.
    /// </summary>
    private void UpdateReceivedInvites()
    {
        foreach (var item in mAllianceInvitesPage.mSearchResultList)
        {
            // Destroy takes effect later in the frame, so the row is unparented first. That
            // removes it from the table now, and the Reposition call further down lays out only
            // the new rows.
            item.transform.parent = null;
            GameObject.Destroy(item);
        }
        mAllianceInvitesPage.mSearchResultList.Clear();
        // A player already in an alliance gets no invite rows. The badge is hidden and the no-data
        // message shown before the database is queried.
        if (PlayerData.inst.allianceId != 0)
        {
            mAllianceInvitesPage.mBadge.SetActive(false);
            mAllianceInvitesPage.mNoDataMessage.SetActive(true);
            return;
        }
        int receivedCount = 0;
        // The records for this uid mix invited and asking statuses; only invited ones become rows
        // here.
        List<DB.AllianceInvitedApplyData> datas = DBManager.inst.DB_AllianceInviteApply.GetDataByUid(PlayerData.inst.uid);
        foreach (DB.AllianceInvitedApplyData data in datas)
        {
            if (data.status == DB.AllianceInvitedApplyData.Status.invited)
            {
                // Each invited record gets a fresh copy of the row prefab, with accept and deny
                // handlers attached to that copy. The copy is tracked so the next rebuild destroys
                // it.
                var panel = Utils.DuplicateGOB(mAllianceInvitesPage.mAllianceInvitesItemPrefab).GetComponent<AllianceInvitesPanel>();
                mAllianceInvitesPage.mSearchResultList.Add(panel.gameObject);
                panel.gameObject.SetActive(true);
                panel.onInviteAcceptPressed += OnAcceptAllianceInviteBtnPressed;
                panel.onInviteDenyPressed += OnDenyAllianceInviteBtnPressed;
                // Alliance details come from the local alliance table by the record's allianceId.
                // Gift points are cast to int and mapped to a gift level through the config table.
                DB.AllianceData allianceData = DBManager.inst.DB_Alliance.Get(data.allianceId);
                int allianceId = (int)allianceData.allianceId;
                int allianceSymbolCode = allianceData.allianceSymbolCode;
                string allianceAcronym = allianceData.allianceAcronym;
                int allianceLevel = allianceData.allianceLevel;
                int memberCount = allianceData.memberCount;
                string allianceName = allianceData.allianceName;
                long power = allianceData.power;
                int memberMax = allianceData.memberMax;
                int giftLevel = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints((int)allianceData.giftPoints);
                string publicMessage = allianceData.publicMessage;
                panel.SetDetails(allianceId, allianceSymbolCode, allianceAcronym, allianceName, allianceLevel, memberCount, memberMax, power, giftLevel, publicMessage);
                receivedCount++;
            }
        }
        // The table is laid out once after all rows exist, and the scroll view is reset to its
        // start.
        mAllianceInvitesPage.mItemsTable.Reposition();
        mAllianceInvitesPage.mScrollView.ResetPosition();
        // The badge shows the row count. For example, three invited records hide the no-data
        // message and show a badge reading 3; zero records hide the badge and show the message.
        if (receivedCount > 0)
        {
            mAllianceInvitesPage.mNoDataMessage.SetActive(false);
            mAllianceInvitesPage.mBadge.SetActive(true);
            mAllianceInvitesPage.mBadge.GetComponent<LabelBinder>().SetLabels(receivedCount);
        }
        else
        {
            mAllianceInvitesPage.mBadge.SetActive(false);
            mAllianceInvitesPage.mNoDataMessage.SetActive(true);
        }
    }

    /// <summary>
    /// Mirrors UpdateReceivedInvites for records with status asking; these rows only wire the
    /// revoke button.
    /// </summary>
    private void UpdateSentApplications()
    {
        foreach (var item in mApplicationsSentPage.mSearchResultList)
        {
            item.transform.parent = null;
            GameObject.Destroy(item);
        }
        mApplicationsSentPage.mSearchResultList.Clear();
        // Same early return for alliance members as the invites list, with the badge hidden and
        // the no-data message shown.
        if (PlayerData.inst.allianceId != 0)
        {
            mApplicationsSentPage.mNoDataMessage.SetActive(true);
            mApplicationsSentPage.mBadge.SetActive(false);
            return;
        }
        List<DB.AllianceInvitedApplyData> applyDatas = DBManager.inst.DB_AllianceInviteApply.GetDataByUid(PlayerData.inst.uid);
        int appliedCount = 0;
        foreach (DB.AllianceInvitedApplyData item in applyDatas)
        {
            if (item.status == DB.AllianceInvitedApplyData.Status.asking)
            {
                // Sent-application rows also use AllianceInvitesPanel; only onRevokeBtnPressed is
                // wired.
                var panel = Utils.DuplicateGOB(mApplicationsSentPage.mApplicantItemPrefab).GetComponent<AllianceInvitesPanel>();
                mApplicationsSentPage.mSearchResultList.Add(panel.gameObject);
                panel.gameObject.SetActive(true);
                panel.onRevokeBtnPressed += OnRevokeSentApplication;
                DB.AllianceData allianceData = DBManager.inst.DB_Alliance.Get(item.allianceId);
                int allianceId = (int)allianceData.allianceId;
                int allianceSymbolCode = allianceData.allianceSymbolCode;
                string allianceAcronym = allianceData.allianceAcronym;
                int allianceLevel = allianceData.allianceLevel;
                int memberCount = allianceData.memberCount;
                string allianceName = allianceData.allianceName;
                long power = allianceData.power;
                int memberMax = allianceData.memberMax;
                int giftLevel = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints((int)allianceData.giftPoints);
                string publicMessage = allianceData.publicMessage;
                panel.SetDetails(allianceId, allianceSymbolCode, allianceAcronym, allianceName, allianceLevel, memberCount, memberMax, power, giftLevel, publicMessage);
                appliedCount++;
            }
        }
        // Layout and scroll reset run after the loop, so an empty result still repositions the
        // emptied table.
        mApplicationsSentPage.mItemsTable.Reposition();
        mApplicationsSentPage.mScrollView.ResetPosition();
        // appliedCount drives the badge the same way receivedCount does; for example, two asking
        // records show a badge of 2.
        if (appliedCount > 0)
        {
            mApplicationsSentPage.mNoDataMessage.SetActive(false);
            mApplicationsSentPage.mBadge.SetActive(true);
            mApplicationsSentPage.mBadge.GetComponent<LabelBinder>().SetLabels(appliedCount);
        }
        else
        {
            mApplicationsSentPage.mNoDataMessage.SetActive(true);
            mApplicationsSentPage.mBadge.SetActive(false);
        }
    }

    /// <summary>
    /// Tab 0 is invites and tab 1 is applications; any other index is ignored.
    /// </summary>
    void OnTabSelected(int selectedTab)
    {
        switch (selectedTab)
        {
            case 0:
            {
                OnInvitesTabPressed();
                break;
            }
            case 1:
            {
                OnApplicationsTabPressed();
                break;
            }
        }
    }


    public void OnDlgClosePressed()
    {
        UIManager.inst.BackToPreDlg();
    }

    /// <summary>
    /// Switching tabs toggles the two roots and re-reads that tab's list from current database
    /// data.
    /// </summary>
    public void OnInvitesTabPressed()
    {
        mInvitesRoot.SetActive(true);
        mApplicantsRoot.SetActive(false);
        UpdateReceivedInvites();
    }

    public void OnApplicationsTabPressed()
    {
        mInvitesRoot.SetActive(false);
        mApplicantsRoot.SetActive(true);
        UpdateSentApplications();
    }

    /// <summary>
    /// Only on success is the list rebuilt and the dialog closed through CloseDlg; a failed accept
    /// leaves everything as it was.
    /// </summary>
    private void OnAcceptAllianceInviteBtnPressed(int allianceID)
    {
        AllianceManager.Instance.AcceptInvitation(allianceID, (bool ret, object data) =>
        {
            if (ret)
            {
                UpdateReceivedInvites();
                UIManager.inst.CloseDlg();
            }
        });
    }

    /// <summary>
    /// A successful deny rebuilds the invites list; the dialog stays open.
    /// </summary>
    private void OnDenyAllianceInviteBtnPressed(int allianceID)
    {
        AllianceManager.Instance.DenyInvitation(allianceID, (bool ret, object data) =>
        {
            if (ret)
            {
            	UpdateReceivedInvites();
            }
        });
    }

    /// <summary>
    /// On success the badge is hidden before the rebuild, and the rebuild shows it again if asking
    /// records remain.
    /// </summary>
    private void OnRevokeSentApplication(int allianceID)
    {
        AllianceManager.Instance.RevokeApplication(allianceID, (bool ret, object data) =>
        {
            if (ret)
            {
                mApplicationsSentPage.mBadge.SetActive(false);
            	UpdateSentApplications();
            }
        });
    }
}
