// Jobs 21-24, war: the watchtower (an incoming attack), the world boss, the hall of king and the pit's
// sign-up, from their dialogs as the player opens them, against the server stand-in; and the alliance's rallies of
// job 18 (an ally's rally joined from the war list, a rally on the alliance).
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

[Collection(GameCollection.Name)]
public class WarTests
{
    readonly GameFixture game;

    public WarTests(GameFixture game)
    {
        this.game = game;
    }

    const string City = "/CitadelSystem/CityMapPrefabs(Clone)/BuildingRoot/";

    /// <summary>Taps the round button of the building's touch circle that shows the sprite.</summary>
    bool ClickCircle(string building, string sprite)
    {
        string line = game.Screen(City + building).Split('\n').FirstOrDefault(l => l.Contains("CityTouchCircle") && l.EndsWith("sprite: " + sprite));
        return line != null && game.Click(line.Substring(0, line.LastIndexOf('/')));
    }

    [Fact]
    public void TheWatchtowerListsAnIncomingAttackWithItsOwnerAndAsksForItsDetail()
    {
        // The player's state holds an attack on its way to the city.
        try
        {
            game.RunFrames(3);
            Assert.True(WatchtowerUtilities.IsAlive());
            WatchtowerMarchesDialog dlg = null;
            // The owners are asked for by uid; the reply's user row names the attacker.
            // The watchtower's circle opens the marches towards the city.
            var owners = game.RunUntilReceived("PVP:getIncomingMarchOwnerDefaultInfo", () =>
            {
                Assert.True(game.Click(City + "watchtower"));
                Assert.True(ClickCircle("watchtower", "icon_watchtower"));
                dlg = Object.FindObjectOfType<WatchtowerMarchesDialog>();
            });
            Assert.Equal(104201, (long)owners["uids"][0]);
            var panel = dlg.m_MarchListPanel.GetComponent<WatchtowerMarchListPanel>();
            Assert.True(game.RunUntil(() => panel.m_ListPanel.GetComponentsInChildren<WatchtowerMarchesItemRenderer>().Any(r => r.ownerNameLable.text != ""), 100));
            var row = panel.m_ListPanel.GetComponentsInChildren<WatchtowerMarchesItemRenderer>().Single();
            Assert.False(panel.m_NoMarchLabel.gameObject.activeSelf);
            Assert.Equal("Raider104201", row.ownerNameLable.text);

            var detail = game.RunUntilReceived("PVP:getIncomingMarchDetail", () => Assert.True(game.Click(EngineLoop.PathOf(row.m_InfoButton.gameObject))));
            Assert.Equal(104201, (long)detail["entity_id"]);
            Assert.Equal("city_attack", (string)detail["type"]);
            game.RunFrames(3);
            var popup = Object.FindObjectOfType<WatchTowerDetailPopup>();
            Assert.True(popup.gameObject.activeInHierarchy);
            // A level 1 watchtower shows the attacker's part: his name and the march's purpose.
            var info = popup.contentTable.GetComponentInChildren<PlayerWithMarchInfoComponent>();
            // Only the section laid in the table shows: its template, empty, does not.
            Assert.Same(info, Assert.Single(popup.GetComponentsInChildren<PlayerWithMarchInfoComponent>()));
            // Nor do the templates of the sections the reply holds none of.
            Assert.All(new[] { popup.dragon, popup.resource, popup.troopCount, popup.tier, popup.reinforceTroop, popup.buildings, popup.research, popup.equipment, popup.talent, popup.oneLabel },
                template => Assert.False(template.activeInHierarchy));
            Assert.Equal(new[] { "Raider104201", "Attack" }, new[] { info.icon.labels[0].text, info.icon.labels[2].text });
            Assert.True(game.Click("/UIManager/ui2DCamera/WatchTowerDetailPopup(Clone)/OnCloseBtnClick"));
            Assert.True(game.RunUntil(() => popup == null || !popup.gameObject.activeInHierarchy, 10));
            // The dialog's back closes it.
            Assert.True(game.Click(EngineLoop.PathOf(dlg.gameObject) + "/m_BackButton"));
            game.RunFrames(2);
            Assert.Null(Object.FindObjectOfType<WatchtowerMarchesDialog>());
        }
        finally
        {
            WarSocialParts.Done(game);
        }
    }

    [Fact]
    public void TheHallOfKingShowsTheKingdomItsKingAndHisMessage()
    {
        try
        {
            HallOfKingDlg dlg = null;
            Assert.NotNull(game.RunUntilReceived("king:loadHallOfKingData", () =>
            {
                Assert.Null(EngineLoop.Execute("send /LinkerHub LHGotoDialog {\"dType\":\"HallOfKing/HallOfKingDlg\"}", System.IO.TextWriter.Null));
                game.RunFrames(1);
                dlg = Object.FindObjectOfType<HallOfKingDlg>();
            }));
            Assert.True(game.RunUntil(() => dlg.GetComponentsInChildren<UILabel>().Any(l => l.text == "Highlands"), 100));
            var labels = dlg.GetComponentsInChildren<UILabel>().ToDictionary(l => l.name, l => l.text);
            Assert.Equal("Highlands", labels["_labelKingdomName"]);
            Assert.Equal("King104301", labels["_labelKingName"]);
            Assert.EndsWith("5000", labels["_labelKingdomSilver"]);
            Assert.Equal("Long live the realm", dlg.GetComponentsInChildren<UIInput>().Single(i => i.name == "_inputMessage").value);
            // The kingdom's king skills, a row each (laid out on the next frame).
            game.RunFrames(1);
            Assert.Single(dlg.GetComponentsInChildren<KingSkillItem>());
            // Only the king may write the message.
            Assert.Null(game.Find(EngineLoop.PathOf(dlg.gameObject) + "/_buttonModifyMessage"));
            // The skills' history: the gold skill's use.
            Assert.NotNull(game.RunUntilReceived("king:loadKingSkillLog", () => Assert.True(game.Click(EngineLoop.PathOf(dlg.gameObject) + "/OnButtonShowHistoryClicked"))));
            var history = Object.FindObjectOfType<KingSkillHistoryPopup>();
            Assert.True(game.RunUntil(() => history.GetComponentsInChildren<KingSkillHistoryItem>().Length == 1, 100));
            Assert.True(game.Click(EngineLoop.PathOf(history.gameObject) + "/OnButtonCloseClicked"));
            // A skill's row shows what it costs and needs; a lord may not use it.
            Assert.True(game.Click(EngineLoop.PathOf(dlg.gameObject) + "/_table/_kingSkillItemTemplate(Clone)"));
            var skill = Object.FindObjectOfType<KingSkillInfoPopup>();
            game.RunFrames(1);
            var needs = skill.GetComponentsInChildren<KingSkillDetailItem>().Select(d => d.GetComponentInChildren<UILabel>().text).ToArray();
            Assert.Equal(4, needs.Length);
            Assert.EndsWith("500", needs[0]);
            Assert.False(game.Find(EngineLoop.PathOf(skill.gameObject) + "/_rootForNormalMode/_buttonUse").GetComponent<UIButton>().isEnabled);
            Assert.True(game.Click(EngineLoop.PathOf(skill.gameObject) + "/OnButtonCloseClicked"));
        }
        finally
        {
            WarSocialParts.Done(game);
        }
    }

    [Fact]
    public void ThePitShowsItsScoreAndSignsThePlayerUpForTheNextRound()
    {
        try
        {
            // The pit's entry is on the wonder's circle (its state, titles, treasury, then the pit).
            TapTileOnTheMap(98, 98);
            Assert.NotNull(game.RunUntilReceived("Abyss:getActivityInfo", () => Assert.True(ClickMapCircle(3))));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<PitExploreDetailsDlg>() != null, 100));
            var dlg = Object.FindObjectOfType<PitExploreDetailsDlg>();
            Assert.True(dlg.gameObject.activeInHierarchy);
            var labels = dlg.GetComponentsInChildren<UILabel>().ToDictionary(l => l.name);
            Assert.Equal("350", labels["_labelTotalCollect"].text);
            // Of the score's rewards (abyss_collect_reward), the one of 100 is reached: its tip counts one.
            Assert.Equal("1", labels["_labelCount"].text);
            var signUp = labels["_buttonLabelPitSignUp"].GetComponentInParent<UIButton>();
            Assert.True(signUp.isEnabled);

            // Signing up shows how many signed up already, then registers for the next round.
            Assert.NotNull(game.RunUntilReceived("Abyss:getRegInfo", () => Assert.True(game.Click(EngineLoop.PathOf(signUp.gameObject)))));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<PitExploreSignUpPopup>() != null, 100));
            var popup = Object.FindObjectOfType<PitExploreSignUpPopup>();
            var register = game.RunUntilReceived("Abyss:register", () => Assert.True(game.Click(EngineLoop.PathOf(popup.gameObject) + "/signUpBtn")));
            Assert.Equal(1, (int)register["round"]);
            // Signed up for a round that has not begun: the popup closes and there is nothing to enter yet.
            Assert.True(game.RunUntil(() => PitExplorePayload.Instance.CurrentActivitySigned && popup == null, 100));
            Assert.False(signUp.isEnabled);
            // The score the player collected stays as it was.
            Assert.Equal("350", labels["_labelTotalCollect"].text);

            // The past round's ranks, and the ranks' rewards.
            string details = EngineLoop.PathOf(dlg.gameObject);
            Assert.NotNull(game.RunUntilReceived("Abyss:getRankHistory", () => Assert.True(game.Click(details + "/OnViewRankBtnPressed"))));
            PitExploreViewRankPopup ranks = null;
            Assert.True(game.RunUntil(() => (ranks = Object.FindObjectOfType<PitExploreViewRankPopup>()) != null, 100));
            Assert.Equal(new[] { "King204301", "Player10001" }, ranks.GetComponentsInChildren<UILabel>().Where(l => l.name == "_labelRankName").Select(l => l.text));
            Assert.True(game.Click(EngineLoop.PathOf(ranks.gameObject) + "/OnCloseBtnPressed"));
            Assert.True(game.Click(details + "/OnViewRewardsBtnPressed"));
            var rewards = Object.FindObjectOfType<PitAllRewardPopup>();
            Assert.Equal(new[] { "1", "2-10" }, rewards.GetComponentsInChildren<PitRewardItem>().Select(r => r.m_RankLabel.text));
            // Each item's icon reads its count.
            Assert.Equal(new[] { "x2", "x5", "x1", "x2" }, rewards.GetComponentsInChildren<Icon>().Select(icon => icon.labels[0].text));
            // Rank 1's first item held shows its tip (the 1K ore) till it is let go.
            Assert.True(game.Press(EngineLoop.PathOf(rewards.GetComponentsInChildren<Icon>()[0].gameObject)));
            game.RunFrames(40);
            Assert.Equal("1,000 Ore", Object.FindObjectOfType<ItemTipPopup>().normalInfo.itemName.text);
            Assert.True(game.Release());
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<ItemTipPopup>() == null, 5));
            Assert.True(game.Click(EngineLoop.PathOf(rewards.gameObject) + "/OnButtonCloseClicked"));
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void EnteringThePitRestartsTheGameIntoThePitWhoseMapTheHudsButtonOpensOnTheCity()
    {
        // The server plays a player signed up for the pit's first round, which runs now (replies/pit/); the
        // entry's reply puts the player in the pit (state/inpit/).
        string variant = game.Server.StateVariant;
        game.Server.StateVariant = "pit";
        try
        {
            TapTileOnTheMap(98, 98);
            Assert.NotNull(game.RunUntilReceived("Abyss:getActivityInfo", () => Assert.True(ClickMapCircle(3))));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<PitExploreDetailsDlg>() != null, 100));
            Assert.Equal(1, PitExplorePayload.Instance.CurrentActivityRound);
            Assert.True(PitExplorePayload.Instance.CurrentActivitySigned);
            // The entry goes out; its success restarts the game, which signs in again and comes back into the
            // city, now in the pit.
            GameEngine before = GameEngine.Instance;
            string signUp = EngineLoop.PathOf(Object.FindObjectOfType<PitExploreDetailsDlg>().gameObject) + "/signUpButton";
            Assert.NotNull(game.RunUntilReceived("Abyss:enter", () => Assert.True(game.Click(signUp))));
            Assert.True(game.RunUntil(() => GameEngine.Instance != before && GameFixture.InCity(), 3000), game.Screen());
            Assert.Null(Object.FindObjectOfType<PitExploreDetailsDlg>());
            Assert.True(PlayerData.inst.IsInPit);
            game.PassTheOpening();
            // The HUD's map button opens the pit's map on the city.
            Coordinate city = PlayerData.inst.playerCityData.cityLocation;
            Assert.Equal(new Coordinate(10001, 100, 100), city);
            Assert.True(game.Click(Hud + "/mKingdomBtn"));
            Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PitMode
                && PVPSystem.Instance.IsAvailable && PitMapData.MapData.GetBlockAt(city)?.IsLoaded == true, 600), game.Screen());
            game.RunFrames(10);
            Assert.Null(EngineLoop.Execute("tap " + Screen.width / 2 + " " + Screen.height / 2, System.IO.TextWriter.Null));
            game.RunFrames(2);
            Assert.True(KingdomTouchCircle.Instance.gameObject.activeInHierarchy);
            Assert.Equal(city, KingdomTouchCircle.Instance.Para.tData.Location);
            Assert.Equal(PlayerData.inst.uid, KingdomTouchCircle.Instance.Para.tData.OwnerID);
            // A pit mine two tiles off (the first tap puts the city's circle away) takes a gather march, whose
            // speed-up is the pit's own, priced by the pit.
            for (int i = 0; i < 2; i++)
            {
                Assert.Null(EngineLoop.Execute("tap " + (Screen.width / 2 + 200) + " " + (Screen.height / 2 - 100), System.IO.TextWriter.Null));
                game.RunFrames(2);
            }
            Assert.Equal(TileType.PitMine, KingdomTouchCircle.Instance.Para.tData.TileType);
            Assert.True(ClickMapCircle(0));
            Assert.NotNull(game.RunUntilReceived("PVP:startMarch", () => Assert.True(game.Click("/UIManager/ui2DCamera/MarchAllocDlg(Clone)/hasSlot/BT_march2"))));
            const string Timer = "/UIManager/timerHUD/m_Table/m_ItemPrefab(Clone)/m_Speedup";
            Assert.True(game.RunUntil(() => game.Find(Timer) != null, 60));
            Assert.True(game.Click(Timer));
            const string SpeedUp = "/UIManager/ui2DCamera/MarchSpeedUpPopup(Clone)/m_PitGrid/item/";
            Assert.Equal("50", game.Find(SpeedUp + "m_ItemPrice").GetComponent<UILabel>().text);
            Assert.NotNull(game.RunUntilReceived("Abyss:marchSpeedUp", () => Assert.True(game.Click(SpeedUp + "m_BuyButton"))));
            // The popup, which kept the map on the troops (near the city), closed, a free tile's tap opens its circle.
            Assert.True(game.Click("/UIManager/ui2DCamera/MarchSpeedUpPopup(Clone)/closeButton"));
            Assert.Null(EngineLoop.Execute("tap 240 160", System.IO.TextWriter.Null));
            game.RunFrames(2);
            Assert.True(KingdomTouchCircle.Instance.gameObject.activeInHierarchy);
            Assert.Equal(new Coordinate(10001, 96, 104), KingdomTouchCircle.Instance.Para.tData.Location);
        }
        finally
        {
            // Nothing in the game leads out of the pit (nothing opens PitGoHomePopup): the game restarts as
            // after the leave, with the server playing the player home again.
            game.Server.StateVariant = variant;
            game.BackToCity();
            if (PlayerData.inst.IsInPit)
            {
                GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Lite);
                Assert.True(game.RunUntil(() => GameFixture.InCity() && !PlayerData.inst.IsInPit, 3000), game.Screen());
            }
            game.PassTheOpening();
        }
    }

    void TapTileOnTheMap(int x, int y) => TapTileOnTheMap(game, x, y);

    /// <summary>The HUD's map button, frames until the map's blocks came in, and a tap on the tile's place.</summary>
    internal static void TapTileOnTheMap(GameFixture game, int x, int y)
    {
        EnterMap(game);
        UI.UIManager.inst.CloseAllPopup();
        PVPSystem.Instance.Map.GotoLocation(new Coordinate(1, x, y), false);
        game.RunFrames(10);
        // A block of the map is asked for as the map comes there (after a restart, afresh).
        Assert.True(game.RunUntil(() => PVPMapData.MapData.GetBlockAt(new Coordinate(1, x, y))?.IsLoaded == true, 300));
        Assert.Null(EngineLoop.Execute("tap " + Screen.width / 2 + " " + Screen.height / 2, System.IO.TextWriter.Null));
        game.RunFrames(2);
    }

    /// <summary>The HUD's map button (from the city), and frames until the map's blocks came in.</summary>
    static void EnterMap(GameFixture game)
    {
        if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.CityMode)
            Assert.True(game.Click(Hud + "/mKingdomBtn"));
        Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode
            && PVPSystem.Instance.IsAvailable && PVPSystem.Instance.IsReady && PVPMapData.MapData.IsLoaded), game.Screen());
    }

    const string Hud = "/UIManager/ui2DCamera/PublicHUD(Clone)";

    [Fact]
    public void AMonstersKingdomBossAndWorldBossDialogsOpenFromTheirTiles()
    {
        try
        {
            TapTileOnTheMap(102, 98);
            // The goblin of level 1: the power it asks for and the stamina it costs.
            var monster = Object.FindObjectOfType<PVEMonsterDetailDialog>();
            Assert.True(monster.gameObject.activeInHierarchy);
            Assert.Equal("1000", monster.power.text);
            Assert.Equal("5", monster.spirit.text);
            // Its find asks for the nearest monster the player can fight and closes the dialog for the map.
            Assert.NotNull(game.RunUntilReceived("map:findNearbyMaxLevelMonsterUserCanFight", () => Assert.True(game.Click(EngineLoop.PathOf(monster.gameObject) + "/OnFindMonsterHandler"))));
            Assert.True(game.RunUntil(() => monster == null || !monster.gameObject.activeInHierarchy, 60));
            game.CloseAll();
            // The kingdom boss keeps 80,000 of its 100,000 troops.
            TapTileOnTheMap(104, 98);
            var kingdomBoss = Object.FindObjectOfType<KingdomBossDetailDlg>();
            Assert.True(kingdomBoss.gameObject.activeInHierarchy);
            Assert.True(game.RunUntil(() => kingdomBoss.progressDesc.text != "", 100));   // with the attacks of the day, asked as it opens
            Assert.Equal("80.00%", kingdomBoss.progressDesc.text);
            // No attack yet today: its attack opens the march's dialog.
            Assert.True(game.Click(EngineLoop.PathOf(kingdomBoss.gameObject) + "/attackBt"));
            Assert.NotNull(Object.FindObjectOfType<MarchAllocDlg>());
            game.CloseAll();
            TapTileOnTheMap(98, 96);
            var worldBoss = Object.FindObjectOfType<WorldBossDetaillDlg>();
            Assert.True(worldBoss.gameObject.activeInHierarchy);
            Assert.Equal("10", worldBoss.spirit.text);
            // It came ten minutes ago and stays an hour: its time left counts down over the next seconds
            // and the dialog stays open.
            game.RunFrames(45);
            Assert.True(worldBoss != null && worldBoss.gameObject.activeInHierarchy);
            Assert.StartsWith("00:4", worldBoss.remainTimeLabel.text);
        }
        finally
        {
            game.BackToCity();
        }
    }

    const string U = "/UIManager/ui2DCamera/";

    /// <summary>The number of troops the march's dialog says it takes.</summary>
    string MarchTroops()
    {
        return game.Find(U + "MarchAllocDlg(Clone)/troopCount").GetComponent<UILabel>().text;
    }

    [Fact]
    public void AMonsterIsAttackedWithTheTroopsChosenAndASecondAttackIsRefusedWhileItsMarchHoldsTheOnlySlot()
    {
        try
        {
            // The monster's attack opens the march's dialog, filled from the city's 170 troops.
            TapTileOnTheMap(102, 98);
            Assert.True(game.Click(U + "PVEMonsterDetailDialog(Clone)/attackBt"));
            const string Alloc = U + "MarchAllocDlg(Clone)/";
            Assert.Equal("170 / 1,000", MarchTroops());
            // The quick queue takes them all off, a row's plus adds one, the boost fills the march again.
            Assert.True(game.Click(Alloc + "BT_quickQueue"));
            Assert.Equal("0 / 1,000", MarchTroops());
            Assert.True(game.Click(Alloc + "listParent/troop_100/BT_increase"));
            Assert.Equal("1", game.Find(Alloc + "listParent/troop_100/LB_troopCurrentCount").GetComponent<UILabel>().text);
            Assert.Equal("1 / 1,000", MarchTroops());
            Assert.True(game.Click(Alloc + "BT_boost"));
            Assert.Equal("170 / 1,000", MarchTroops());
            var sent = game.RunUntilReceived("PVP:startMarch", () => Assert.True(game.Click(Alloc + "hasSlot/BT_march2")));
            Assert.Equal("monster_attack", (string)sent["march_type"]);
            Assert.Equal(98, (int)sent["y"]);
            // Its timer shows over the map.
            Assert.True(game.RunUntil(() => Object.FindObjectsOfType<TimerRenderer>().Any(t => t.gameObject.activeInHierarchy && t.m_Description.text == "To X:102 Y:98"), 30));

            // The city's one march slot is taken: a second attack is refused with the code's message, and nothing is sent.
            int before = game.Received("PVP:startMarch").Length;
            game.CloseAll();
            TapTileOnTheMap(102, 98);
            Assert.True(game.Click(U + "PVEMonsterDetailDialog(Clone)/attackBt"));
            Assert.Null(Object.FindObjectOfType<MarchAllocDlg>());
            Assert.StartsWith("All your march slots are in use", UI.UIManager.inst.toast.label.text);
            game.RunFrames(5);
            Assert.Equal(before, game.Received("PVP:startMarch").Length);
        }
        finally
        {
            // The march comes home, as the server pushes it.
            Push(new Hashtable { { "delete", new Hashtable { { "march", new ArrayList { 103100 } } } } });
            game.BackToCity();
        }
    }

    [Fact]
    public void AnAllianceMembersAttackOnTheWorldBossStartsARallyOnIt()
    {
        game.JoinAlliance(105001);
        try
        {
            TapTileOnTheMap(98, 96);
            Assert.True(game.Click(U + "WorldBossDetaillDlg(Clone)/attackBt"));
            // The rally's march: its wait asked first (the first choice, 5 minutes, ticked).
            Assert.NotNull(game.Find(U + "MarchAllocDlg(Clone)/POPUP_RallyTimerSet/checkers0"));
            Assert.True(game.Click(U + "MarchAllocDlg(Clone)/POPUP_RallyTimerSet/BT_set"));
            var sent = game.RunUntilReceived("Rally:startGveRally", () => Assert.True(game.Click(U + "MarchAllocDlg(Clone)/hasSlot/BT_march2")));
            Assert.Equal(300, (int)sent["time"]);
            Assert.Equal(96, (int)sent["y"]);
            // The rally stands on the boss, its leader's march waiting its time.
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_Rally.Get(103122) != null, 100));
            Assert.Equal(DB.MarchData.MarchType.gve_rally, DB.DBManager.inst.DB_March.Get(103123).type);
        }
        finally
        {
            Push(new Hashtable { { "delete", new Hashtable { { "rally", new ArrayList { 103122 } }, { "march", new ArrayList { 103123 } } } } });
            game.LeaveAlliance();
            game.BackToCity();
        }
    }

    /// <summary>What the server pushes to the player: tables of rows.</summary>
    static void Push(Hashtable data)
    {
        MessageInfo info = MessageHub.inst.PopMsgInfo();
        info.Data = data;
        info.TimeStamp = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        info.Ret = true;
        MessageHub.inst.OnMessage(info);
    }

    [Fact]
    public void TheWondersCircleShowsTheKingdomsStateAndLeadsToThePit()
    {
        try
        {
            TapTileOnTheMap(98, 98);
            Assert.Equal(TileType.Wonder, KingdomTouchCircle.Instance.Para.tData.TileType);
            // The throne's state, asked for the kingdom.
            var asked = game.RunUntilReceived("wonder:loadWonderData", () => Assert.True(ClickMapCircle(0)));
            Assert.Equal(1, (int)asked["kingdom_id"]);
            var state = Object.FindObjectOfType<WonderStatePopup>();
            Assert.True(state.gameObject.activeInHierarchy);
            // Held by the king, under a day's protection.
            Assert.True(game.RunUntil(() => state.occupy.userName.text == "King104301", 100));
            Assert.Matches("^(24:00|23:5[0-9]):", state.remainTime.text);
            // Its tabs: the records, then the past kings.
            string popup = EngineLoop.PathOf(state.gameObject);
            Assert.NotNull(game.RunUntilReceived("wonder:loadWonderLog", () => Assert.True(game.Click(popup + "/bar/buttons2"))));
            Assert.True(game.RunUntil(() => state.recoders.GetComponentsInChildren<WonderRecordItem>().Length == 1, 100));
            Assert.NotNull(game.RunUntilReceived("wonder:loadKingHistory", () => Assert.True(game.Click(popup + "/bar/buttons4"))));
            Assert.True(game.RunUntil(() => state.hallOfFame.GetComponentsInChildren<WonderKingItem>().Any(k => k.userName.text == "King104301"), 100));
            Assert.False(state.recoders.gameObject.activeInHierarchy);
            Assert.True(game.Click("/UIManager/ui2DCamera/KingdomStatePopup(Clone)/OnCloseHandler"));
            Assert.True(game.RunUntil(() => state == null || !state.gameObject.activeInHierarchy, 10));
            // A tower beside the throne: its state and its records, asked for the tower.
            TapTileOnTheMap(96, 98);
            Assert.Equal(1, (int)game.RunUntilReceived("wonder:loadWonderTowerData", () => Assert.True(ClickMapCircle(0)))["tower_id"]);
            var tower = Object.FindObjectOfType<WonderStatePopup>();
            Assert.True(game.RunUntil(() => tower.title.text == "North Tower" && tower.occupy.userName.text == "King104301", 100));
            Assert.NotNull(game.RunUntilReceived("wonder:loadWonderTowerLog", () => Assert.True(game.Click(popup + "/bar/buttons2"))));
            Assert.True(game.RunUntil(() => tower.recoders.GetComponentsInChildren<WonderRecordItem>().Length == 1, 100));
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void TheWondersTitlesNameTheKingAndItsTreasuryListsTheKingdomsResourcesAndAllotments()
    {
        try
        {
            // The titles, asked for the kingdom: the king holds his, the others are free.
            TapTileOnTheMap(98, 98);
            var asked = game.RunUntilReceived("wonder:loadTitleInfo", () => Assert.True(ClickMapCircle(1)));
            Assert.Equal(1, (int)asked["target_world_id"]);
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<KingdomTitleDlg>() != null, 100));
            game.RunFrames(1);
            var rows = Object.FindObjectOfType<KingdomTitleDlg>().titleGrid.GetComponentsInChildren<UIButton>();
            Assert.Equal(new[] { "King: King104301", "General", "Fool" }, rows.Select(r => r.GetComponentInChildren<UILabel>().text));
            // A title's row shows what it gives.
            Assert.True(game.Click(EngineLoop.PathOf(rows[1].gameObject)));
            var info = Object.FindObjectOfType<KingdomTitleInfoPopup>();
            Assert.Equal("General", info.titleName.text);
            Assert.Equal("+10%", info.benefitGrid.GetComponentInChildren<KingdomTitleBenefitSlotRenderer>().benefitPercentage.text);
            Assert.True(game.Click("/UIManager/ui2DCamera/KingdomTitleInfoPopup(Clone)/OnCloseBtnClicked"));
            Assert.True(game.RunUntil(() => info == null || !info.gameObject.activeInHierarchy, 10));
            game.CloseAll();

            // The treasury: the kingdom's coin and its four resources.
            TapTileOnTheMap(98, 98);
            Assert.Equal(1, (int)game.RunUntilReceived("king:loadTreasuryHouseData", () => Assert.True(ClickMapCircle(2)))["kingdom_id"]);
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<KingdomTreasuryPopup>() != null, 100));
            var treasury = Object.FindObjectOfType<KingdomTreasuryPopup>();
            Assert.Equal("5,000", treasury.kingdomSilverAmount.text);
            Assert.Equal(new[] { "food_icon", "wood_icon", "ore_icon", "silver_icon" },
                treasury.grid.GetComponentsInChildren<KingdomTreasuryItemRenderer>().Select(r => r.resSprite.spriteName));
            Assert.EndsWith("200,000[-]", treasury.grid.GetComponentInChildren<KingdomTreasuryItemRenderer>().resAmount.text);
            // Its allotments: the king's to a lord, with what he gave.
            Assert.True(game.Click(EngineLoop.PathOf(treasury.gameObject) + "/OnViewAllotBtnPressed"));
            var record = Object.FindObjectOfType<KingdomTreasuryRecordItemRenderer>();
            Assert.EndsWith("King King104301 allotted to WolfKing", record.recordDesc.text);
            Assert.Equal(2, record.grid.GetComponentsInChildren<KingdomTreasuryItemRenderer>().Length);
            Assert.True(game.Click(EngineLoop.PathOf(Object.FindObjectOfType<KingdomTreasuryRecordPopup>().gameObject) + "/OnCloseBtnPressed"));
            Assert.True(game.Click(EngineLoop.PathOf(treasury.gameObject) + "/closeBtn"));
            Assert.Null(Object.FindObjectOfType<KingdomTreasuryPopup>());
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void TheGveCampsAttackOpensItsBossWithItsTroopsAndTheCampsTimeLeft()
    {
        try
        {
            TapTileOnTheMap(102, 102);
            Assert.Equal(TileType.GveCamp, KingdomTouchCircle.Instance.Para.tData.TileType);
            // Its info, the fallen knight, and the attack, which asks for the camp.
            var asked = game.RunUntilReceived("Map:loadGveCampInfo", () => Assert.True(ClickMapCircle(2)));
            Assert.Equal(102, (int)asked["x"]);
            Assert.Equal(102, (int)asked["y"]);
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<GveBossDetailDialog>() != null, 100));
            var dlg = Object.FindObjectOfType<GveBossDetailDialog>();
            var boss = dlg.GetComponentsInChildren<GveBossItemRenderer>().Single();
            Assert.Equal("Lv.5 Troll", boss.m_LevelAndName.text);
            Assert.Equal("20,000", boss.m_TroopCount.text);
            // The camp came ten minutes ago and stands an hour.
            Assert.Matches("^00:(49|50):", dlg.m_Duration.text);
            Assert.True(dlg.m_NoBossKilled.activeSelf);
            // The row's frame unfolds the boss's troops.
            Assert.True(game.Click(EngineLoop.PathOf(boss.m_CollapsedFrame)));
            Assert.Equal("20,000", boss.m_TroopGrid.GetComponentInChildren<GveBossTroopRenderer>().m_TroopCount.text);
        }
        finally
        {
            game.BackToCity();
        }
    }

    /// <summary>The lord signs in again (the settings' log-out) as the server now plays him (a variant of his state).</summary>
    internal static void SignInAgainAs(GameFixture game, string variant)
    {
        game.Server.StateVariant = variant;
        AccountTests.OpenSettings(game);
        GameEngine before = GameEngine.Instance;
        Assert.True(game.Click(AccountTests.Settings + "/menu/buttonsGrid/logout"));
        Assert.True(game.RunUntil(() => GameEngine.Instance != before && GameFixture.InCity(), 3000), game.Screen());
        game.PassTheOpening();
    }

    /// <summary>Clicks the map circle's button that shows the sprite.</summary>
    bool ClickMapCircle(string sprite)
    {
        string circle = EngineLoop.PathOf(KingdomTouchCircle.Instance.gameObject);
        string line = game.Screen(circle).Split('\n').FirstOrDefault(l => l.Contains("/btnTemplate(Clone)") && l.EndsWith("sprite: " + sprite));
        return line != null && game.Click(line.Substring(0, line.LastIndexOf('/')));
    }

    [Fact]
    public void TheKingRenamesTheKingdomTitlesALordSendsHimAGiftAndSeesTheKingdomsBuff()
    {
        string variant = game.Server.StateVariant;
        try
        {
            SignInAgainAs(game, "king");
            Assert.True(PlayerData.inst.userData.IsKing);
            // A buff of the kingdom runs: the HUD's badge opens the buffs.
            string badge = Hud + "/entries/KingdomBuffHUD/rootNode/buffTexture";
            Assert.True(game.RunUntil(() => game.Find(badge) != null, 100));
            Assert.NotNull(game.RunUntilReceived("Wonder:getKingdomBuffList", () => Assert.True(game.Click(badge))));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<KingdomBuffSubItemRenderer>() != null, 100));
            Assert.Equal("+10%", Object.FindObjectOfType<KingdomBuffSubItemRenderer>().buffValue.text);
            game.RunFrames(10);   // the list lays itself out a moment after it opens
            Assert.True(game.Click("/UIManager/ui2DCamera/KingdomBuffPopup(Clone)/OnCloseBtnPressed"));

            // The wonder's circle offers the king his settings: the kingdom's new name, typed over the old and confirmed.
            TapTileOnTheMap(98, 98);
            Assert.True(ClickMapCircle("icon_kingdom_settings"));
            WonderSettingDlg settings = null;
            Assert.True(game.RunUntil(() => (settings = Object.FindObjectOfType<WonderSettingDlg>()) != null
                && game.Find(EngineLoop.PathOf(settings.gameObject) + "/input_changeName").GetComponent<UIInput>().value == "Highlands", 100));
            string dlg = EngineLoop.PathOf(settings.gameObject);
            Assert.True(WarSocialParts.Type(game.Find(dlg + "/input_changeName"), "Realm"));
            Assert.True(game.Click(dlg + "/BT_ChangeName"));
            var renamed = game.RunUntilReceived("wonder:changeKingdomName", () => Assert.True(game.Click("/UIManager/ui2DCamera/DoubleButtonPopup(Clone)/BTN_rightButton")));
            Assert.Equal("Realm", (string)renamed["kingdom_name"]);
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_Wonder.Get(1).Name == "Realm", 100));
            game.CloseAll();

            // A lord's city offers the king its titles: the lord is made General.
            TapTileOnTheMap(104, 104);
            Assert.True(ClickMapCircle("icon_officical_position"));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<KingdomTitleDlg>() != null, 100));
            game.RunFrames(1);
            var general = Object.FindObjectOfType<KingdomTitleDlg>().titleGrid.GetComponentsInChildren<UIButton>()[1];
            var appointed = game.RunUntilReceived("wonder:appointTitle", () => Assert.True(game.Click(EngineLoop.PathOf(general.gameObject))));
            Assert.Equal(2, (int)appointed["title_id"]);
            Assert.Equal(103001, (long)appointed["target_uid"]);
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<KingdomTitleDlg>().titleGrid.GetComponentsInChildren<UILabel>().Any(l => l.text == "General: Enemy103001"), 100));
            game.CloseAll();

            // And his profile a gift of the king's: three a day, one sent before.
            TapTileOnTheMap(104, 104);
            Assert.True(ClickMapCircle("icon_kingdom_profile"));
            Assert.True(game.RunUntil(() => game.Find("/UIManager/ui2DCamera/PlayerProfileDlgDetail(Clone)/btnSendWonderGift") != null, 100));
            Assert.True(game.Click("/UIManager/ui2DCamera/PlayerProfileDlgDetail(Clone)/btnSendWonderGift"));
            WonderGiftItem gift = null;
            Assert.True(game.RunUntil(() => (gift = Object.FindObjectOfType<WonderGiftItem>()) != null && gift.GetComponentsInChildren<UILabel>().Any(l => l.text.EndsWith("2/3")), 100));
            var sent = game.RunUntilReceived("wonder:sendKingGiftPackage", () => Assert.True(game.Click(EngineLoop.PathOf(gift.gameObject) + "/m_buttonSend")));
            Assert.Equal(24501, (int)sent["package_id"]);
            Assert.Equal(103001, (long)sent["target_uid"]);
            Assert.True(game.RunUntil(() => gift.GetComponentsInChildren<UILabel>().Any(l => l.text.EndsWith("1/3")), 100));
            // The gifts' log: the one sent before.
            Assert.NotNull(game.RunUntilReceived("wonder:loadKingGiftLog", () => Assert.True(game.Click("/UIManager/ui2DCamera/WonderGiftDlg(Clone)/OnButtonGiftLogClicked"))));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<WonderGiftHistoryItem>() != null, 100));
            Assert.True(game.Click("/UIManager/ui2DCamera/WonderGiftHistoryPopup(Clone)/OnButtonCloseClicked"));
            game.CloseAll();

            // An allotment to him from the treasury: the typed wood leaves room for one food of the day's ten.
            TapTileOnTheMap(104, 104);
            Assert.NotNull(game.RunUntilReceived("king:getUserTreasuryResourceAssignInfo", () => Assert.True(ClickMapCircle("icon_allot_res"))));
            string allot = "/UIManager/ui2DCamera/KingAllotResDlg(Clone)";
            Assert.True(game.RunUntil(() => game.Find(allot + "/m_myFoodCount_store").GetComponent<UILabel>().text == "200K", 100));
            Assert.True(WarSocialParts.Type(game.Find(allot + "/m_foodCount"), "6"));
            Assert.True(WarSocialParts.Type(game.Find(allot + "/m_woodCount"), "9"));
            Assert.Equal("1", game.Find(allot + "/m_foodCount").GetComponent<UIInput>().value);
            Assert.Equal("10/10", game.Find(allot + "/limit").GetComponent<UILabel>().text);
            var allotted = game.RunUntilReceived("king:assignTreasuryResource", () => Assert.True(game.Click(allot + "/button")));
            Assert.Equal(103001, (long)allotted["target_uid"]);
            Assert.Equal(9, (long)allotted["resource"]["wood"]);
            Assert.True(game.RunUntil(() => game.Find(allot) == null, 100));

            // His hall: the gold skill used, the kingdom's coin spent and the skill on its cooldown.
            Assert.NotNull(game.RunUntilReceived("king:loadHallOfKingData", () => Assert.Null(EngineLoop.Execute("send /LinkerHub LHGotoDialog {\"dType\":\"HallOfKing/HallOfKingDlg\"}", System.IO.TextWriter.Null))));
            game.RunFrames(2);
            Assert.True(game.Click("/UIManager/ui2DCamera/HallOfKingDlg(Clone)/_table/_kingSkillItemTemplate(Clone)"));
            game.RunFrames(1);
            Assert.NotNull(game.RunUntilReceived("king:castKingSkill", () => Assert.True(game.Click("/UIManager/ui2DCamera/KingSkillInfoPopup(Clone)/_rootForNormalMode/_buttonUse"))));
            Assert.True(game.RunUntil(() => game.Find("/UIManager/ui2DCamera/HallOfKingDlg(Clone)/_labelKingdomSilver").GetComponent<UILabel>().text.EndsWith("4500"), 100));
            Assert.Equal(1, DB.DBManager.inst.DB_HallOfKing.Get(1).GetSkillUsedTimes(104801));
        }
        finally
        {
            game.BackToCity();
            SignInAgainAs(game, variant);
        }
    }

    /// <summary>Clicks the map circle's button of that index.</summary>
    bool ClickMapCircle(int index)
    {
        return game.Click(EngineLoop.PathOf(KingdomTouchCircle.Instance.gameObject) + "/btnTemplate(Clone)" + (index > 0 ? "[" + index + "]" : ""));
    }

    [Fact]
    public void TheWorldBossShowsItsHealthAndThePlayersDamageWhileItRunsItsRankingAndItsAttackTheMapOnTheBoss()
    {
        try
        {
            // The events hub lists the running event (the server's events state holds it); its entry asks for the
            // boss of the player's kingdom and opens on it once the server says it is ready.
            WorldBossActivityDetailsDlg dlg = OpenWorldBossEvent();
            Assert.True(dlg.bossInfo.activeSelf);
            Assert.False(dlg.bossBanner.gameObject.activeSelf);
            Assert.Equal("80.00%", dlg.bossExp.text);
            Assert.Equal(0.8f, dlg.slider.value, 3);
            Assert.EndsWith("12345", dlg.myDamage.text);
            Assert.EndsWith("7", dlg.myRank.text);
            Assert.True(dlg.attackBtn.isEnabled);

            // Its damage rankings: WorldBoss:getRank, the rows and the player's own rank.
            Assert.NotNull(game.RunUntilReceived("WorldBoss:getRank", () => Assert.True(game.Click(EngineLoop.PathOf(dlg.gameObject) + "/buttonGroup/OnViewRankBtnClicked"))));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<LeaderBoardDetailDlg>()?.myRank.text == "7", 100));
            Assert.Contains(Object.FindObjectOfType<LeaderBoardDetailDlg>().GetComponentsInChildren<UILabel>(), l => l.text == "Strong104002");
            game.CloseAll();

            // Its attack takes the map to the boss, whose tile's tap opens it.
            dlg = OpenWorldBossEvent();
            Assert.True(game.Click(EngineLoop.PathOf(dlg.attackBtn.gameObject)));
            Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && PVPSystem.Instance.IsAvailable && PVPSystem.Instance.IsReady, 600));
            Assert.True(game.RunUntil(() => UI.UIManager.inst.publicHUD.mKingdomCoordinate.text == "K: 1 X: 104 Y: 98", 600));
            Assert.Null(Object.FindObjectOfType<WorldBossActivityDetailsDlg>());
            // The map's button takes the player back to the city.
            Assert.True(game.Click("/UIManager/ui2DCamera/PublicHUD(Clone)/mKingdomBtn"));
            Assert.True(game.RunUntil(GameFixture.InCity, 600));
        }
        finally
        {
            WarSocialParts.Done(game);
        }
    }

    WorldBossActivityDetailsDlg OpenWorldBossEvent()
    {
        Assert.True(game.Click("/CitadelSystem/CityMapPrefabs(Clone)/MapRoot/buildings/activity"));
        ActivityMainDlg hub = null;
        Assert.True(game.RunUntil(() => (hub = Object.FindObjectOfType<ActivityMainDlg>()) != null, 300));
        game.RunFrames(3);
        Icon entry = Assert.Single(hub.group.TotalIcons, i => ((IconData)i.data).Data is WorldBossActivityUIData);
        var asked = game.RunUntilReceived("worldBoss:loadBossInfo", () => Assert.True(game.Click(EngineLoop.PathOf(entry.gameObject))));
        Assert.Equal(1, (int)asked["kingdom_id"]);
        WorldBossActivityDetailsDlg dlg = null;
        Assert.True(game.RunUntil(() => (dlg = Object.FindObjectOfType<WorldBossActivityDetailsDlg>()) != null, 100));
        return dlg;
    }

    const string RallyDetail = U + "AllianceRallyDetialDlg(Clone)/container/tabel/";

    /// <summary>The HUD's alliance button, its overview's war rally (Alliance:loadWarList, unless it came within ten
    /// seconds): the path of the war list's row of that kind.</summary>
    string WarListRow<T>() where T : AllianceWar_MainDlg_Slot
    {
        game.CloseAll();
        Assert.True(game.Click(Hud + "/mAllianceBtn"));
        Assert.True(game.Click(U + "AllianceDlg(Clone)/mOverviewRoot/warRally"));
        T row = null;
        Assert.True(game.RunUntil(() => (row = Object.FindObjectsOfType<T>().FirstOrDefault(r => r.gameObject.activeInHierarchy)) != null, 60));
        return EngineLoop.PathOf(row.gameObject);
    }

    /// <summary>The war list's row of that kind once the list is asked anew (the last ask, maybe another test's, ten
    /// seconds old) and its answer taken.</summary>
    string AskedWarListRow<T>() where T : AllianceWar_MainDlg_Slot
    {
        game.CloseAll();
        game.RunFrames(300);
        string row = null;
        Assert.NotNull(game.RunUntilReceived("Alliance:loadWarList", () => row = WarListRow<T>()));
        game.RunFrames(5);
        return row;
    }

    [Fact]
    public void AMemberJoinsWolfKingsRallyFromTheWarListAndSendsBackTheReinforcementOfTheRallyOnHisCity()
    {
        game.JoinAlliance(105001);
        try
        {
            // In the city, WolfKing's rally's detail: a free slot's join.
            Assert.True(game.Click(AskedWarListRow<AllianceWar_MainDlg_City_Rally_Attack>() + "/Background/ClickIcon"));
            Assert.True(game.RunUntil(() => game.Find(RallyDetail + "itemPrefab[1]/emtpyItem/unlockContent/joinBt") != null, 60));
            Assert.True(game.Click(RallyDetail + "itemPrefab[1]/emtpyItem/unlockContent/joinBt"));
            var join = game.RunUntilReceived("Rally:joinRally", () => Assert.True(game.Click(U + "MarchAllocDlg(Clone)/hasSlot/BT_march2")));
            Assert.Equal(107701, (long)join["rally_id"]);
            // The war list asked again ten seconds on: his march in it, on its way; its speed-up, in the city.
            Assert.True(game.Click(AskedWarListRow<AllianceWar_MainDlg_City_Rally_Attack>() + "/Background/ClickIcon"));
            Assert.True(game.RunUntil(() => game.Find(RallyDetail + "itemPrefab[1]/joinItem/playerName")?.GetComponent<UILabel>().text == "Player10001", 60));
            Assert.True(game.Click(RallyDetail + "itemPrefab[1]/joinItem/speedUpBt"));
            var speedUp = game.RunUntilReceived("Item:buyAndUseConsumableGoods", () => Assert.True(game.Click(U + "MarchSpeedUpPopup(Clone)/m_Grid/item/m_GoldPanel/m_BuyButton")));
            Assert.Equal(107703, (long)speedUp["march_id"]);
            // His time left halves (ten minutes).
            Assert.True(game.RunUntil(() => System.Text.RegularExpressions.Regex.IsMatch(game.Find(U + "MarchSpeedUpPopup(Clone)/m_Timer").GetComponent<UILabel>().text, "^00:0[45]:"), 30));
            // and so does his row's, from his march's job.
            Assert.True(game.RunUntil(() => System.Text.RegularExpressions.Regex.IsMatch(game.Find(RallyDetail + "itemPrefab[1]/joinItem/progressLabel").GetComponent<UILabel>().text, " 00:0[45]:"), 30));
            Assert.True(game.Click(U + "MarchSpeedUpPopup(Clone)/closeButton"));
            // On the map his march shows; HawkLord's rally on the player: ShadowFang's reinforcement on its way, sent back.
            game.CloseAll();
            EnterMap(game);
            Assert.NotNull(GameEngine.Instance.marchSystem.marches[107703].troopsView);
            Assert.True(game.Click(WarListRow<AllianceWar_MainDlg_City_Rally_Defense>() + "/Background/ClickIcon"));
            // (beside the reinforcements that arrived in his embassy, where the embassy's list was loaded)
            string shadow = null;
            Assert.True(game.RunUntil(() => (shadow = game.RowWhere(RallyDetail, "joinItem/playerName", "ShadowFang")) != null, 60));
            Assert.True(game.Click(shadow));
            Assert.True(game.Click(shadow + "/joinItem/OpenContent/sendBack/disband"));
            var back = game.RunUntilReceived("PVP:sendIncomingReinforceBack", () => Assert.True(game.Click(U + "DoubleButtonPopup(Clone)/BTN_rightButton")));
            Assert.Equal(107714, (long)back["march_id"]);
            Assert.True(game.RunUntil(() => game.RowWhere(RallyDetail, "joinItem/playerName", "ShadowFang") == null, 60));
            // Raider104201's raid: its raider's side takes the map to where he set out.
            Assert.True(game.Click(WarListRow<AllianceWar_MainDlg_City_March_Defense>() + "/RightContainer"));
            Assert.True(game.RunUntil(() => UI.UIManager.inst.publicHUD.mKingdomCoordinate.text == "K: 1 X: 110 Y: 110", 600));
        }
        finally
        {
            game.LeaveAlliance();
            game.BackToCity();
        }
    }

    [Fact]
    public void TheHallOfWarOpensWolfKingsLockedSlotsUnlockAndListsTheRallyOnTheAllianceWhoseGotoMovesTheMap()
    {
        game.JoinAlliance(105001);
        try
        {
            // The war list brings the alliance's rallies; the war rally's hall of war lists WolfKing's.
            AskedWarListRow<AllianceWar_MainDlg_City_Rally_Defense>();
            game.CloseAll();
            game.TapCircle(City + "war_rally", "icon_rally");
            const string Hall = U + "PopupHallOfWarDlg(Clone)/", Rally = U + "RallyDlg(Clone)/";
            Assert.True(game.Click(Hall + "rallyTable/00/BT_detail"));
            // Its fourth slot, the first locked: its unlock, with no war commission held, by gold (Rally:unlockSlot).
            Assert.True(game.Click(Rally + "rallySlotTable/03/BT_UnlockSlot"));
            // Its labels lie in its part (the warning, the count held, the gold costs), which the unlock closes with them.
            Assert.Equal("1 War Commission is needed to unlock this slot", game.Find(Rally + "rallyUnlockSlotWithCoinDlg/unlockSlotWithCoinWarningLabel").GetComponent<UILabel>().text);
            var unlock = game.RunUntilReceived("Rally:unlockSlot", () => Assert.True(game.Click(Rally + "rallyUnlockSlotWithCoinDlg/UnlockSlot")));
            Assert.Equal(107701, (long)unlock["rally_id"]);
            Assert.DoesNotMatch("/(slotItem|unlockSlotWithCoinWarningLabel|unlockCostWithCoin)", game.Screen(U + "RallyDlg(Clone)"));
            Assert.True(game.RunUntil(() => game.Find(Rally + "rallySlotTable/03/BT_TapToJoin") != null, 30));
            // The defense tab: HawkLord's rally on the player; its leader's go-to.
            Assert.True(game.Click(Rally + "BT_Back"));
            Assert.True(game.Click(Hall + "normalContainer/ClickWarDefenseToggle"));
            Assert.NotNull(game.RunUntilReceived("PVP:getReinforceList", () => Assert.True(game.Click(Hall + "defenseTalbe/00/BT_detail"))));
            // Its reply redraws the rows.
            game.RunFrames(30);
            Assert.Equal("HawkLord", game.Find(U + "DefenseDlg(Clone)/ownerCityName").GetComponent<UILabel>().text);
            // The room for reinforcements is the player's embassy's (level 1), not that of HawkLord's (level 2).
            Assert.EndsWith("/1,000", game.Find(U + "DefenseDlg(Clone)/reinforceTroopsCount").GetComponent<UILabel>().text);
            // Its rows' details start folded, a row's expand unfolds them; no row shows a march's time outside its part.
            const string Rows = U + "DefenseDlg(Clone)/defenseSlotTable";
            Assert.DoesNotContain("/detailContainer", game.Screen(Rows));
            Assert.DoesNotMatch(@"defenseSlotTable/\d+/marchTime(Slider|LeftText)", game.Screen(Rows));
            Assert.True(game.Click(Rows + "/100/BT_SlotExpend"));
            Assert.True(game.RunUntil(() => game.Screen(Rows).Contains("defenseSlotTable/100/detailContainer/100/troopName"), 120), game.Screen(Rows));
            Assert.True(game.Click(U + "DefenseDlg(Clone)/OnOwnerCityGotoButtonClick"));
            Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode
                && UI.UIManager.inst.publicHUD.mKingdomCoordinate.text == "K: 1 X: 108 Y: 100", 600));
        }
        finally
        {
            game.LeaveAlliance();
            game.BackToCity();
        }
    }
}
