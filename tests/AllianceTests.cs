// Jobs 25-31, the alliance: join and leave, the alliance and its members, help and chests, tech and
// store, the alliance buildings, boss, activities and quests, and trade. The start's player has no
// alliance; a test that joins one (Alliance:joinAlliance's reply) leaves it again before it ends.
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

[Collection(GameCollection.Name)]
public class AllianceTests
{
    const long IronWolves = 105001;
    const string Hud = "/UIManager/ui2DCamera/PublicHUD(Clone)";
    const string Ui = "/UIManager/ui2DCamera/";
    readonly GameFixture game;

    public AllianceTests(GameFixture game)
    {
        this.game = game;
    }

    /// <summary>A field down a path of (private) serialized fields.</summary>
    static object Field(object owner, string path)
    {
        foreach (string name in path.Split('.'))
            owner = owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
        return owner;
    }

    /// <summary>The HUD's alliance button: the player's alliance, or the alliances to join.</summary>
    T AllianceButton<T>() where T : UI.Dialog
    {
        Assert.True(game.Click(Hud + "/mAllianceBtn"));
        return Object.FindObjectOfType<T>();
    }

    /// <summary>Joins Iron Wolves as the join dialog's join button does; the reply makes the player a member.</summary>
    void JoinIronWolves()
    {
        game.JoinAlliance(IronWolves);
    }

    /// <summary>Types the text into the input at the path, as the loop's `type` does.</summary>
    static void Type(string path, string text)
    {
        Assert.Null(EngineLoop.Execute("type " + path + " " + text, System.IO.TextWriter.Null));
    }

    /// <summary>The recipient of the mail compose that a tap opened; its back button closes it.</summary>
    string ComposedToAndBack()
    {
        string to = game.Find(Ui + "MailComposeDlg(Clone)/recipientParent/0/recipient").GetComponent<UILabel>().text;
        Assert.True(game.Click(Ui + "MailComposeDlg(Clone)/BT_Back"));
        return to;
    }

    /// <summary>Creates Braves, as the join list's create does: the player becomes its high lord.</summary>
    void CreateBraves()
    {
        const string popup = Ui + "AllianceCreatePopup(Clone)";
        AllianceButton<AllianceJoinDlg>();
        Assert.True(game.Click(Ui + "AllianceJoinDlg(Clone)/m_CreateGoldButton"));
        Type(popup + "/m_NameInput", "Braves");
        Assert.True(game.RunUntil(() => game.Find(popup + "/m_CreateGoldButton").GetComponent<UIButton>().isEnabled, 300));
        Assert.True(game.Click(popup + "/m_CreateGoldButton"));
        Assert.True(game.RunUntil(() => PlayerData.inst.allianceId == 25001, 300));
    }

    /// <summary>Back to the start's state: no alliance, no dialog or popup.</summary>
    void LeaveAndCloseAll()
    {
        game.LeaveAlliance();
        game.CloseAll();
    }

    [Fact]
    public void ThePlayerJoinsARecommendedAllianceAndLeavesIt()
    {
        try
        {
            var join = AllianceButton<AllianceJoinDlg>();
            // The welcome popup, shown over the first join list of a run, closes by its close button.
            if (UI.UIManager.inst.IsPopupExist("Alliance/AllianceJoinPopup"))
                Assert.True(game.Click(Ui + "AllianceJoinPopup(Clone)/closeBtn"));
            Assert.False(UI.UIManager.inst.IsPopupExist("Alliance/AllianceJoinPopup"));
            Assert.True(game.RunUntil(() => join.m_Grid.GetComponentsInChildren<AllianceSearchItemRenderer>().Length > 0, 300));
            // Iron Wolves, and Stone Bears (private: an application's).
            var rows = join.m_Grid.GetComponentsInChildren<AllianceSearchItemRenderer>();
            Assert.Equal(new[] { "[IWF]Iron Wolves", "[STB]Stone Bears" }, rows.Select(r => r.m_AllianceName.text));
            AllianceSearchItemRenderer row = rows[0];
            Assert.Equal("12/50", row.m_AllianceMembers.text);
            // The invitation of the player's state is counted on the invites button.
            Assert.Equal("1", join.m_BadgeCount.text);
            // Its invites button lists Silver Hawks' invitation.
            Assert.True(game.Click(Ui + "AllianceJoinDlg(Clone)/invites"));
            var invites = UI.UIManager.inst.GetDlg<AllianceMoreInvitesApplicantsDlg>("Alliance/AllianceMoreInvitesApplicantsDlg");
            Assert.Equal(new[] { "Silver Hawks" }, invites.mAllianceInvitesPage.mItemsTable.GetComponentsInChildren<AllianceInvitesPanel>().Select(i => i.mAllianceName.text));
            Assert.Equal("1", invites.mAllianceInvitesPage.mBadge.GetComponentInChildren<UILabel>().text);
            // Neither page's no-data message shows: the invites' has a row, the empty sent page's lies in its hidden page, with its scroll view.
            Assert.Equal(new[] { false, false, true, false }, new[] { invites.mAllianceInvitesPage.mNoDataMessage.activeInHierarchy, invites.mApplicationsSentPage.mNoDataMessage.activeInHierarchy,
                invites.mAllianceInvitesPage.mScrollView.gameObject.activeInHierarchy, invites.mApplicationsSentPage.mScrollView.gameObject.activeInHierarchy });
            // Neither tab's disabled look shows.
            Assert.False(invites.transform.Find("tabs/mTabs0/mDisabled").gameObject.activeInHierarchy || invites.transform.Find("tabs/mTabs1/mDisabled").gameObject.activeInHierarchy);
            Assert.True(game.Click(Ui + "AllianceMoreInvitesApplicantsDlg(Clone)/BT_Back"));
            // A search that finds no alliance shows the no-alliance notice in the list's place.
            Type(Ui + "AllianceJoinDlg(Clone)/m_SearchInput", "Dragons");
            game.RunUntilReceived("Alliance:searchAllianceByUser", () => Assert.True(game.Click(Ui + "AllianceJoinDlg(Clone)/search")));
            Assert.True(game.RunUntil(() => join.m_NoAllianceFound.activeSelf, 60));
            Assert.False(join.m_Viewport.gameObject.activeSelf);
            // The search lists the alliances of the typed name.
            Assert.Null(EngineLoop.Execute("type " + Ui + "AllianceJoinDlg(Clone)/m_SearchInput Iron", System.IO.TextWriter.Null));
            Assert.Equal("Iron", (string)game.RunUntilReceived("Alliance:searchAllianceByUser", () => Assert.True(game.Click(Ui + "AllianceJoinDlg(Clone)/search")))["context"]);
            Assert.True(game.RunUntil(() => join.m_Grid.GetComponentsInChildren<AllianceSearchItemRenderer>().Length == 1, 300));
            Assert.False(join.m_NoAllianceFound.activeSelf);
            row = join.m_Grid.GetComponentInChildren<AllianceSearchItemRenderer>();

            Assert.True(game.Click(EngineLoop.PathOf(row.gameObject)));
            Assert.True(game.RunUntil(() => UI.UIManager.inst.IsTheCurrentDialog("Alliance/AllianceJoinAndApplyDialog"), 300));
            var detail = UI.UIManager.inst.GetDlg<AllianceJoinAndApplyDialog>("Alliance/AllianceJoinAndApplyDialog");
            Assert.Equal("WolfKing", detail.m_LeaderName.text);
            Assert.True(detail.m_JoinButton.gameObject.activeSelf);
            Assert.False(detail.m_ApplyButton.gameObject.activeSelf);

            Assert.True(game.Click(EngineLoop.PathOf(detail.m_JoinButton.gameObject)));
            Assert.True(game.RunUntil(() => PlayerData.inst.allianceId == IronWolves, 300));
            Assert.Equal(IronWolves, (long)game.Received("Alliance:joinAlliance").Last()["alliance_id"]);
            Assert.Equal("Iron Wolves", PlayerData.inst.allianceData.allianceName);

            // Leaving: the manage tab's leave button (the player is R1), then the two steps of LeaveAllianceDlg.
            game.CloseAll();
            AllianceButton<AllianceDlg>();
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/manage"));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mManageRoot/m_VassalPage/leave"));
            const string leave = "/UIManager/UI Root/AllianceLeaveDlg(Clone)";
            Assert.True(game.Click(leave + "/m_Step1/leave"));
            Assert.NotNull(game.Find(leave + "/m_Step2"));
            Assert.True(game.Click(leave + "/m_Step2/yes"));
            Assert.True(game.RunUntil(() => PlayerData.inst.allianceId == 0 && !UI.UIManager.inst.IsDlgExist("Alliance/AllianceDlg"), 300));
            Assert.Equal(IronWolves, (long)game.Received("Alliance:leaveAlliance").Last()["alliance_id"]);
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    [Fact]
    public void AnAcceptedInvitationMakesThePlayerAMemberOfTheInvitingAlliance()
    {
        try
        {
            // The invites button lists Silver Hawks' invitation; its row's accept button answers it.
            AllianceButton<AllianceJoinDlg>();
            Assert.True(game.Click(Ui + "AllianceJoinDlg(Clone)/invites"));
            var invites = UI.UIManager.inst.GetDlg<AllianceMoreInvitesApplicantsDlg>("Alliance/AllianceMoreInvitesApplicantsDlg");
            AllianceInvitesPanel row = invites.mAllianceInvitesPage.mItemsTable.GetComponentsInChildren<AllianceInvitesPanel>().Single();
            var answer = game.RunUntilReceived("Alliance:denyOrAcceptInviteByUser", () => Assert.True(game.Click(EngineLoop.PathOf(row.transform.Find("acceptBtn").gameObject))));
            Assert.Equal(105002, (long)answer["alliance_id"]);
            Assert.Equal(1, (int)answer["accept"]);
            Assert.True(game.RunUntil(() => PlayerData.inst.allianceId == 105002, 300));
            Assert.Equal("Silver Hawks", PlayerData.inst.allianceData.allianceName);
            // Its overview: 700 xp at level 2 (from 400) of 3 (from 1,000), and its high lord.
            var main = AllianceButton<AllianceDlg>();
            Assert.True(game.RunUntil(() => main.mOverviewRoot.m_HighlordName.text == "HawkLord", 300));
            Assert.Equal("300 / 600", main.mOverviewRoot.m_AllianceExpLabel.text);
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    [Fact]
    public void ThePlayerCreatesAnAllianceUnderTheNameHeTypes()
    {
        const string popup = Ui + "AllianceCreatePopup(Clone)";
        try
        {
            AllianceButton<AllianceJoinDlg>();
            // Below city level 6 the gold button creates (the player has 1,000 gold of the 200 it costs).
            Assert.True(game.Click(Ui + "AllianceJoinDlg(Clone)/m_CreateGoldButton"));
            // The name is checked with the server as it is typed; then the create button creates.
            var check = game.RunUntilReceived("Alliance:checkAllianceNameAvailable", () =>
                Assert.Null(EngineLoop.Execute("type " + popup + "/m_NameInput Braves", System.IO.TextWriter.Null)));
            Assert.Equal("Braves", (string)check["name"]);
            // The create button is enabled once the check's answer is back.
            Assert.True(game.RunUntil(() => game.Find(popup + "/m_CreateGoldButton").GetComponent<UIButton>().isEnabled, 300));
            var create = game.RunUntilReceived("Alliance:createAlliance", () => Assert.True(game.Click(popup + "/m_CreateGoldButton")));
            Assert.Equal("Braves", (string)create["name"]);
            // The reply makes the player the leader of the new alliance, and the dialogs close.
            Assert.True(game.RunUntil(() => PlayerData.inst.allianceId == 25001, 300));
            Assert.Equal("Braves", PlayerData.inst.allianceData.allianceName);
            Assert.Equal(PlayerData.inst.uid, PlayerData.inst.allianceData.GetHighLord().uid);
            Assert.Null(game.Find(popup));
            // The high lord's manage tab customizes the alliance: its name section holds the name.
            AllianceButton<AllianceDlg>();
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/manage"));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mManageRoot/m_HighlordPage/customize"));
            Assert.True(UI.UIManager.inst.IsTheCurrentDialog("Alliance/AllianceCustomizeDialog"));
            Assert.Equal("Braves", game.Find(Ui + "AllianceCustomizeDialog(Clone)/m_Table/changeName/m_NameInput").GetComponent<UIInput>().value);
            // Its slogan's save sends the typed slogan, which the alliance then holds.
            Type(Ui + "AllianceCustomizeDialog(Clone)/m_Table/changeSlogan/m_MessageInput", "Brave hearts");
            Assert.Equal("Brave hearts", (string)game.RunUntilReceived("Alliance:setupAllianceInfo", () => Assert.True(game.Click(Ui + "AllianceCustomizeDialog(Clone)/m_Table/changeSlogan/OnSave")))["public_message"]);
            Assert.True(game.RunUntil(() => PlayerData.inst.allianceData.publicMessage == "Brave hearts", 60));
            // The high lord's symbol change opens the symbols, whose okay sends the one chosen.
            Assert.True(game.Click(Ui + "AllianceCustomizeDialog(Clone)/m_ChangeSymbol"));
            Assert.NotNull(game.RunUntilReceived("Alliance:setupAlliance", () => Assert.True(game.Click(Ui + "AllianceSymbolPopup(Clone)/okay"))));
            // A tag cut to two letters while its check is out: the check's answer leaves its change disabled.
            const string tag = Ui + "AllianceCustomizeDialog(Clone)/m_Table/changeTag";
            Assert.NotNull(game.RunUntilReceived("Alliance:checkAllianceAcronymAvailable", () => Type(tag + "/m_TagInput", "BRV")));
            Type(tag + "/m_TagInput", "BR");
            game.RunFrames(60);
            Assert.False(game.Find(tag + "/m_TagChangeFree").GetComponent<UIButton>().isEnabled);
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    [Fact]
    public void ARecommendedAlliancesDetailsShowItsMembersAndItsBoard()
    {
        const string detail = Ui + "AllianceJoinAndApplyDialog(Clone)";
        try
        {
            var join = AllianceButton<AllianceJoinDlg>();
            Assert.True(game.RunUntil(() => join.m_Grid.GetComponentsInChildren<AllianceSearchItemRenderer>().Length > 0, 300));
            Assert.True(game.Click(EngineLoop.PathOf(join.m_Grid.GetComponentInChildren<AllianceSearchItemRenderer>().gameObject)));
            Assert.True(game.RunUntil(() => game.Find(detail) != null, 300));
            // Its contact-leader composes a mail to WolfKing.
            Assert.True(game.Click(detail + "/m_ContactLeaderButton"));
            Assert.Equal("WolfKing", ComposedToAndBack());
            // Its members: a header per rank, the high lord's open on WolfKing.
            Assert.True(game.Click(detail + "/members"));
            var members = UI.UIManager.inst.GetDlg<AllianceOtherMemberDialog>("Alliance/AllianceOtherMemberDialog");
            Assert.True(game.RunUntil(() => members.m_Table.GetComponentsInChildren<AllianceMemberRankHeader>().Length == 5, 300));
            Assert.Equal(new[] { "WolfKing" }, members.m_Table.GetComponentsInChildren<AllianceOtherMemberItemRenderer>().Select(r => r.m_MemberName.text));
            Assert.True(game.Click(Ui + "AllianceOtherMemberDialog(Clone)/BT_Back"));
            // Its board lists WolfKing's comment; the player's typed comment is posted and shows.
            Assert.True(game.Click(detail + "/board"));
            var board = UI.UIManager.inst.GetDlg<AllianceBoardDialog>("Alliance/AllianceBoardDialog");
            Assert.True(game.RunUntil(() => board.m_Table.GetComponentsInChildren<AllianceBoardItemRenderer>().Length == 1, 300));
            Assert.Equal("welcome, wolves", board.m_Table.GetComponentInChildren<AllianceBoardItemRenderer>().m_Text.text);
            Assert.Null(EngineLoop.Execute("type " + Ui + "AllianceBoardDialog(Clone)/m_Input hi all", System.IO.TextWriter.Null));
            var comment = game.RunUntilReceived("Alliance:addComment", () => Assert.True(game.Click(Ui + "AllianceBoardDialog(Clone)/send")));
            Assert.Equal("hi all", (string)comment["content"]);
            Assert.Equal(2, board.m_Table.GetComponentsInChildren<AllianceBoardItemRenderer>().Length);
            // A comment's row opens its author's menu, whose mail composes to him.
            Assert.True(game.Click(Ui + "AllianceBoardDialog(Clone)/m_Table/m_OtherPrefab"));
            Assert.True(game.Click(Ui + "AllianceBoardMenuPopup(Clone)/m_Grid/m_Mail"));
            Assert.Equal("WolfKing", ComposedToAndBack());
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    [Fact]
    public void TheHighLordPlacesATurretFromTheAlliancesBuildings()
    {
        const string turret = "/PVPSystem(Clone)/Map/ALLIANCE_TURRET(Clone)";
        try
        {
            // A new alliance's high lord (R5) places its buildings.
            CreateBraves();
            // A free tile's circle (102,100, beside the city) places an alliance building there: the alliance's
            // buildings, whose forts' tab lists the fortress and the turret; the turret's button takes the map to place it.
            Assert.True(game.Click(Hud + "/mKingdomBtn"));
            Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode
                && PVPSystem.Instance.IsAvailable && PVPSystem.Instance.IsReady && PVPMapData.MapData.IsLoaded));
            ViewTile(102, 100, "icon_kingdom_alliance_fort");
            AllianceBuildingItem item = null;
            Assert.True(game.RunUntil(() => (item = Object.FindObjectsOfType<AllianceBuildingItem>().FirstOrDefault(i => i.BuildingConfigId == 25105)) != null, 60));
            Assert.True(game.Click(EngineLoop.PathOf(item.transform.Find("button").gameObject)));
            Assert.True(game.RunUntil(() => game.Find(turret) != null, 600));
            var place = game.RunUntilReceived("map:placeAllianceBuilding", () => Assert.True(game.Click(turret + "/confirm")));
            Assert.Equal(new[] { 25105, 102, 100 }, new[] { (int)place["config_id"], (int)place["x"], (int)place["y"] });
            // The turret the reply tells stands on that tile, unbuilt.
            TileData tile = PVPMapData.MapData.GetTileAt(1, 102, 100);
            Assert.True(game.RunUntil(() => tile.TileType == TileType.AllianceFortress && tile.FortressData != null, 60));
            Assert.Equal(new object[] { 25105, "unComplete" }, new object[] { tile.FortressData.ConfigId, tile.FortressData.State });
            Assert.True(game.RunUntil(() => game.Find("/PVPSystem(Clone)/Map/Fortress/tiles_alliance_building_1") != null, 60));
        }
        finally
        {
            UI.UIManager.inst.CloseKingdomTouchCircle();
            LeaveAndCloseAll();
            game.BackToCity();
        }
    }

    [Fact]
    public void AnEmptyAllianceNameIsNotSent()
    {
        const string popup = Ui + "AllianceCreatePopup(Clone)";
        try
        {
            AllianceButton<AllianceJoinDlg>();
            Assert.True(game.Click(Ui + "AllianceJoinDlg(Clone)/m_CreateGoldButton"));
            int before = game.Received("Alliance:createAlliance").Length;
            // With the name left empty no check goes out and the create button stays disabled.
            game.RunFrames(30);
            Assert.False(game.Click(popup + "/m_CreateGoldButton"));
            game.RunFrames(30);
            Assert.Equal(before, game.Received("Alliance:createAlliance").Length);
            Assert.Equal(0, PlayerData.inst.allianceId);
            // A name cut too short while its check is out: the check's answer leaves the create button disabled.
            Assert.NotNull(game.RunUntilReceived("Alliance:checkAllianceNameAvailable", () => Type(popup + "/m_NameInput", "Braves")));
            Type(popup + "/m_NameInput", "Wo");
            game.RunFrames(60);
            Assert.False(game.Find(popup + "/m_CreateGoldButton").GetComponent<UIButton>().isEnabled);
            // Its close button closes it.
            Assert.True(game.Click(popup + "/closeBtn"));
            Assert.False(UI.UIManager.inst.IsPopupExist("Alliance/AllianceCreatePopup"));
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    [Fact]
    public void TheAllianceDialogShowsTheOverviewAndTheMembersByRank()
    {
        try
        {
            JoinIronWolves();
            var main = AllianceButton<AllianceDlg>();
            Assert.True(game.RunUntil(() => main.mOverviewRoot.m_HighlordName.text != "", 300));
            Assert.Equal("[IWF] Iron Wolves", main.mOverviewRoot.m_AllianceName.text);
            Assert.Equal("13/50", main.mOverviewRoot.m_MemberCount.text);
            Assert.Equal("WolfKing", main.mOverviewRoot.m_HighlordName.text);
            // 1,800 xp at level 3 (from 1,000) of 4 (from 3,000).
            Assert.Equal("800 / 2,000", main.mOverviewRoot.m_AllianceExpLabel.text);
            // The newsfeed's expand asks for the alliance's news and lists them after the announcement.
            game.RunUntilReceived("Alliance:loadAllianceDynamic", () => Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/m_RightPanel/OnExpandNewsfeed")));
            Assert.True(game.RunUntil(() => main.mOverviewRoot.m_Newsfeed.m_Table.GetComponentsInChildren<AllianceFeedComponent>().Length == 2, 60));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/m_Newsfeed/OnCollapseNewsfeed"));

            // The members tab asks for the member list and shows a header per rank, the high lord's open.
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/members"));
            Assert.False(main.mOverviewRoot.gameObject.activeSelf);
            Assert.True(game.RunUntil(() => main.mMemberRoot.m_Table.GetComponentsInChildren<AllianceMemberRankHeader>().Length == 5, 300));
            var headers = main.mMemberRoot.m_Table.GetComponentsInChildren<AllianceMemberRankHeader>();
            Assert.False(main.mMemberRoot.m_HeaderPrefab.activeSelf || main.mMemberRoot.m_CandidatePrefab.activeSelf);
            Assert.Equal(new[] { "R5", "R4", "R3", "R2", "R1" }, headers.Select(h => h.m_RankLevel.text));
            Assert.Equal(new[] { "1", "1", "0", "0", "1" }, headers.Select(h => h.m_Members.text));
            Assert.Equal(new[] { "WolfKing" }, headers[0].m_Grid.GetComponentsInChildren<AllianceMemberItemRenderer>().Select(r => r.m_MemberName.text));
            Assert.False(headers[1].m_Grid.gameObject.activeSelf);
            // WolfKing's row opens his options: their mail composes to him, their close closes them.
            string wolf = EngineLoop.PathOf(headers[0].m_Grid.GetComponentInChildren<AllianceMemberItemRenderer>().gameObject);
            const string options = Ui + "AllianceMemberOptionPopup(Clone)";
            Assert.True(game.Click(wolf));
            Assert.True(game.Click(options + "/m_Right/m_Mail"));
            Assert.Equal("WolfKing", ComposedToAndBack());
            Assert.True(game.Click(wolf));
            Assert.True(game.Click(options + "/closeBtn"));
            Assert.False(UI.UIManager.inst.IsPopupExist("Alliance/AllianceMemberOptionPopup"));
            // A tap on the R4 header opens its rank.
            Assert.True(game.Click(EngineLoop.PathOf(headers[1].gameObject)));
            Assert.Equal(new[] { "ShadowFang" }, headers[1].m_Grid.GetComponentsInChildren<AllianceMemberItemRenderer>().Select(r => r.m_MemberName.text));
            // The overview's log lists the members' entries: Wanderer joined; its row opens the members.
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/overview"));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/log"));
            const string entry = Ui + "AllianceLogPopup(Clone)/logPageRender/m_ScrollView/wc/0";
            Assert.True(game.RunUntil(() => game.Find(entry) != null && game.Find(entry + "/content").GetComponent<UILabel>().text == "Wanderer joined the alliance", 60));
            // Each tab's caption shows in one look: the members' chosen, the others' normal.
            var log = Object.FindObjectOfType<AllianceLogPopup>();
            Assert.Equal(new[] { false, true, true, false, true, false }, new[] { log.memberNormal, log.memberPressed, log.eventNormal, log.eventPressed, log.battleNormal, log.battlePressed }.Select(l => l.gameObject.activeInHierarchy));
            Assert.True(game.Click(entry));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<AllianceDlg>() != null && Object.FindObjectOfType<AllianceDlg>().mMemberRoot.gameObject.activeSelf, 60));
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    [Fact]
    public void TheAllianceDialogOpensDiplomacyAndTheBlockList()
    {
        try
        {
            JoinIronWolves();
            AllianceButton<AllianceDlg>();
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/manage"));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mManageRoot/m_VassalPage/diplomacy"));
            Assert.True(UI.UIManager.inst.IsTheCurrentDialog("Alliance/AllianceDiplomacyDlg"));
            // A member below the high lord sees its two tabs, on the enemies page (none yet).
            var diplomacy = UI.UIManager.inst.GetDlg<AllianceDiplomacyDlg>("Alliance/AllianceDiplomacyDlg");
            Assert.True(diplomacy.m_EnemiesPage.activeSelf);
            Assert.False(diplomacy.m_SearchPage.activeSelf);
            Assert.True(diplomacy.mNoEnemiesItem.activeSelf);
            // Its friends tab shows the friends' page.
            Assert.True(game.Click(Ui + "AllianceDiplomacyDlg(Clone)/m_Tabs2/mTabs0/mNormal"));
            Assert.True(diplomacy.m_FriendsPage.activeSelf);
            Assert.False(diplomacy.m_EnemiesPage.activeSelf);
            // Its back button goes back to the alliance; the block list opens on its search page.
            Assert.True(game.Click(Ui + "AllianceDiplomacyDlg(Clone)/BT_Back"));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mManageRoot/m_VassalPage/blockList"));
            var block = UI.UIManager.inst.GetDlg<AllianceBlockListDlg>("Alliance/AllianceBlockingDlg");
            Assert.True(block.mSearchPage.activeSelf);
            Assert.False(block.mBlockPage.activeSelf);
            // A typed name enables the search, which lists the lords found; a row's block blocks him.
            const string dlg = Ui + "AllianceBlockingDlg(Clone)", found = dlg + "/mSearchPage/mScrollView/mTable/mSearchItemPrefab[1]";
            Type(dlg + "/mSearchPage/mSearchInput", "Ene");
            Assert.Equal("Ene", (string)game.RunUntilReceived("Alliance:searchUserByAlliance", () => Assert.True(game.Click(dlg + "/mSearchPage/mSearchButton")))["context"]);
            Assert.True(game.RunUntil(() => game.Find(found) != null, 60));
            Assert.Equal(103001, (long)game.RunUntilReceived("Alliance:banByAdmin", () => Assert.True(game.Click(found + "/block")))["banned_uid"]);
            Assert.True(game.RunUntil(() => PlayerData.inst.allianceData.members.Get(103001) != null, 60));
            // Its second tab shows the blocked members.
            Assert.True(game.Click(Ui + "AllianceBlockingDlg(Clone)/mTabs/mTabs1/mNormal"));
            Assert.True(block.mBlockPage.activeSelf);
            Assert.False(block.mSearchPage.activeSelf);
            // It lists the blocked lord, whose unblock takes him off.
            const string blocked = dlg + "/mBlockPage/mScrollView/mTable/mBlockedMemberItemPrefab[1]";
            Assert.Equal("Enemy103001", game.Find(blocked + "/mName").GetComponent<UILabel>().text);
            Assert.True(game.Click(blocked + "/unblock"));
            Assert.True(game.RunUntil(() => game.Find(blocked) == null, 60));
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    [Fact]
    public void TheHelpListHelpsTheOthersAndTheChestPageShowsTheAlliancesChests()
    {
        try
        {
            JoinIronWolves();
            AllianceButton<AllianceDlg>();
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/help"));
            var help = UI.UIManager.inst.GetDlg<AllianceHelpRequestDlg>("Alliance/AllianceHelpRequestsDlg");
            System.Func<AllianceHelpRequestItem[]> rows = () => help.m_Table.GetComponentsInChildren<AllianceHelpRequestItem>();
            Assert.True(game.RunUntil(() => rows().Length == 2, 300));
            // The player's own request first, then ShadowFang's that the player has not helped yet.
            Assert.Equal(new[] { "Player10001", "ShadowFang" }, rows().Select(r => r.m_PlayerName.text));
            Assert.Equal(new[] { "1/3", "1/4" }, rows().Select(r => r.m_HelpCountLabel.text));
            Assert.True(help.m_HelpAllButton.activeSelf);

            Assert.True(game.Click(Ui + "AllianceHelpRequestsDlg(Clone)/m_HelpAllButton"));
            Assert.True(game.RunUntil(() => rows().Length == 1, 300));
            Assert.Equal(IronWolves, (long)game.Received("Alliance:helpMembers").Last()["alliance_id"]);
            Assert.Equal("Player10001", rows().Single().m_PlayerName.text);
            Assert.False(help.m_HelpAllButton.activeSelf);

            // The chests: 2 to send today, and the 200 points so far earn 2 for tomorrow (100 earns
            // 2, 300 earns 3); the bar stands halfway between those marks, a fifth of it apart.
            Assert.True(game.Click(Ui + "AllianceHelpRequestsDlg(Clone)/BT_Back"));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/_rootAllianceChestButton"));
            var chests = UI.UIManager.inst.GetDlg<AllianceChestDialog>("AllianceChest/AllianceChestDialog");
            var page = (AllianceChestPage)Field(chests, "_AllianceChestPage");
            Assert.True(game.RunUntil(() => ((UILabel)Field(page, "_LabelCurrentScore")).text == "200", 300));
            Assert.Equal("x2", ((UILabel)Field(page, "_LabelChestCountToSend")).text);
            Assert.Equal("x2", ((UILabel)Field(page, "_LabelChestCountToSendTomorrow")).text);
            Assert.Equal(0.3f, ((UISlider)Field(page, "_SliderCurrentProgress")).value, 3);
            // Only R4 and R5 send them: the player sees the grey button.
            Assert.True(((UIButton)Field(page, "_ButtonSendGrey")).gameObject.activeSelf);
            Assert.False(((UIButton)Field(page, "_ButtonSend")).gameObject.activeSelf);
            // The personal tab shows the personal page alone: the player's chest of 500 gold for 10 members.
            Assert.True(game.Click(Ui + "AllianceChestDialog(Clone)/_TogglePersonalChest"));
            var personal = (PersonalChestPage)Field(chests, "_PersonalChestPage");
            Assert.False(page.gameObject.activeSelf);
            Assert.True(game.RunUntil(() => personal.GetComponentsInChildren<PersonalChestItem>().Length == 1, 30));
            Assert.Equal("500", ((UILabel)Field(personal.GetComponentInChildren<PersonalChestItem>(), "_LabelTotalCount")).text);
            // Its send sends it: the sent chest shows, and the row offers its view instead.
            Assert.True(game.Click(Ui + "AllianceChestDialog(Clone)/_PersonalChestPage/_Container/_PersonalChestItemTemplate(Clone)/_rootSend/send"));
            Assert.True(game.RunUntil(() => UI.UIManager.inst.IsPopupExist("AllianceChest/PersonalChestPopup"), 300));
            Assert.True(game.Click(Ui + "PersonalChestPopup(Clone)/closeBtn"));
            Assert.True(game.RunUntil(() => game.Find(Ui + "AllianceChestDialog(Clone)/_PersonalChestPage/_Container/_PersonalChestItemTemplate(Clone)/_rootView/view") != null, 30));
            // The library lists the chest WolfKing's alliance sent (TreasuryVault:getTreasuryVaultList).
            var library = game.RunUntilReceived("TreasuryVault:getTreasuryVaultList", () => Assert.True(game.Click(Ui + "AllianceChestDialog(Clone)/_ToggleChestLibrary")));
            Assert.Equal(IronWolves, (long)library["alliance_id"]);
            var vault = (ChestLibraryPage)Field(chests, "_ChestLibraryPage");
            Assert.True(game.RunUntil(() => vault.GetComponentsInChildren<SendedChestItem>().Length == 1, 30));
            Assert.True(game.Click(Ui + "AllianceChestDialog(Clone)/_ChestLibraryPage/_ScrollView/wc/3/_buttonView"));
            Assert.True(game.Click(Ui + "AllianceChestPopup(Clone)/closeBtn"));
            // Its history lists the chests the player took: WolfKing's.
            Assert.NotNull(game.RunUntilReceived("TreasuryVault:getUserTreasuryHistory", () => Assert.True(game.Click(Ui + "AllianceChestDialog(Clone)/_ChestLibraryPage/OnButtonViewHistoryClicked"))));
            Assert.True(game.RunUntil(() => Object.FindObjectsOfType<AllianceChestHistoryItem>().Any(i => ((UILabel)Field(i, "_LabelFromName")).text == "WolfKing"), 30));
            Assert.True(game.Click(Ui + "AllianceChestHistoryPopup(Clone)/OnButtonCloseClicked"));
            Assert.Null(game.Find(Ui + "AllianceChestHistoryPopup(Clone)"));
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    [Fact]
    public void TheAllianceChestsScoreLoadedAgainKeepsTheLibrarysChests()
    {
        try
        {
            JoinIronWolves();
            AllianceButton<AllianceDlg>();
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/_rootAllianceChestButton"));
            Assert.NotNull(game.RunUntilReceived("TreasuryVault:getTreasuryVaultList", () => Assert.True(game.Click(Ui + "AllianceChestDialog(Clone)/_ToggleChestLibrary"))));
            Assert.True(game.RunUntil(() => AllianceTreasuryVaultPayload.Instance.AllSendedChestData.Count == 1, 30));
            // Back on the alliance chests' tab its score is asked anew: WolfKing's chest stays in the library's list.
            Assert.NotNull(game.RunUntilReceived("Alliance:getAllianceTreasuryPoint", () => Assert.True(game.Click(Ui + "AllianceChestDialog(Clone)/_ToggleAllianceChest"))));
            game.RunFrames(30);
            Assert.Equal(105721L, AllianceTreasuryVaultPayload.Instance.AllSendedChestData.Single().id);
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    [Fact]
    public void TheEventsHubOpensTheBossPortalsDonationsAndTheAllianceEventsStage()
    {
        try
        {
            JoinIronWolves();
            // The events building opens the events hub; its alliance boss entry (Iron Wolves' portal is
            // complete) opens the portal's details.
            System.Func<AllianceBossDetailsDlg> portal = () =>
            {
                Assert.True(game.Click(EngineLoop.PathOf(Object.FindObjectOfType<BuildingControllerActivity>().gameObject)));
                Assert.True(game.RunUntil(() => Object.FindObjectOfType<ActivityMainDlg>() != null, 300));
                game.RunFrames(3);
                Icon icon = Object.FindObjectOfType<ActivityMainDlg>().group.TotalIcons.Single(i => ((IconData)i.data).Data is AllianceBossActivityUIData);
                Assert.True(game.Click(EngineLoop.PathOf(icon.gameObject)));
                return UI.UIManager.inst.GetDlg<AllianceBossDetailsDlg>("Alliance/AllianceBossDetailsDlg");
            };
            var boss = portal();
            // The portal of the join's reply holds 4 of the 10 energy (alliance_boss_donate_energy_max).
            Assert.Equal("4/10", boss.transform.Find("donateSliderText").GetComponent<UILabel>().text);
            Assert.Equal(0.4f, boss.transform.Find("donateSlider").GetComponent<UISlider>().value, 3);

            Assert.True(game.Click(Ui + "AllianceBossDetailsDlg(Clone)/BT_rightButton"));
            Assert.True(UI.UIManager.inst.IsPopupExist("Alliance/AllianceBossDonatePopup"));
            // The player holds no boss energy: the donation is refused with a message, and nothing is sent.
            int donations = game.Received("alliance:donateAllianceBoss").Length;
            Assert.True(game.Click(Ui + "AllianceBossDonatePopup(Clone)/donateBtn"));
            game.RunFrames(5);
            Assert.NotNull(game.Find(Ui + "ChooseConfirmationBox(Clone)"));
            Assert.Equal(donations, game.Received("alliance:donateAllianceBoss").Length);
            Assert.True(game.Click(Ui + "ChooseConfirmationBox(Clone)/okButton"));
            Assert.True(game.Click(Ui + "AllianceBossDonatePopup(Clone)/closeBtn"));
            // The ranking lists the members by their damage to the boss, and the player stays in the alliance.
            Assert.True(game.Click(Ui + "AllianceBossDetailsDlg(Clone)/BT_viewRandking"));
            Assert.True(game.RunUntil(() => Object.FindObjectsOfType<AllianceBossRankingItemRenderer>().Length == 2, 300));
            Assert.Equal(new[] { "WolfKing", "ShadowFang" }, Object.FindObjectsOfType<AllianceBossRankingItemRenderer>().OrderBy(r => r.rank.text).Select(r => r.playerName.text));
            Assert.Equal(IronWolves, PlayerData.inst.allianceId);
            Assert.True(game.Click(Ui + "AllianceBossRankingPopup(Clone)/closeBtn"));

            // Back in the hub, the alliance event's entry opens its first stage: 150 of its 100/300/600
            // points, second of the stage and fifth overall.
            Assert.True(game.Click(Ui + "AllianceBossDetailsDlg(Clone)/BT_Back"));
            Icon entry = Object.FindObjectOfType<ActivityMainDlg>().group.TotalIcons.Single(i => ((IconData)i.data).Data is AllianceActivityUIData);
            Assert.True(game.Click(EngineLoop.PathOf(entry.gameObject)));
            game.RunFrames(1);
            var hunt = UI.UIManager.inst.GetDlg<AllianceActivityDetailDlg>("Activity/AllianceEventlDlg");
            Assert.True(hunt.tab1.activeSelf);
            Assert.EndsWith(" 150", hunt.tabLabels[0].text);
            Assert.EndsWith(" 2", hunt.tabLabels[2].text);
            Assert.EndsWith(" 5", hunt.tabLabels[4].text);
            Assert.Equal(new[] { false, true, true, false, true, false }, hunt.tabLabels.Select(l => l.gameObject.activeInHierarchy));
            Assert.Equal(new[] { "100", "300", "600" }, hunt.stepReward.scores.Select(l => l.text));
            Assert.Equal("150", hunt.stepReward.currentScore.text);
            // Its rewards: a speed-up of each stage's target (items 4001-4003 of the step's row).
            Assert.Equal(new[] { 4001, 4002, 4003 }, hunt.stepReward.containter.table.GetComponentsInChildren<Icon>().Select(i => (int)((IconData)i.data).Data));
            // The members' points list them by their points; the stage's tab, its rank history the alliances by rank.
            const string hunts = Ui + "AllianceEventlDlg(Clone)";
            Assert.NotNull(game.RunUntilReceived("activity:getAllianceMemberScore", () => Assert.True(game.Click(hunts + "/OnViewPlayerScore"))));
            Assert.True(game.RunUntil(() => Object.FindObjectsOfType<AlliancMemeberScoreItem>().OrderBy(i => i.index.text).Select(i => i.userName.text).SequenceEqual(new[] { "WolfKing", "Player10001" }), 60));
            Assert.True(game.Click(Ui + "AllianceEventParticipationPopup(Clone)/OnCloaseHandler"));
            // The how-to lists the stage's two ways to score.
            Assert.True(game.Click(hunts + "/OnViewRequirements"));
            Assert.Equal(new[] { "10 points for every 1 monster defeated", "1 point for every 1000 resources gathered" },
                game.Find(Ui + "AllianceEventHowToPopup(Clone)/grid").GetComponentsInChildren<AllianceRequirementItem>().Select(i => i.content.text));
            Assert.True(game.Click(Ui + "AllianceEventHowToPopup(Clone)/OnCloaseHandler"));
            Assert.True(game.Click(hunts + "/bar/buttons2"));
            Assert.True(hunt.tab2.activeSelf && !hunt.tab1.activeSelf);
            Assert.NotNull(game.RunUntilReceived("activity:getAllianceStepRank", () => Assert.True(game.Click(hunts + "/tab2/OnViewRankHistoryBtClick"))));
            Assert.True(game.RunUntil(() => game.Find(Ui + "ActivityRankPopup(Clone)").GetComponentsInChildren<UILabel>().Any(l => l.text == "[IWF] Iron Wolves"), 60));

            // The portal's tap on the map (98,100) asks for its boss (alliance:loadBoss): summoned, its details offer
            // the portal's fight, and the ranking's rewards list each rank's share of the boss' fund, honor and items.
            game.CloseAll();
            Assert.True(game.Click(Hud + "/mKingdomBtn"));
            Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && PVPMapData.MapData.IsLoaded));
            PVPSystem.Instance.Map.GotoLocation(new Coordinate(1, 98, 100), false);
            Assert.True(game.RunUntil(() => PVPMapData.MapData.GetTileAt(1, 98, 100) != null, 300));
            game.RunFrames(3);
            Assert.NotNull(game.RunUntilReceived("alliance:loadBoss", () => Assert.Null(EngineLoop.Execute("tap " + Screen.width / 2 + " " + Screen.height / 2, System.IO.TextWriter.Null))));
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_AllianceBoss.GetAllianceBossData() != null, 60));
            game.BackToCity();
            Assert.Equal("alliance_portal_uppercase_enter_portal", portal().transform.Find("BT_rightButtonText").GetComponent<UILabel>().text);
            Assert.True(game.Click(Ui + "AllianceBossDetailsDlg(Clone)/BT_viewRandking"));
            Assert.True(game.RunUntil(() => game.Find(Ui + "AllianceBossRankingPopup(Clone)/viewRewardBtn").GetComponent<UIButton>().isEnabled, 300));
            Assert.True(game.Click(Ui + "AllianceBossRankingPopup(Clone)/viewRewardBtn"));
            var ranks = Object.FindObjectsOfType<AllianceBossRewardItemRenderer>().OrderBy(r => r.subtitle.text).ToArray();
            Assert.Equal(new[] { "Rank 1", "Rank 2" }, ranks.Select(r => r.subtitle.text));
            Assert.Equal(new[] { "200", "100", "2" }, ranks[0].itemIconInfos.Select(i => i.itemNumber.text));
        }
        finally
        {
            LeaveAndCloseAll();
            game.BackToCity();
        }
    }

    [Fact]
    public void TheTradeDialogListsTheMembersRequestsAndSendsThePlayersOwn()
    {
        try
        {
            JoinIronWolves();
            // The marketplace of the player's state: its circle menu's trade button opens the requests.
            const string market = "/CitadelSystem/CityMapPrefabs(Clone)/BuildingRoot/marketplace";
            Assert.True(game.Click(market));
            Transform tradeButton = game.Find(market + "/CityTouchCircle(Clone)").GetComponentsInChildren<Transform>().Single(t => t.name == "icon_trading").parent;
            Assert.True(EngineLoop.Click(tradeButton.gameObject));
            game.RunFrames(1);
            var trade = UI.UIManager.inst.GetDlg<AllianceTradeDlg>("Alliance/AllianceTradeDlg");
            System.Func<AllianceTradeRequestItem[]> rows = () => trade.mRequestTable.GetComponentsInChildren<AllianceTradeRequestItem>();
            Assert.True(game.RunUntil(() => rows().Length == 1, 300));
            Assert.True(trade.mRequestsPage.activeSelf);
            Assert.Equal("ShadowFang", rows()[0].mPlayerName.text);
            Assert.Equal("wood_icon", rows()[0].mNeedIcon.spriteName);
            Assert.True(trade.mRequestBadge.activeSelf);
            Assert.True(trade.mRequestBoxNormal.activeSelf);
            const string dlg = Ui + "AllianceTradeDlg(Clone)";
            // ShadowFang's send button opens the send-resources popup on the player's resources.
            Assert.True(game.Click(EngineLoop.PathOf(rows()[0].mSendBtn)));
            const string send = Ui + "AllianceSendTradePopup(Clone)";
            Assert.Equal("0/50,000", game.Find(send + "/wood/amount").GetComponent<UILabel>().text);
            // A typed amount of wood takes its share of the marketplace's load and enables the send.
            Assert.False(game.Find(send + "/m_SendButton").GetComponent<UIButton>().isEnabled);
            Assert.Null(EngineLoop.Execute("type " + send + "/woodSlider/input 500", System.IO.TextWriter.Null));
            game.RunFrames(1);
            Assert.Equal("500/10,000", game.Find(send + "/m_ResourcesLoad").GetComponent<UILabel>().text);
            Assert.True(game.Find(send + "/m_SendButton").GetComponent<UIButton>().isEnabled);
            Assert.True(game.Click(send + "/closeBtn"));

            // The player picks wood and asks; the request joins the list and the request box shows it is used.
            Assert.True(game.Click(dlg + "/mRequestsPage/mRequestType/mTabs1/mNormal"));
            var ask = game.RunUntilReceived("Alliance:askForTradeHelp", () => Assert.True(game.Click(dlg + "/mRequestsPage/mRequestBtn")));
            Assert.Equal("wood", (string)ask["class"]);
            Assert.True(game.RunUntil(() => rows().Length == 2, 300));
            Assert.Equal("wood_icon", rows().Single(r => r.mPlayerName.text == "Player10001").mNeedIcon.spriteName);
            Assert.True(trade.mRequestBoxUsed.activeSelf);
            Assert.False(trade.mRequestBoxNormal.activeSelf);
            // The request ends in a day: its time left counts down from under 24 hours.
            game.RunFrames(2);
            Assert.StartsWith("23h 59m", rows().Single(r => r.mPlayerName.text == "Player10001").mTimeLeft.text);
            // Its cancel takes it off the list again; the high lord's panel is not on the requests page.
            Assert.NotNull(game.RunUntilReceived("Alliance:cancelTradeHelp", () => Assert.True(game.Click(EngineLoop.PathOf(rows().Single(r => r.mPlayerName.text == "Player10001").mCancelBtn)))));
            Assert.True(game.RunUntil(() => rows().Length == 1, 60));
            Assert.False(trade.mHighLordPanel.gameObject.activeInHierarchy);

            // The members tab shows the high lord and a header for each other rank with members (R4 ShadowFang, R1 the player).
            Assert.True(game.Click(dlg + "/mTabs/mTabs1/mNormal"));
            Assert.True(game.RunUntil(() => trade.mMemberTable.GetComponentsInChildren<AllianceMemberHeader>().Length == 2, 300));
            Assert.Equal("WolfKing", trade.mHighLordPanel.m_LordName.text);
            Assert.Equal("8", trade.mHighLordPanel.m_LordLevel.text);
            // The requests' parts go with their page.
            Assert.False(trade.mRequestTable.gameObject.activeInHierarchy);
            Assert.False(trade.mRequestType.gameObject.activeInHierarchy);
            Assert.False(trade.mRequestBtn.gameObject.activeInHierarchy);
            // The high lord's info button sends to him.
            Assert.True(game.Click(EngineLoop.PathOf(trade.mHighLordPanel.m_InfoButton.gameObject)));
            Assert.NotNull(game.Find(send));
            game.CloseAll();
            Assert.Null(game.Find(market + "/CityTouchCircle(Clone)"));
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    [Fact]
    public void ATradeMailOpensItsReportWhosePlaceTakesTheMapToTheSender()
    {
        const string report = Ui + "AllianceTradePopup(Clone)";
        try
        {
            // The mail's alliance mails hold a trade's arrival: its row opens the report, the sender and the resources.
            game.OpenMail();
            Assert.True(game.Click(Ui + "MailMainDlg(Clone)/Alliance"));
            var main = UI.UIManager.inst.GetDlg<MailMainDlg>("Mail/MailMainDlg");
            MailListRender row = null;
            Assert.True(game.RunUntil(() => (row = main.wc.GetComponentsInChildren<MailListRender>().FirstOrDefault(r => r.mailTitle.text == "Resources Arrived")) != null, 60));
            Assert.True(game.Click(EngineLoop.PathOf(row.gameObject)));
            Assert.Equal("WolfKing", game.Find(report + "/ai/labels0").GetComponent<UILabel>().text);
            Assert.Equal(new[] { "+5K", "+3K", "+0", "+0" }, game.Find(report + "/ric/grid").GetComponentsInChildren<Icon>().Select(i => i.labels[1].text));
            // A trade mail holds no attachment: no claim button; its share takes the tap.
            Assert.Null(game.Find(report + "/btnCollectionBase"));
            Assert.True(game.Click(report + "/shareIcon"));
            // His place takes the map there.
            Assert.True(game.Click(report + "/OnLocationCliked"));
            Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode, 300));
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void TheHighLordChangesTheAnnouncementInvitesALordAndMakesASearchedAllianceAnEnemy()
    {
        const string dlg = Ui + "AllianceDiplomacyDlg(Clone)", found = dlg + "/m_SearchPage/m_SearchScrollView/m_SearchTable/m_SearchItemPrefab[1]";
        try
        {
            CreateBraves();
            // The overview's announcement takes the typed text.
            var main = AllianceButton<AllianceDlg>();
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/m_ChangeAnnouncementBtn"));
            Type(Ui + "AllianceChangePublicMessagePopup(Clone)/inputLabel", "Rally at dawn");
            Assert.True(game.Click(Ui + "AllianceChangePublicMessagePopup(Clone)/confirmBtn"));
            Assert.True(game.RunUntil(() => main.mOverviewRoot.m_AllianceNoticeLabel.text == "Rally at dawn", 60));
            // The manage page's invite lists the lords found; one's row invites him, once confirmed.
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/manage"));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mManageRoot/m_HighlordPage/invite"));
            Assert.True(game.RunUntil(() => game.Find(Ui + "AllianceInviteDialog(Clone)/m_Grid/m_ItemPrefab[1]") != null, 60));
            Assert.True(game.Click(Ui + "AllianceInviteDialog(Clone)/m_Grid/m_ItemPrefab[1]"));
            Assert.Equal(103001, (long)game.RunUntilReceived("Alliance:allianceSendInvite", () => Assert.True(game.Click(Ui + "AllianceInviteConfirmPopup(Clone)/yesButton")))["invite_uid"]);
            Assert.True(game.Click(Ui + "AllianceInviteDialog(Clone)/BT_Back"));
            // The high lord's diplomacy searches the typed name; the found alliance's enemy tab, once confirmed,
            // makes it an enemy, listed on the enemies' tab, whose neutral ends it.
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mManageRoot/m_HighlordPage/diplomacy"));
            Type(dlg + "/m_SearchPage/m_SearchInput", "Iron");
            Assert.Equal("Iron", (string)game.RunUntilReceived("Alliance:searchAllianceByUser", () => Assert.True(game.Click(dlg + "/m_SearchPage/m_SearchButton")))["context"]);
            Assert.True(game.RunUntil(() => game.Find(found) != null, 60));
            Assert.Equal("(IWF) Iron Wolves", game.Find(found + "/mAllianceName").GetComponent<UILabel>().text);
            Assert.True(game.Click(found + "/mTabs/mTabs2/mNormal"));
            var enemy = game.RunUntilReceived("Alliance:setDiplomacyRelationship", () => Assert.True(game.Click(dlg + "/enemyPopup/yesBtn")));
            Assert.Equal(new object[] { "enemy", 105001L }, new object[] { (string)enemy["relationship"], (long)enemy["alliance_id"] });
            Assert.True(game.RunUntil(() => PlayerData.inst.allianceData.diplomacy.Get(105001) != null, 60));
            const string listed = dlg + "/m_EnemiesPage/m_EnemyScrollView/m_EnemyTable/mEnemyItemPrefab[1]";
            Assert.True(game.Click(dlg + "/m_Tabs4/mTabs3/mNormal"));
            Assert.True(game.RunUntil(() => game.Find(listed) != null, 60));
            Assert.True(game.Click(listed + "/mTabs/mTabs1/mNormal"));
            Assert.True(game.Click(dlg + "/neutralPopup/yesBtn"));
            Assert.True(game.RunUntil(() => game.Find(listed) == null, 60));
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    [Fact]
    public void TheHighLordApprovesAnApplicantAndAcceptsAFriendshipInvitation()
    {
        const string candidates = Ui + "AllianceDlg(Clone)/mMemberRoot/m_Table/m_CandidatePrefab", options = Ui + "AllianceMemberOptionPopup(Clone)";
        const string dlg = Ui + "AllianceDiplomacyDlg(Clone)", invite = dlg + "/m_InvitesRecieverPage/m_InviteScrollView/m_InviteTable/mReceivedInviteItemPrefab[1]";
        try
        {
            CreateBraves();
            // The applicants' header holds Wanderer; his options show his application's message.
            var main = AllianceButton<AllianceDlg>();
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/members"));
            Assert.True(game.RunUntil(() => game.Find(candidates) != null, 300));
            Assert.Equal("1", game.Find(candidates + "/m_Members").GetComponent<UILabel>().text);
            Assert.True(game.Click(candidates));
            Assert.True(game.Click(candidates + "/m_Grid/m_ItemPrefab[1]"));
            Assert.True(game.Click(options + "/m_Left/m_Application"));
            Assert.Equal("I gather fast and fight hard", game.Find(Ui + "MessageBoxWith1Button(Clone)/content").GetComponent<UILabel>().text);
            Assert.True(game.Click(Ui + "MessageBoxWith1Button(Clone)/okayButton"));
            // Their approve makes him an R1.
            var approve = game.RunUntilReceived("Alliance:AcceptOrDenyApplyByAlliance", () => Assert.True(game.Click(options + "/m_Left/m_Approve")));
            Assert.Equal(new[] { 105105L, 1 }, new[] { (long)approve["uid"], (long)approve["accept"] });
            Assert.True(game.RunUntil(() => game.Find(candidates + "/m_Members").GetComponent<UILabel>().text == "0", 60));
            Assert.Equal(1, PlayerData.inst.allianceData.members.Get(105105).title);
            // The diplomacy's invites hold Silver Hawks' invitation, whose accept, once confirmed, makes them friends.
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/manage"));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mManageRoot/m_HighlordPage/diplomacy"));
            Assert.True(game.Click(dlg + "/m_Tabs4/mTabs2/mNormal"));
            Assert.Equal("(SHK) Silver Hawks", game.Find(invite + "/mAllianceName").GetComponent<UILabel>().text);
            Assert.True(game.Click(invite + "/mAcceptBtn"));
            var accept = game.RunUntilReceived("Alliance:manageDiplomacyInvite", () => Assert.True(game.Click(invite + "/mAcceptInvitePopup/yesBtn")));
            Assert.Equal(new object[] { "accept", 105002L }, new object[] { (string)accept["operate"], (long)accept["alliance_id"] });
            Assert.True(game.RunUntil(() => game.Find(invite) == null, 60));
            Assert.True(game.Click(dlg + "/m_Tabs4/mTabs1/mNormal"));
            Assert.Equal("(SHK) Silver Hawks", game.Find(dlg + "/m_FriendsPage/m_FriendScrollView/m_FriendTable/mFriendItemPrefab[1]/mAllianceName").GetComponent<UILabel>().text);
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    [Fact]
    public void APrivateAlliancesApplicationTakesAMessageAndItsCancelWithdrawsIt()
    {
        const string detail = Ui + "AllianceJoinAndApplyDialog(Clone)";
        try
        {
            // Stone Bears, the second recommended, take applications: its apply opens the application's message.
            var join = AllianceButton<AllianceJoinDlg>();
            Assert.True(game.RunUntil(() => join.m_Grid.GetComponentsInChildren<AllianceSearchItemRenderer>().Length == 2, 300));
            Assert.True(game.Click(EngineLoop.PathOf(join.m_Grid.GetComponentsInChildren<AllianceSearchItemRenderer>()[1].gameObject)));
            Assert.True(game.RunUntil(() => game.Find(detail + "/m_ApplyButton") != null, 300));
            Assert.Equal(105011, (long)game.RunUntilReceived("Alliance:applyAlliance", () => Assert.True(game.Click(detail + "/m_ApplyButton")))["alliance_id"]);
            Assert.True(game.RunUntil(() => game.Find(Ui + "AllianceApplication(Clone)") != null, 60));
            Type(Ui + "AllianceApplication(Clone)/m_Message", "Let me in");
            Assert.Equal("Let me in", (string)game.RunUntilReceived("Alliance:applyComment", () => Assert.True(game.Click(Ui + "AllianceApplication(Clone)/OnSendPressed")))["comment"]);
            Assert.True(game.RunUntil(() => game.Find(Ui + "AllianceApplication(Clone)") == null, 60));
            // The pending application shows its cancel; the invites' sent tab lists it too.
            Assert.True(game.RunUntil(() => game.Find(detail + "/m_CancelButton") != null, 60));
            Assert.True(game.Click(detail + "/BT_Back"));
            Assert.True(game.Click(Ui + "AllianceJoinDlg(Clone)/invites"));
            Assert.True(game.Click(Ui + "AllianceMoreInvitesApplicantsDlg(Clone)/tabs/mTabs1/mNormal"));
            Assert.Equal("Stone Bears", game.Find(Ui + "AllianceMoreInvitesApplicantsDlg(Clone)/mApplicantsRoot/sentTable/mApplicantItemPrefab[1]/mAllianceName").GetComponent<UILabel>().text);
            Assert.True(game.Click(Ui + "AllianceMoreInvitesApplicantsDlg(Clone)/BT_Back"));
            // The detail's cancel withdraws it.
            Assert.True(game.Click(EngineLoop.PathOf(join.m_Grid.GetComponentsInChildren<AllianceSearchItemRenderer>()[1].gameObject)));
            Assert.True(game.RunUntil(() => game.Find(detail + "/m_CancelButton") != null, 60));
            Assert.NotNull(game.RunUntilReceived("Alliance:revokeApplyByUser", () => Assert.True(game.Click(detail + "/m_CancelButton"))));
            Assert.True(game.RunUntil(() => game.Find(detail + "/m_ApplyButton") != null, 60));
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    [Fact]
    public void AnUsurperDemotesAMemberAndPromotesHimBack()
    {
        const string options = Ui + "AllianceMemberOptionPopup(Clone)";
        try
        {
            JoinIronWolves();
            // The usurp makes the player high lord; ShadowFang's options (R4) offer his demotion, not his promotion.
            AllianceButton<AllianceDlg>();
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/manage"));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mManageRoot/m_VassalPage/usurp"));
            Assert.True(game.Click(Ui + "AllianceUsurpPopup(Clone)/yesButton"));
            Assert.True(game.RunUntil(() => PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid).title == 6, 300));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/members"));
            const string r4 = Ui + "AllianceDlg(Clone)/mMemberRoot/m_Table/m_HeaderPrefab[1]";
            Assert.True(game.RunUntil(() => game.Find(r4) != null, 300));
            Assert.True(game.Click(r4));
            Assert.True(game.Click(r4 + "/m_Grid/m_ItemPrefab[1]"));
            Assert.Null(game.Find(options + "/m_Left/m_Promote"));
            // Its demotion, once confirmed, sets him R3; the options then offer his promotion, which sets him R4 again.
            Assert.True(game.Click(options + "/m_Left/m_Demote"));
            var demote = game.RunUntilReceived("Alliance:setMemberRank", () => Assert.True(game.Click(Ui + "AllianceDemotePopup(Clone)/yesButton")));
            Assert.Equal(new[] { 105103L, 3 }, new[] { (long)demote["uid"], (long)demote["title"] });
            Assert.True(game.RunUntil(() => game.Find(options + "/m_Left/m_Promote") != null, 60));
            Assert.Equal(3, PlayerData.inst.allianceData.members.Get(105103).title);
            Assert.True(game.Click(options + "/m_Left/m_Promote"));
            Assert.Equal(4, (int)game.RunUntilReceived("Alliance:setMemberRank", () => Assert.True(game.Click(Ui + "AlliancePromotePopup(Clone)/yesButton")))["title"]);
            Assert.True(game.RunUntil(() => PlayerData.inst.allianceData.members.Get(105103).title == 4, 60));

            // The high lord buys for the alliance's store from its fund: the speed-up's window, one more (400), one
            // less (200), its buy (AllianceStore:addItemToStore): 4,800 of the fund's 5,000 left.
            const string fundBuy = Ui + "AllianceFundBuyDialog(Clone)";
            Assert.True(game.Click(options + "/closeBtn"));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/overview"));
            // The high lord marks a research (the slot below its last level shows the mark button): the mark shows.
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/tech"));
            AllianceTechSlot slot = null;
            Assert.True(game.RunUntil(() => (slot = Object.FindObjectsOfType<AllianceTechSlot>().FirstOrDefault(s => ((UIButton)Field(s, "panel.BT_Mark")).gameObject.activeInHierarchy)) != null, 300));
            var mark = game.RunUntilReceived("AllianceTech:mark", () => Assert.True(game.Click(EngineLoop.PathOf(slot.gameObject) + "/BT_Mark")));
            Assert.Equal((int)Field(slot, "_researchId"), (int)mark["research_id"]);
            Assert.True(game.RunUntil(() => ((UISprite)Field(slot, "panel.techMarkSprite")).gameObject.activeSelf, 60));
            Assert.True(game.Click(Ui + "AllianceTechDlg(Clone)/BT_Back"));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/store"));
            Assert.True(game.Click(Ui + "AllianceStore(Clone)/fund"));
            Assert.True(game.Click(Ui + "AllianceStore(Clone)/m_FundPanel/m_Grid/m_ItemPrefab(Clone)"));
            Assert.True(game.Click(fundBuy + "/OnAdd"));
            Assert.Equal("400", game.Find(fundBuy + "/m_FundPrice").GetComponent<UILabel>().text);
            Assert.True(game.Click(fundBuy + "/OnSubstract"));
            var added = game.RunUntilReceived("AllianceStore:addItemToStore", () => Assert.True(game.Click(fundBuy + "/m_BuyButton")));
            Assert.Equal(new[] { 105301, 1 }, new[] { (int)added["internalId"], (int)added["quantity"] });
            Assert.True(game.RunUntil(() => game.Find(Ui + "AllianceStore(Clone)/m_FundPanel/m_Fund").GetComponent<UILabel>().text == "4,800", 60));
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    [Fact]
    public void TheWarDialogsMagicTabLeadsToTheMagicLogWhoseViewMailOpensTheMail()
    {
        const string war = Ui + "AllianceWarMainDlg(Clone)";
        try
        {
            JoinIronWolves();
            AllianceButton<AllianceDlg>();
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/warRally"));
            // It opens on the wars' tab, whose log button is the war log's.
            Assert.True(game.RunUntil(() => game.Find(war + "/BT_WarLog") != null && game.Find(war + "/BT_MagicLog") == null, 60));
            // The war log (Alliance:loadWarLog, none), its update asks again, its close closes it.
            const string log = Ui + "AllianceWarLogPop(Clone)";
            Assert.NotNull(game.RunUntilReceived("Alliance:loadWarLog", () => Assert.True(game.Click(war + "/BT_WarLog"))));
            Assert.NotNull(game.RunUntilReceived("Alliance:loadWarLog", () => Assert.True(game.Click(log + "/OnUpdateLog"))));
            Assert.True(game.Click(log + "/BT_Close"));
            Assert.True(game.RunUntil(() => game.Find(log) == null, 10));
            // The magic tab asks for the alliance's magic: Silver Hawks' Chains on the player, whose skill button shows
            // the card of the interrupt that answers it, naming them.
            Assert.NotNull(game.RunUntilReceived("AllianceTemple:loadMagic", () => Assert.True(game.Click(war + "/OnSkillEventSelect"))));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<AllianceWar_MainDlg_Skill_Defense_Slot>() != null, 60));
            Assert.Null(game.Find(war + "/NoSkillContainer"));
            Assert.True(game.Click(EngineLoop.PathOf(Object.FindObjectOfType<AllianceWar_MainDlg_Skill_Defense_Slot>().gameObject) + "/OnSkillButtonClick"));
            Assert.Null(game.Find(Ui + "DragonAltarSkillInfoPopup(Clone)/m_Cast"));
            Assert.Equal(new[] { "Interrupt", "(SHK) Silver Hawks" }, new[] { "m_Name", "m_Attacker" }.Select(l => game.Find(Ui + "DragonAltarSkillInfoPopup(Clone)/" + l).GetComponent<UILabel>().text));
            Assert.True(game.Click(Ui + "DragonAltarSkillInfoPopup(Clone)/closeBtn"));
            // The row shows its single target's part alone, not the alliance's nor the several players'.
            string slot = EngineLoop.PathOf(Object.FindObjectOfType<AllianceWar_MainDlg_Skill_Defense_Slot>().gameObject);
            Assert.DoesNotMatch("/(allianceName|allianceSysmbol|multPlayer)", game.Screen(slot));
            // Its log button opens the magic war log (its close closes it), whose view-mail opens the mail.
            Assert.NotNull(game.RunUntilReceived("AllianceTemple:loadHistory", () => Assert.True(game.Click(war + "/BT_MagicLog"))));
            Assert.True(game.Click(Ui + "AllianceMagicWarLogPop(Clone)/OnCloseHandler"));
            Assert.True(game.RunUntil(() => game.Find(Ui + "AllianceMagicWarLogPop(Clone)") == null, 10));
            Assert.NotNull(game.RunUntilReceived("AllianceTemple:loadHistory", () => Assert.True(game.Click(war + "/BT_MagicLog"))));
            Assert.True(game.Click(Ui + "AllianceMagicWarLogPop(Clone)/_viewMailButton"));
            Assert.True(game.RunUntil(() => game.Find(Ui + "MailMainDlg(Clone)") != null, 60));
            // Back on the magic tab, the row's go-to takes the map to its target, the player's city.
            Assert.True(game.Click(Ui + "MailMainDlg(Clone)/BT_Back"));
            Assert.True(game.Click(war + "/OnSkillEventSelect"));
            Assert.True(game.RunUntil(() => game.Find(slot) != null, 60));
            Assert.True(game.Click(slot + "/singlePlayerContainer/BT_Goto"));
            Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode
                && UI.UIManager.inst.publicHUD.mKingdomCoordinate.text == "K: 1 X: 100 Y: 100", 600));
        }
        finally
        {
            LeaveAndCloseAll();
            game.BackToCity();
        }
    }

    [Fact]
    public void TheResearchShowsItsDonationProgressAndTheHonorStoreItsStock()
    {
        try
        {
            JoinIronWolves();
            AllianceButton<AllianceDlg>();
            // The overview's donation ranking lists the members by their donations.
            Assert.NotNull(game.RunUntilReceived("Alliance:getRank", () => Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/donateRanking"))));
            Assert.True(game.RunUntil(() => Object.FindObjectsOfType<AllianceDonateRankItem>().Length == 2, 60));
            Assert.True(game.Click(Ui + "AllianceTechDonateRankPop(Clone)/closeBtn"));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/tech"));
            var tech = UI.UIManager.inst.GetDlg<AllianceTechDlg>("Alliance/AllianceTechDlg");
            var grid = (UIGrid)Field(tech, "panel.panel.panel.allianceGrid");
            System.Func<AllianceTechSlot[]> slots = () => grid.GetComponentsInChildren<AllianceTechSlot>();
            Assert.True(game.RunUntil(() => slots().Length == 2, 300));
            // Tier 1: attack at the level the alliance researches (level 1, 150 donated), defense at its first.
            Assert.Equal(new[] { "1", "1" }, slots().Select(s => ((UILabel)Field(s, "panel.techLevel")).text));
            // 150 of attack 1's steps 100 and 300: the first step full and a quarter of the second.
            AllianceTechSlot attack = slots().Single(s => (int)Field(s, "_researchId") == 105911);
            var progress = (AllianceTechSlotProgressBar)Field(attack, "panel.techProgress");
            Assert.Equal(0.625f, progress.curProgress, 3);
            // Only R4 and R5 mark research; the player is R1.
            Assert.False(((UIButton)Field(attack, "panel.BT_Mark")).gameObject.activeSelf);

            // The slot opens its donations; the first column donates.
            Assert.True(EngineLoop.Click(((UIButton)Field(attack, "panel.BT_Slot")).gameObject));
            game.RunFrames(1);
            var donate = game.RunUntilReceived("AllianceTech:donate", () => Assert.True(game.Click(Ui + "AllianceTechDonatePopUp(Clone)/donateItems0/donate")));
            Assert.Equal(105911, (int)donate["research_id"]);
            Assert.Equal(0, (int)donate["index"]);
            // The column asks the tier's 1,000 food (attack is donated in food); the reply's donation
            // moves the step on from 50 to 60 of its 200.
            var popup = Object.FindObjectOfType<AllianceTechDonateDlg>();
            Assert.Equal(new[] { "food_icon", "1000" }, new[] { popup.donateItems[0].resourceIcon.spriteName, popup.donateItems[0].donateValue.text });
            Assert.True(game.RunUntil(() => popup.exp.text == "60/200", 300));
            Assert.True(game.Click(Ui + "AllianceTechDonatePopUp(Clone)/closeBtn"));

            // Back to the alliance dialog and on to its store.
            Assert.True(game.Click(Ui + "AllianceTechDlg(Clone)/BT_Back"));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/store"));
            var store = UI.UIManager.inst.GetDlg<AllianceStore>("Alliance/AllianceStore");
            System.Func<AllianceStoreHonorItem[]> rows = () => store.m_HonorPanel.m_Grid.GetComponentsInChildren<AllianceStoreHonorItem>();
            Assert.True(game.RunUntil(() => rows().Length == 2, 300));
            Assert.Equal(new[] { 4002, 4008 }, rows().Select(r => r._itemId).OrderBy(i => i));
            AllianceStoreHonorItem speedup = rows().Single(r => r._itemId == 4002);
            Assert.Equal("50", speedup.m_ItemPrice.text);
            Assert.Equal("5", speedup.m_ItemQuantity.text);

            // The donation earned the tier's 50 honor: the 400 of the teleport stay red, the speed-up opens its buy
            // window, whose buy takes one (AllianceStore:buyAllianceStoreItem): 4 left, the honor spent.
            Assert.Equal(Color.red, rows().Single(r => r._itemId == 4008).m_ItemPrice.color);
            Assert.True(game.Click(EngineLoop.PathOf(speedup.gameObject)));
            var bought = game.RunUntilReceived("AllianceStore:buyAllianceStoreItem", () => Assert.True(game.Click(Ui + "AllianceHonorBuyDialog(Clone)/m_BuyButton")));
            Assert.Equal(new[] { 105301, 1 }, new[] { (int)bought["internalId"], (int)bought["quantity"] });
            Assert.True(game.RunUntil(() => speedup.m_ItemQuantity.text == "4" && PlayerData.inst.userData.currency.honor == 0, 60));
            // The fund tab lists the fund's goods.
            Assert.True(game.Click(Ui + "AllianceStore(Clone)/fund"));
            Assert.NotEmpty(store.m_FundPanel.m_Grid.GetComponentsInChildren<AllianceStoreFundItem>());
            // Its record lists the fund's purchases.
            Assert.Equal(1, (int)game.RunUntilReceived("allianceStore:getStoreHistory", () => Assert.True(game.Click(Ui + "AllianceStore(Clone)/m_FundPanel/OnShowRecord")))["type"]);
            Assert.True(game.RunUntil(() => Object.FindObjectsOfType<AllianceStoreHistoryRenderer>().Length == 1, 60));
        }
        finally
        {
            LeaveAndCloseAll();
        }
    }

    /// <summary>On the kingdom map (the HUD's map button), moves to the tile, taps it (the loop's `tap 640 360`)
    /// and presses its circle's view button (or the button of that icon).</summary>
    void ViewTile(int x, int y, string icon = "icon_fort_view")
    {
        UI.UIManager.inst.CloseKingdomTouchCircle();
        game.CloseAll();
        PVPSystem.Instance.Map.GotoLocation(new Coordinate(1, x, y), false);
        Assert.True(game.RunUntil(() => PVPMapData.MapData.GetTileAt(1, x, y) != null, 300));
        game.RunFrames(3);
        Assert.Null(EngineLoop.Execute("tap " + Screen.width / 2 + " " + Screen.height / 2, System.IO.TextWriter.Null));
        game.RunFrames(2);
        Transform view = KingdomTouchCircle.Instance.GetComponentsInChildren<Transform>().Single(t => t.name == icon).parent;
        Assert.True(EngineLoop.Click(view.gameObject));
        game.RunFrames(5);
    }

    [Fact]
    public void TheAlliancesBuildingsNearTheCityOpenTheirDetailsFromTheirTiles()
    {
        try
        {
            JoinIronWolves();
            Assert.True(game.Click(Hud + "/mKingdomBtn"));
            Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode
                && PVPSystem.Instance.IsAvailable && PVPSystem.Instance.IsReady && PVPMapData.MapData.IsLoaded));
            ViewTile(99, 97);
            Assert.True(UI.UIManager.inst.IsTheCurrentDialog("Alliance/AllianceFortressDetailDlg"));
            // Its one slot, empty (no hidden template shown), joins it: the reinforcement's march.
            var fortress = Object.FindObjectOfType<AllianceFortressDetailDlg>();
            var slot = Assert.Single(fortress.container.GetComponentsInChildren<AllianceFortressSlotItem>());
            Assert.True(game.Click(EngineLoop.PathOf(slot.emtpyItem.joinBt.gameObject)));
            Assert.True(game.RunUntil(() => UI.UIManager.inst.IsTheCurrentDialog("MarchAllocDlg"), 60));
            // Its features (the circle's info button): the burning and the alliance level's three benefits.
            ViewTile(99, 97, "icon_fort_info");
            Assert.Equal(4, Object.FindObjectOfType<AllianceFortressViewPopup>().m_Grid.GetComponentsInChildren<AllianceFortressBenefitRenderer>().Length);
            Assert.True(game.Click(Ui + "AllianceFortViewFunction(Clone)/OnCloseButtonPressed"));
            Assert.Null(game.Find(Ui + "AllianceFortViewFunction(Clone)"));
            ViewTile(103, 97);
            Assert.True(UI.UIManager.inst.IsTheCurrentDialog("Alliance/AllianceBuildingDefendDetailDlg"));
            ViewTile(97, 97);
            Assert.True(UI.UIManager.inst.IsTheCurrentDialog("Alliance/AllianceHospitalDetailDialog"));
            // Its injured: WolfKing's row (its template hidden), which a tap expands to his 20 infantry.
            var hospital = Object.FindObjectOfType<AllianceHospitalDetailDialog>();
            Assert.False(hospital.m_PlayerPrefab.activeSelf);
            var injured = Assert.Single(hospital.m_Table.GetComponentsInChildren<AllianceHospitalDetailRenderer>());
            Assert.Equal("WolfKing 20", injured.m_PlayerName.text + " " + injured.m_TroopCount.text);
            Assert.True(game.Click(EngineLoop.PathOf(injured.gameObject)));
            game.RunFrames(2);
            Assert.True(injured.m_Expanded.activeInHierarchy);
            Assert.Equal("20", Assert.Single(injured.m_Grid.GetComponentsInChildren<AllianceHospitalWoundedRenderer>()).m_TroopCount.text);
            // Its heal: no heal runs, so the running heal's part (its progress, time left and cost) stays hidden.
            ViewTile(97, 97, "icon_alliance_heal");
            string heal = game.Screen(Ui + "AllianceHospitalHealDlg(Clone)");
            Assert.Contains("OnQuickSelectClicked", heal);
            Assert.DoesNotContain("m_healingSlider", heal);
            Assert.DoesNotContain("m_leftHealingTimeLabel", heal);
            Assert.DoesNotContain("m_instantFinishHealingCost", heal);
            ViewTile(101, 97);
            Assert.True(UI.UIManager.inst.IsTheCurrentDialog("Alliance/AllianceBuildingGatherDetailDlg"));

            // The storehouse's details weigh each member's stored resources by their load (food 1,
            // wood 1, ore 4, silver 10): 1,500 for the player's food and wood, 600 for WolfKing's ore
            // and silver.
            ViewTile(100, 96);
            var warehouse = UI.UIManager.inst.GetDlg<AllianceWarehouseDetailDlg>("Alliance/AllianceWarehouseDetailDlg");
            Assert.Equal("2.1K", warehouse.m_totalStoredWeightLabel.text);
            Assert.Equal("2", warehouse.m_totalStoredPeopleLabel.text);
            var slots = warehouse.m_slotContainer.m_resourceTable.GetComponentsInChildren<AllianceStorageSlotItem>();
            Assert.Equal(new[] { "Player10001 1.5K", "WolfKing 600" }, slots.Select(i => i.m_playerNameLabel.text + " " + i.m_resourceWeightLabel.text).OrderBy(t => t));
            // Only R4 and R5 may demolish it; the player is R1.
            Assert.False(warehouse.m_demolishButton.isEnabled);

            // Its circle's retrieve button opens the take-back with the player's city and what he stored.
            ViewTile(100, 96, "icon_retrive");
            var takeBack = UI.UIManager.inst.GetDlg<AllianceWarehouseDlg>("Alliance/AllianceStorehouse");
            Assert.Equal("1,000", takeBack.m_warehouseFootCount_takeback.text);
            // A typed amount of food enables the take-back, which sends the march for it.
            Assert.False(takeBack.m_takebackButton.isEnabled);
            // An amount typed with the thousands separator the dialog itself writes keeps its value.
            Assert.Null(EngineLoop.Execute("type " + Ui + "AllianceStorehouse(Clone)/m_foodCount 1,000", System.IO.TextWriter.Null));
            Assert.Equal("1,000", takeBack.m_foodCount.value);
            Assert.True(takeBack.m_takebackButton.isEnabled);
            Assert.Null(EngineLoop.Execute("type " + Ui + "AllianceStorehouse(Clone)/m_foodCount 400", System.IO.TextWriter.Null));
            Assert.True(takeBack.m_takebackButton.isEnabled);
            var fetch = game.RunUntilReceived("PVP:startTradeWarehouse", () => Assert.True(game.Click(Ui + "AllianceStorehouse(Clone)/m_rootTakeback/m_takebackButton")));
            Assert.Equal(400, (long)fetch["resources"]["food"]);
            // The march sets out from the city to the storehouse, its timer over the map counting its way.
            Assert.True(game.RunUntil(() => GameEngine.Instance.marchSystem.marches.ContainsKey(103130), 60));
            var march = DB.DBManager.inst.DB_March.Get(103130);
            Assert.Equal(DB.MarchData.MarchType.fetch_warehouse, march.type);
            Assert.Equal(new Coordinate(1, 100, 96), march.targetLocation);
            var timer = Object.FindObjectsOfType<TimerRenderer>().Single(t => t.gameObject.activeInHierarchy);
            Assert.Equal("icon_hud_marching", timer.m_Icon.spriteName);
            // A tap on its troops opens its circle, whose recall (the recall item bought) brings it home.
            game.OpenMarchCircle(103130);
            Assert.True(game.Click(EngineLoop.PathOf(KingdomTouchCircle.Instance.gameObject) + "/btnTemplate(Clone)[1]"));
            var recall = game.RunUntilReceived("Item:buyAndUseConsumableGoods", () => Assert.True(game.Click(Ui + "MarchCallbackDlg(Clone)/BT_buy")));
            Assert.Equal(103130, (long)recall["march_id"]);
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_March.Get(103130) == null && !GameEngine.Instance.marchSystem.marches.ContainsKey(103130)));

            // The temple's spell button opens its skills.
            ViewTile(103, 97, "icon_spell");
            Assert.True(UI.UIManager.inst.IsTheCurrentDialog("Alliance/AllianceTempleSkillDlg"));
            // Its donation goes to the temple's research at level 0 (AllianceTech:donate): 100 of its 1,000.
            Assert.True(game.Click(Ui + "AllianceTempleSkillDlg(Clone)/m_buttonDonate"));
            var gift = game.RunUntilReceived("AllianceTech:donate", () => Assert.True(game.Click(Ui + "AllianceTechDonatePopUp(Clone)/donateItems0/donate")));
            Assert.Equal(105930, (int)gift["research_id"]);
            Assert.True(game.Click(Ui + "AllianceTechDonatePopUp(Clone)/closeBtn"));
            Assert.True(game.RunUntil(() => game.Find(Ui + "AllianceTempleSkillDlg(Clone)/m_labelExp").GetComponent<UILabel>().text.StartsWith("100/1000"), 30));

            // The alliance's buildings, on their storehouse and hospital tab, list the storehouse placed: its
            // coordinates take the map to it.
            UI.UIManager.inst.CloseKingdomTouchCircle();
            game.CloseAll();
            AllianceButton<AllianceDlg>();
            Assert.True(game.RunUntil(() => game.Find(Ui + "AllianceDlg(Clone)/mOverviewRoot/city") != null, 60));
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/city"));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<AllianceBuildingItem>() != null, 60));
            // The portal and altar tab lists the portal placed, at its coordinates.
            Assert.True(game.Click(Ui + "AllianceCityDlg(Clone)/buttonBar/buttons6"));
            var portal = Object.FindObjectsOfType<AllianceBuildingItem>().Single(i => i.fortressName.text == "Wolf Portal");
            Assert.True(portal.coordinatesLabel.gameObject.activeInHierarchy);
            Assert.Equal("X:98 Y:100", portal.coordinatesLabel.text);
            Assert.False(portal.button.gameObject.activeInHierarchy);
            Assert.True(game.Click(Ui + "AllianceCityDlg(Clone)/buttonBar/buttons4"));
            var store = Object.FindObjectsOfType<AllianceBuildingItem>().Single(i => i.fortressName.text == "Wolf Storehouse");
            Assert.True(store.descLabel.gameObject.activeInHierarchy && !store.durability.gameObject.activeInHierarchy && !store.buttonLabel.gameObject.activeInHierarchy);
            Assert.True(game.Click(EngineLoop.PathOf(store.coordinatesLabel.gameObject)));
            Assert.True(game.RunUntil(() => PVPSystem.Instance.Map.CurrentKXY.Equals(new Coordinate(1, 100, 96)), 300));
            Assert.Null(Object.FindObjectOfType<AllianceCityDlg>());
        }
        finally
        {
            UI.UIManager.inst.CloseKingdomTouchCircle();
            LeaveAndCloseAll();
            game.BackToCity();
        }
    }

    [Fact]
    public void TheTemplesSpellsCastChainsOnACityWhichTheWarsMagicTabShows()
    {
        const string skills = Ui + "AllianceTempleSkillDlg(Clone)", group = skills + "/m_tableSkillGroup/m_skillGroupTemplate(Clone)";
        try
        {
            JoinIronWolves();
            Assert.True(game.Click(Hud + "/mKingdomBtn"));
            Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode
                && PVPSystem.Instance.IsAvailable && PVPSystem.Instance.IsReady && PVPMapData.MapData.IsLoaded));
            // The temple's spells read the alliance's mana of the altar's cap (so the elixir is offered) and list
            // a spell of each group.
            ViewTile(103, 97, "icon_spell");
            Assert.Equal("400/1000", game.Find(skills + "/m_labelManaPoint").GetComponent<UILabel>().text);
            Assert.True(game.Find(skills + "/m_buttonUseElixir").GetComponent<UIButton>().isEnabled);
            Assert.Equal(new[] { "100", "150", "200" }, Object.FindObjectsOfType<AllianceTempleSkillItem>().Select(i => i.GetComponentInChildren<UILabel>().text).OrderBy(t => t));
            // Swift Mending, on the alliance itself, casts from its card at once.
            Assert.True(game.Click(group + "/m_developSkillContainer/m_skillItemTemplate(Clone)"));
            Assert.Equal(105955, (int)game.RunUntilReceived("AllianceTemple:castSpell", () => Assert.True(game.Click(Ui + "DragonAltarSkillInfoPopup(Clone)/m_Cast")))["config_id"]);
            // Chains' cast asks its target on the map: Enemy103001's city, whose selection casts it there.
            Assert.True(game.Click(group + "/m_attackSkillContainer/m_skillItemTemplate(Clone)"));
            Assert.True(game.Click(Ui + "DragonAltarSkillInfoPopup(Clone)/m_Cast"));
            Assert.Equal("Chains", game.Find(Ui + "SINGLE_CAST_SPELL(Clone)/m_SkillName").GetComponent<UILabel>().text);
            PVPSystem.Instance.Map.GotoLocation(new Coordinate(1, 104, 104), false);
            game.RunFrames(3);
            Assert.Null(EngineLoop.Execute("tap " + Screen.width / 2 + " " + Screen.height / 2, System.IO.TextWriter.Null));
            var cast = game.RunUntilReceived("AllianceTemple:castSpell", () => Assert.True(game.Click("/PVPSystem(Clone)/Map/SINGLE_CAST_SPELL_SELECTION(Clone)/m_CastButton")));
            Assert.Equal(new[] { 105956, 104, 104 }, new[] { (int)cast["config_id"], (int)cast["target"]["x"], (int)cast["target"]["y"] });
            Assert.Null(game.Find(Ui + "SINGLE_CAST_SPELL(Clone)"));
            // The war's magic tab shows the cast on Enemy103001.
            AllianceButton<AllianceDlg>();
            Assert.True(game.Click(Ui + "AllianceDlg(Clone)/mOverviewRoot/warRally"));
            Assert.True(game.Click(Ui + "AllianceWarMainDlg(Clone)/OnSkillEventSelect"));
            // Swift Mending's row, charging, offers its power-up: the altar's charge.
            AllianceWar_MainDlg_Skill_Slot mending = null;
            Assert.True(game.RunUntil(() => (mending = Object.FindObjectsOfType<AllianceWar_MainDlg_Skill_Slot>().FirstOrDefault(s => s.name.StartsWith("Slot_")
                && s.transform.Find("skillName").GetComponent<UILabel>().text == "Swift Mending")) != null, 60));
            Assert.True(game.Click(EngineLoop.PathOf(mending.gameObject) + "/BT_PowerUp"));
            Assert.True(game.Click(Ui + "DragonAltarPowerUpPopup(Clone)/OnCloseButtonClicked"));
            AllianceWar_MainDlg_Skill_Slot chains = null;
            Assert.True(game.RunUntil(() => (chains = Object.FindObjectsOfType<AllianceWar_MainDlg_Skill_Slot>().FirstOrDefault(s => s.name.StartsWith("Slot_")
                && s.transform.Find("skillName").GetComponent<UILabel>().text == "Chains" && s.transform.Find("singlePlayerContainer/singlePlayerName").GetComponent<UILabel>().text == "Enemy103001")) != null, 60));
            // It reads his city's coordinates, and its go-to takes the map there (the dialog closes).
            Assert.Equal("K:1 X:104 Y:104", chains.transform.Find("singlePlayerContainer/singlePlayerLocation").GetComponent<UILabel>().text);
            Assert.True(game.Click(EngineLoop.PathOf(chains.gameObject) + "/singlePlayerContainer/BT_Goto"));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<AllianceWar_MainDlg>() == null, 60));
            // While the alliance's spell charges, the temple's circle offers the altar's power-up: Swift Mending's
            // charge of 100, the one elixir held (10 a piece) counted and used on it, which the charge then shows.
            const string powerUp = Ui + "DragonAltarPowerUpPopup(Clone)";
            ViewTile(103, 97, "icon_spell_charge");
            Assert.Equal("0/100(0.00%)", game.Find(powerUp + "/m_labelPower").GetComponent<UILabel>().text);
            Assert.True(game.Click(powerUp + "/m_progressBar/addButton"));
            Assert.Equal("10/100(0.00%)", game.Find(powerUp + "/m_labelPower").GetComponent<UILabel>().text);
            var use = game.RunUntilReceived("Item:useConsumableItem", () => Assert.True(game.Click(powerUp + "/m_buttonPowerUp")));
            Assert.Equal(new[] { 107902, 1, 105965 }, new[] { (int)use["item_id"], (int)use["amount"], (int)use["magic_id"] });
            ViewTile(103, 97, "icon_spell_charge");
            Assert.Equal("10/100(10.00%)", game.Find(powerUp + "/m_labelPower").GetComponent<UILabel>().text);
        }
        finally
        {
            UI.UIManager.inst.CloseKingdomTouchCircle();
            LeaveAndCloseAll();
            game.BackToCity();
        }
    }
}
