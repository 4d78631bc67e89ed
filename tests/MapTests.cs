// Jobs 16-20, the world: the kingdom map (tiles, their circle, search by coordinates, bookmarks), marches,
// rallies and war, scouting and reports, teleport. Each test that goes to the map comes back to the city
// before it ends.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection(GameCollection.Name)]
public class MapTests
{
    const string Hud = "/UIManager/ui2DCamera/PublicHUD(Clone)";
    readonly GameFixture game;

    public MapTests(GameFixture game)
    {
        this.game = game;
    }

    /// <summary>The HUD's map button (wired to PublicHUD.OnKingdomMapBtnPressed in its prefab), then
    /// frames until the map's blocks came in.</summary>
    void EnterKingdom()
    {
        Assert.True(game.Click(Hud + "/mKingdomBtn"));
        Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode
            && PVPSystem.Instance.IsAvailable && PVPSystem.Instance.IsReady && PVPMapData.MapData.IsLoaded), game.Screen());
        // The kingdom's info, where it shows, closes by its button.
        if (game.Find(U + "InfoKingdom(Clone)") != null)
            Assert.True(game.Click(U + "InfoKingdom(Clone)/closeBtn"));
        UI.UIManager.inst.CloseAllPopup();
        game.RunFrames(2);
    }

    const string U = "/UIManager/ui2DCamera/";

    /// <summary>The mail on its battle reports (GameFixture.OpenMail), and the row of the mail.</summary>
    void OpenReportMail(long mailId)
    {
        const string Mail = U + "MailMainDlg(Clone)";
        game.OpenMail();
        MailListRender row = null;
        Assert.True(game.RunUntil(() => (row = game.Find(Mail).GetComponentsInChildren<MailListRender>().FirstOrDefault(r => r.mail != null && r.mail.mailID == mailId)) != null, 60), game.Screen(Mail));
        Assert.True(game.Click(UnityEngine.Headless.EngineLoop.PathOf(row.gameObject)));
    }

    /// <summary>The mail (as in 19) on its alliance tab, and the tap on its row n (`wc/n`), which shows that mail at each opening.</summary>
    void OpenAllianceMail(int row, long mailId)
    {
        const string Mail = U + "MailMainDlg(Clone)";
        game.OpenMail();
        Assert.True(game.Click(Mail + "/Alliance"));
        Assert.True(game.RunUntil(() => game.Find(Mail + "/scrollView/wc/" + row)?.GetComponent<MailListRender>().mail?.mailID == mailId, 60), game.Screen(Mail));
        Assert.True(game.Click(Mail + "/scrollView/wc/" + row));
    }

    /// <summary>A tap on the screen's centre, where the map looks (the loop's `tap 640 360`).</summary>
    void TapCentre()
    {
        Assert.Null(UnityEngine.Headless.EngineLoop.Execute("tap " + Screen.width / 2 + " " + Screen.height / 2, Console.Out));
        game.RunFrames(2);
    }

    /// <summary>What the server pushes to the player: tables of rows.</summary>
    internal static void Push(System.Collections.Hashtable data)
    {
        MessageInfo info = MessageHub.inst.PopMsgInfo();
        info.Data = data;
        info.TimeStamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();   // the server's clock, as its replies carry
        info.Ret = true;
        MessageHub.inst.OnMessage(info);
    }

    /// <summary>Types into the input as the player does (a tap on it selects its text, which the typing replaces).</summary>
    static void Type(UIInput input, string text)
    {
        Assert.Null(UnityEngine.Headless.EngineLoop.Execute("type " + UnityEngine.Headless.EngineLoop.PathOf(input.gameObject) + " " + text, Console.Out));
    }

    [Fact]
    public void TheKingdomMapGoesToSearchedCoordinatesAndBookmarksTheTile()
    {
        try
        {
            EnterKingdom();
            PublicHUD hud = UI.UIManager.inst.publicHUD;
            Assert.True(hud.mKingdomPart.activeInHierarchy);
            Assert.Equal("K: 1 X: 100 Y: 100", hud.mKingdomCoordinate.text);
            Assert.NotEmpty(game.Received("Map:enterKingdomBlock"));
            TileData city = PVPMapData.MapData.GetTileAt(1, 100, 100);
            Assert.Equal(TileType.City, city.TileType);
            Assert.Equal("Player10001", city.OwnerName);

            // The game's own link to the search, as the README's `link PopupSearchCoordinates`.
            Assert.Null(UnityEngine.Headless.EngineLoop.Execute("send /LinkerHub LHGotoDialog {\"dType\":\"PopupSearchCoordinates\"}", Console.Out));
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<PopupSearchCoordinates>() != null, 30));
            var search = UnityEngine.Object.FindObjectOfType<PopupSearchCoordinates>();
            Assert.Equal("100", search.XInput.value);
            // Each input takes its number as it is typed; the goto button travels there.
            Type(search.XInput, "98");
            Type(search.YInput, "102");
            Assert.True(game.Click("/UIManager/ui2DCamera/PopupSearchCoordinates(Clone)/GotoButton"));
            game.RunFrames(3);
            Assert.Equal("K: 1 X: 98 Y: 102", hud.mKingdomCoordinate.text);

            TapCentre();
            Assert.True(KingdomTouchCircle.Instance.gameObject.activeInHierarchy);
            Assert.Equal(TileType.Resource1, KingdomTouchCircle.Instance.Para.tData.TileType);
            // The tile's circle tells where it is and what it holds: a farm of 30,000 food.
            Assert.Equal("X:98,Y:102", game.Find(Circle + "tileG/lblCoord").GetComponent<UILabel>().text);
            Assert.Equal("30,000", game.Find(Circle + "tileG/lblResCount").GetComponent<UILabel>().text);
            Assert.Equal("food_icon", game.Find(Circle + "tileG/usResType").GetComponent<UISprite>().spriteName);
            Assert.True(game.Click(Circle + "tileG/addButton"));
            game.RunFrames(2);
            var create = UnityEngine.Object.FindObjectOfType<BookmarkCreatePopup>();
            Assert.Equal("98", create.m_X.text);
            Type(create.m_Input, "Farm");
            Assert.True(game.Click(UnityEngine.Headless.EngineLoop.PathOf(create.m_Toggles[1].gameObject)));   // the second kind
            Assert.True(game.Click(U + "BookmarkCreatePopup(Clone)/createBtn"));
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_Bookmark.Get(new Coordinate(1, 98, 102)) != null));
            var sent = game.Received("Player:addBookmark").Last();
            Assert.Equal("Farm", (string)sent["name"]);
            Assert.Equal(98, (int)sent["x"]);
            Assert.Equal(1, (int)sent["type"]);
            // The reply's toast (toast_bookmark_success) shows.
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<StandardToast>().Any(t => t.gameObject.activeInHierarchy), 60));
            // The farm's description (its circle's first button): the kingdom's info on its gather page; a tab switches the page.
            TapTile(98, 102);
            Assert.True(game.Click(Circle + "btnTemplate(Clone)"));
            const string Info = U + "InfoKingdom(Clone)/";
            Assert.Equal(new[] { false, true, true, false }, new[] { "bar/buttons0", "bar/buttons1", "bar/buttons4", "bar/buttons5" }.Select(p => game.Find(Info + p) != null).ToArray());
            Assert.True(game.Click(Info + "bar/buttons4"));
            Assert.Equal(2, UnityEngine.Object.FindObjectOfType<InfoKingdom>().bar.SelectedIndex);
            Assert.All(new[] { "bar/buttons5", "info/labels0" }, p => Assert.NotNull(game.Find(Info + p)));
            Assert.True(game.Click(Info + "closeBtn"));

            // A second tile is bookmarked under its own place and name.
            TapTile(96, 104);
            Assert.True(game.Click(Circle + "tileG/addButton"));
            game.RunFrames(2);
            Type(UnityEngine.Object.FindObjectOfType<BookmarkCreatePopup>().m_Input, "Camp");
            Assert.True(game.Click(U + "BookmarkCreatePopup(Clone)/createBtn"));
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_Bookmark.Get(new Coordinate(1, 96, 104)) != null));
            Assert.Equal("Camp", DB.DBManager.inst.DB_Bookmark.Get(new Coordinate(1, 96, 104)).markName);
            Assert.Equal("Farm", DB.DBManager.inst.DB_Bookmark.Get(new Coordinate(1, 98, 102)).markName);
            // A bookmarked tile's circle edits its bookmark: another name and kind.
            TapTile(98, 102);
            Assert.True(game.Click(Circle + "tileG/editButton"));
            var update = UnityEngine.Object.FindObjectOfType<BookmarkUpdatePopup>();
            Assert.Equal("Farm", update.m_Input.value);
            Type(update.m_Input, "Field");
            Assert.True(game.Click(UnityEngine.Headless.EngineLoop.PathOf(update.m_Toggles[2].gameObject)));
            var modified = Sent("Player:modifyBookmark", "BookmarkUpdatePopup(Clone)/OnUpdatePressed");
            Assert.Equal("Field", (string)modified["name"]);
            Assert.Equal(2, (int)modified["type"]);

            // A search far from the city, where no block of the map ships, goes there and passes the missing blocks by.
            Assert.Null(UnityEngine.Headless.EngineLoop.Execute("send /LinkerHub LHGotoDialog {\"dType\":\"PopupSearchCoordinates\"}", Console.Out));
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<PopupSearchCoordinates>() != null, 30));
            search = UnityEngine.Object.FindObjectOfType<PopupSearchCoordinates>();
            Type(search.XInput, "300");
            Type(search.YInput, "400");
            var thrown = new System.Collections.Generic.List<string>();
            Application.LogCallback log = (message, stack, type) => { if (type == LogType.Exception) thrown.Add(message); };
            Application.logMessageReceived += log;
            try
            {
                Assert.True(game.Click(U + "PopupSearchCoordinates(Clone)/GotoButton"));
                game.RunFrames(30);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            Assert.Equal("K: 1 X: 300 Y: 400", hud.mKingdomCoordinate.text);
            Assert.Empty(thrown);
            // The city lies to the left: the home marker's arrow there takes the map back to it.
            Assert.True(game.Click(Hud + "/mKingdomPart/CityLocationMarker/m_Arrow1"));
            game.RunFrames(3);
            Assert.Equal("K: 1 X: 100 Y: 100", hud.mKingdomCoordinate.text);
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void ACityBannersProtectedArtifactCountsItsProtectionDown()
    {
        try
        {
            EnterKingdom();
            // The player's city comes to hold a second artifact, 106202 (its first, 106201, in the store's place, shows no icon),
            // protected for 100 seconds more.
            Push(new System.Collections.Hashtable {
                { "artifact", new System.Collections.ArrayList { new System.Collections.Hashtable { { "world_id", 1 }, { "artifact_id", 106202 }, { "uid", 10001 }, { "protected_end_time", NetServerTime.inst.ServerTimestamp + 100 } } } } });
            Push(new System.Collections.Hashtable {
                { "city", new System.Collections.ArrayList { new System.Collections.Hashtable { { "city_id", 20001 }, { "uid", 10001 }, { "artifacts", new System.Collections.ArrayList { 106201, 106202 } } } } } });
            game.RunFrames(2);
            PVPCityBanner banner = UnityEngine.Object.FindObjectsOfType<PVPCityBanner>().Single(b => b.m_NameLabel.text == Utils.XLAT("id_my_city"));
            Assert.True(banner.m_leftProtectTimeRoot.activeSelf);
            // Its banner counts the protection's time left down each second.
            Assert.True(game.RunUntil(() => banner.m_textLeftProtectTime.text == Utils.FormatTime(DB.DBManager.inst.DB_Artifact.Get(1, 106202).ProtectedLeftTime), 300), banner.m_textLeftProtectTime.text);
        }
        finally
        {
            // The city holds its one artifact again, as the server's state has it.
            Push(new System.Collections.Hashtable {
                { "city", new System.Collections.ArrayList { new System.Collections.Hashtable { { "city_id", 20001 }, { "uid", 10001 }, { "artifacts", new System.Collections.ArrayList { 106201 } } } } } });
            game.BackToCity();
        }
    }

    [Fact]
    public void TheMapsMiniMapButtonOpensTheMiniMapOnTheKingdom()
    {
        try
        {
            EnterKingdom();
            Assert.NotNull(game.RunUntilReceived("wonder:loadWonderMapData", () =>
                Assert.True(game.Click(Hud + "/mKingdomPart/miniMapBtn"))));
            Assert.True(game.RunUntil(() => MiniMapSystem.Instance.TheCamera.Kingdom != null, 100));
            Assert.Equal(1, MiniMapSystem.Instance.TheCamera.Kingdom.WorldID);
            Assert.True(UI.UIManager.inst.publicHUD.mMiniMapPart.activeInHierarchy);
            // The camera's centre is the kingdom's square the code loaded: no blank one with empty arrows lies under the camera.
            Assert.Null(MiniMapSystem.Instance.TheCamera.transform.Find("Center"));
            // The landmarks' templates stay hidden at its root (each square shows its copies).
            var system = MiniMapSystem.Instance;
            Assert.DoesNotContain(new Component[] { system.Yourself, system.Leader, system.Member, system.Fortress }, template => template.gameObject.activeSelf);
            // Kingdom 2 lies to the right: its arrow switches the mini map there; a tap on its square takes the map there.
            Assert.NotNull(game.RunUntilReceived("wonder:loadWonderMapData", () =>
                Assert.Null(UnityEngine.Headless.EngineLoop.Execute("tap 1050 200", Console.Out))));
            Assert.True(game.RunUntil(() => MiniMapSystem.Instance.TheCamera.Kingdom.WorldID == 2, 100));
            game.RunFrames(200);
            // Only the arrow back to kingdom 1 (left) shows, its kingdom's name and flag with it; the others' stay hidden.
            MiniMapController square = MiniMapSystem.Instance.TheCamera.Center;
            Assert.True(square.LeftLabel.gameObject.activeInHierarchy && square.LeftSprite.gameObject.activeInHierarchy);
            Assert.DoesNotContain(new Component[] { square.RightLabel, square.RightSprite, square.TopLabel, square.TopSprite, square.BottomLabel, square.BottomSprite }, part => part.gameObject.activeInHierarchy);
            TapCentre();
            Assert.True(game.RunUntil(() => MiniMapSystem.Instance == null && UI.UIManager.inst.publicHUD.mKingdomPart.activeInHierarchy, 300));
            Assert.Equal(2, PVPSystem.Instance.Map.CurrentKXY.K);
            // Opened again, the HUD's map button leaves it with the map: the city, no mini map left to take its taps.
            Assert.NotNull(game.RunUntilReceived("wonder:loadWonderMapData", () => Assert.True(game.Click(Hud + "/mKingdomPart/miniMapBtn"))));
            Assert.True(game.Click(Hud + "/mKingdomBtn"));
            Assert.True(game.RunUntil(() => GameFixture.InCity() && UnityEngine.Object.FindObjectOfType<MiniMapSystem>() == null, 300), game.Screen());
        }
        finally
        {
            if (MiniMapSystem.Instance != null) MiniMapSystem.Instance.Close();
            game.BackToCity();
        }
    }

    /// <summary>Moves the map to the tile (as PopupSearchCoordinates' Goto does) and taps it.</summary>
    void TapTile(int x, int y)
    {
        PVPSystem.Instance.Map.GotoLocation(new Coordinate(1, x, y), false);
        game.RunFrames(3);
        Assert.True(game.RunUntil(() => PVPMapData.MapData.GetBlockAt(new Coordinate(1, x, y))?.IsLoaded == true, 300));
        TapCentre();
        Assert.True(KingdomTouchCircle.Instance.gameObject.activeInHierarchy);
    }

    /// <summary>Clicks the button of the dialog (U + its path) and runs frames until the server took that action; its params.</summary>
    System.Text.Json.Nodes.JsonObject Sent(string action, string button)
    {
        return Sent(action, () => Assert.True(game.Click(U + button)));
    }

    /// <summary>Does what the player does and runs frames until the server took that action; its params.</summary>
    System.Text.Json.Nodes.JsonObject Sent(string action, Action act)
    {
        int before = game.Received(action).Length;
        act();
        Assert.True(game.RunUntil(() => game.Received(action).Length > before, 300), action + " not sent");
        return game.Received(action).Last();
    }

    /// <summary>Clicks the circle's button of that index, wherever the circle stands (a tile's, a march's).</summary>
    bool ClickCircle(int index)
    {
        return game.Click(UnityEngine.Headless.EngineLoop.PathOf(KingdomTouchCircle.Instance.gameObject) + "/btnTemplate(Clone)" + (index > 0 ? "[" + index + "]" : ""));
    }

    const string Circle = "/PVPSystem(Clone)/Map/KingdomCircleMenu/KingdomTouchCircle(Clone)/";

    /// <summary>A tap on the march's troops on the map (the loop's `tap` where its view's collider stands,
    /// whose UIEventTrigger calls OnTroopsViewClick) opens the march's own circle.</summary>
    [Fact]
    public void AGatherMarchGoesOutAndItsCircleShowsItsTroopsAndRecallsIt()
    {
        try
        {
            EnterKingdom();
            TapTile(98, 102);
            Assert.True(ClickCircle(1));   // occupy
            var alloc = UnityEngine.Object.FindObjectOfType<MarchAllocDlg>();
            // The gather fills the march from the city's 170 troops, within the march capacity of 1,000.
            Assert.Equal("170 / 1,000", game.Find("/UIManager/ui2DCamera/MarchAllocDlg(Clone)/troopCount").GetComponent<UILabel>().text);
            // The dragon at home shows its panel only: neither its marching panel nor the blank skill icon template.
            Assert.True(alloc.transform.Find("dragonSlider/inCityContainer/dragonInfo").gameObject.activeInHierarchy);
            Assert.All(new[] { "dragonSlider/marchingContainer/marchingDragonInfo", "dragonSlider/inCityContainer/dragonInfo/skillGroup/iconPrefab" },
                path => Assert.False(alloc.transform.Find(path).gameObject.activeInHierarchy));
            // Nor the labels of a dragon's owner (another's march): the dialog has none.
            Assert.All(new[] { "dragonOwnerName", "dragonOwnerLevel", "dragonOwnerTroopsCount" },
                name => Assert.Null(alloc.transform.Find("dragonSlider/inCityContainer/dragonInfo/" + name)));
            // Its check box takes the dragon out and in again (its tick follows); the look with sets unlocked (hasSlot) shows alone.
            const string Checker = U + "MarchAllocDlg(Clone)/dragonSlider/inCityContainer/BT_Checker";
            Assert.True(game.Click(Checker));
            Assert.Null(game.Find(Checker + "/dragonChecker"));
            Assert.True(game.Click(Checker));
            Assert.NotNull(game.Find(Checker + "/dragonChecker"));
            Assert.Equal(new[] { false, true }, new[] { "normal", "hasSlot" }.Select(p => alloc.transform.Find(p).gameObject.activeInHierarchy).ToArray());
            Assert.True(game.Click(U + "MarchAllocDlg(Clone)/hasSlot/BT_march2"));
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_March.Get(103100) != null));
            var sent = game.Received("PVP:startMarch").Last();
            Assert.Equal("gather", (string)sent["march_type"]);
            Assert.Equal(100, (int)sent["troops"]["infantry_t1"]);
            Assert.Equal(1, (int)sent["dragon"]);
            // The march the server answers is the one asked: a gather to 98,102.
            var march = DB.DBManager.inst.DB_March.Get(103100);
            Assert.Equal(DB.MarchData.MarchType.gather, march.type);
            Assert.Equal(new Coordinate(1, 98, 102), march.targetLocation);
            // Its timer over the map counts down its way, with the speed-up of a march on its way.
            var timer = UnityEngine.Object.FindObjectsOfType<TimerRenderer>().Single(t => t.gameObject.activeInHierarchy);
            Assert.Equal("icon_hud_marching", timer.m_Icon.spriteName);
            Assert.Matches("^(01:00:00|00:59:)", timer.m_Duration.text);
            // Its speed-up, the shop's 50% march speed-up bought and used, halves the time left.
            game.Tap(timer.m_Speedup.gameObject);
            var speedUp = Sent("Item:buyAndUseConsumableGoods", "MarchSpeedUpPopup(Clone)/m_Grid/item/m_GoldPanel/m_BuyButton");
            Assert.Equal(103203, (int)speedUp["goods_id"]);
            Assert.True(game.RunUntil(() => timer.m_Duration.text.StartsWith("00:29:") || timer.m_Duration.text == "00:30:00"), timer.m_Duration.text);
            // The popup keeps the map on the troops while it is open; its close lets the map go.
            Assert.True(game.Click(U + "MarchSpeedUpPopup(Clone)/closeButton"));

            // The march's circle: its troops (their detail closes the circle); no speed-up on its way (only an encamped or gathering march has it).
            game.OpenMarchCircle(103100);
            Assert.False(ClickCircle(2));
            // The march's circle shows none of the tile's parts (they hold the last tile tapped, 98,102's food), nor its bookmark buttons.
            var circle = KingdomTouchCircle.Instance;
            Assert.All(new[] { circle.lblCoord.gameObject, circle.lblResCount.gameObject, circle.usResType.gameObject, circle.addButton, circle.editButton, circle.bookmarkIcon.gameObject },
                part => Assert.False(part.activeInHierarchy));
            Assert.True(ClickCircle(0));   // troops
            var detail = UnityEngine.Object.FindObjectOfType<MarchDetailPopUp>().transform;
            Assert.Equal("170", detail.Find("troopsCount").GetComponent<UILabel>().text);
            // A row of the player's own march shows its troops' icons, not the owner's labels nor the blank icon template.
            Assert.Equal("100", detail.Find("table/troopPrefab(Clone)/group/table/iconPrefab(Clone)/labels1").GetComponent<UILabel>().text);
            Assert.All(new[] { "marchOwnerRoot/marchOwnerName", "marchOwnerRoot/marchOwnerTroopsCount", "group/iconPrefab" },
                path => Assert.False(detail.Find("table/troopPrefab(Clone)/" + path).gameObject.activeInHierarchy));
            Assert.False(KingdomTouchCircle.Instance.gameObject.activeInHierarchy);
            Assert.True(game.Click(U + "MarchDetailPopUp(Clone)/OnCloseHandler"));
            // Its target takes the map there, where it stays; the troops, off the centre now, open the circle again.
            game.OpenMarchCircle(103100);
            Assert.True(game.Click(UnityEngine.Headless.EngineLoop.PathOf(KingdomTouchCircle.Instance.gameObject) + "/troopG/lblTargetPos"));
            game.RunFrames(30);
            Assert.Equal("K: 1 X: 98 Y: 102", game.Find(Hud + "/mKingdomPart/mKingdomCoordinate").GetComponent<UILabel>().text);
            game.OpenMarchCircle(103100);
            Assert.True(ClickCircle(0));   // troops

            // On its way out the march comes back (its troops' recall button) with the recall item, which the player buys for 100 gold.
            Assert.True(game.Click(U + "MarchDetailPopUp(Clone)/table/troopPrefab(Clone)/repatriateButton"));
            var recall = UnityEngine.Object.FindObjectOfType<MarchCallbackDlg>();
            Assert.Equal("100", recall.transform.Find("itemPrice").GetComponent<UILabel>().text);
            var bought = Sent("Item:buyAndUseConsumableGoods", "MarchCallbackDlg(Clone)/BT_buy");
            Assert.Equal(103201, (int)bought["goods_id"]);
            Assert.Equal(103100, (long)bought["march_id"]);
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_March.Get(103100) == null));
            Assert.True(game.Click(U + "MarchDetailPopUp(Clone)/OnCloseHandler"));
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void AReinforcementGoesToAnAllysCityAndIsRecalled()
    {
        // The player joins the Iron Wolves, as their join button does.
        game.JoinAlliance(105001);
        try
        {
            EnterKingdom();
            TapTile(104, 96);
            Assert.Equal("WolfKing", KingdomTouchCircle.Instance.Para.tData.OwnerName);
            Assert.True(ClickCircle(1));   // reinforce
            // The ally's embassy has room for 1,000: the reinforcement takes it, then marches.
            game.RunFrames(5);
            Assert.True(game.Click(U + "MarchAllocDlg(Clone)/POPUP_ReinforceCheck/BT_reinforce"));
            var sent = Sent("PVP:startReinforce", "MarchAllocDlg(Clone)/hasSlot/BT_march2");
            Assert.Equal(96, (int)sent["y"]);
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_March.Get(103102) != null));
            Assert.Equal(DB.MarchData.MarchType.reinforce, DB.DBManager.inst.DB_March.Get(103102).type);
            Assert.Equal(new Coordinate(1, 104, 96), DB.DBManager.inst.DB_March.Get(103102).targetLocation);

            game.OpenMarchCircle(103102);
            Assert.True(ClickCircle(1));   // recall
            Sent("Item:buyAndUseConsumableGoods", "MarchCallbackDlg(Clone)/BT_buy");
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_March.Get(103102) == null));
        }
        finally
        {
            game.LeaveAlliance();
            game.BackToCity();
        }
    }

    [Fact]
    public void AnAlliancesMemberWithAWarRallyStartsARallyOnAnEnemyCity()
    {
        // The player joins the Iron Wolves, as their join button does.
        game.JoinAlliance(105001);
        try
        {
            EnterKingdom();
            TapTile(104, 104);
            Assert.True(ClickCircle(2));   // rally
            var alloc = UnityEngine.Object.FindObjectOfType<MarchAllocDlg>();
            Assert.NotNull(alloc);
            // The rally's wait: its second choice, 15 minutes, ticked and set.
            const string Timer = "MarchAllocDlg(Clone)/POPUP_RallyTimerSet/";
            Assert.True(game.Click(U + Timer + "checkersContainers1"));
            Assert.NotNull(game.Find(U + Timer + "checkers1"));
            Assert.Null(game.Find(U + Timer + "checkers0"));
            Assert.True(game.Click(U + Timer + "BT_set"));
            Assert.Null(game.Find(U + Timer.TrimEnd('/')));
            var sent = Sent("Rally:startRally", "MarchAllocDlg(Clone)/hasSlot/BT_march2");
            Assert.Equal(104, (int)sent["x"]);
            Assert.Equal(104, (int)sent["y"]);
            Assert.Equal(900, (int)sent["time"]);
            // The rally of one's own stands on the enemy city, waiting the time chosen, with its leader's march.
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_Rally.Get(103120) != null, 100));
            var rally = DB.DBManager.inst.DB_Rally.Get(103120);
            Assert.Equal(new Coordinate(1, 104, 104), rally.location);
            Assert.Equal((int)sent["time"], rally.waitTimeDuration.endTime - rally.waitTimeDuration.startTime);
            Assert.Contains(103120L, DB.DBManager.inst.DB_Rally.rallys);
            Assert.Equal(DB.MarchData.MarchType.rally, DB.DBManager.inst.DB_March.Get(103121).type);
            Assert.True(GameEngine.Instance.marchSystem.marches.ContainsKey(103121), "the rally's march is not on the map");

            // The war rally's hall of war lists it, led by the player.
            game.BackToCity();
            const string Building = "/CitadelSystem/CityMapPrefabs(Clone)/BuildingRoot/war_rally";
            Assert.True(game.Click(Building));
            string button = game.Screen(Building).Split('\n').FirstOrDefault(l => l.Contains("CityTouchCircle") && l.EndsWith("sprite: icon_rally"));
            Assert.True(button != null && game.Click(button.Substring(0, button.LastIndexOf('/'))), game.Screen(Building));
            var slot = UnityEngine.Object.FindObjectsOfType<HallOfWarSlot>().Single(s => s.name == "00" && s.gameObject.activeInHierarchy);   // the list's first row
            Assert.Equal("Player10001", slot.GetComponentsInChildren<UILabel>().Single(l => l.name == "rallyOwnerName").text);
            // Its target is the enemy's city.
            Assert.Equal("Enemy103001", slot.GetComponentsInChildren<UILabel>().Single(l => l.name == "rallyTargetName").text);
            // The rally tab shows neither list's "none" label: there is a rally, and the defenses' tab is not open.
            var hall = UnityEngine.Object.FindObjectOfType<PopupHallOfWarDlg>().transform;
            Assert.All(new[] { "rallyContainer/noRallyLabel", "defenseContainer/noDefenseLabel" }, path => Assert.False(hall.Find(path).gameObject.activeInHierarchy));
            // Its detail: the wait left and the member, the leader with his troops; its back leads to the hall, whose back closes it.
            Assert.True(game.Click(UnityEngine.Headless.EngineLoop.PathOf(slot.gameObject) + "/BT_detail"));
            const string Rally = U + "RallyDlg(Clone)/";
            Assert.StartsWith("00:1", game.Find(Rally + "rallyLeftText").GetComponent<UILabel>().text);
            Assert.Equal("Player10001", game.Find(Rally + "rallySlotTable/00/MarchInfoContainer/playerName").GetComponent<UILabel>().text);
            Assert.Equal("170", game.Find(Rally + "rallySlotTable/00/MarchInfoContainer/troopCount").GetComponent<UILabel>().text);
            // The next slot, locked, shows its lock and none of a member's parts: his name, his march's time left and speed-up.
            var locked = game.Find(Rally + "rallySlotTable/01").GetComponent<RallySlotBar>();
            Assert.Equal(DB.RallySlotInfo.RallyState.locked, locked.state);
            Assert.All(new[] { "playerName", "troopLeftTimeSliderContainer/troopLeftTimeSlider", "troopLeftTimeSliderContainer/BT_troopsSpeedUp", "BT_SlotExpend" },
                path => Assert.False(locked.transform.Find("MarchInfoContainer/" + path).gameObject.activeInHierarchy));
            Assert.True(game.Click(Rally + "BT_Back"));
            game.RunFrames(2);
            Assert.Null(UnityEngine.Object.FindObjectOfType<PopupRallyDlg>());
            Assert.True(game.Click(U + "PopupHallOfWarDlg(Clone)/BT_back"));
            game.RunFrames(2);
            Assert.Null(UnityEngine.Object.FindObjectOfType<PopupHallOfWarDlg>());

            // On the map, the rally's timer's view opens its own detail (Alliance:loadWarDetail, its limit): the troops
            // against the limit, the member's row; a tap on that row unfolds his troops, on the locked slot tells why.
            EnterKingdom();
            Sent("Alliance:loadWarDetail", () => Assert.True(game.Click("/UIManager/timerHUD/m_Table/m_ItemPrefab(Clone)/m_View")));
            const string Detail = U + "AllianceRallyDetialDlg(Clone)/";
            Assert.True(game.RunUntil(() => game.Find(Detail + "info/troopsCount")?.GetComponent<UILabel>().text == "170/1,000", 30));
            Assert.Equal("Player10001", game.Find(Detail + "container/tabel/itemPrefab/joinItem/playerName").GetComponent<UILabel>().text);
            Assert.True(game.Click(Detail + "container/tabel/itemPrefab"));
            var troops = game.Find(Detail + "container/tabel/itemPrefab/joinItem/OpenContent/marchInfo/skillGroup/table").GetComponentsInChildren<UILabel>().Where(l => l.name == "labels1");
            Assert.Equal(new[] { "100", "20", "50" }, troops.Select(l => l.text).OrderBy(t => t));
            Assert.True(game.Click(Detail + "container/tabel/itemPrefab[1]"));
            Assert.True(UI.UIManager.inst.toast.gameObject.activeInHierarchy);
            // Its disband, confirmed: Rally:cancelRally, the rally gone and the detail closed.
            Assert.True(game.Click(Detail + "info/disband"));
            Sent("Rally:cancelRally", "DoubleButtonPopup(Clone)/BTN_rightButton");
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_Rally.Get(103120) == null && game.Find(Detail.TrimEnd('/')) == null, 60));
        }
        finally
        {
            Push(new System.Collections.Hashtable { { "delete", new System.Collections.Hashtable {
                { "rally", new System.Collections.ArrayList { 103120 } }, { "march", new System.Collections.ArrayList { 103121 } } } } });
            game.LeaveAlliance();
            game.BackToCity();
        }
    }

    [Fact]
    public void AnEncampTakesTheOnlyMarchSlotAndASecondMarchIsRefused()
    {
        try
        {
            EnterKingdom();
            TapTile(96, 104);
            Assert.True(ClickCircle(1));   // encamp
            Sent("PVP:startMarch", "MarchAllocDlg(Clone)/hasSlot/BT_march2");
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_March.Get(103101) != null));
            Assert.Equal(DB.MarchData.MarchType.encamp, DB.DBManager.inst.DB_March.Get(103101).type);
            Assert.Equal(new Coordinate(1, 96, 104), DB.DBManager.inst.DB_March.Get(103101).targetLocation);

            // The city has one march slot: a gather now is refused with its message, and nothing is sent.
            int before = game.Received("PVP:startMarch").Length;
            TapTile(98, 102);
            Assert.True(ClickCircle(1));   // occupy
            Assert.Null(UnityEngine.Object.FindObjectOfType<MarchAllocDlg>());
            Assert.StartsWith("All your march slots are in use", UI.UIManager.inst.toast.label.text);
            game.RunFrames(5);
            Assert.Equal(before, game.Received("PVP:startMarch").Length);

            game.OpenMarchCircle(103101);
            Assert.True(ClickCircle(1));   // recall
            Sent("Item:buyAndUseConsumableGoods", "MarchCallbackDlg(Clone)/BT_buy");
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_March.Get(103101) == null));
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void TheCityTeleportsToAnEmptyTileWithTheBoughtTeleport()
    {
        try
        {
            EnterKingdom();
            TapTile(96, 104);
            Assert.True(ClickCircle(0));   // teleport
            // The marker stands on the tile; with no teleport item the player may buy one for 200 gold.
            var marker = UnityEngine.Object.FindObjectOfType<TeleportHighlight>();
            Assert.True(marker.BuyAndUseTeleport.gameObject.activeSelf);
            Assert.True(marker.BuyAndUseTeleport.isEnabled);
            Assert.Equal("200", marker.Price.text);
            Assert.True(game.Click(UnityEngine.Headless.EngineLoop.PathOf(marker.BuyAndUseTeleport.gameObject)));
            game.RunFrames(2);
            var sent = Sent("Item:buyAndUseConsumableGoods", "GoldConsumePopup(Clone)/confirmButton");
            Assert.Equal(103202, (int)sent["goods_id"]);
            Assert.Equal(96, (int)sent["map_x"]);
            Assert.Equal(104, (int)sent["map_y"]);
            Assert.Equal(1, (int)sent["kingdom_id"]);
            Assert.Null(UnityEngine.Object.FindObjectOfType<TeleportHighlight>());
            // The city stands on the tile asked, and the teleport cost 200 of the player's 1,000 gold.
            Assert.True(game.RunUntil(() => PlayerData.inst.playerCityData.cityLocation.Equals(new Coordinate(1, 96, 104)), 100));
            Assert.Equal(800, PlayerData.inst.hostPlayer.Currency);
            Assert.Equal(10001, PVPMapData.MapData.GetTileAt(1, 96, 104).OwnerID);
        }
        finally
        {
            // The city goes back where the other tests look for it, as the server would push it.
            Push(new System.Collections.Hashtable {
                { "city", new System.Collections.ArrayList { new System.Collections.Hashtable { { "city_id", 20001 }, { "uid", 10001 }, { "world_id", 1 }, { "map_x", 100 }, { "map_y", 100 } } } },
                { "user", new System.Collections.ArrayList { new System.Collections.Hashtable { { "uid", 10001 }, { "currency", new System.Collections.Hashtable { { "gold", 1000 } } } } } } });
            game.BackToCity();
        }
    }

    /// <summary>The search (the game's own link) to the kingdom's 100,100, its goto, and a tap there.</summary>
    void SearchKingdomAndTap(int k)
    {
        Assert.Null(UnityEngine.Headless.EngineLoop.Execute("send /LinkerHub LHGotoDialog {\"dType\":\"PopupSearchCoordinates\"}", Console.Out));
        Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<PopupSearchCoordinates>() != null, 30));
        Type(UnityEngine.Object.FindObjectOfType<PopupSearchCoordinates>().KInput, k.ToString());
        Assert.True(game.Click("/UIManager/ui2DCamera/PopupSearchCoordinates(Clone)/GotoButton"));
        Assert.True(game.RunUntil(() => PVPMapData.MapData.GetBlockAt(new Coordinate(k, 100, 100))?.IsLoaded == true, 300));
        TapCentre();
    }

    /// <summary>The join box's yes: the item's use goes out and its success restarts the game, which signs in
    /// again and comes back into the city, now standing in the kingdom; its params.</summary>
    System.Text.Json.Nodes.JsonObject JoinAndRestart(int k)
    {
        GameEngine before = GameEngine.Instance;
        var used = Sent("Item:useConsumableItem", () => Assert.True(game.Click("/UIManager/ui2DCamera/MessageBoxWith2Buttons(Clone)/yesButton")));
        Assert.True(game.RunUntil(() => GameEngine.Instance != before && GameFixture.InCity() && PlayerData.inst.playerCityData.cityLocation.K == k, 3000), game.Screen());
        game.PassTheOpening();
        return used;
    }

    [Fact]
    public void ABeginnersJoinTakesTheCityIntoTheSecondKingdomAndBackHome()
    {
        string variant = game.Server.StateVariant;
        try
        {
            EnterKingdom();
            // The server lists a second kingdom; a city of level 5 or less with the beginner's teleport joins
            // it from its terrain.
            SearchKingdomAndTap(2);
            Assert.Equal(new Coordinate(2, 100, 100), KingdomTouchCircle.Instance.Para.tData.Location);
            Assert.Equal(TileType.Terrain, KingdomTouchCircle.Instance.Para.tData.TileType);
            Assert.True(ClickCircle(0));   // join the kingdom
            game.RunFrames(2);
            var used = JoinAndRestart(2);
            Assert.Equal(4011, (int)used["item_id"]);
            Assert.Equal(2, (int)used["kingdom_id"]);
            Assert.Equal(100, (int)used["map_x"]);
            // The map opens in the second kingdom on the city.
            EnterKingdom();
            Assert.Equal("K: 2 X: 100 Y: 100", UI.UIManager.inst.publicHUD.mKingdomCoordinate.text);
            TapCentre();
            Assert.Equal(10001, KingdomTouchCircle.Instance.Para.tData.OwnerID);
            UI.UIManager.inst.CloseKingdomTouchCircle();
            // Home the same way.
            SearchKingdomAndTap(1);
            Assert.Equal(TileType.Terrain, KingdomTouchCircle.Instance.Para.tData.TileType);
            Assert.True(ClickCircle(0));
            game.RunFrames(2);
            Assert.Equal(1, (int)JoinAndRestart(1)["kingdom_id"]);
        }
        finally
        {
            game.Server.StateVariant = variant;
            game.BackToCity();
        }
    }

    [Fact]
    public void TheRandomTeleportFromTheBagMovesTheCityOnItsYes()
    {
        try
        {
            // The bag's random teleport (its row, then its use) asks first; its yes uses it.
            var store = game.Link<ItemStoreAndShopDlg>("ItemStore/ItemStoreDlg");
            game.RunFrames(2);
            ItemRenderer item = store.itemStore.GetComponentsInChildren<ItemRenderer>().Single(r => r.ItemID == 4008);
            game.Tap(item.gameObject);
            game.Tap(item.GetComponentInParent<ItemGroupRenderer>().useBt.gameObject);
            var used = Sent("Item:useConsumableItem", "DoubleButtonPopup(Clone)/BTN_rightButton");
            Assert.Equal(4008, (int)used["item_id"]);
            // The city stands where the server put it.
            Assert.True(game.RunUntil(() => PlayerData.inst.playerCityData.cityLocation.Equals(new Coordinate(1, 102, 102)), 100));
            // The bag stays open over the city till its close.
            Assert.True(game.Click(U + "ItemStoreDlg(Clone)/BT_Close"));
            game.RunFrames(2);
            Assert.Null(game.Find(U + "ItemStoreDlg(Clone)"));
        }
        finally
        {
            // The city goes back where the other tests look for it, as the server would push it.
            Push(new System.Collections.Hashtable {
                { "city", new System.Collections.ArrayList { new System.Collections.Hashtable { { "city_id", 20001 }, { "uid", 10001 }, { "world_id", 1 }, { "map_x", 100 }, { "map_y", 100 } } } } });
            game.BackToCity();
        }
    }

    [Fact]
    public void AnEnemyCityIsScouted()
    {
        try
        {
            EnterKingdom();
            TapTile(104, 104);
            Assert.Equal("Enemy103001", KingdomTouchCircle.Instance.Para.tData.OwnerName);
            Assert.True(ClickCircle(1));   // scout
            var confirm = UnityEngine.Object.FindObjectOfType<ScoutConfirmDlg>();
            Assert.Equal("104", confirm.transform.Find("coordinateX").GetComponent<UILabel>().text);
            Assert.Equal("100", confirm.transform.Find("cost").GetComponent<UILabel>().text);
            var sent = Sent("PVP:startScout", "scoutConfirmDlg(Clone)/BT_scout");
            Assert.Equal(104, (int)sent["x"]);
            Assert.Equal(104, (int)sent["y"]);
            Assert.Null(UnityEngine.Object.FindObjectOfType<ScoutConfirmDlg>());
            // The scout march goes out to the city scouted.
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_March.Get(103110) != null, 100));
            Assert.Equal(DB.MarchData.MarchType.scout, DB.DBManager.inst.DB_March.Get(103110).type);
            Assert.Equal(new Coordinate(1, 104, 104), DB.DBManager.inst.DB_March.Get(103110).targetLocation);
        }
        finally
        {
            // The scouts come home, as the server pushes it.
            Push(new System.Collections.Hashtable { { "delete", new System.Collections.Hashtable { { "march", new System.Collections.ArrayList { 103110 } } } } });
            game.BackToCity();
        }
    }

    [Fact]
    public void ARallyOnAnEnemyCityIsRefusedWithoutAnAlliance()
    {
        try
        {
            EnterKingdom();
            TapTile(104, 104);
            int before = game.Received("Rally:startRally").Length;
            Assert.True(ClickCircle(2));   // rally
            // The player has no alliance (nor a war rally building): a warning instead of the march dialog.
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<SingleButtonPopup>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<MarchAllocDlg>());
            game.RunFrames(5);
            Assert.Equal(before, game.Received("Rally:startRally").Length);
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void TheAlliancesWarRallyButtonAsksForTheWarList()
    {
        game.JoinAlliance(105001);
        try
        {
            // The HUD's alliance button opens the player's alliance; its overview's war rally button the war dialog, which
            // asks for the list where the last ask (another test's) is ten seconds old.
            game.RunFrames(300);
            Assert.True(game.Click(U + "PublicHUD(Clone)/mAllianceBtn"));
            Sent("Alliance:loadWarList", "AllianceDlg(Clone)/mOverviewRoot/warRally");
            var war = UnityEngine.Object.FindObjectOfType<AllianceWar_MainDlg>();
            // The war tab of a member: the alliance's wars (WolfKing's rally, HawkLord's on the player, Raider104201's raid),
            // and no offer to join one shows.
            const string Dlg = "/UIManager/ui2DCamera/AllianceWarMainDlg(Clone)/";
            Assert.True(game.RunUntil(() => game.Find(Dlg + "list/Slot_1002") != null, 30));
            Assert.Null(game.Find(Dlg + "JoinAllianceContainer"));
            Assert.True(war.gameObject.activeInHierarchy);
            Assert.NotNull(game.Find(Dlg + "Tag_Combat"));
            Assert.Null(game.Find(Dlg + "NoWarContainer"));
            Assert.NotNull(game.Find(Dlg + "list/Slot_1002"));
        }
        finally
        {
            game.LeaveAlliance();
            game.BackToCity();
        }
    }

    [Fact]
    public void AScoutReportFromTheMailShowsTheScoutedLord()
    {
        try
        {
            // The report of the scouting of 104,104 comes with the server's mail list; the player opens it there.
            OpenReportMail(103601);
            game.RunFrames(2);
            var report = UnityEngine.Object.FindObjectOfType<ScoutReportPopup>();
            Assert.True(report.gameObject.activeInHierarchy);
            // The lord shows once: his row, made from its template, which stays hidden.
            var lord = Assert.Single(report.GetComponentsInChildren<DefaultPlayerComponent>());
            Assert.EndsWith("900", lord.cityDefence);
            // His level and place; his card holds no troop count, and the report no claim (it holds no attachment).
            Assert.Equal(new[] { "Lv.10", "[u]X:104 Y:104[-]" }, new[] { lord.lvLabel.text, lord.kxyLabel.text });
            Assert.True(lord.troopAmountLabel == null && report.btnCollectionBase == null);
            // Its star makes it a favourite (Mail:tagFavorite): the lit star shows and the delete hides; the lit star undoes it.
            const string Report = U + "ScoutReportPopup(Clone)/";
            int tags = game.Received("Mail:tagFavorite").Length;
            Assert.True(game.Click(Report + "favBaseIcon"));
            Assert.True(game.RunUntil(() => game.Received("Mail:tagFavorite").Length == tags + 1, 30));
            Assert.Null(game.Find(Report + "delIcon"));
            Assert.True(game.Click(Report + "favIcon"));
            Assert.True(game.RunUntil(() => game.Received("Mail:tagFavorite").Length == tags + 2, 30));
            Assert.NotNull(game.Find(Report + "delIcon"));
            // Its share, with no alliance: the code's toast (an earlier one put away first).
            UI.UIManager.inst.toast.Hide();
            Assert.True(game.Click(Report + "shareIcon"));
            Assert.True(UI.UIManager.inst.toast.gameObject.activeInHierarchy);
            Assert.True(game.Click(U + "ScoutReportPopup(Clone)/closeBtn"));
            Assert.True(game.RunUntil(() => report == null || !report.gameObject.activeInHierarchy, 10));
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void TheWarRallysHallOfWarAsksAPlayerWithNoAllianceToJoinOne()
    {
        try
        {
            const string Building = "/CitadelSystem/CityMapPrefabs(Clone)/BuildingRoot/war_rally";
            Assert.True(game.Click(Building));
            string rally = game.Screen(Building).Split('\n').FirstOrDefault(l => l.Contains("CityTouchCircle") && l.EndsWith("sprite: icon_rally"));
            Assert.True(rally != null && game.Click(rally.Substring(0, rally.LastIndexOf('/'))), game.Screen(Building));
            var hall = UnityEngine.Object.FindObjectOfType<PopupHallOfWarDlg>();
            Assert.True(hall.gameObject.activeInHierarchy);
            const string Dlg = "/UIManager/ui2DCamera/PopupHallOfWarDlg(Clone)/";
            Assert.True(game.Find(Dlg + "JoinAllianceContainer") != null, game.Screen(Dlg.TrimEnd('/')));
            Assert.Null(game.Find(Dlg + "normalContainer"));
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void ABattleReportFromTheMailShowsTheLostAttackAndItsTroops()
    {
        game.JoinAlliance(105001);
        try
        {
            // The report of an attack on 104,104 that was lost comes with the server's mail list; the player opens it there.
            OpenReportMail(103600);
            game.RunFrames(2);
            const string Report = "/UIManager/ui2DCamera/WarReportPopup(Clone)/";
            Assert.Equal("K:1 X:104 Y:104", game.Find(Report + "coordinate").GetComponent<UILabel>().text);
            Assert.Null(game.Find(Report + "disastrous"));
            Assert.Equal("Enemy103001", game.Find(Report + "infogroup/otherwaroverview/playername").GetComponent<UILabel>().text);
            // It holds no attachment: no claim; its outcome shows in its header, in no labels of its own.
            var battle = UnityEngine.Object.FindObjectOfType<WarReportPopup>();
            Assert.True(battle.btnCollectionBase == null && battle.winLbl == null && battle.lossLbl == null);
            // Not a pit report: the pit's content root stays hidden in the pit's part.
            Assert.False(battle.contentRootForAbyss.gameObject.activeInHierarchy);
            // Its troops' detail opens over it: a row a kind of each side's troops (the dead of the player's
            // infantry, then the defender's infantry and ranged); it goes back by its button.
            Assert.True(game.Click(Report + "btnGroup/troopDetailBtn"));
            game.RunFrames(2);
            var detail = UnityEngine.Object.FindObjectOfType<WarReportDetail>();
            Assert.Equal(new[] { "25", "20", "0" }, detail.GetComponentsInChildren<SoldierInfo>().Select(row => row.killed.text));
            // Neither side has a dragon: each shows its no-dragon mark, not the dragon's part.
            Assert.All(detail.GetComponentsInChildren<TroopDetailItem>(), side => Assert.True(side.noDragon.activeSelf && !side.dragonUI.gameObject.activeSelf));
            Assert.True(game.Click(UnityEngine.Headless.EngineLoop.PathOf(detail.gameObject) + "/backBtn"));
            game.RunFrames(2);
            Assert.Null(UnityEngine.Object.FindObjectOfType<WarReportDetail>());
            // Its share puts the report in the alliance's chat, under the defender's name.
            Chat.ChatChannel channel = GameEngine.Instance.ChatManager.allianceChannel;
            Assert.True(game.Click(Report + "shareIcon"));
            Assert.True(game.RunUntil(() => channel.messages.Any(m => m.traceData.type == ChatTraceData.TraceType.WarReport_Attack), 60));
            // Its toast tells of the share (after any toast before it).
            Assert.True(game.RunUntil(() => game.Toast() == "Report shared with your alliance.", 600));
            // The alliance's chat shows it once, its history (which holds it too) loaded as the tab opens.
            game.CloseAll();
            Assert.True(game.Click(U + "PublicHUD(Clone)/chatMiniDlg/bg"));
            Assert.True(game.Click(U + "ChatDlg(Clone)/tabs/alliance"));
            game.RunFrames(10);
            Assert.Single(channel.messages, m => m.traceData.type == ChatTraceData.TraceType.WarReport_Attack);
        }
        finally
        {
            game.LeaveAlliance();
            game.BackToCity();
        }
    }

    [Fact]
    public void AGatherReportFromTheMailShowsTheFoodGatheredAndItsClaimTakesTheAttachment()
    {
        try
        {
            // The report of a gather on the farm at 98,102 comes with the server's mail list, its silver found attached.
            OpenReportMail(103602);
            game.RunFrames(2);
            const string Report = U + "GatherReportPopup(Clone)/";
            Assert.Equal("Lv.1 farm_kingdom_name", game.Find(Report + "tileNameLabel").GetComponent<UILabel>().text);
            Assert.Equal("30,000", game.Find(Report + "resourceComponent/foodLabel").GetComponent<UILabel>().text);
            // Its claim (Mail:gainAttachment) gives the silver, and the claim turns off.
            Assert.NotNull(game.RunUntilReceived("Mail:gainAttachment", () => Assert.True(game.Click(Report + "btnCollectionBase"))));
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_Item.GetQuantity(4007) == 1, 30));
            Assert.False(game.Find(Report + "btnCollectionBase").GetComponent<UIButton>().isEnabled);
            // Its go-to takes the map to the farm.
            Assert.True(game.Click(Report + "OnLocationClicked"));
            Assert.True(game.RunUntil(() => UI.UIManager.inst.publicHUD.mKingdomCoordinate.text == "K: 1 X: 98 Y: 102", 600), game.Screen());
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void TheTeleportInvitationsFromTheMailWriteToTheLordAndOpenTheTeleportAtTheLeadersCity()
    {
        game.JoinAlliance(105001);
        try
        {
            // WolfKing's invitation, in the alliance's tab: his name; its reply opens the compose to him.
            OpenAllianceMail(1, 105104);
            game.RunFrames(2);
            Assert.Equal("WolfKing", game.Find(U + "TeleportInvitePopup(Clone)/ai/labels0").GetComponent<UILabel>().text);
            // Its header's star marks it a favourite (Mail:tagFavorite) and the lit star takes it back; it lays no claim.
            Assert.NotNull(game.RunUntilReceived("Mail:tagFavorite", () => Assert.True(game.Click(U + "TeleportInvitePopup(Clone)/favBaseIcon"))));
            Assert.NotNull(game.RunUntilReceived("Mail:tagFavorite", () => Assert.True(game.Click(U + "TeleportInvitePopup(Clone)/favIcon"))));
            Assert.Null(game.Find(U + "TeleportInvitePopup(Clone)/btnCollectionBase"));
            Assert.True(game.Click(U + "TeleportInvitePopup(Clone)/OnMailTo"));
            game.RunFrames(5);
            Assert.Equal("WolfKing", game.Find(U + "MailComposeDlg(Clone)/recipientParent/0/recipient").GetComponent<UILabel>().text);
            game.CloseAll();
            // The system's invitation to Iron Wolves: its teleport loads the leader's city and opens the teleport there.
            OpenAllianceMail(2, 105105);
            game.RunFrames(2);
            const string Invite = U + "SystemTeleportInvitePopup(Clone)/";
            Assert.Equal("(IWF)Iron Wolves", game.Find(Invite + "m_AllianceName").GetComponent<UILabel>().text);
            // Its delete asks first (the box's no keeps it); it lays no claim.
            Assert.True(game.Click(Invite + "delIcon"));
            Assert.True(game.Click(U + "DoubleButtonPopup(Clone)/BTN_leftButton"));
            Assert.True(game.RunUntil(() => game.Find(U + "DoubleButtonPopup(Clone)") == null && game.Find(Invite + "m_TeleportButton") != null, 30));
            Assert.Null(game.Find(Invite + "btnCollectionBase"));
            Assert.NotNull(game.RunUntilReceived("Player:loadUserBasicInfo", () => Assert.True(game.Click(Invite + "m_TeleportButton"))));
            GameObject highlight = null;
            Assert.True(game.RunUntil(() => (highlight = game.Find("/PVPSystem(Clone)/Map/TELEPORT_HIGHLIGHT(Clone)")) != null, 600), game.Screen());
            DynamicMapData map = PVPMapData.MapData;
            Assert.Equal(map.ConvertWorldCoordinateToPixelPosition(map.ConvertTileKXYToWorldCoordinate(new Coordinate(1, 104, 96))), highlight.transform.localPosition);
            Assert.True(game.Click("/PVPSystem(Clone)/Map/TELEPORT_HIGHLIGHT(Clone)/CancelButton"));
        }
        finally
        {
            game.LeaveAlliance();
            game.BackToCity();
        }
    }
}
