/*
 * Runs a two-tab dialog for blocking alliance users. The search tab sends the typed text in an
 * "Alliance:searchUserByAlliance" request and shows each returned user as a row with a block
 * button. The blocked tab builds its rows from the locally cached alliance members whose status is
 * -1, each with an unblock button. Block and unblock both send "Alliance:banByAdmin" with
 * "operate" set to "ban" or "unban", and a successful unblock rebuilds the blocked list. Each page
 * keeps the rows it spawned in its own list, so the next fill can destroy them first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;

public class AllianceBlockListDlg : Dialog
{
    /// <summary>
    /// Holds the search tab's references, set in the Inspector; mSearchResultList tracks the
    /// spawned result rows so ClearSearchList can destroy them.
    /// </summary>
    [System.Serializable]
    public class MembersSearchPage
    {
        public GameObject mSearchItemPrefab;
        public UIInput mSearchInput;
        public GameObject mNoDataItemPrefab;
        public UILabel mNoDataLabel;
        public UIScrollView mScrollView;
        public UITable mTable;
        public UIButton mSearchButton;

        [HideInInspector]
        public List<GameObject> mSearchResultList = new List<GameObject>();
    }

    /// <summary>
    /// Holds the blocked tab's references; its mSearchResultList tracks the blocked-member rows,
    /// which RefreshBlockedMembersList destroys before each rebuild.
    /// </summary>
    [System.Serializable]
    public class BlockListPage
    {
        public GameObject mBlockedMemberItemPrefab;
        public GameObject mNoDataItemPrefab;
        public UIScrollView mScrollView;
        public UITable mTable;

        [HideInInspector]
        public List<GameObject> mSearchResultList = new List<GameObject>();
    }

    public PageTabsMonitor mTabs;

    public GameObject mSearchPage;
    public GameObject mBlockPage;
    public MembersSearchPage mMembersSearchPage = new MembersSearchPage();
    public BlockListPage mMemberBlockListPage = new BlockListPage();

    public void OnBack()
    {
        OnCancel();
    }

    public void OnCancel()
    {
        UIManager.inst.BackToPreDlg(null, null);
    }

    void OnTabPressed(int index)
    {
        // Index 0 shows the search page and index 1 shows and rebuilds the blocked page; any other
        // index does nothing.
        switch (index)
        {
            case 0:
                OnSearchMembersTabPressed();
                break;
            case 1:
                OnBlockedMembersTabPressed();
                break;
        }
    }

    void OnSearchMembersTabPressed()
    {
        // Only switches visibility, so earlier search results stay until the next search or the
        // next time the dialog opens.
        mSearchPage.SetActive(true);
        mBlockPage.SetActive(false);
    }

    void ClearSearchList()
    {
        //Clear search list
        foreach (var child in mMembersSearchPage.mSearchResultList)
        {
            // Detaching first takes the row out of the table at once, because Destroy only takes
            // effect at the end of the frame.
            child.transform.parent = null;
            GameObject.Destroy(child);
        }
        mMembersSearchPage.mSearchResultList.Clear();
    }

    public void OnSearchInputChanged()
    {
        var input = mMembersSearchPage.mSearchInput.value;

        // The button is enabled only from three characters on, e.g. "ab" disables it and "abc"
        // enables it.
        mMembersSearchPage.mSearchButton.isEnabled = input.Length >= 3;
    }

    public void OnSearch()
    {
        // Old rows are destroyed before the request goes out, so results from two searches never
        // mix.
        ClearSearchList();

        var contextString = mMembersSearchPage.mSearchInput.value;
        var param = new Hashtable();
        param["context"] = contextString;
        // Every search request sends the fixed type "banned" along with the typed text.
        param["type"] = "banned";
        MessageHub.inst.GetPortByAction("Alliance:searchUserByAlliance").SendRequest(param, AllianceMemberListCallback, true);
    }

    /// <summary>
    /// Reads the array under "res"; if the key is missing or the value is not an ArrayList, it
    /// returns without adding rows or touching the no-data item.
    /// </summary>
    void AllianceMemberListCallback(bool ret, object data)
    {
        Hashtable orginData = data as Hashtable;
        if (!orginData.ContainsKey("res"))
        {
            return;
        }
        ArrayList memberList = orginData["res"] as ArrayList;
        if (memberList == null)
            return;
        foreach (Hashtable member in memberList)
        {
            var uiItem = Utils.DuplicateGOB(mMembersSearchPage.mSearchItemPrefab).GetComponent<AllianceBlockUnblockItem>();
            mMembersSearchPage.mSearchResultList.Add(uiItem.gameObject);
            uiItem.gameObject.SetActive(true);

            // Each search row reports its uid back through OnBlockMemberPressed.
            uiItem.onBlockBtnPressed += OnBlockMemberPressed;

            int uid = 0;
            DatabaseTools.UpdateData(member, "uid", ref uid);

            string userName = string.Empty;
            DatabaseTools.UpdateData(member, "name", ref userName);

            int userPower = 0;
            DatabaseTools.UpdateData(member, "power", ref userPower);

            // The level starts at 1, not 0 like the other fields.
            int activePrincipalshipLevel = 1;
            DatabaseTools.UpdateData(member, "level", ref activePrincipalshipLevel);

            int userPortrait = 0;
            DatabaseTools.UpdateData(member, "portrait", ref userPortrait);
            
            // Search rows get an empty custom icon URL, whereas the blocked list passes the user's
            // Icon.
            uiItem.SetDetails(uid, userName, userPortrait, userPower, activePrincipalshipLevel, string.Empty);
        }

        // Layout and scroll reset run once, after all rows exist.
        mMembersSearchPage.mTable.Reposition();
        mMembersSearchPage.mScrollView.ResetPosition();

        // The no-data item shows only when the server returned an empty array.
        mMembersSearchPage.mNoDataItemPrefab.SetActive(memberList.Count == 0);
        mMembersSearchPage.mNoDataLabel.text = "Nobody matches your search";
    }

    /// <summary>
    /// Bans the row's uid in the player's current alliance; OnBanCallback does not rebuild either
    /// list.
    /// </summary>
    void OnBlockMemberPressed(int memberID)
    {
        Hashtable param = new Hashtable();
        param.Add("alliance_id", PlayerData.inst.allianceId);
        param.Add("banned_uid", memberID);
        param.Add("operate", "ban");
        MessageHub.inst.GetPortByAction("Alliance:banByAdmin").SendRequest(param, OnBanCallback, true);
    }

    void OnBanCallback(bool ret, object data)
    {
        if (ret == false)
        {
            
        }
    }

    public void OnBlockedMembersTabPressed()
    {
        mSearchPage.SetActive(false);
        mBlockPage.SetActive(true);

        RefreshBlockedMembersList();
    }

    /// <summary>
    /// Rebuilds the blocked rows from the local DB, not from a request: name, power, portrait and
    /// icon come from the user record, and the level comes from the city record.
    /// </summary>
    void RefreshBlockedMembersList()
    {
        foreach (var child in mMemberBlockListPage.mSearchResultList)
        {
            child.transform.parent = null;
            Destroy(child);
        }
        mMemberBlockListPage.mSearchResultList.Clear();


        var itemCount = 0;
        var allianceData = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        var memberList = allianceData.members.datas.Values;
        foreach (var member in memberList)
        {
            // Status -1 marks a member as blocked; all other members are skipped.
            if (member.status == -1)
            {
                var uiItem = Utils.DuplicateGOB(mMemberBlockListPage.mBlockedMemberItemPrefab).GetComponent<AllianceBlockUnblockItem>();
                mMemberBlockListPage.mSearchResultList.Add(uiItem.gameObject);
                uiItem.gameObject.SetActive(true);

                uiItem.onUnblockBtnPressed += OnUnblockMemberPressed;

                // The uid is cast to int because the row and the unblock request both use int ids.
                var memberID = (int)member.uid;

                var userData = DBManager.inst.DB_User.Get(memberID);
                CityData cityData = DBManager.inst.DB_City.GetByUid(memberID);
                var name = userData.userName;
                var power = (int)userData.power;
                var level = cityData.level;
                var portrait = userData.portrait;
                var customIconUrl = userData.Icon;

                uiItem.SetDetails(memberID, name, portrait, power, level, customIconUrl);
                itemCount++;

            }
        }

        mMemberBlockListPage.mTable.Reposition();
        mMemberBlockListPage.mScrollView.ResetPosition();

        // itemCount counts only blocked rows, so an alliance whose members are all unblocked still
        // shows the no-data item.
        mMemberBlockListPage.mNoDataItemPrefab.SetActive(itemCount == 0);
    }

    void OnUnblockMemberPressed(int memberID)
    {
        Hashtable param = new Hashtable();
        param.Add("alliance_id", PlayerData.inst.allianceId);
        param.Add("banned_uid", memberID);
        param.Add("operate", "unban");
        MessageHub.inst.GetPortByAction("Alliance:banByAdmin").SendRequest(param, UnblockMemberCallback, true);
    }

    /// <summary>
    /// On success it rebuilds the blocked list from the local cache.
    /// </summary>
    void UnblockMemberCallback(bool ret, object data)
    {
        if (ret == true)
        {
            RefreshBlockedMembersList();
        }
        else
        {
            
        }
    }

    /// <summary>
    /// Each opening subscribes the tab handler and selects tab 0. It then resets the placeholder
    /// and the input, disables the search button and destroys old results, so the dialog always
    /// opens on an empty search.
    /// </summary>
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        mTabs.onTabSelected += OnTabPressed;
        mTabs.SetCurrentTab(0, true);

        mMembersSearchPage.mSearchInput.defaultText = I2.Loc.ScriptLocalization.Get("alliance_tap_here_to_search");
        mMembersSearchPage.mSearchInput.value = string.Empty;
        mMembersSearchPage.mSearchButton.isEnabled = false;
        ClearSearchList();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        // Removes the handler added in OnOpen, so reopening the dialog does not stack
        // subscriptions.
        mTabs.onTabSelected -= OnTabPressed;
    }
}
