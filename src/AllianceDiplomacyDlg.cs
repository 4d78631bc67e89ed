/*
 * Alliance diplomacy dialog with pages for search, friends, received invites and enemies. On show
 * it subscribes to eight server push events and picks a tab bar by member title. Title 6 gets the
 * four-tab bar, opened on search; other titles get the two-tab bar, opened on tab 3. Each list
 * rebuilds by destroying its item objects and duplicating a prefab for each matching diplomacy
 * record of the player's alliance, skipping alliances missing from the local alliance DB. Item
 * buttons call back into the matching handler, which sends a relationship or invite request.
 * Callbacks rebuild the affected list, and ErrorHandler rebuilds all four.
 */
using DB;
using UI;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class AllianceDiplomacyDlg : Dialog
{
	public GameObject m_SearchPage;
	public GameObject m_EnemiesPage;
	public GameObject m_FriendsPage;
	public GameObject m_InvitesRecieverPage;
	public GameObject m_InvitesSenderPage;
	public PageTabsMonitor m_Tabs4;
	public PageTabsMonitor m_Tabs2;
    public UIInput m_SearchInput;
    public UIButton m_SearchButton;
	public GameObject m_SearchItemPrefab;
	public GameObject mFriendItemPrefab;
	public GameObject mEnemyItemPrefab;
	public GameObject mNoEnemiesItem;
    public GameObject mNoFriendsItem;
    public GameObject mNoInvitesItem;
    public GameObject mNoSentInvitesItem;
	public GameObject mReceivedInviteItemPrefab;
    public UIScrollView m_SearchScrollView;
    public UIScrollView m_EnemyScrollView;
    public UIScrollView m_FriendScrollView;
    public UIScrollView m_InviteScrollView;
    public UITable m_SearchTable;
    public UITable m_FriendTable;
    public UITable m_EnemyTable;
    public UITable m_InviteTable;
    public GameObject m_Badge;
    public UILabel m_BadgeCount;

    public ArrayList mFriendItems = new ArrayList();
    public ArrayList mEnemyItems = new ArrayList();
    public ArrayList mInvitesItems = new ArrayList();
	
	/// <summary>
	/// Tab bar in use for the current showing, chosen by title in OnShow.
	/// </summary>
	PageTabsMonitor mTabs;

    /// <summary>
    /// Search result objects; SearchUpdate refreshes them in place and ClearSearchList destroys
    /// them.
    /// </summary>
    List<GameObject> m_SearchList = new List<GameObject>();
    
    public override void OnShow(UIControler.UIParameter orgParam)
	{
        RegisterListeners();

        DB.AllianceData allianceData = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        DB.AllianceMemberData member = allianceData.members.Get(PlayerData.inst.uid);
        if (member.title == 6)
		{
			mTabs = m_Tabs4;

            mTabs.gameObject.SetActive(true);
            m_Tabs2.gameObject.SetActive(false);

            mTabs.onTabSelected += OnTabSelected;
			mTabs.SetCurrentTab(0, true);

            // The box starts empty and the button disabled until onSearchInputChanged sees 3 or
            // more characters.
            m_SearchInput.defaultText = "TAP HERE TO SEARCH";
            m_SearchInput.value = string.Empty;
            m_SearchButton.isEnabled = false;
		}
		else
		{
			mTabs = m_Tabs2;

            mTabs.gameObject.SetActive(true);
            m_Tabs4.gameObject.SetActive(false);

            mTabs.onTabSelected += OnTabSelected;
			// Index 3 opens the enemies page in OnTabSelected.
			mTabs.SetCurrentTab(3, true);
		}

        // Rebuilds all four lists regardless of the visible page, which also sets the invite
        // badge.
        Refresh();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        // Removes the same eight ports RegisterListeners added, so hidden dialogs stop refreshing.
        UnregisterListeners();
    }

    void RegisterListeners()
    {
        MessageHub.inst.GetPortByAction("alliance_friend_invite").AddEvent(OnDiplomacyChanged);
        MessageHub.inst.GetPortByAction("add_alliance_enemy").AddEvent(OnDiplomacyChanged);
        MessageHub.inst.GetPortByAction("revoke_friend_invite").AddEvent(OnDiplomacyChanged);
        MessageHub.inst.GetPortByAction("accept_friend_invite").AddEvent(OnDiplomacyChanged);
		MessageHub.inst.GetPortByAction("deny_friend_invite").AddEvent(OnDiplomacyChanged);
        MessageHub.inst.GetPortByAction("be_alliance_enemy").AddEvent(OnDiplomacyChanged);
		MessageHub.inst.GetPortByAction("neutralize_alliance").AddEvent(OnDiplomacyChanged);
        MessageHub.inst.GetPortByAction("del_alliance_diplomacy").AddEvent(OnDiplomacyChanged);
    }

    void UnregisterListeners()
    {
        MessageHub.inst.GetPortByAction("alliance_friend_invite").RemoveEvent(OnDiplomacyChanged);
        MessageHub.inst.GetPortByAction("add_alliance_enemy").RemoveEvent(OnDiplomacyChanged);
        MessageHub.inst.GetPortByAction("revoke_friend_invite").RemoveEvent(OnDiplomacyChanged);
        MessageHub.inst.GetPortByAction("accept_friend_invite").RemoveEvent(OnDiplomacyChanged);
        MessageHub.inst.GetPortByAction("deny_friend_invite").RemoveEvent(OnDiplomacyChanged);
        MessageHub.inst.GetPortByAction("be_alliance_enemy").RemoveEvent(OnDiplomacyChanged);
        MessageHub.inst.GetPortByAction("neutralize_alliance").RemoveEvent(OnDiplomacyChanged);
        MessageHub.inst.GetPortByAction("del_alliance_diplomacy").RemoveEvent(OnDiplomacyChanged);
    }


    /// <summary>
    /// The payload is ignored; any of the eight events triggers a full rebuild.
    /// </summary>
    void OnDiplomacyChanged(object data)
    {
        Refresh();
    }

    void Refresh()
    {
        SearchUpdate();
        FriendsUpdate();
        InvitesUpdate();
        EnemiesUpdate();
    }

	void HidePages()
	{
		m_SearchPage.SetActive(false);
		m_EnemiesPage.SetActive(false);
		m_FriendsPage.SetActive(false);
		m_InvitesRecieverPage.SetActive(false);
		m_InvitesSenderPage.SetActive(false);
	}

    void ClearSearchList()
    {
        foreach(var go in m_SearchList)
        {
            // Destroy only takes effect at the end of the frame, so unparenting first takes the
            // item out of the table for a Reposition in the same frame.
            go.transform.parent = null;
            UnityEngine.Object.Destroy(go);
        }
        m_SearchList.Clear();
    }

	void OnTabSelected(int index)
	{
		// Indexes outside 0 to 3 leave the pages as they are.
		switch (index)
		{
			case 0:
				HidePages();
				m_SearchPage.SetActive(true);
                SearchUpdate();
                break;
			case 1:
				HidePages();
				m_FriendsPage.SetActive(true);
                FriendsUpdate();
                break;
			case 2:
				HidePages();
				m_InvitesRecieverPage.SetActive(true);
                InvitesUpdate();
                break;
			case 3:
				HidePages();
				m_EnemiesPage.SetActive(true);
                EnemiesUpdate();
                break;
		}
	}

    /// <summary>
    /// Refreshes the shown results without searching again. Each item is refilled from the cached
    /// alliance and its current diplomacy status; items whose alliance is not cached keep their old
    /// details.
    /// </summary>
    void SearchUpdate()
    {
        for (int i = m_SearchList.Count, j = 0; j < i; j++)
        {
            AllianceDiplomacySearchItem item = m_SearchList[j].GetComponent<AllianceDiplomacySearchItem>();
            long allianceID = item.allianceId;
            AllianceData newAllianceData = DBManager.inst.DB_Alliance.Get(allianceID);

            if (newAllianceData != null)
            {
                DB.AllianceDiplomacyData diplomacy = PlayerData.inst.allianceData.diplomacy.Get(newAllianceData.allianceId);
                // No diplomacy record means status 0.
                int status = diplomacy == null ? 0 : diplomacy.status;
                item.SetDetails(
                (int)newAllianceData.allianceId,
                newAllianceData.allianceSymbolCode,
                newAllianceData.allianceName,
                newAllianceData.allianceAcronym,
                newAllianceData.memberCount,
                newAllianceData.memberMax,
                (int)newAllianceData.giftPoints,
                newAllianceData.power,
                    newAllianceData.allianceLevel,
                0,
                status,
                onStateChanged);
            }
        } 
    }

	public void onSearchInputChanged()
    {
        string inputName = m_SearchInput.value;
        // Three characters minimum; an empty box keeps the button disabled.
        m_SearchButton.isEnabled = (inputName.Length >= 3);
    }	

	public void OnSearch()
	{
        // Cleared before the request so old results vanish at once, and again in the callback so
        // repeated replies don't stack.
        ClearSearchList();
		Hashtable postData = new Hashtable();
		postData.Add("context", m_SearchInput.value);
		MessageHub.inst.GetPortByAction("Alliance:searchAllianceByUser").SendRequest(postData, DiplomacySearchCallback, true);
	}
	
	void DiplomacySearchCallback(bool ret, object data)
	{
        ClearSearchList();
		ArrayList arAlliances = data as ArrayList;
		// A reply that isn't a list, such as a failure, leaves the list empty.
		if (arAlliances == null)
        {
            return;
        }
				
        // At most 20 results are shown: with 35 returned, entries 0 to 19 are used.
        for (int i = Mathf.Min(arAlliances.Count, 20), j = 0; j < i; j++)
        {
            Hashtable allianceInfo = arAlliances[j] as Hashtable;
            DB.AllianceData newAllianceData = new DB.AllianceData();
            // Each entry is decoded into a new AllianceData used to fill the item.
            newAllianceData.Decode(arAlliances[j], (long)Utils.ClientSideUnixUTCSeconds);
			
			int salliance_id = (int)newAllianceData.allianceId;
			int alliance_symbol = newAllianceData.allianceSymbolCode;
			string alliance_title = newAllianceData.allianceName;
			// Holds the acronym and fills the slot where the other SetDetails calls pass
			// allianceAcronym.
			string alliance_fullname = newAllianceData.allianceAcronym;
			int count = newAllianceData.memberCount;
			int max = newAllianceData.memberMax;
			int giftPoints = (int)newAllianceData.giftPoints;
			long power = newAllianceData.power;
			int rank = newAllianceData.allianceLevel;
			
			GameObject entry = Utils.DuplicateGOB(m_SearchItemPrefab);
			AllianceDiplomacySearchItem item = entry.GetComponent<AllianceDiplomacySearchItem>();
            item.gameObject.SetActive(true);

            DB.AllianceDiplomacyData diplomacy = PlayerData.inst.allianceData.diplomacy.Get(newAllianceData.allianceId);
            int status = diplomacy == null ? 0 : diplomacy.status;
            // The callback sends the item's button actions to onStateChanged.
            item.SetDetails(salliance_id, alliance_symbol, alliance_title, alliance_fullname, count, max, giftPoints, power, rank, 0, status, onStateChanged);
            m_SearchList.Add(item.gameObject);
		}
        m_SearchTable.Reposition();
        m_SearchScrollView.ResetPosition();
	}

    public void onStateChanged(int allianceID, AllianceDiplomacySearchItem.DiplomacyAction action)
    {
		// From search, enemy and neutral set the relationship directly, while friend sends an
		// invite; the target then decides.
		switch (action)
		{
			case AllianceDiplomacySearchItem.DiplomacyAction.ENEMY:
				MessageHub.inst.GetPortByAction("Alliance:setDiplomacyRelationship").SendRequest(Utils.Hash("relationship", "enemy", "alliance_id", allianceID), ErrorHandler, true);
				break;
			case AllianceDiplomacySearchItem.DiplomacyAction.FRIEND:
			    MessageHub.inst.GetPortByAction("Alliance:manageDiplomacyInvite").SendRequest(Utils.Hash("operate", "send", "alliance_id", allianceID), DiplomacySendInviteCallback, true);
				break;
			case AllianceDiplomacySearchItem.DiplomacyAction.NEUTRAL:
				MessageHub.inst.GetPortByAction("Alliance:setDiplomacyRelationship").SendRequest(Utils.Hash("relationship", "neutral", "alliance_id", allianceID), ErrorHandler, true);
				break;
        }
    }

	void DiplomacySendInviteCallback(bool ret, object data)
	{
		// Success shows a toast and rebuilds every list; failure goes through ErrorHandler, which
		// also rebuilds.
		if (ret)
		{
			UIManager.inst.toast.Show("Friendship invite sent.");
            Refresh();
		}
		else
		{
			ErrorHandler(ret, data);
		}
	}
	
	void FriendsUpdate()
	{
		foreach(GameObject go in mFriendItems)
		{
			go.transform.parent = null;
			UnityEngine.Object.Destroy(go);
		}
		mFriendItems.Clear();
		
		// The base position comes from the enemy prefab. Each friend is placed 435 units lower
		// than the previous one, so the third (index 2) sits at basePos.y - 870.
		Vector3 basePos = mEnemyItemPrefab.transform.localPosition;
		int count = 0;
		DB.AllianceData allianceData = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        float index = 0f;
		foreach(DB.AllianceDiplomacyData diplomacyData in allianceData.diplomacy.datas.Values)
		{
			// only friend can added in list
			if(diplomacyData.isFriends)
			{
				// get alliance data
				int allianceId = (int)diplomacyData.oppAllianceId;
				// Like the enemy list, friends whose alliance is not cached are skipped.
				AllianceData mAllianceData = DBManager.inst.DB_Alliance.Get(allianceId);
				if (mAllianceData == null)
				{
					continue;
				}
				string name = mAllianceData.allianceName;
				string acronym = mAllianceData.allianceAcronym;
				int symboy = mAllianceData.allianceSymbolCode;
				int rank = mAllianceData.allianceLevel;
				long power = mAllianceData.power;
				int members = mAllianceData.memberCount;
				int memberMax = mAllianceData.memberMax;
                int giftLevel = (int)mAllianceData.giftPoints;
                var itemCache = Utils.DuplicateGOB(mFriendItemPrefab);
				AllianceDiplomacySearchItem item = itemCache.GetComponent<AllianceDiplomacySearchItem>();
                itemCache.SetActive(true);
                item.SetDetails(allianceId, symboy, name, acronym, members, memberMax, giftLevel, power, rank, 0, diplomacyData.status, onFriendStateChanged);
                item.transform.localPosition = basePos + new Vector3(0, index * -435f, 0);
				mFriendItems.Add(item.gameObject);
                index += 1f;
				count ++;
			}
		}
		
		// The empty marker shows only when no friend with a cached alliance was found.
		mNoFriendsItem.SetActive(count == 0);
        m_FriendTable.Reposition();
        m_FriendScrollView.ResetPosition();
	}

	public void onFriendStateChanged(int allianceID, AllianceDiplomacySearchItem.DiplomacyAction action)
	{
		switch (action)
		{
			case AllianceDiplomacySearchItem.DiplomacyAction.ENEMY:
				MessageHub.inst.GetPortByAction("Alliance:setDiplomacyRelationship").SendRequest(Utils.Hash("relationship", "enemy", "alliance_id", allianceID), DiplomacyFriendStateCallback, true);
				break;
			case AllianceDiplomacySearchItem.DiplomacyAction.FRIEND:
				// No action for friend here, since this list already holds only friends.
				break;
			case AllianceDiplomacySearchItem.DiplomacyAction.NEUTRAL:
				MessageHub.inst.GetPortByAction("Alliance:setDiplomacyRelationship").SendRequest(Utils.Hash("relationship", "neutral", "alliance_id", allianceID), DiplomacyFriendStateCallback, true);
				break;
        }
    }
	
	void DiplomacyFriendStateCallback(bool ret, object data)
	{
		// Success rebuilds only the friends list; the other lists change on a push event or a
		// Refresh.
		if (ret)
		{
            FriendsUpdate();
		}
		else
		{
			ErrorHandler(ret, data);
		}
	}
	
    void InvitesUpdate()
    {
		foreach(GameObject go in mInvitesItems)
		{
			go.transform.parent = null;
			UnityEngine.Object.Destroy(go);
		}
		mInvitesItems.Clear();
		// Both markers are hidden first, but only mNoInvitesItem is set again below, so
		// mNoSentInvitesItem stays hidden.
		mNoSentInvitesItem.SetActive(false);
        mNoInvitesItem.SetActive(false);

        DB.AllianceData allianceData = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        int count = 0;
        foreach (DB.AllianceDiplomacyData diplomacyData in allianceData.diplomacy.datas.Values)
        {
            if (!diplomacyData.isInvited)
            {
                continue;
            }

            int allianceId = (int)diplomacyData.oppAllianceId;
            AllianceData mAllianceData = DBManager.inst.DB_Alliance.Get(allianceId);
            if (mAllianceData == null)
            {
                continue;
            }

            string name = mAllianceData.allianceName;
            string acronym = mAllianceData.allianceAcronym;
            int memberMax = mAllianceData.memberMax;
            int members = mAllianceData.memberCount;
            // Here gift points become a level through the config table, while the friend and enemy
            // lists pass raw giftPoints.
            int giftLevel = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints((int)mAllianceData.giftPoints);

            int rank = mAllianceData.allianceLevel;
            long power = mAllianceData.power;

            string statusIcon;

            // Checked in order friend, enemy, neutral, so a record flagged both friend and enemy
            // shows the friend icon.
            if (diplomacyData.isFriends)
            {
                statusIcon = "icon_friend";
            }
            else if (diplomacyData.isEnemy)
            {
                statusIcon = "icon_enemy";
            }
            else
            {
                statusIcon = "icon_neutral";
            }
            var entry = Utils.DuplicateGOB(mReceivedInviteItemPrefab);
            AllianceDiplomacyInviteItem item = entry.GetComponent<AllianceDiplomacyInviteItem>();
            item.gameObject.SetActive(true);
            item.SetDetails(
                false,
                allianceId,
                string.Empty,
                name,
                acronym,
                members.ToString(),
                memberMax.ToString(),
                giftLevel.ToString(),
                power.ToString(),
                rank.ToString(),
                0,
                statusIcon,
                onInviteStateChanged);
            mInvitesItems.Add(item.gameObject);
            count++;
        }
        mNoInvitesItem.SetActive(count == 0);
        // The badge shows the number of listed invites and hides at zero; two invites show "2".
        m_Badge.gameObject.SetActive(count > 0);
        m_BadgeCount.text = count.ToString();
        m_InviteTable.Reposition();
        m_InviteScrollView.ResetPosition();
    }

    public void onInviteStateChanged(int allianceID, AllianceDiplomacyInviteItem.DiplomacyInviteAction action)
    {
		// Each invite action maps to one "operate" value of the same manageDiplomacyInvite
		// request.
		switch (action)
		{
			case AllianceDiplomacyInviteItem.DiplomacyInviteAction.ACCEPT:
				MessageHub.inst.GetPortByAction("Alliance:manageDiplomacyInvite").SendRequest(Utils.Hash("operate", "accept", "alliance_id", allianceID), InviteCallback, true);
				break;
			case AllianceDiplomacyInviteItem.DiplomacyInviteAction.DENY:
				MessageHub.inst.GetPortByAction("Alliance:manageDiplomacyInvite").SendRequest(Utils.Hash("operate", "deny", "alliance_id", allianceID), InviteCallback, true);
				break;
			case AllianceDiplomacyInviteItem.DiplomacyInviteAction.MAKE_ENEMY:
				MessageHub.inst.GetPortByAction("Alliance:manageDiplomacyInvite").SendRequest(Utils.Hash("operate", "makeenemy", "alliance_id", allianceID), InviteCallback, true);
				break;
			case AllianceDiplomacyInviteItem.DiplomacyInviteAction.REVOKE:
				MessageHub.inst.GetPortByAction("Alliance:manageDiplomacyInvite").SendRequest(Utils.Hash("operate", "revoke", "alliance_id", allianceID), InviteCallback, true);
				break;
        }
    }

	void InviteCallback(bool ret, object data)
	{
		// Rebuilds the invites list whether the request succeeded or not; ret and data are not
		// used.
		InvitesUpdate();
    }
    void EnemiesUpdate()
    {
        foreach (GameObject go in mEnemyItems)
        {
            go.transform.parent = null;
            UnityEngine.Object.Destroy(go);
        }
        mEnemyItems.Clear();

        // Hidden first, then set again from the count after the loop.
        mNoEnemiesItem.SetActive(false);

        DB.AllianceData allianceData = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);

        int allCount = 0;
        //convert alliance list to enemy list
        foreach (DB.AllianceDiplomacyData diplomacyData in allianceData.diplomacy.datas.Values)
        {
            // only enemies added to the list
            if (diplomacyData != null && diplomacyData.isEnemy)
            {
                // get alliance data
                int allianceId = (int)diplomacyData.oppAllianceId;
                AllianceData mAllianceData = DBManager.inst.DB_Alliance.Get(allianceId);
                if (mAllianceData != null)
                {
                    string name = mAllianceData.allianceName;
                    string acronym = mAllianceData.allianceAcronym;
                    int symboy = mAllianceData.allianceSymbolCode;
                    int rank = mAllianceData.allianceLevel;
                    long power = mAllianceData.power;
                    int members = mAllianceData.memberCount;
                    int memberMax = mAllianceData.memberMax;
                    int giftLevel = (int)mAllianceData.giftPoints;
                    // create new enemy item
                    var entry = Utils.DuplicateGOB(mEnemyItemPrefab);
                    AllianceDiplomacySearchItem item = entry.GetComponent<AllianceDiplomacySearchItem>();
                    item.gameObject.SetActive(true);
                    item.SetDetails(allianceId, symboy, name, acronym, members, memberMax, giftLevel, power, rank, 0, diplomacyData.status, onEnemyStateChanged);
                    mEnemyItems.Add(item.gameObject);
                    allCount ++;
                }
            }
        }

        mNoEnemiesItem.SetActive(allCount == 0);
        m_EnemyTable.Reposition();
        m_EnemyScrollView.ResetPosition();
    }

    public void onEnemyStateChanged(int allianceID, AllianceDiplomacySearchItem.DiplomacyAction action)
    {
        switch (action)
        {
            // No action for enemy, since the list holds only enemies; friend reuses the search
            // invite path, whose success rebuilds everything.
            case AllianceDiplomacySearchItem.DiplomacyAction.ENEMY:
				break;
            case AllianceDiplomacySearchItem.DiplomacyAction.FRIEND:
                MessageHub.inst.GetPortByAction("Alliance:manageDiplomacyInvite").SendRequest(Utils.Hash("operate", "send", "alliance_id", allianceID), DiplomacySendInviteCallback, true);
                break;
            case AllianceDiplomacySearchItem.DiplomacyAction.NEUTRAL:
                	MessageHub.inst.GetPortByAction("Alliance:setDiplomacyRelationship").SendRequest(Utils.Hash("relationship", "neutral", "alliance_id", allianceID), DiplomacyEnemyStateCallback, true);
                break;
        }
    }
    
    void DiplomacyEnemyStateCallback(bool ret, object data)
    {
        if (ret)
        {
            // Success rebuilds only the enemies list.
            EnemiesUpdate();
        }
        else
        {
            ErrorHandler(ret, data);
        }
    }

    void ErrorHandler(bool ret, object data)
    {
		// Only failures act: all lists are rebuilt from local data so the UI matches the cached
		// state. Successes ignored here rely on push events.
		if (!ret)
		{
			Refresh();
		}
    }
}
