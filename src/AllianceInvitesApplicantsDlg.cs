/*
 * Dialog with three tabs for alliance recruitment: searching players to invite, listing
 * invitations sent, and listing players asking to join. Each page keeps the row objects it spawned
 * so they can be destroyed before a rebuild. The sent and applicant pages are rebuilt from the
 * local DB_AllianceInviteApply table, filtered by the player's alliance id, while search results
 * come from a server request. OnShow attaches the tab handler and five MessageHub push listeners,
 * and OnHide detaches them. Any push, or a successful invite from a search row, rebuilds both
 * DB-backed lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AllianceInvitesApplicantsDlg : UI.Dialog {
    public UIButton mInviteSearchTab;
    public UIButton mSentInvitesTab;
    public UIButton mApplicantsTab;

    public GameObject mInviteSearchRoot;
    public GameObject mSentInvitesRoot;
    public GameObject mApplicantsRoot;

    #region InviteSearch
    /// <summary>
    /// Serializable so each page's widgets and prefabs can be assigned in the inspector as one
    /// group.
    /// </summary>
    [Serializable]
    public class InvitesSearchPage {
        public GameObject mSearchItemPrefab;
        public UIInput mSearchInput;
        public UIWidget mContainer;
        public UIScrollView mScrollView;
        public UIButton mSearchButton;
        public UITable mTable;
        /// <summary>
        /// Search result rows currently spawned, kept out of the inspector and cleared on each new
        /// search.
        /// </summary>
        [HideInInspector]
        public List<GameObject> mSearchResultList = new List<GameObject>();
    }

    #endregion
    
    #region SentInvites
    [Serializable]
    public class SentInvitesPage {
        public GameObject mSentInviteItemPrefab;
        public GameObject mNoDataItemPrefab;
        public UIWidget mContainer;
        public UIScrollView mScrollView;
        public UITable mTable;
        /// <summary>
        /// Invite rows currently spawned, destroyed on each rebuild.
        /// </summary>
        [HideInInspector]
        public List<GameObject> mSearchResultList = new List<GameObject>();
    }

    #endregion

    #region Applicants
    [Serializable]
    public class ApplicantsPage {
        public GameObject mApplicantItemPrefab;
        public GameObject mNoDataItemPrefab;
        public UIWidget mContainer;
        public UIScrollView mScrollView;
        /// <summary>
        /// Shows the pending applicant count through LabelBinder, and is hidden when the count is
        /// zero.
        /// </summary>
        public GameObject mBadge;
        public UITable mTable;
        /// <summary>
        /// Applicant rows currently spawned, destroyed on each rebuild.
        /// </summary>
        [HideInInspector]
        public List<GameObject> mSearchResultList = new List<GameObject>();
    }

    #endregion

    public InvitesSearchPage mInvitesSearchPage = new InvitesSearchPage();
    public SentInvitesPage mSentInvitesPage = new SentInvitesPage();
    public ApplicantsPage mApplicantsPage = new ApplicantsPage();

    public PageTabsMonitor mPageTabsMonitor;

    #region private

    /// <summary>
    /// Each action registered here has a matching RemoveEvent in UnregisterListener; keep the two
    /// lists in step so no handler outlives the dialog.
    /// </summary>
    private void RegisterListener() {
        MessageHub.inst.GetPortByAction("apply_alliance").AddEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("join_alliance").AddEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("revoke_apply_alliance").AddEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("accept_alliance_invite").AddEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("deny_alliance_invite").AddEvent(OnChangedPushEvent);
    }

    private void UnregisterListener() {
        MessageHub.inst.GetPortByAction("apply_alliance").RemoveEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("join_alliance").RemoveEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("revoke_apply_alliance").RemoveEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("accept_alliance_invite").RemoveEvent(OnChangedPushEvent);
        MessageHub.inst.GetPortByAction("deny_alliance_invite").RemoveEvent(OnChangedPushEvent);
    }

    private void OnChangedPushEvent(object data) {
        Refresh();
    }

    /// <summary>
    /// Rebuilds both DB-backed pages regardless of which tab is visible, so the applicants badge
    /// stays current.
    /// </summary>
    private void Refresh() {
        UpdateSentInvitations();
        UpdateApplicants();
    }

    #region switch tab
    /// <summary>
    /// Tab 0 only switches visibility and keeps any existing search results; tabs 1 and 2 rebuild
    /// their list each time they are shown.
    /// </summary>
    void OnTabSelected(int selectedTab) {
        switch(selectedTab) {
        case 0:
                mInviteSearchRoot.SetActive(true);
                mSentInvitesRoot.SetActive(false);
                mApplicantsRoot.SetActive(false);
                break;
            case 1:
                mInviteSearchRoot.SetActive(false);
                mSentInvitesRoot.SetActive(true);
                mApplicantsRoot.SetActive(false);
                UpdateSentInvitations();
                break;
            case 2:
                mInviteSearchRoot.SetActive(false);
                mSentInvitesRoot.SetActive(false);
                mApplicantsRoot.SetActive(true);
                UpdateApplicants();
                break;
        }
    }
    #endregion

    #region InviteSearch
    /// <summary>
    /// Clears the input and results. The search button starts disabled because the input is now
    /// empty.
    /// </summary>
    void ResetSearchPage() {
        mInvitesSearchPage.mSearchInput.defaultText = "TAP HERE TO SEARCH";
        mInvitesSearchPage.mSearchInput.value = string.Empty; ;
        mInvitesSearchPage.mSearchButton.isEnabled = false;
        foreach (GameObject go in mInvitesSearchPage.mSearchResultList) {
            GameObject.Destroy(go);
        }
        mInvitesSearchPage.mSearchResultList.Clear();
    }

    public void OnSearchInputChanged() {
        string text = mInvitesSearchPage.mSearchInput.value;
        // Search needs at least 3 characters: "ab" keeps the button disabled, "abc" enables it.
        if(text.Length >= 3) {
            mInvitesSearchPage.mSearchButton.isEnabled = true;
        }else {
            mInvitesSearchPage.mSearchButton.isEnabled = false;
        }
    }

    public void OnSearch() {
        foreach (GameObject go in mInvitesSearchPage.mSearchResultList) {
            // Unity's Destroy is deferred to the end of the frame, so each row is unparented first
            // to leave the table before it is repositioned.
            go.transform.parent = null;
            GameObject.Destroy(go);
        }
        mInvitesSearchPage.mSearchResultList.Clear();
        Hashtable param = new Hashtable();
        // The raw input text is sent under "context"; results arrive in
        // AllianceMemberListCallback.
        param.Add("context", mInvitesSearchPage.mSearchInput.value);
        MessageHub.inst.GetPortByAction("Alliance:searchUserByAlliance").SendRequest(param,
            AllianceMemberListCallback, true);
    }

    void AllianceMemberListCallback(bool ret, object orgData) {
        ArrayList data = orgData as ArrayList;
        // ret is not checked; any reply that is not an ArrayList leaves the page empty.
        if (data == null)
            return;
        for (int i = 0; i < data.Count; ++i) {
            Hashtable itemData = data[i] as Hashtable;
            AllianceInviteSearchPanel itemRender = Utils.DuplicateGOB(mInvitesSearchPage.mSearchItemPrefab).GetComponent<AllianceInviteSearchPanel>();
            mInvitesSearchPage.mSearchResultList.Add(itemRender.gameObject);
            itemRender.gameObject.SetActive(true);
            // A successful invite from a row refreshes the sent and applicant pages.
            itemRender.onInviteSucceed += OnInviteSucceed;
            // Starting values before UpdateData reads the entry: 0 for uid, power and portrait, 1
            // for level, and an empty name.
            int uid = 0;
            DB.DatabaseTools.UpdateData(itemData, "uid", ref uid);
            string name = string.Empty;
            DB.DatabaseTools.UpdateData(itemData, "name", ref name);
            int power = 0;
            DB.DatabaseTools.UpdateData(itemData, "power", ref power);
            int level = 1;
            DB.DatabaseTools.UpdateData(itemData, "level", ref level);
            int icon = 0;
            DB.DatabaseTools.UpdateData(itemData, "portrait", ref icon);

            itemRender.SetDetails(uid, name, power, level, icon);
        } //end for
        // Layout is recomputed once after all rows exist, and the scroll view is moved back to its
        // start.
        mInvitesSearchPage.mTable.Reposition();
        mInvitesSearchPage.mScrollView.ResetPosition();
    }

    void OnInviteSucceed() {
        Refresh();
    }
    #endregion

    #region SentInvites
    /// <summary>
    /// Only entries with status invite are shown; the no-data object is shown when none match.
    /// </summary>
    void UpdateSentInvitations() {
        foreach (GameObject go in mSentInvitesPage.mSearchResultList) {
            go.transform.parent = null;
            GameObject.Destroy(go);
        }
        mSentInvitesPage.mSearchResultList.Clear();
        List<DB.AllianceInvitedApplyData> datas = DB.DBManager.inst.DB_AllianceInviteApply.GetDataByAllianceId(PlayerData.inst.allianceId);
        int mySentInvitesNumber = 0;
        foreach (DB.AllianceInvitedApplyData data in datas) {
            if (data.status == DB.AllianceInvitedApplyData.Status.invite) {
                AllianceInvitesRevokePanel itemRender = Utils.DuplicateGOB(mSentInvitesPage.mSentInviteItemPrefab).GetComponent<AllianceInvitesRevokePanel>();
                mSentInvitesPage.mSearchResultList.Add(itemRender.gameObject);
                itemRender.gameObject.SetActive(true);
                itemRender.onRevoke += OnRevoke;
                itemRender.SetDetails(data);
                mySentInvitesNumber++;
            }
        }
        mSentInvitesPage.mTable.Reposition();
        mSentInvitesPage.mScrollView.ResetPosition();
        // mNoDataItemPrefab is toggled here as a scene object, switched on only when the list is
        // empty.
        mSentInvitesPage.mNoDataItemPrefab.SetActive(mySentInvitesNumber == 0);
    }

    void OnRevoke() {
        UpdateSentInvitations();
    }
    #endregion

    #region Applicants
    /// <summary>
    /// Same rebuild as UpdateSentInvitations, but for status asking. A row's accept and deny both
    /// rebuild this page only.
    /// </summary>
    void UpdateApplicants() {
        foreach (GameObject go in mApplicantsPage.mSearchResultList) {
            go.transform.parent = null;
            GameObject.Destroy(go);
        }
        mApplicantsPage.mSearchResultList.Clear();
        List<DB.AllianceInvitedApplyData> datas = DB.DBManager.inst.DB_AllianceInviteApply.GetDataByAllianceId(PlayerData.inst.allianceId);
        int myApplicantsNumber = 0;
        foreach (DB.AllianceInvitedApplyData data in datas) {
            if (data.status == DB.AllianceInvitedApplyData.Status.asking) {
                AllianceApplicantsPanel itemRender = Utils.DuplicateGOB(mApplicantsPage.mApplicantItemPrefab).GetComponent<AllianceApplicantsPanel>();
                mApplicantsPage.mSearchResultList.Add(itemRender.gameObject);
                itemRender.gameObject.SetActive(true);
                itemRender.onAccept += OnAccept;
                itemRender.onDeny += OnDeny;
                itemRender.SetDetails(data);
                myApplicantsNumber++;
            }
        }
        mApplicantsPage.mTable.Reposition();
        mApplicantsPage.mScrollView.ResetPosition();
        mApplicantsPage.mNoDataItemPrefab.SetActive(myApplicantsNumber == 0);
        // The badge is visible only for a positive count; for example, 2 pending applicants show
        // it with 2.
        mApplicantsPage.mBadge.SetActive(myApplicantsNumber > 0);
        mApplicantsPage.mBadge.GetComponent<LabelBinder>().SetLabels(myApplicantsNumber);
    }

    void OnAccept() {
        UpdateApplicants();
    }

    void OnDeny() {
        UpdateApplicants();
    }
    #endregion

    #endregion


    #region public

    public void OnDlgClosePressed() {
        UI.UIManager.inst.BackToPreDlg(null, null);
    }

    /// <summary>
    /// The tab handler is attached before SetCurrentTab so a selection notification can reach
    /// OnTabSelected. Applicants are built now so the badge is correct while tab 0 is open.
    /// </summary>
    public override void OnShow(UI.UIControler.UIParameter orgParam) {
        base.OnShow(orgParam);
        mPageTabsMonitor.onTabSelected += OnTabSelected;
        mPageTabsMonitor.SetCurrentTab(0, true);
        ResetSearchPage();
        UpdateApplicants();
        RegisterListener();
    }

    /// <summary>
    /// Detaches exactly what OnShow attached, so showing the dialog again does not stack handlers.
    /// </summary>
    public override void OnHide(UI.UIControler.UIParameter orgParam) {
        base.OnHide(orgParam);
        mPageTabsMonitor.onTabSelected -= OnTabSelected;
        UnregisterListener();
    }
    #endregion
}
