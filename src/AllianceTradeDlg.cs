/*
 * Alliance trade dialog with two tabs: live trade help requests, and the alliance members grouped
 * by rank. Showing it first fetches member info from the server; InitializePage then wires the
 * tabs and unlocks resource request buttons by stronghold level. Request rows are rebuilt from the
 * alliance's trade records when a request arrives, is cancelled or is sent. While the player is in
 * an alliance, Update polls online presence every five seconds: it gathers member channel ids,
 * asks the push service, and on a later frame passes the answer to every rank row in m_MemberList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AllianceTradeDlg : UI.Dialog
{
    public GameObject mRequestsPage;
    public GameObject mMembersPage;
    List<GameObject> m_RequestList = new List<GameObject>();
	public PageTabsMonitor mTabs;
    public GameObject mRequestItem;
	public GameObject mRequestBadge;
	public UIScrollView mRequestScrollView;
	public UITable mRequestTable;
	public GameObject mRequestBoxNormal;
    public GameObject mRequestBoxUsed;
    public GameObject mNoRequests;
    public PageTabsMonitor mRequestType;
    public UIButton mRequestBtn;
    public GameObject mMembersCompressed;
    public GameObject mMembersExpanded;
    public UIScrollView mMembersScrollView;
    public UITable mMemberTable;
    public UIWidget mMemberContainer;
    public AllianceHighLordPanel mHighLordPanel;
    public AllianceHighLordPanel mTempHighLordPanel;

    public GameObject mJoinPanel;
    public GameObject mPagePanel;

	/// <summary>
	/// Per-rank expand flags read by RefreshMembers; OnExpandRank and OnCollapseRank change them,
	/// and InitializePage resets all four to collapsed.
	/// </summary>
	bool m_ShowDuke;
	bool m_ShowBaron;
	bool m_ShowKnight;
	bool m_ShowVassal;
	/// <summary>
	/// Rank rows currently shown, collapsed or expanded; the presence poll updates each of them.
	/// </summary>
	List<IOnlineUpdateable> m_MemberList = new List<IOnlineUpdateable>();
	List<long> m_ChannelList = new List<long>();
	/// <summary>
	/// Set by the push callback and consumed on the next Update, which applies it and clears it;
	/// while it is non-null the poll timer does not advance.
	/// </summary>
	List<long> m_Result = null;
	/// <summary>
	/// Seconds since the last presence poll; a poll is sent once it reaches 5.
	/// </summary>
	float m_OnlineUpdateTime = 0f;

	void Update()
	{
        if (PlayerData.inst.allianceId != 0)
        {
            // A pending result takes that frame: it is applied to every rank row instead of
            // advancing the timer.
            if (m_Result != null)
            {
                int count = m_MemberList.Count;
                for (int i = 0; i < count; ++i)
                {
                    m_MemberList[i].UpdateOnlineStatus(m_Result);
                }

                m_Result = null;
            }
            else
            {
                m_OnlineUpdateTime += Time.deltaTime;
                if (m_OnlineUpdateTime >= 5f)
                {
                    m_OnlineUpdateTime = 0f;
                    DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
                    DB.AllianceMembersContainer members = allianceData.members;
                    // The channel list is reused between polls, so it is emptied before it is
                    // refilled with one channel id per alliance member.
                    m_ChannelList.Clear();
                    foreach (KeyValuePair<long, DB.AllianceMemberData> kvp in members.datas)
                    {
                        DB.UserData userData = DB.DBManager.inst.DB_User.Get(kvp.Value.uid);
                        m_ChannelList.Add(userData.channelId);
                    }

                    // The answer arrives later through GetOnlineUsersCallback.
                    PushManager.inst.GetOnlineUsers(m_ChannelList, new System.Action<List<long>>(GetOnlineUsersCallback));
                }
            }
        }
	}

	void GetOnlineUsersCallback(List<long> result)
	{
		// Only stores the list; applying it to the rows is left to Update.
		m_Result = result;
	}

    public override void OnCreate(UI.UIControler.UIParameter orgParam = null)
    {
        if (mRequestBtn != null)
            mRequestBtn.isEnabled = true;

        // Server pushes for new and cancelled trade help requests both rebuild the request list;
        // OnFinalize removes these same handlers, so the two must stay paired.
        MessageHub.inst.GetPortByAction("alliance_trade_help_request").AddEvent(OnReceiveRequest);
		MessageHub.inst.GetPortByAction("alliance_trade_help_cancel").AddEvent(OnCancelRequest);
    }

    public override void OnFinalize(UI.UIControler.UIParameter orgParam = null)
    {
        MessageHub.inst.GetPortByAction("alliance_trade_help_request").RemoveEvent(OnReceiveRequest);
        MessageHub.inst.GetPortByAction("alliance_trade_help_cancel").RemoveEvent(OnCancelRequest);
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
		// Both panels stay hidden until the member info request returns and InitializePage picks
		// one.
		mRequestBadge.SetActive(false);
        mJoinPanel.SetActive(false);
        mPagePanel.SetActive(false);

        Hashtable postData = new Hashtable();
        postData["alliance_id"] = PlayerData.inst.allianceId;
        // The callback ignores the success flag and builds the page either way.
        MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(postData,
            (bool ret, object data) =>
            {
                InitializePage();
            },
            true
        );
    }

	public override void OnHide(UI.UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
        // Destroys request rows on hide; rank rows are cleared by the next member refresh instead.
        ClearData();
	}

    void InitializePage()
    {
        // Players outside an alliance see only the join panel.
        if (PlayerData.inst.allianceId == 0)
        {
            mJoinPanel.SetActive(true);
            mPagePanel.SetActive(false);
        }
        else
        {
            mJoinPanel.SetActive(false);
            mPagePanel.SetActive(true);

            // Without a marketplace the page panel stays visible, but no tab is selected and no
            // requests are loaded.
            if (CityManager.inst.GetHighestBuildingLevelFor("marketplace") <= 0)
                return;

            mRequestBadge.SetActive(false);
            // Subscribing before the forced selection of tab 0 lets that selection reach
            // OnTabSelected.
            mTabs.onTabSelected += OnTabSelected;
            mTabs.SetCurrentTab(0, true); // trigger the current tab to show

            RefreshRequests();

            // Primes the poll timer so Update sends a presence poll on its next frame, and all
            // ranks start collapsed.
            m_OnlineUpdateTime = 5.0f;
		    m_ShowDuke = false;
		    m_ShowBaron = false;
		    m_ShowKnight = false;
		    m_ShowVassal = false;

			// Each config value is the stronghold level that unlocks that resource; a missing
			// entry keeps the default here, with food and wood at 0.
			int food = 0;
			int wood = 0;
			int ore = 10; // Default values in-case config is missing
			int silver = 15;

			GameConfigInfo config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_food");
			if (config != null)
			{
				food = config.ValueInt;
			}
			config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_wood");
			if (config != null)
			{
				wood = config.ValueInt;
			}
			config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_ore");
			if (config != null)
			{
				ore = config.ValueInt;
			}
			config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_silver");
			if (config != null)
			{
				silver = config.ValueInt;
			}

			// Checked from the highest unlock down, so the first match wins; e.g. unlocks
			// 0/5/10/15 and stronghold level 12 pass the ore check but not silver, so
			// ShowButton(3) is called. Below every threshold no button call is made.
			if (PlayerData.inst.CityData.mStronghold.mLevel >= silver)
            {
				mRequestType.ShowButton(4);
            }
			else if (PlayerData.inst.CityData.mStronghold.mLevel >= ore)
            {
				mRequestType.ShowButton(3);
            }
			else if (PlayerData.inst.CityData.mStronghold.mLevel >= wood)
            {
				mRequestType.ShowButton(2);
            }
			else if (PlayerData.inst.CityData.mStronghold.mLevel >= food)
            {
				mRequestType.ShowButton(1);
            }
		}
    }

    public void OnJoin()
    {
        UI.UIManager.inst.OpenDlg("Alliance/AllianceJoinDlg", null, true, true, true);
    }

    void OnReceiveRequest(object data)
    {
        RefreshRequests();
    }

	void OnCancelRequest(object data)
	{
		RefreshRequests();
	}

    void ClearData()
    {
        foreach (UnityEngine.GameObject go in m_RequestList)
        {
            // Detaching before Destroy removes the row from the table at once, since Destroy only
            // takes effect at the end of the frame and RefreshRequests repositions the table in
            // that same frame.
            go.transform.parent = null;
            GameObject.Destroy(go);
        }

        m_RequestList.Clear();
    }

    /// <summary>
    /// Rebuilds every request row from the alliance's trade records, then sets the request boxes,
    /// empty notice and badge from the counts.
    /// </summary>
    public void RefreshRequests()
    {
        ClearData();

		int users = 0;
		int alliance = 0;

        DB.AllianceData ad = DB.DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        foreach (DB.AllianceTradeData trade in ad.trades.datas.Values)
        {
            long jobId = trade.identifier.jobId;
            long uid = trade.identifier.uid;
            string resClass = trade.resourceClass;
            long expireTime = trade.expireTime;
            // Seconds left on the request; requests at 0 or below get no row and are not counted.
            double timeLeft = expireTime - NetServerTime.inst.ServerTimestamp;

            if (timeLeft > 0)
            {
                GameObject item = Utils.DuplicateGOB(mRequestItem);
                item.SetActive(true);
                m_RequestList.Add(item);

                // A resource class outside wood, silver and ore falls back to food.
                CityManager.ResourceTypes type = CityManager.ResourceTypes.FOOD;
                switch (resClass)
                {
                    case "wood": type = CityManager.ResourceTypes.WOOD; break;
                    case "silver": type = CityManager.ResourceTypes.SILVER; break;
                    case "ore": type = CityManager.ResourceTypes.ORE; break;
                    default: break; // use defaul
                }

                // If a user or city lookup throws, the row stays in the list without details and
                // is still counted below.
                try
                {
                    DB.UserData userData = DB.DBManager.inst.DB_User.Get(uid);
                    DB.CityData cityData = DB.DBManager.inst.DB_City.GetByUid(uid);
                    item.GetComponent<AllianceTradeRequestItem>().SetDetails(jobId, uid, userData.userName, userData.PortraitIconPath, userData.Icon, (int)userData.power, type, timeLeft, cityData.cityLocation);
                }
                catch
                {
                }

                // The player's own requests count toward users, everyone else's toward alliance;
                // e.g. one own request and three others show the used box and a badge of 3.
                if (uid == PlayerData.inst.uid)
                {
                    ++users;
                }
                else
                {
                    ++alliance;
                }
            }
        }

		mRequestTable.Reposition();
		mRequestScrollView.ResetPosition();

		mRequestBoxNormal.SetActive(users == 0);
		mRequestBoxUsed.SetActive(users > 0);
		mRequestBadge.SetActive(alliance > 0);
		mNoRequests.SetActive((users + alliance) == 0);
		SetRequestBadgeLabel(alliance.ToString());
    }

	void SetRequestBadgeLabel(string text)
	{
		// Searches inactive children too and writes into the first UILabel found; a badge with no
		// label is left alone.
		UILabel[] labels = mRequestBadge.GetComponentsInChildren<UILabel>(true);
		if (labels.Length > 0)
		{
			labels[0].text = text;
		}
	}

    public void OnTabSelected(int index)
    {
        switch (index)
        {
            // Tab 0 shows requests and hides members; tab 1 hides requests and opens the member
            // page; other indices change nothing.
            case 0:
                mRequestsPage.SetActive(true);
                mMembersPage.SetActive(false);
                RefreshRequests();
                break;

            case 1:
                mRequestsPage.SetActive(false);
                ShowMemberPage();
                break;
        }
    }

    void ShowMemberPage()
    {
        // Members are reloaded only when the page was hidden; selecting the tab again while it is
        // visible keeps the current rows.
        if (mMembersPage.activeSelf == false)
        {
           mMembersPage.SetActive(true);
           // Both high lord panels are hidden while members reload.
           mHighLordPanel.gameObject.SetActive(false);
           mTempHighLordPanel.gameObject.SetActive(false);
           ClearMembers();

            Hashtable postData = new Hashtable();
            postData["alliance_id"] = PlayerData.inst.allianceId;
            MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(postData,
                (bool ret, object data) =>
                {
                    // Rows are rebuilt only when the request succeeded.
                    if (ret)
                        RefreshMembers();
                }
            , true);
        }
    }

    // Define the button event functions for each button
    public void OnCloseBtnPressed()
	{
        UI.UIManager.inst.BackToPreDlg(null, null);
	}

    public void OnRequestBtnPressed()
    {
        string resClass = "food";
        // Maps the selected request button index to the server's resource class; any other
        // selection keeps food.
        switch (mRequestType.selection)
        {
            case 0: resClass = "food"; break;
            case 1: resClass = "wood"; break;
            case 2: resClass = "ore"; break;
            case 3: resClass = "silver"; break;
            default: break; // use default
        }
        
        MessageHub.inst.GetPortByAction("Alliance:askForTradeHelp").SendRequest(Utils.Hash("class", resClass)
            , RequestCallback
            , true);
    }

	void RequestCallback(bool result, object orgData)
	{
		System.Collections.Hashtable data;
		// Parses the reply; when it carries a job id for a job known locally, the trade is
		// announced in chat with that job's resource tag.
		DB.DatabaseTools.CheckAndParseOrgData(orgData, out data);

        Debug.Log(Utils.Object2Json(orgData));
		if (data.ContainsKey("job_id"))
		{
			long jobID = 0;
			if (long.TryParse(data["job_id"].ToString(), out jobID))
			{
				JobHandle job = JobManager.Instance.GetJob(jobID);
				if (job != null)
				{
                    Debug.Log("Job" + Utils.Object2Json(job.Data));
					System.Collections.Hashtable jobData = job.Data as System.Collections.Hashtable;
					if (jobData != null && jobData.ContainsKey("class"))
					{
						string resourceTag = string.Empty;
						// A class other than the four known ones sends an empty tag.
						switch (jobData["class"].ToString())
						{
							case "food":
								resourceTag = "id_food";
								break;
							case "wood":
								resourceTag = "id_wood";
								break;
							case "ore":
								resourceTag = "id_ore";
								break;
							case "silver":
								resourceTag = "id_silver";
								break;

							default:
								break;
						}
						ChatMessageManager.SendTradeMessage(resourceTag);
					}
				}
			}
		}
        // The list is refreshed whether or not the reply held a job.
        RefreshRequests();
    }

    void ClearMembers()
    {
		foreach (IOnlineUpdateable onlineUpdateable in m_MemberList)
		{
			// Detached before Destroy so the table does not lay out rows that are only due to be
			// destroyed.
			onlineUpdateable.gameObject.transform.parent = null;
			GameObject.Destroy(onlineUpdateable.gameObject);
		}

		m_MemberList.Clear();
    }

    void RefreshMembers()
    {
		ClearMembers();

		int totalDukes = 0;
		int totalBarons = 0;
		int totalKnights = 0;
		int totalVassels = 0;
		int total = 0;

		int onlineDukes = 0;
		int onlineBarons = 0;
		int onlineKnights = 0;
		int onlineVassals = 0;
		int online = 0;

        DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);

        // show high lord in normal
        DB.AllianceMemberData highLord = allianceData.GetHighLord();
        mHighLordPanel.SetDetails(highLord, SendMemberHelp);

        DB.AllianceMemberData tempHighLord = allianceData.GetTempHighLord();

        // Counts members and online members per rank in a single call.
        AllianceUtilities.CalculateMembers(allianceData
            , out totalDukes, out totalBarons, out totalKnights, out totalVassels, out total
            , out onlineDukes, out onlineBarons, out onlineKnights, out onlineVassals, out online);

        // Rank rows are built after a 0.1 second delay. ypos carries down so each rank stacks
        // under the one before, and ranks with no members add nothing; e.g. a collapsed duke row
        // 50 tall and an expanded baron section 200 tall put barons at -50 and leave ypos at -250.
        Utils.ExecuteInSecs(0.1f, () =>
        {
            float ypos = 0f;

            ypos = DisplayRank(DB.AllianceMemberData.TITLE_DUKE, ypos, m_ShowDuke, onlineDukes, totalDukes);
            ypos = DisplayRank(DB.AllianceMemberData.TITLE_BARON, ypos, m_ShowBaron, onlineBarons, totalBarons);
            ypos = DisplayRank(DB.AllianceMemberData.TITLE_KNIGHT, ypos, m_ShowKnight, onlineKnights, totalKnights);
            ypos = DisplayRank(DB.AllianceMemberData.TITLE_VASSAL, ypos, m_ShowVassal, onlineVassals, totalVassels);

            mMemberTable.Reposition();
            mMembersScrollView.ResetPosition();
        });

    }

    float DisplayRank(int title, float ypos, bool bExpand, int online, int total)
    {
        // Adds one rank row at ypos and returns the y just below it: a compressed header, or when
        // bExpand is set, an expanded section with member panels. Both kinds go into m_MemberList
        // so the presence poll reaches them.
        if (total == 0) return ypos;

        if (bExpand == false)
        {
            AllianceMemberHeader header = Utils.DuplicateGOB(mMembersCompressed).GetComponent<AllianceMemberHeader>();
            m_MemberList.Add(header);
            header.SetDetails(PlayerData.inst.allianceData, title, online, total);
            header.gameObject.SetActive(true);
            Utils.SetLPY(header.gameObject, ypos);
            Utils.SetLPX(header.gameObject, 0);
            ypos -= header.GetComponent<UIWidget>().height;
        }
        else
        {
            AllianceMemberHeaderExpanded headerExpanded = Utils.DuplicateGOB(mMembersExpanded).GetComponent<AllianceMemberHeaderExpanded>();
            m_MemberList.Add(headerExpanded);
            headerExpanded.SetDetails(PlayerData.inst.allianceData, title, online, total, SendMemberHelp);
            headerExpanded.gameObject.SetActive(true);
            Utils.SetLPY(headerExpanded.gameObject, ypos);
            Utils.SetLPX(headerExpanded.gameObject, 0);
            ypos -= headerExpanded.GetComponent<UIWidget>().height;
        }

        return ypos;
    }

    public void OnExpandRank()
    {
        // The pressed button is the compressed header itself, so its title selects the flag; the
        // whole member list is then rebuilt.
        GameObject go = UIButton.current.gameObject;
        AllianceMemberHeader header = go.GetComponent<AllianceMemberHeader>();
        switch (header.title)
        {
            case DB.AllianceMemberData.TITLE_DUKE:
                m_ShowDuke = true;
                break;
            case DB.AllianceMemberData.TITLE_BARON:
                m_ShowBaron = true;
                break;
            case DB.AllianceMemberData.TITLE_KNIGHT:
                m_ShowKnight = true;
                break;
            case DB.AllianceMemberData.TITLE_VASSAL:
                m_ShowVassal = true;
                break;
        }

        RefreshMembers();
    }

    public void OnCollapseRank()
    {
        // Here the button is a child of the expanded section, so the header is taken from the
        // button's parent.
        GameObject go = UIButton.current.transform.parent.gameObject;
        AllianceMemberHeaderExpanded header = go.GetComponent<AllianceMemberHeaderExpanded>();
        switch (header.title)
        {
            case DB.AllianceMemberData.TITLE_DUKE:
                m_ShowDuke = false;
                break;
            case DB.AllianceMemberData.TITLE_BARON:
                m_ShowBaron = false;
                break;
            case DB.AllianceMemberData.TITLE_KNIGHT:
                m_ShowKnight = false;
                break;
            case DB.AllianceMemberData.TITLE_VASSAL:
                m_ShowVassal = false;
                break;
        }

        RefreshMembers();
    }

    /// <summary>
    /// Opens the send resources popup for a member with the same tax and marketplace-based capacity
    /// used by a request row's send button.
    /// </summary>
    void SendMemberHelp(DB.AllianceMemberData member)
    {
        int level = CityManager.inst.GetHighestBuildingLevelFor("marketplace");
        if (level < 1) level = 1; // set to level 1 just for simulation

        BuildingInfo buildingInfo = ConfigManager.inst.DB_Building.GetData("marketplace", level);
        DB.CityData cityData = DB.DBManager.inst.DB_City.GetByUid(member.uid);

        AllianceSendResources.Parameter sendTradeParam = new AllianceSendResources.Parameter();
        sendTradeParam.Uid = member.uid;

        // Tax is the benefit-adjusted value on a base of 0, rounded to two decimals; capacity
        // applies trade capacity benefits to Benefit_Value_1 of the player's marketplace level.
        float gameTradeTax = ConfigManager.inst.DB_BenefitCalc.GetFinalData(0f, "calc_tradetax");
        sendTradeParam.TaxPercent = System.Math.Round(gameTradeTax, 2);
        sendTradeParam.MaxResourceLoad = ConfigManager.inst.DB_BenefitCalc.GetFinalData((int)buildingInfo.Benefit_Value_1, "calc_trade_capacity");
        // The popup targets the member's city location.
        sendTradeParam.TargetLocation = cityData.cityLocation;

        UI.UIManager.inst.OpenPopup("AllianceSendTradePopup", sendTradeParam);
    }
}
