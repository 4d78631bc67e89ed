// Jobs 41-45, the events: the events hub and its time-limited activity, quests and achievements, games
// of chance, the anniversary and festival, the fallen knight, altar, treasure maps, auction and
// trading halls; opened as the game opens them, against the server stand-in's events data
// (stubs/GameServer/data/state/events.json, replies/activity_*.json and the events' config rows).
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

[Collection(GameCollection.Name)]
public class EventTests
{
    readonly GameFixture game;

    public EventTests(GameFixture game)
    {
        this.game = game;
    }

    /// <summary>Back to the city; an exception logged on the way stops the game's time for its restart box.</summary>
    void BackToCity()
    {
        CitadelSystem.inst.OnCityMapClicked();
        game.CloseAll();
        Assert.Equal(1f, Time.timeScale);
    }

    const string Map = "/CitadelSystem/CityMapPrefabs(Clone)/MapRoot/buildings/";

    /// <summary>What the events building does on a tap: the events' state asked again, the hub opened on the reply.</summary>
    ActivityMainDlg OpenEventsHub()
    {
        Assert.True(game.Click(Map + "activity"));
        ActivityMainDlg hub = null;
        Assert.True(game.RunUntil(() => (hub = Object.FindObjectOfType<ActivityMainDlg>()) != null, 300));
        game.RunFrames(3);
        return hub;
    }

    [Fact]
    public void TheEventsHubListsTheTimeLimitedEventAndItsDetailShowsStagePointsAndRanks()
    {
        try
        {
            ActivityMainDlg hub = OpenEventsHub();
            Icon icon = Assert.Single(hub.group.TotalIcons, i => ((IconData)i.data).Data is TimeLimtActivityUIData);
            // The hub's icon template stays hidden beside its copies.
            Assert.False(hub.group.iconPrefab.gameObject.activeSelf);

            Assert.True(game.Click(EngineLoop.PathOf(icon.gameObject)));
            game.RunFrames(3);
            ActivityDetailDlg dlg = Object.FindObjectOfType<ActivityDetailDlg>();
            Assert.NotNull(dlg);
            Assert.EndsWith(" 250", dlg.tabLabels[0].text);
            Assert.EndsWith(" 3", dlg.tabLabels[2].text);
            Assert.EndsWith(" 12", dlg.tabLabels[4].text);
            // The rewards tab: 250 points of the stage's 100/300/600 targets, and the three rewards by target.
            Assert.True(dlg.tab1.activeSelf);
            Assert.Equal((1 + 150f / 200) / 3, dlg.stepReward.progressSlider.value, 3);
            Assert.Equal(new[] { "100 X1", "300 X2", "600 X3" }, new[] { dlg.stepReward.stepReward1, dlg.stepReward.stepReward2, dlg.stepReward.stepReward3 }
                .Select(r => ((IconData)r.data).contents[1] + " " + ((IconData)r.data).contents[2]).ToArray());

            // The stage ranking's tab shows its view; its history is asked of the server, its rows listed under their stage.
            Assert.True(game.Click(EngineLoop.PathOf(dlg.transform.Find("Tab_1").gameObject)));
            Assert.True(dlg.tab2.activeSelf);
            Assert.False(dlg.tab1.activeSelf);
            Assert.NotNull(game.RunUntilReceived("activity:getStepRank", () => Assert.True(game.Click(EngineLoop.PathOf(dlg.transform.Find("tab2/OnViewRankHistoryBtClick").gameObject)))));
            game.RunFrames(5);
            TimeLimitActivityRankPopup popup = Object.FindObjectOfType<TimeLimitActivityRankPopup>();
            Assert.NotNull(popup);
            // The container and row templates stay hidden: no blank row shows beside the ranks.
            Assert.False(popup.containerPrefab.gameObject.activeSelf);
            Assert.Equal(new[] { "1 [ASH] Lord Ash", "2 Player10001" }, popup.grid.GetComponentsInChildren<TimeLimitActivityRankItem>()
                .Select(r => r.rank.text + " " + r.name.text).ToArray());
            Assert.True(game.Click(EngineLoop.PathOf(popup.gameObject) + "/OnCloseHandler"));
            game.RunFrames(2);
            Assert.Null(Object.FindObjectOfType<TimeLimitActivityRankPopup>());
            // The stage's all rewards: the first rank's five 1,000 food.
            Assert.True(game.Click(EngineLoop.PathOf(dlg.stageRank.gameObject) + "/OnViewAllRewardBtnClick"));
            TimeLimitAllRewardPopup all = Object.FindObjectOfType<TimeLimitAllRewardPopup>();
            Assert.Equal("X5", ((IconData)Assert.Single(all.table.GetComponentsInChildren<Icon>(), i => i.name.StartsWith("template1")).data).contents[1]);
            Assert.True(game.Click(EngineLoop.PathOf(all.gameObject) + "/OnCloseBtnClick"));
            // The overall ranking's strongest history asks for the overall ranks.
            Assert.True(game.Click(EngineLoop.PathOf(dlg.transform.Find("Tab_2").gameObject)));
            Assert.NotNull(game.RunUntilReceived("activity:getTotalRank", () => Assert.True(game.Click(EngineLoop.PathOf(dlg.totalRank.gameObject) + "/OnStrongestHistoryBtnClick"))));
            // The views' templates stay hidden.
            Assert.DoesNotContain(new[] { dlg.stepRequire.requireRender, dlg.stageRank.template1, dlg.stageRank.template2, dlg.totalRank.template1, dlg.totalRank.template2 }, i => i.gameObject.activeSelf);
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void AnAchievementDoneIsClaimedAndItsRowMovesOnToTheGroupsNextStar()
    {
        try
        {
            // The profile's achievements button; the player's farmer achievement (two farms) is complete: its row offers the claim.
            AccountTests.OpenProfile(game);
            Assert.True(game.Click("/UIManager/ui2DCamera/PlayerProfileDlg(Clone)/buttonContainer/achievementBt"));
            AchievementDlg dlg = null;
            Assert.True(game.RunUntil(() => (dlg = Object.FindObjectOfType<AchievementDlg>()) != null, 300));
            game.RunFrames(2);
            AchievementItemRenderer row = Assert.Single(dlg.container.GetComponentsInChildren<AchievementItemRenderer>(), r => r.AchievementId != 0);
            Assert.Equal(107201, row.AchievementId);
            Assert.Equal("2/2", row.progressContent.text);
            Assert.True(row.claim.gameObject.activeSelf);
            Assert.Equal(0, row.stars.stars.Count(star => star.activeSelf));

            Assert.Equal("107201", PrefabParts.Click(game, row.claim.gameObject, "Achievement:collectReward")["achievement_id"].ToString());
            game.RunFrames(3);
            // The reply gives the group's next achievement (four farms): the same row shows it, under way.
            Assert.Null(DB.DBManager.inst.DB_Achievements.Get(107201));
            Assert.Equal(107202, row.AchievementId);
            Assert.Equal("2/4", row.progressContent.text);
            Assert.False(row.claim.gameObject.activeSelf);
            Assert.Equal(1, row.stars.stars.Count(star => star.activeSelf));
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void TheCasinoWheelsFreeSpinStopsOnTheChestTheServerDrewWhoseFirstCardIsFree()
    {
        string variant = game.Server.StateVariant;
        try
        {
            // The tavern's fortune teller: no chest pending (casino:getChest), the wheel opens.
            game.TapCircle(Map + "tavern", "icon_casino");
            CasinoDlg dlg = null;
            Assert.True(game.RunUntil(() => (dlg = Object.FindObjectOfType<CasinoDlg>()) != null, 300));
            game.RunFrames(2);
            // No spin yet today: the spin is free, and the wheel shows its eight slots.
            Assert.Equal(8, dlg.itemTextures.Length);
            Assert.Equal(Color.white, dlg.spinCostLabel.color);

            Assert.NotNull(PrefabParts.Click(game, dlg.spinButton.gameObject, "casino:play"));
            Assert.False(dlg.spinButton.enabled);
            // The server drew slot 3, a chest: the wheel rests there, 2 slots of 45 degrees on, and the card pick
            // opens on the chest now pending.
            CasinoPickCardDlg pick = null;
            Assert.True(game.RunUntil(() => (pick = Object.FindObjectOfType<CasinoPickCardDlg>()) != null, 600));
            Assert.Equal(90f, dlg.turntable.transform.localEulerAngles.z, 1);
            game.RunFrames(5);
            // The first card is free: a tap on the third flips it (casino:openCell), the next costs a rune stone.
            Assert.Equal("3", PrefabParts.Click(game, pick.cardItemInfo[2].sprite.gameObject, "casino:openCell")["cellIndex"].ToString());
            Assert.False(pick.cardItemInfo[2].sprite.GetComponent<UIButton>().enabled);
            Assert.Equal("1", pick.cardItemInfo[5].label.text);
            // None held: the get-more popup offers the casino store's cards, which sell the rune stone.
            PrefabParts.Click(game, pick.cardItemInfo[5].sprite.gameObject, null);
            Assert.True(game.Click(EngineLoop.PathOf(Object.FindObjectOfType<CasinoGetMorePopup>().gameObject) + "/OnGetMoreBtnPressed"));
            game.RunFrames(3);
            CasinoPropsItemRenderer good = Assert.Single(Object.FindObjectOfType<CasinoStoreDlg>().grid.GetComponentsInChildren<CasinoPropsItemRenderer>());
            Assert.Equal("Rune Stone", good.item.labels[0].text);
            Assert.True(game.Click(EngineLoop.PathOf(Object.FindObjectOfType<CasinoStoreDlg>().gameObject) + "/BT_Back"));
            // The chest given up (casino:closeChest), the wheel again: its next spin costs talus, none held, offered.
            Assert.True(game.Click(EngineLoop.PathOf(pick.giveupButton.gameObject)));
            Assert.NotNull(game.RunUntilReceived("casino:closeChest", () => Assert.True(game.Click("/UIManager/ui2DCamera/ConfirmationPopup(Clone)/okayBtn"))));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<CasinoGetMorePopup>() != null, 60));
        }
        finally
        {
            game.Server.StateVariant = variant;
            BackToCity();
        }
    }

    [Fact]
    public void TheAnniversaryListsItsPackageSectionWhichShowsTheFreePropsTheTopUpsEarned()
    {
        try
        {
            // The login's state opens the anniversary: its HUD entry shows, and opens its packages.
            Assert.NotNull(game.RunUntilReceived("anniversary:getPackageInfo", () => Assert.True(game.Click("/UIManager/ui2DCamera/PublicHUD(Clone)/entries/AnniversaryIapHUD/rootNode"))));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<AnniversaryIapMainDlg>() != null, 60));
            // Its one catalog, named by its price, lists its package, five left; its trade for tokens (none held)
            // offers the cash buy, and its detail lists its two rewards.
            const string iap = "/UIManager/ui2DCamera/AnniversaryIapMainDlg(Clone)/", package = iap + "_iapPackageTable/_iapPackageItemPrefab(Clone)/";
            Assert.Equal("$4.99", game.Find(iap + "_catalogTable/_catalogItemPrefab(Clone)/_labelSelected").GetComponent<UILabel>().text);
            Assert.Equal("Anniversary Chest", game.Find(package + "_labelIapPackageName").GetComponent<UILabel>().text);
            Assert.EndsWith("5", game.Find(package + "_labelIapPackageRemained").GetComponent<UILabel>().text);
            Assert.True(game.Click(package + "OnPropsBuyClicked"));
            Assert.True(game.Click(EngineLoop.PathOf(Object.FindObjectOfType<CommonConfirmPopup>().gameObject) + "/OnCloseButtonClicked"));
            Assert.True(game.Click(package + "OnDetailCashBuyClicked"));
            Assert.Equal(2, Object.FindObjectOfType<AnniversaryIapPopup>().m_Grid.GetComponentsInChildren<IAPStoreContentRenderer>().Length);
            Assert.True(game.Click("/UIManager/ui2DCamera/AnniversaryIapBuyPopup(Clone)/OnClosePressed"));
            // Its free props: the claim takes those the top-ups earned, and the top-up button shows in its place.
            const string props = "/UIManager/ui2DCamera/AnniversaryIapPropsPopup(Clone)/";
            Assert.True(game.Click("/UIManager/ui2DCamera/AnniversaryIapMainDlg(Clone)/OnMorePropsClicked"));
            Assert.True(game.RunUntil(() => game.Find(props + "topupClaimButton") != null, 60));
            Assert.NotNull(game.RunUntilReceived("anniversary:claim", () => Assert.True(game.Click(props + "topupClaimButton"))));
            Assert.True(game.RunUntil(() => game.Find(props + "topupButton") != null, 60));
            Assert.Equal(new[] { "Gold topped up: 2,500", "Draws taken: 250", "Draws remaining: 0" },
                new[] { "totalTopupGoldAmount", "collectedItemCount", "remainedItemCount" }.Select(l => game.Find(props + l).GetComponent<UILabel>().text).ToArray());
            Assert.True(game.Click(props + "OnCloseBtnPressed"));
            Assert.True(game.Click("/UIManager/ui2DCamera/AnniversaryIapMainDlg(Clone)/BT_Close"));
            game.RunFrames(2);
            // Its tournament entry opens the anniversary on the tournament: in the anniversary's time (its game
            // configs) the package, tournament and community sections are listed, the package view hidden.
            const string freeProps = "/UIManager/ui2DCamera/AnniversaryMainDlg(Clone)/_iapView/_objHasFreeProps";
            Assert.True(game.Click("/UIManager/ui2DCamera/PublicHUD(Clone)/entries/AnniversaryTournamentHUD/rootNode"));
            AnniversaryMainDlg dlg = null;
            Assert.True(game.RunUntil(() => (dlg = Object.FindObjectOfType<AnniversaryMainDlg>()) != null, 60));
            game.RunFrames(2);
            AnniversaryCatalog[] sections = dlg.transform.Find("_catalogTable").GetComponentsInChildren<AnniversaryCatalog>();
            Assert.Equal(new[] { AnniversaryCatalog.CatalogType.IAP_PACKAGE, AnniversaryCatalog.CatalogType.TOURNAMENT, AnniversaryCatalog.CatalogType.COMMUNITY_EVENT },
                sections.Select(c => c.CurrentCatalogType).ToArray());
            Assert.Null(game.Find(freeProps));
            // The section tab's template stays hidden beside its copies.
            Assert.False(dlg.transform.Find("_catalogItemPrefab").gameObject.activeSelf);

            // The package tab asks for the packages and shows them on the server's answer: 2,500 gold topped up,
            // 4 props taken, more to take; the tournament tab hides them again.
            Assert.NotNull(game.RunUntilReceived("anniversary:getPackageInfo", () => Assert.True(game.Click(EngineLoop.PathOf(sections[0].gameObject)))));
            Assert.True(game.RunUntil(() => game.Find(freeProps) != null, 300));
            Assert.True(game.Click(EngineLoop.PathOf(sections[1].gameObject)));
            Assert.Null(game.Find(freeProps));
            Assert.Equal(2500, AnniversaryIapPayload.Instance.AnnvIapData.PayGoldNum);
            // The community section lists its three prizes.
            Assert.True(game.Click(EngineLoop.PathOf(sections[2].gameObject)));
            CommunityEventsController community = Object.FindObjectOfType<CommunityEventsController>();
            Assert.Equal(new[] { "5", "10", "1" }, community.awardRenderers.Select(r => r.itemCount.text).ToArray());
            // A prize held shows its item's tip till let go; tapped, till the next tap (the tournament's tab).
            string prizes = EngineLoop.PathOf(community.gameObject) + "/awardRenderers";
            Assert.True(game.Press(prizes + "1"));
            game.RunFrames(40);
            Assert.Equal("1,000 Wood", Object.FindObjectOfType<ItemTipPopup>().normalInfo.itemName.text);
            Assert.True(game.Release());
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<ItemTipPopup>() == null, 5));
            Assert.True(game.Click(prizes + "2"));
            game.RunFrames(2);
            Assert.Equal("Small Chest", Object.FindObjectOfType<ItemTipPopup>().normalInfo.itemName.text);
            Assert.True(game.Click(EngineLoop.PathOf(sections[1].gameObject)));
            Assert.Null(Object.FindObjectOfType<ItemTipPopup>());
            // The tournament's worship leaderboard (anniversary:getLeaderboard): its leader, and the player second.
            Assert.Equal("worship", game.RunUntilReceived("anniversary:getLeaderboard", () =>
                Assert.True(game.Click("/UIManager/ui2DCamera/AnniversaryMainDlg(Clone)/_kingArena/OnShowWorkshipLeaderBorad")))["name"].ToString());
            game.RunFrames(2);
            Assert.Equal("2", UI.UIManager.inst.GetDlg<LeaderBoardDetailDlg>("LeaderBoard/WorldLeaderBoardDetailDlg").myRank.text);
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void TheAnniversaryTournamentsHolderIsPraisedAndChallengedForHisTitle()
    {
        try
        {
            const string U = "/UIManager/ui2DCamera/", arena = U + "AnniversaryMainDlg(Clone)/_kingArena/";
            Assert.True(game.Click(U + "PublicHUD(Clone)/entries/AnniversaryTournamentHUD/rootNode"));
            Assert.True(game.RunUntil(() => game.Find(U + "AnniversaryMainDlg(Clone)/_catalogTable/_catalogItemPrefab(Clone)[1]") != null, 60));
            Assert.NotNull(game.RunUntilReceived("anniversary:getKingsConflictList", () => Assert.True(game.Click(U + "AnniversaryMainDlg(Clone)/_catalogTable/_catalogItemPrefab(Clone)[1]"))));
            game.RunFrames(2);
            // Its three titles: Strong104002 holds the first, mysterious troops the others.
            AnniversaryKingItem[] kings = Object.FindObjectOfType<AnniversaryKingArena>().kings;
            Assert.Equal(new[] { "Champion Strong104002.K1", "Knight Mysterious Troops", "Squire Mysterious Troops" }, kings.Select(k => k.title.text + " " + k.userName.text).ToArray());
            // Each title's reward is listed.
            Assert.True(game.Click(U + "AnniversaryMainDlg(Clone)/Root/Top/Btn_reward"));
            Assert.Equal(3, Object.FindObjectOfType<AnniversaryRewardPopup>().rewards.Count(r => r.grid.GetComponentsInChildren<Icon>().Length == 1));
            Assert.True(game.Click(U + "AnniversaryKingRewardPopup(Clone)/OnCloseHandler"));
            // The holder praised once a day (anniversary:worshipKing): his praise button goes.
            Assert.Equal("1", game.RunUntilReceived("anniversary:worshipKing", () => Assert.True(game.Click(arena + "kings0/worshipBt")))["slot"].ToString());
            Assert.True(game.RunUntil(() => !kings[0].worshipBt.activeSelf, 60));
            // His challenge shows his troops, then the march's dialog sends the player's (anniversary:challengeKing); the
            // battle is shown, then its result: lost.
            Assert.True(game.Click(arena + "kings0/challengeBt"));
            Assert.Equal("100", Object.FindObjectOfType<AnniversaryKingDetailPopup>().troopCount.text);
            Assert.True(game.Click(U + "AnniversaryKingDetailPopup(Clone)/challengeBt"));
            Assert.True(game.RunUntil(() => game.Find(U + "AnniversarySendMarchDlg(Clone)/hasSlot/sendBt1") != null, 60));
            // The look with presets unlocked (none set) shows alone, its one send button, no presets' bar, the part saying none.
            var march = Object.FindObjectOfType<AnniversarySendMarchDlg>();
            Assert.Equal(new[] { false, true, false, true, false }, new[] { march.normal, march.hasSlot, march.marchBar.gameObject, march.emptyMarchData, march.sendBt.gameObject }.Select(g => g.activeInHierarchy).ToArray());
            // Its dragon shows no labels of a dragon's owner (another's march).
            Assert.All(new[] { "dragonOwnerName", "dragonOwnerLevel", "dragonOwnerTroopsCount" },
                name => Assert.Null(Object.FindObjectOfType<AnniversarySendMarchDlg>().transform.Find("dragonSlider/inCityContainer/dragonInfo/" + name)));
            var challenge = game.RunUntilReceived("anniversary:challengeKing", () => Assert.True(game.Click(U + "AnniversarySendMarchDlg(Clone)/hasSlot/sendBt1")));
            Assert.Equal("104002", challenge["kuid"].ToString());
            AnniversaryBattleResultPopup result = null;
            Assert.True(game.RunUntil(() => (result = Object.FindObjectOfType<AnniversaryBattleResultPopup>()) != null, 1200));
            Assert.Equal("event_1_year_tournament_defeat_announcement", result.announcement.text);
            Assert.True(game.Click(U + "BattleResultPopup(Clone)/OnCloseBtnClicked"));
            // The tournament's history (anniversary:getChallengeHistory) lists its one line.
            Assert.NotNull(game.RunUntilReceived("anniversary:getChallengeHistory", () => Assert.True(game.Click(U + "AnniversaryMainDlg(Clone)/Root/Top/Btn_histroy"))));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<AllianceMagicHistoryPopup>().container.GetComponentsInChildren<AllianceMagicHistoryItem>().Length == 1, 60));
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void AtTheAuctionTheLotsAreListedAndABidAboveTheLeadTakesIt()
    {
        try
        {
            // The black market's auction button: the lots asked for, the hall opened on the reply.
            Assert.Equal("0", game.RunUntilReceived("auction:getAuction", () => game.TapCircle(Map + "black_market", "icon_auction_house"))["type"].ToString());
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<AuctionHallDlg>() != null, 300));
            game.RunFrames(2);
            AuctionItemRenderer lot = Assert.Single(Object.FindObjectOfType<AuctionHallDlg>().table.GetComponentsInChildren<AuctionItemRenderer>());
            Assert.Equal("1,000", lot.curPriceText.text);
            Assert.Equal("x5", lot.curItemCount.text);
            // The gold of lost bids (200) drawn back: auction:returnGold, none left to draw.
            AuctionHallDlg hall = Object.FindObjectOfType<AuctionHallDlg>();
            // The lot's template stays hidden; no lot's detail shows till one is picked, then the props' alone.
            GameObject[] details = { hall.itemAuctionPrefab, hall.noItemDetailObj, hall.auctionItemDetailObj, hall.auctionEquipmentDetailObj, hall.auctionEquipmentScrollDetailObj, hall.auctionArtifactDetailObj };
            Assert.Equal(new[] { false, true, false, false, false, false }, details.Select(g => g.activeInHierarchy).ToArray());
            Assert.True(game.Click(EngineLoop.PathOf(lot.curItemTexture.gameObject)));
            Assert.Equal(new[] { false, false, true, false, false, false }, details.Select(g => g.activeInHierarchy).ToArray());
            Assert.Equal("200", hall.returnGoldAmount.text);
            game.RunUntilReceived("auction:returnGold", () => Assert.True(game.Click(EngineLoop.PathOf(hall.returnGoldButton.gameObject))));
            Assert.True(game.RunUntil(() => hall.returnGoldAmount.text == "0", 60));

            // The input holds the lead plus the least raise (1,050); a tap on it selects it, so what the player types
            // replaces it. 500, below the least bid: refused, nothing asked.
            Assert.Equal("1050", lot.curBiddingInput.value);
            string input = EngineLoop.PathOf(lot.curBiddingInput.gameObject);
            Assert.Null(EngineLoop.Execute("type " + input + " 500", System.IO.TextWriter.Null));
            Assert.Equal("500", lot.curBiddingInput.value);
            Assert.True(game.Click(EngineLoop.PathOf(lot.curBiddingButton.gameObject)));
            game.RunFrames(2);
            Assert.Null(Object.FindObjectOfType<ChooseConfirmationBox>());
            // 1,100, above it: the player confirms it.
            Assert.Null(EngineLoop.Execute("type " + input + " 1100", System.IO.TextWriter.Null));
            Assert.True(game.Click(EngineLoop.PathOf(lot.curBiddingButton.gameObject)));
            game.RunFrames(2);
            ChooseConfirmationBox confirm = Object.FindObjectOfType<ChooseConfirmationBox>();
            var bid = game.RunUntilReceived("auction:bid", () => Assert.True(game.Click(EngineLoop.PathOf(confirm.yesButton.gameObject))));
            Assert.Equal("107401", bid["auction_id"].ToString());
            Assert.Equal("1100", bid["price"].ToString());
            // The reply makes the player the leader at 1,100.
            Assert.True(game.RunUntil(() => lot.curPriceText.text.StartsWith("1,100"), 300));
            Assert.True(AuctionHelper.Instance.GetAuctionItemInfoList(AuctionHelper.AuctionType.PUBLIC_AUCTION)[0].isYourBiddingPrice);
            // The day's record: its sold lot's tap shows that item's part alone (a prop's), the other kinds' fields and
            // the benefits' row templates hidden.
            game.RunUntilReceived("auction:getTodayAuction", () => Assert.True(game.Click(EngineLoop.PathOf(hall.gameObject) + "/OnAuctionDailyRecordPressed")));
            AuctionHallRecordPopup record = null;
            Assert.True(game.RunUntil(() => (record = Object.FindObjectOfType<AuctionHallRecordPopup>()) != null && record.table.transform.childCount > 0, 60));
            Assert.True(game.Click(EngineLoop.PathOf(record.gameObject) + "/table/itemPrefab(Clone)"));
            AuctionHallRecordInfoPopup info = Object.FindObjectOfType<AuctionHallRecordInfoPopup>();
            Assert.Equal(new[] { true, true, false, false, false, false, false, false, false },
                new Component[] { info.auctionItemName, info.auctionItemDesc, info.equipComponent, info.benefitContent.template, info.equipScrollComponent,
                    info.equipScrollItemRenderer, info.artifactName, info.artifactDesc, info.artifactBenefitContent.template }.Select(c => c.gameObject.activeInHierarchy).ToArray());
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void TheJackpotPlaysOnceForGoldAndItsReelsRoll()
    {
        try
        {
            // The tavern's crystal ball: the jackpot asked for (jackpot:getJackpotInfo), then opened.
            game.TapCircle(Map + "tavern", "icon_jackpot");
            JackpotDlg dlg = null;
            Assert.True(game.RunUntil(() => (dlg = Object.FindObjectOfType<JackpotDlg>()) != null, 300));
            game.RunFrames(1);
            Assert.Equal("10", dlg.costGoldCount.text);
            Assert.False(dlg.itemPrefab.activeSelf);
            Assert.True(dlg.coinsBetButton.isEnabled);
            var bet = PrefabParts.Click(game, dlg.coinsBetButton.gameObject, "jackpot:gamble");
            Assert.Equal("gold", bet["gamble_type"].ToString());
            // The reels roll to the server's draw; the bets wait meanwhile.
            game.RunFrames(5);
            Assert.False(dlg.coinsBetButton.isEnabled);
            // The draw's lucky win: the reward popup's collect closes it.
            JackpotRewardPopup reward = null;
            Assert.True(game.RunUntil(() => (reward = Object.FindObjectOfType<JackpotRewardPopup>()) != null, 900));
            // The win's frame shows its extra item, the miss's frame hidden.
            Assert.Equal(new[] { true, false }, new[] { "_objWinRewardFrame/extraItem/_itemNameExtra", "_objNoRewardFrame/_labelNoWinTitle" }
                .Select(part => reward.transform.Find(part).gameObject.activeInHierarchy).ToArray());
            PrefabParts.Click(game, reward.transform.Find("_buttonCollect").gameObject, null);
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<JackpotRewardPopup>() == null, 60));
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void TheTradingHallListsItsGoodsAndAPurchaseBuysAPricesStock()
    {
        try
        {
            // The black market's trading hall button (the login's exchange switch on).
            game.TapCircle(Map + "black_market", "icon_trading_hall");
            TradingHallDlg dlg = null;
            Assert.True(game.RunUntil(() => (dlg = Object.FindObjectOfType<TradingHallDlg>()) != null, 300));
            game.RunFrames(2);
            TradingHallCatalog catalog = Assert.Single(dlg.transform.Find("_leftTabContent/_catalogTable").GetComponentsInChildren<TradingHallCatalog>(), c => c.CatalogLevel == 1);
            // The rows' templates stay hidden, and so do a good's offers till one is picked.
            Assert.All(new[] { "_catalogItemPrefab", "_buyItemPrefab", "_leftTabContent/_pickedGoodContent" }, part => Assert.False(dlg.transform.Find(part).gameObject.activeSelf));
            Assert.Equal(ConfigManager.inst.DB_ExchangeHallSort1.Get("exchange_sort_resources").internalId, catalog.CatalogId);
            // The catalog's goods on sale (exchange:getList), in the rows' order: the food's 5 at 100 and 3 at 110, the wood's 4 at 120.
            TradingHallBuySlot[] rows = dlg.transform.Find("_leftTabContent/_buyGoodsContent/_buyTable").GetComponentsInChildren<TradingHallBuySlot>();
            Assert.Equal(new[] { "23401 8", "23402 4" }, rows.Select(r => r.CurBuyGoodData.ExchangeId + " " + r.CurBuyGoodData.ItemTotalCount).ToArray());

            // A row tapped lists the good's prices, cheapest first; the first price's buy button opens its purchase.
            Assert.NotNull(game.RunUntilReceived("exchange:getList", () => Assert.True(game.Click(EngineLoop.PathOf(rows[0].gameObject)))));
            game.RunFrames(2);
            // The goods list gives its place to them.
            Assert.False(dlg.transform.Find("_leftTabContent/_buyGoodsContent").gameObject.activeSelf);
            Transform offers = dlg.transform.Find("_leftTabContent/_pickedGoodContent/_buyGoodView/_buyTable");
            TradingHallBuyGoodSlot[] prices = offers.GetComponentsInChildren<TradingHallBuyGoodSlot>();
            Assert.Equal(new[] { "100", "110" }, prices.Select(p => p.transform.Find("_labelItemUnitPrice").GetComponent<UILabel>().text).ToArray());
            // The good's icon, tapped, shows its item's tip; so does the purchase's, in its place.
            Assert.True(game.Click(EngineLoop.PathOf(dlg.gameObject) + "/_leftTabContent/_pickedGoodContent/_buyGoodView/_itemIconRenderer"));
            game.RunFrames(2);
            var tip = Object.FindObjectOfType<ItemTipPopup>();
            Assert.Equal("1,000 Food", tip.normalInfo.itemName.text);
            Assert.True(game.Click(EngineLoop.PathOf(prices[0].transform.Find("buyButton").gameObject)));
            game.RunFrames(2);
            TradingHallBuyPopup popup = Object.FindObjectOfType<TradingHallBuyPopup>();
            string path = EngineLoop.PathOf(popup.gameObject) + "/";
            Assert.True(game.Click(path + "_itemIconRenderer"));
            game.RunFrames(2);
            Assert.True(tip == null && Object.FindObjectOfType<ItemTipPopup>().normalInfo.itemName.text == "1,000 Food");
            // The count (from all 5 at that price) follows the slider dragged back and the plus, and the total the count.
            Assert.Null(EngineLoop.Execute("drag " + path + "_buyProgressBar -60 0", System.IO.TextWriter.Null));
            Assert.True(game.Click(path + "OnSliderPlusBtnDown"));
            Assert.Equal("3 300", popup.transform.Find("_buyInput/label").GetComponent<UILabel>().text + " " + popup.transform.Find("_labelTotalPrice").GetComponent<UILabel>().text);
            var buy = game.RunUntilReceived("exchange:buy", () => Assert.True(game.Click(path + "_buyButton")));
            Assert.Equal("23401 100 3", buy["exchange_id"] + " " + buy["price"] + " " + buy["amount"]);
            // The reply sells the price at 100 out: the popup closes and the good lists 110 alone.
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<TradingHallBuyPopup>() == null, 300));
            game.RunFrames(2);
            Assert.Equal(new[] { "110" }, offers.GetComponentsInChildren<TradingHallBuyGoodSlot>().Select(p => p.transform.Find("_labelItemUnitPrice").GetComponent<UILabel>().text).ToArray());
            // The catalog's second level row (the food), tapped, lists its goods by both levels and opens its third level row.
            TradingHallCatalog food = catalog.GetComponentsInChildren<TradingHallCatalog>().Single(c => c.CatalogLevel == 2);
            var list = PrefabParts.Click(game, food.gameObject, "exchange:getList");
            Assert.Equal(catalog.CatalogId + " " + food.CatalogId, list["sort_1"] + " " + list["sort_2"]);
            Assert.Contains(food.GetComponentsInChildren<TradingHallCatalog>(), c => c.CatalogLevel == 3);
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void TheTradingHallsSellTabShelvesAGoodTheBagHoldsAndTakesItBack()
    {
        try
        {
            game.TapCircle(Map + "black_market", "icon_trading_hall");
            TradingHallDlg dlg = null;
            Assert.True(game.RunUntil(() => (dlg = Object.FindObjectOfType<TradingHallDlg>()) != null, 300));
            string hall = EngineLoop.PathOf(dlg.gameObject) + "/";
            Assert.True(game.Click(hall + "_tabCategories1"));
            game.RunFrames(5);
            // The buy side goes with its tab.
            Assert.False(dlg.transform.Find("_leftTabContent").gameObject.activeSelf);
            // The hall's goods the bag holds are offered; the first one's sale: 150 a piece, 3 (the total 450).
            PrefabParts.Click(game, game.Find(hall + "_rightTabContent/shelfGoods/_shelfGrid/_shelfItemPrefab(Clone)"), null);
            string sale = EngineLoop.PathOf(Object.FindObjectOfType<TradingHallSellPopup>().gameObject) + "/";
            Assert.Null(EngineLoop.Execute("type " + sale + "_priceInput 150", System.IO.TextWriter.Null));
            Assert.Null(EngineLoop.Execute("type " + sale + "_amountInput 3", System.IO.TextWriter.Null));
            Assert.Equal("450", game.Find(sale + "_labelTotalPrice").GetComponent<UILabel>().text);
            var sold = game.RunUntilReceived("exchange:sell", () => Assert.True(game.Click(sale + "OnSellBtnPressed")));
            Assert.Equal("150 3", sold["price"] + " " + sold["amount"]);
            // The reply lists it; its take-back (exchange:retrieveGoods) clears the list.
            TradingHallSellGoodSlot listing = null;
            Assert.True(game.RunUntil(() => (listing = dlg.GetComponentInChildren<TradingHallSellGoodSlot>()) != null, 60));
            PrefabParts.Click(game, listing._buttonValidRetrieve.gameObject, "exchange:retrieveGoods");
            Assert.True(game.RunUntil(() => dlg.GetComponentInChildren<TradingHallSellGoodSlot>() == null, 60));
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void DailyActivesListTheDaysTasks()
    {
        try
        {
            // The tavern's daily rewards: the day's quests refreshed (Quest:refreshDailyQuest), then listed.
            game.TapCircle(Map + "tavern", "icon_dally_rewards");
            DailyActivesDlg dlg = null;
            Assert.True(game.RunUntil(() => (dlg = Object.FindObjectOfType<DailyActivesDlg>()) != null, 300));
            game.RunFrames(3);
            Assert.Equal(ConfigManager.inst.DB_DailyActivies.GetTotalActivyInfos().Count, dlg.grid.GetComponentsInChildren<DailyActivyItem>().Length);
            // At the day's end (its countdown at its last second) the tasks load again and are listed once, as are the chests.
            int chests = dlg.progressBarContainer.GetComponentsInChildren<DailyActivyChest>().Length;
            typeof(DailyActivesDlg).GetField("remainTimeValue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(dlg, 1);
            Assert.NotNull(game.RunUntilReceived("activity:getIntegralActivityState", () => { }));
            game.RunFrames(30);
            Assert.Equal(ConfigManager.inst.DB_DailyActivies.GetTotalActivyInfos().Count, dlg.grid.GetComponentsInChildren<DailyActivyItem>().Length);
            Assert.Equal(chests, dlg.progressBarContainer.GetComponentsInChildren<DailyActivyChest>().Length);
            Assert.Equal("0", dlg.currentPoint.text);
            // The points' label and border templates stay hidden beside their copies.
            Assert.False(dlg.pointLabelPrefab.gameObject.activeSelf || dlg.borderPrefab.gameObject.activeSelf);
            // The first chest lists its rewards; its item's row, tapped, shows the item's tip, which the next tap closes.
            Assert.True(game.Click(EngineLoop.PathOf(dlg.gameObject) + "/progressBarContainer/chestPrefab(Clone)"));
            var chest = Object.FindObjectOfType<DailyActiveRewardListPopup>();
            Assert.True(game.Click(EngineLoop.PathOf(chest.table.GetComponentsInChildren<DailyActivyRewardItem>().Single(i => i.itemIcon.gameObject.activeSelf).gameObject)));
            game.RunFrames(2);
            Assert.Equal("1,000 Food", Object.FindObjectOfType<ItemTipPopup>().normalInfo.itemName.text);
            Assert.True(game.Click(EngineLoop.PathOf(chest.gameObject) + "/OnCloseHandler"));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<ItemTipPopup>() == null, 5));
            // The gather task's row opens its detail (0 of its 25 points); its goto closes the tasks and marks the kingdom button.
            PrefabParts.Click(game, dlg.grid.GetComponentsInChildren<DailyActivyItem>()[0].gameObject, null);
            DailyActiveDetailPopup detail = Object.FindObjectOfType<DailyActiveDetailPopup>();
            Assert.Equal("0/25", detail.normalLabel.text);
            PrefabParts.Click(game, detail.gotoBt.gameObject, null);
            Assert.Null(Object.FindObjectOfType<DailyActivesDlg>());
            Assert.NotNull(UI.UIManager.inst.publicHUD.mKingdomBtn.GetComponentInChildren<HintPrefab>());
        }
        finally
        {
            LinkerHub.Instance.DisposeHintAnyway();
            BackToCity();
        }
    }

    [Fact]
    public void TheSignInShowsTheWeekAndTodaysRewardIsCollected()
    {
        try
        {
            // The reception's tap.
            Assert.True(game.Click(Map + "reception"));
            SignPopup popup = null;
            Assert.True(game.RunUntil(() => (popup = Object.FindObjectOfType<SignPopup>()) != null, 300));
            game.RunFrames(2);
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, popup.m_Slots.Select(s => s.m_Day.text).ToArray());
            // Not signed in today: today's slot is the first, and it can be collected.
            Assert.True(popup.m_Slots[0].m_Today.activeSelf);
            Assert.True(popup.m_Collect.isEnabled);
            Assert.NotNull(PrefabParts.Click(game, popup.m_Collect.gameObject, "Player:signIn"));
            // The reply signs today in: the collect goes out, no second sign-in today.
            Assert.False(popup.m_Collect.isEnabled);
            Assert.False(popup.m_Slots[0].m_Today.activeSelf);
            // Day 7's tap lists its two rewards (its drop group's VIP points and five 1,000 food).
            PrefabParts.Click(game, popup.m_Slots[6].gameObject, null);
            SignRewardPopup day7 = Object.FindObjectOfType<SignRewardPopup>();
            Assert.Equal(new[] { "x 1", "x 5" }, day7.m_Grid.GetComponentsInChildren<SignRewardItemRenderer>().Select(r => r.m_ItemCount.text).ToArray());
            PrefabParts.Click(game, day7.transform.Find("OnClosePopupPressed").gameObject, null);
            PrefabParts.Click(game, popup.transform.Find("OnCloseButtonPressed").gameObject, null);
            Assert.Null(Object.FindObjectOfType<SignPopup>());
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void SevenDaysListTheFirstDaysGoodsAndQuests()
    {
        try
        {
            // The HUD's seven days entry.
            Assert.True(game.Click("/UIManager/ui2DCamera/PublicHUD(Clone)/entries/SevenDaysHUD/rootNode"));
            game.RunFrames(2);
            SevenDaysDlg dlg = Object.FindObjectOfType<SevenDaysDlg>();
            Assert.Equal(0, dlg.daysBar.SelectedIndex);
            // Day 1's goods show, their tab chosen, the quests hidden: two goods (the wood, one of five bought).
            Assert.True(dlg.stores.gameObject.activeSelf && !dlg.quests.gameObject.activeSelf);
            Assert.Equal(new[] { false, true, true, false }, dlg.contentBar.buttons.Select(b => b.activeSelf));
            Assert.Equal(2, dlg.stores.grid.GetComponentsInChildren<SevenDaysStoreItemRenderer>().Length);
            Assert.Equal(4, DB.DBManager.inst.DB_SevenDays.GetSaleItemDataRemain(1, 4005, 5));
            // Their prices (50 and 20 gold, at 0.5 and 0.8 of it), not their discounts.
            Assert.Equal(new[] { "20", "50" }, dlg.stores.grid.GetComponentsInChildren<SevenDaysStoreItemRenderer>().Select(r => r.normalPrice.text).OrderBy(t => t));
            // Day 1 is earned: its reward's claim (sevenDays:welfare) takes it, and goes.
            GameObject welfare = dlg.stores.rewards.rewardbt.gameObject;
            PrefabParts.Click(game, welfare, "sevenDays:welfare");
            game.RunFrames(2);
            Assert.False(welfare.activeSelf);
            // Its quests' tab: its two quests, the goods hidden; the goods' tab again.
            Assert.True(game.Click(EngineLoop.PathOf(dlg.contentBar.buttons[2])));
            Assert.False(dlg.stores.gameObject.activeSelf);
            Assert.Equal(2, dlg.quests.grid.GetComponentsInChildren<SevenDaysQuestRenderer>().Length);
            Assert.True(game.Click(EngineLoop.PathOf(dlg.contentBar.buttons[0])));
            Assert.True(dlg.stores.gameObject.activeSelf && !dlg.quests.gameObject.activeSelf);

            // Day 5's tab (the bar's ninth button, its unchosen look) and the quests' tab: its quest is done, and claimed.
            Assert.True(game.Click(EngineLoop.PathOf(dlg.daysBar.buttons[8])));
            Assert.True(game.Click(EngineLoop.PathOf(dlg.contentBar.buttons[2])));
            Assert.Equal(4, dlg.daysBar.SelectedIndex);
            SevenDaysQuestRenderer quest = dlg.quests.grid.GetComponentsInChildren<SevenDaysQuestRenderer>().Single();
            Assert.Equal("23651", PrefabParts.Click(game, quest.claimBt.gameObject, "sevenDays:collectReward")["quest_id"].ToString());
            // The reply marks it claimed: its claim goes.
            Assert.False(quest.claimBt.gameObject.activeSelf);
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void TheDiyLotteryOpensFromTheHudAndItsNinePicksAreSaved()
    {
        try
        {
            // The HUD's lottery entry asks for the lottery (casino:getDiyInfo); none drawn yet, the picking opens.
            Assert.NotNull(game.RunUntilReceived("casino:getDiyInfo", () =>
                Assert.True(game.Click("/UIManager/ui2DCamera/PublicHUD(Clone)/entries/LotteryDiyHUD/rootNode"))));
            LotteryDiyPickDlg dlg = null;
            Assert.True(game.RunUntil(() => (dlg = Object.FindObjectOfType<LotteryDiyPickDlg>()) != null, 300));
            game.RunFrames(2);
            // The first tier's six prizes to pick from.
            Assert.True(dlg.tabCategories[0].value);
            Assert.Equal(new[] { 4004, 4005, 4001, 4002, 4003, 4004 }, dlg.rightTable.GetComponentsInChildren<LotteryDiyItemRenderer>().Select(r => r.RewardData.itemId).ToArray());
            // The two row templates stay hidden beside their copies.
            Assert.False(dlg.leftItemPrefab.activeSelf || dlg.rightItemPrefab.activeSelf);

            // A confirm before the nine picks sends nothing: the pick hint flashes.
            int saves = game.Received("casino:saveLottery").Length;
            GameObject confirm = dlg.transform.Find("OnPickConfirmBtnPressed").gameObject;
            PrefabParts.Click(game, confirm, null);
            Assert.Equal(saves, game.Received("casino:saveLottery").Length);

            // Five of the first tier, then (the tier full, its tab moves on) four of the second.
            int[] picks = { 1, 2, 3, 6, 7, 4, 5, 9, 10 };
            foreach (int id in picks)
            {
                LotteryDiyItemRenderer prize = null;
                Assert.True(game.RunUntil(() => (prize = dlg.rightTable.GetComponentsInChildren<LotteryDiyItemRenderer>().FirstOrDefault(r => r.RewardData.id == id)) != null, 60));
                Assert.True(game.Click(EngineLoop.PathOf(prize.gameObject)));
                game.RunFrames(40);
            }
            Assert.True(dlg.tabCategories[1].value);
            PrefabParts.Click(game, confirm, null);
            var saved = game.RunUntilReceived("casino:saveLottery", () => Assert.True(game.Click(EngineLoop.PathOf(Object.FindObjectOfType<ChooseConfirmationBox>().yesButton.gameObject))));
            Assert.Equal(picks, saved["selected"].AsArray().Select(n => (int)n).ToArray());
            // The reply's nine cards, face down, on the play.
            LotteryDiyPlayDlg play = null;
            Assert.True(game.RunUntil(() => (play = Object.FindObjectOfType<LotteryDiyPlayDlg>()) != null, 300));
            game.RunFrames(2);
            LotteryDiyItemRendererEx[] cards = play.table.GetComponentsInChildren<LotteryDiyItemRendererEx>();
            Assert.Equal(9, cards.Length);
            Assert.False(play.itemPrefab.activeSelf);
            // One draw for one of the lottery's props held (a VIP point item): the first card turns up the food.
            Assert.Equal("1", PrefabParts.Click(game, cards[0].itemFrame.gameObject, "casino:open")["index"].ToString());
            game.RunFrames(5);
            Assert.True(LotteryDiyPayload.Instance.LotteryData.LotteryPrevItemDict[1].isOpen);
            // The second gives one prop back: its bonus show ends on the prop and its count.
            Assert.Equal("2", PrefabParts.Click(game, cards[1].itemFrame.gameObject, "casino:open")["index"].ToString());
            Assert.True(game.RunUntil(() => play.rewardPropsCountText.text == "1" && play.rewardPropsTexture.gameObject.activeInHierarchy, 300));
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void TheFestivalInTheEventsHubShowsItsRewards()
    {
        try
        {
            ActivityMainDlg hub = OpenEventsHub();
            Icon icon = hub.group.TotalIcons.First(i => ((IconData)i.data).Data is FestivalActivityUIData);
            Assert.True(game.Click(EngineLoop.PathOf(icon.gameObject)));
            game.RunFrames(3);
            // Its two rewards (1K food and wood) in two of its four slots.
            ActivityFestivalDlg dlg = Object.FindObjectOfType<ActivityFestivalDlg>();
            Assert.Equal(2, dlg.GetComponentsInChildren<ActivityFestivalItemSlot>().Length);
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void TheExchangeFestivalsShopTakesItsTokensForAGoodAndRefreshes()
    {
        try
        {
            ActivityMainDlg hub = OpenEventsHub();
            Icon icon = hub.group.TotalIcons.Last(i => ((IconData)i.data).Data is FestivalActivityUIData);
            Assert.True(game.Click(EngineLoop.PathOf(icon.gameObject)));
            // Its entrance's exchange opens its shop (activity:loadItems): three goods, the 20 tokens held.
            string shop = EngineLoop.PathOf(hub.festivalShop.gameObject);
            Assert.NotNull(game.RunUntilReceived("activity:loadItems", () => Assert.True(game.Click(EngineLoop.PathOf(hub.festivalEntrance.gameObject) + "/BT_Exchange"))));
            game.RunFrames(2);
            Assert.Equal(3, hub.festivalShop.GetComponentsInChildren<ActivityFestivalShopSlot>().Length);
            Assert.Equal("20", game.Find(shop + "/costValue").GetComponent<UILabel>().text);
            // A good's icon held shows its item's tip till let go (no tap follows); tapped, till the next tap.
            Assert.True(game.Press(shop + "/slotContainer/102/itemIcon"));
            game.RunFrames(40);
            Assert.Equal("Small Chest", Object.FindObjectOfType<ItemTipPopup>().normalInfo.itemName.text);
            Assert.True(game.Release());
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<ItemTipPopup>() == null, 5));
            Assert.True(game.Click(shop + "/slotContainer/101/itemIcon"));
            game.RunFrames(2);
            Assert.Equal("1,000 Wood", Object.FindObjectOfType<ItemTipPopup>().normalInfo.itemName.text);
            // The first good for its 5 tokens (activity:exchange), then the free refresh (activity:refresh): the next costs 5.
            Assert.Equal("1", game.RunUntilReceived("activity:exchange", () => Assert.True(game.Click(shop + "/slotContainer/100/BT_Buy")))["slot_id"].ToString());
            Assert.True(game.RunUntil(() => game.Find(shop + "/costValue").GetComponent<UILabel>().text == "15", 60));
            Assert.Null(Object.FindObjectOfType<ItemTipPopup>());
            Assert.NotNull(game.RunUntilReceived("activity:refresh", () => Assert.True(game.Click(shop + "/BT_FreeRefresh"))));
            Assert.True(game.RunUntil(() => game.Find(shop + "/BT_Refresh") != null, 60));
            Assert.Equal("5", game.Find(shop + "/LB_RefreshCost").GetComponent<UILabel>().text);
            // Back to the entrance, and back to the hub's events.
            Assert.True(game.Click(shop + "/BT_Back"));
            Assert.True(game.Click(EngineLoop.PathOf(hub.festivalEntrance.gameObject) + "/BT_Back"));
            Assert.True(hub.group.gameObject.activeSelf);
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void TheFestivalsVisitorStandsOnTheMapAndAMarchVisitsHim()
    {
        try
        {
            // On the map the visitor stands at 96,100, four tiles left of the city the map opens on.
            Assert.True(game.Click("/UIManager/ui2DCamera/PublicHUD(Clone)/mKingdomBtn"));
            Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && PVPSystem.Instance.IsReady
                && PVPMapData.MapData.GetTileAt(1, 96, 100)?.TileType == TileType.EventVisitNPC));
            UI.UIManager.inst.CloseAllPopup();
            game.RunFrames(2);
            Assert.Null(EngineLoop.Execute("tap 240 360", System.IO.TextWriter.Null));
            game.RunFrames(2);
            FestivalVisitDlg dlg = Object.FindObjectOfType<FestivalVisitDlg>();
            Assert.Equal(new[] { "Spring Peddler", "1,000 Food", "1,000 Ore" }, new[] { dlg.m_Name.text, dlg.m_RewardNames[0].text, dlg.m_RewardNames[1].text });
            // Its visit sends a march to him (PVP:startVisitNpc).
            var visit = game.RunUntilReceived("PVP:startVisitNpc", () => Assert.True(game.Click(EngineLoop.PathOf(dlg.gameObject) + "/OnVisitButtonClick")));
            Assert.Equal(new[] { "96", "100" }, new[] { visit["x"].ToString(), visit["y"].ToString() });
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_March.Get(103140)?.type == DB.MarchData.MarchType.visit_npc, 60));
        }
        finally
        {
            // The visit's march comes home, as the server pushes it.
            MapTests.Push(new System.Collections.Hashtable { { "delete", new System.Collections.Hashtable { { "march", new System.Collections.ArrayList { 103140 } } } } });
            game.BackToCity();
        }
    }

    [Fact]
    public void ThePersonalActivityInTheEventsHubShowsThePlayersRankAndItsRanking()
    {
        try
        {
            ActivityMainDlg hub = OpenEventsHub();
            Icon icon = Assert.Single(hub.group.TotalIcons, i => ((IconData)i.data).Data is PersonalActivityUIData);
            Assert.True(game.Click(EngineLoop.PathOf(icon.gameObject)));
            game.RunFrames(3);
            // The player's stage (stronghold 2) and rank (3) on the tabs; the ranking tab shows its view.
            PersonalActivityDetailDlg dlg = Object.FindObjectOfType<PersonalActivityDetailDlg>();
            Assert.EndsWith(" 2", dlg.tabLabels[0].text);
            Assert.EndsWith(" 3", dlg.tabLabels[2].text);
            Assert.True(dlg.detail.gameObject.activeSelf);
            Assert.False(dlg.stageRank.gameObject.activeSelf);
            Assert.True(game.Click(EngineLoop.PathOf(dlg.bar.buttons[2])));
            Assert.True(dlg.stageRank.gameObject.activeSelf);
            Assert.False(dlg.detail.gameObject.activeSelf);
            // Its first-place rewards listed, their templates hidden.
            Assert.Single(dlg.stageRank.grid.GetComponentsInChildren<Icon>(), i => i.name == "template1(Clone)");
            Assert.False(dlg.stageRank.template1.gameObject.activeSelf || dlg.stageRank.template2.gameObject.activeSelf);
            // Its ranking, asked of the server, lists the player third.
            Assert.NotNull(game.RunUntilReceived("activity:getSingleRank", () => Assert.True(game.Click(EngineLoop.PathOf(dlg.transform.Find("OnViewRanking").gameObject)))));
            game.RunFrames(5);
            Assert.Contains(Object.FindObjectOfType<TimeLimitActivityRankPopup>().grid.GetComponentsInChildren<TimeLimitActivityRankItem>(), r => r.rank.text == "3" && r.name.text == "Player10001");
            Assert.True(game.Click(EngineLoop.PathOf(Object.FindObjectOfType<TimeLimitActivityRankPopup>().transform.Find("OnCloseHandler").gameObject)));
            // Its overall rewards: the first rank's tier and its reward, and no blank template among them.
            Assert.True(game.Click(EngineLoop.PathOf(dlg.transform.Find("OnViewTotalRewards").gameObject)));
            game.RunFrames(3);
            TimeLimitAllRewardPopup rewards = Object.FindObjectOfType<TimeLimitAllRewardPopup>();
            Assert.Equal(new[] { "Rank 1", "1,000 Ore X5" }, rewards.GetComponentsInChildren<Icon>().Select(i => string.Join(" ", i.labels.Select(l => l.text))).ToArray());
            Assert.True(game.Click(EngineLoop.PathOf(rewards.transform.Find("OnCloseBtnClick").gameObject)));
            // Its how-to: a row for each of its two stages.
            Assert.True(game.Click(EngineLoop.PathOf(dlg.gameObject) + "/OnViewHowToGetPoints"));
            game.RunFrames(2);
            var howTo = Object.FindObjectOfType<AllianceActivityRequirementPopup>();
            Assert.Equal(2, howTo.grid.GetComponentsInChildren<AllianceRequirementItem>().Length);
            Assert.True(game.Click(EngineLoop.PathOf(howTo.gameObject) + "/OnCloaseHandler"));
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void TheFallenKnightInTheEventsHubOpensItsEntry()
    {
        try
        {
            ActivityMainDlg hub = OpenEventsHub();
            Icon icon = Assert.Single(hub.group.TotalIcons, i => ((IconData)i.data).Data is KnightActivityUIData);
            Assert.True(game.Click(EngineLoop.PathOf(icon.gameObject)));
            game.RunFrames(3);
            // The invasion may be started (none opened yet): the start panel shows, as to a player below an
            // alliance's fourth title, who cannot start it.
            ActivityFallenKnightDlg dlg = Object.FindObjectOfType<ActivityFallenKnightDlg>();
            Assert.True(dlg.gameObject.activeInHierarchy);
            Assert.False(dlg.EventUnstartLabel.gameObject.activeInHierarchy);
            Assert.True(dlg.AbleToStartPanel.activeInHierarchy);
            Assert.True(dlg.AbleToStartR123.activeSelf);
            Assert.False(dlg.AbleToStartR4.activeSelf);
            // Its rewards open on the points tab: the one tier (500 fund, 200 honour, five 1,000 food), not reached at 0 points.
            Assert.True(game.Click(EngineLoop.PathOf(dlg.gameObject) + "/ViewRewardsBtnPressed"));
            game.RunFrames(2);
            ActivityFallenKnightRewardDlg rewards = Object.FindObjectOfType<ActivityFallenKnightRewardDlg>();
            var tier = Assert.Single(rewards.table1.GetComponentsInChildren<FallenKnightScoreReqItemRenderer>());
            Assert.Equal(new[] { "500", "200", "5" }, tier.itemIconInfos.Take(3).Select(i => i.itemNumber.text).ToArray());
            Assert.True(tier.resultUnachieved.gameObject.activeSelf);
            // Of each pair the code turns on one (neither points reached: the crosses); three of the eight slots are filled and shown.
            Assert.Equal(new[] { false, false, true, true, false }, new[] { tier.tickIcon1, tier.tickIcon2, tier.crossIcon1, tier.crossIcon2, tier.resultAchieved.gameObject }.Select(g => g.activeSelf).ToArray());
            Assert.Equal(3, tier.itemIconInfos.Count(i => i.itemName.transform.parent.gameObject.activeSelf));
            // The alliance ranking's tab: the first rank's rewards (1,000 fund, 500 honour, ten 1,000 food); all its
            // brackets (ranks 1 and 2-10), and the last invasion's ranking, Iron Wolves first.
            string path = EngineLoop.PathOf(rewards.gameObject);
            Assert.True(game.Click(path + "/tabCategories1"));
            Assert.Equal(new[] { "1,000", "500", "10" }, rewards.itemTabPage2.Take(3).Select(i => i.itemNumber.text).ToArray());
            // The points tab's page goes with its tab.
            Assert.False(tier.gameObject.activeInHierarchy);
            Assert.True(game.Click(path + "/ViewAllRewardsRank"));
            Assert.Equal(new[] { 3, 3 }, Object.FindObjectOfType<FallenKnightRewardsPopup>().table.GetComponentsInChildren<FallenKnightRankRewardItemRenderer>()
                .Select(r => r.itemIconInfos.Count(i => i.itemName.transform.parent.gameObject.activeSelf)).ToArray());
            Assert.True(game.Click("/UIManager/ui2DCamera/FallenKnightRewardsPopup(Clone)/OnCloseBtnPressed"));
            Assert.True(game.Click(path + "/ViewAllianceRanking"));
            var ranking = Assert.Single(Object.FindObjectOfType<FallenKnightAllianceRankPopup>().table.GetComponentsInChildren<FallenKnightRankListItemRenderer>());
            Assert.Equal("Iron Wolves", ranking.subItemInfos[0].displayedNameLabel.text);
            // Of its three places the two filled show, the third stays hidden; so in the individual ranking.
            Assert.Equal(new[] { true, true, false }, ranking.subItemInfos.Select(i => i.rankNumberLabel.transform.parent.gameObject.activeSelf).ToArray());
            Assert.True(game.Click("/UIManager/ui2DCamera/FallenKnightAllianceRankPopup(Clone)/OnCloseBtnPressed"));
            Assert.True(game.Click(path + "/ViewIndividualRanking"));
            ranking = Assert.Single(Object.FindObjectOfType<FallenKnightIndividualRankPopup>().table.GetComponentsInChildren<FallenKnightRankListItemRenderer>());
            Assert.Equal(new[] { true, true, false }, ranking.subItemInfos.Select(i => i.rankNumberLabel.transform.parent.gameObject.activeSelf).ToArray());
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void AnAlliancesLeaderStartsTheFallenKnightsInvasionAtTheDifficultyHeSteps()
    {
        const string Ui = "/UIManager/ui2DCamera/", Create = Ui + "AllianceCreatePopup(Clone)";
        try
        {
            // A created alliance (the join list's create, as README row 25): its high lord sees the leader's start panel.
            Assert.True(game.Click(Ui + "PublicHUD(Clone)/mAllianceBtn"));
            Assert.True(game.Click(Ui + "AllianceJoinDlg(Clone)/m_CreateGoldButton"));
            Assert.Null(EngineLoop.Execute("type " + Create + "/m_NameInput Braves", System.IO.TextWriter.Null));
            Assert.True(game.RunUntil(() => game.Find(Create + "/m_CreateGoldButton").GetComponent<UIButton>().isEnabled, 300));
            Assert.True(game.Click(Create + "/m_CreateGoldButton"));
            Assert.True(game.RunUntil(() => PlayerData.inst.allianceId != 0, 300));
            game.CloseAll();
            ActivityMainDlg hub = OpenEventsHub();
            Assert.True(game.Click(EngineLoop.PathOf(hub.group.TotalIcons.Single(i => ((IconData)i.data).Data is KnightActivityUIData).gameObject)));
            game.RunFrames(3);
            ActivityFallenKnightDlg dlg = Object.FindObjectOfType<ActivityFallenKnightDlg>();
            string r4 = EngineLoop.PathOf(dlg.AbleToStartR4), going = EngineLoop.PathOf(dlg.OnGoingPanel);
            // The alliance's top score (100) opens difficulty 2 of the two; the steps go down to 1 and back.
            Assert.Equal("2", dlg.DifficultyLevelLabel.text);
            Assert.True(game.Click(r4 + "/DecreaseDifficultyLevel"));
            Assert.Equal("1", dlg.DifficultyLevelLabel.text);
            Assert.True(game.Click(r4 + "/IncreaseDifficultyLevel"));
            Assert.Equal("2", dlg.DifficultyLevelLabel.text);
            Assert.True(game.Click(r4 + "/DecreaseDifficultyLevel"));
            // The start's popup: its close, then again its start at difficulty 1, whose reply runs the invasion.
            Assert.True(game.Click(r4 + "/BeginToEngage"));
            Assert.True(game.Click(Ui + "StartConfirmationPopup(Clone)/OnCloseButtonPressed"));
            Assert.Null(game.Find(Ui + "StartConfirmationPopup(Clone)"));
            Assert.True(game.Click(r4 + "/BeginToEngage"));
            var start = game.RunUntilReceived("alliance:startKnightAttack", () => Assert.True(game.Click(Ui + "StartConfirmationPopup(Clone)/StartFallenKnightActivity")));
            Assert.Equal(1, (int)start["difficult"]);
            Assert.True(game.RunUntil(() => dlg.OnGoingPanel.activeInHierarchy && game.Find(Ui + "StartConfirmationPopup(Clone)") == null, 120));
            game.RunFrames(40);
            Assert.Equal(new[] { "104", "96", "x3" }, new[] { dlg.KnightLocationX.text, dlg.KnightLocationY.text, dlg.FallenKnightTroopConut.text });
            // The first wave's ten seconds on, the first knight comes: his name shows.
            Assert.True(game.RunUntil(() => dlg.FallenKnightName.text == "Fallen Knight", 600));
            // The running panel's battle details: the alliance war's events tab.
            Assert.True(game.Click(going + "/OnBattleDetailsBtnClick"));
            Assert.True(game.RunUntil(() => game.Find(Ui + "AllianceWarMainDlg(Clone)/Tag_Event") != null, 60));
            // No offer to join an alliance shows to its leader.
            Assert.Null(game.Find(Ui + "AllianceWarMainDlg(Clone)/JoinAllianceContainer"));
            Assert.True(game.Click(Ui + "AllianceWarMainDlg(Clone)/BT_Back"));
            // The knight's location takes the map there.
            Assert.True(game.RunUntil(() => game.Find(going + "/GotoFallenKnightDispatchLocation") != null, 30));
            Assert.True(game.Click(going + "/GotoFallenKnightDispatchLocation"));
            Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && PVPSystem.Instance.IsReady
                && PVPSystem.Instance.Map.CurrentKXY.X == 104 && PVPSystem.Instance.Map.CurrentKXY.Y == 96, 600));
        }
        finally
        {
            game.LeaveAlliance();
            game.BackToCity();
            // The events' state asked again: no invasion runs.
            OpenEventsHub();
            BackToCity();
        }
    }

    /// <summary>The bag by the game's link; the item's row picked and its use pressed.</summary>
    void UseFromBag(int itemId)
    {
        var store = game.Link<ItemStoreAndShopDlg>("ItemStore/ItemStoreDlg");
        game.RunFrames(2);
        ItemRenderer item = store.itemStore.GetComponentsInChildren<ItemRenderer>().Single(r => r.ItemID == itemId);
        PrefabParts.Click(game, item.gameObject, null);
        PrefabParts.Click(game, item.GetComponentInParent<ItemGroupRenderer>().useBt.gameObject, null);
    }

    [Fact]
    public void ATreasureMapInTheBagOpensItsMap()
    {
        try
        {
            UseFromBag(23901);
            // The map the item holds: where to dig, and what the dig may give.
            TreasureMapPopup popup = Object.FindObjectOfType<TreasureMapPopup>();
            Assert.Equal("X:120 Y:240", popup.m_Location.text);
            Assert.Equal(2, popup.m_Grid.GetComponentsInChildren<TreasureItemRenderer>().Length);
            Assert.False(popup.m_ItemPrefab.activeSelf);
            PrefabParts.Click(game, popup.transform.Find("closeBtn").gameObject, null);
            Assert.Null(Object.FindObjectOfType<TreasureMapPopup>());
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void AnAltarSummonFromTheBagSummonsOneOfTheTwoRewardsChosen()
    {
        try
        {
            UseFromBag(45901);
            // The altar's orbit holds the two rewards to choose; a tap on one opens the pool of three.
            AltarSummonDlg dlg = Object.FindObjectOfType<AltarSummonDlg>();
            AltarSummonItemComponent[] orbit = dlg.GetComponentsInChildren<AltarSummonItemComponent>();
            Assert.Equal(2, orbit.Length);
            PrefabParts.Click(game, orbit[0].gameObject, null);
            AltarSummonChoosePopup choose = Object.FindObjectOfType<AltarSummonChoosePopup>();
            AltarSummonChooseItemComponent[] pool = choose.GetComponentsInChildren<AltarSummonChooseItemComponent>();
            Assert.Equal(new[] { 4006, 4007, 4003 }, pool.Select(r => ConfigManager.inst.DB_ConfigAltarSummonRewardMain.GetData(r.RewardItemId).itemId).ToArray());
            PrefabParts.Click(game, pool[0].gameObject, null);
            PrefabParts.Click(game, pool[1].gameObject, null);
            PrefabParts.Click(game, choose.transform.Find("confirmButton").gameObject, null);
            Assert.Null(Object.FindObjectOfType<AltarSummonChoosePopup>());

            // The summon uses the item with the two rewards; the server's draw, five ore, shows on the turned card.
            var summon = PrefabParts.Click(game, dlg.transform.Find("_claimButton").gameObject, "Item:useConsumableItem");
            Assert.Equal("45901 [45001,45002]", summon["item_id"] + " " + summon["rewards"].ToJsonString());
            ParliamentHeroLuckyDraw reward = null;
            Assert.True(game.RunUntil(() => (reward = dlg.GetComponentInChildren<ParliamentHeroLuckyDraw>()) != null, 300));
            Assert.Equal("5", reward.m_ItemCount.text);
            Assert.True(game.RunUntil(() => dlg.transform.Find("_closeButton").gameObject.activeSelf, 300));
            Assert.Equal(0, DB.DBManager.inst.DB_Item.GetQuantity(45901));
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void TheDiceOpenFromTheHudAndPlayTenThenOnce()
    {
        try
        {
            // The HUD's dice entry asks for the dice (casino:getCrapsInfo), then opens them on its six rewards.
            Assert.NotNull(game.RunUntilReceived("casino:getCrapsInfo", () =>
                Assert.True(game.Click("/UIManager/ui2DCamera/PublicHUD(Clone)/entries/DiceHUD/rootNode"))));
            DicePlayDlg dlg = null;
            Assert.True(game.RunUntil(() => (dlg = Object.FindObjectOfType<DicePlayDlg>()) != null, 300));
            game.RunFrames(2);
            Assert.Equal(6, dlg.GetComponentsInChildren<DiceRewardSlot>().Count(r => r.transform.parent.name.StartsWith("_iconRewardNodes")));
            // The reward slot's template stays hidden beside its copies, and the refresh's cost with the paid one.
            Assert.All(new[] { "_itemPrefab", "_buttonRefresh/_labelRefreshCost" }, part => Assert.False(dlg.transform.Find(part).gameObject.activeInHierarchy));
            // The day's free refresh (casino:refreshCraps) draws new rewards; the next one costs gold.
            PrefabParts.Click(game, dlg.transform.Find("_buttonRefreshFree").gameObject, "casino:refreshCraps");
            game.RunFrames(2);
            Assert.True(dlg.transform.Find("_buttonRefresh").gameObject.activeSelf);
            // The refresh's cost shows with the paid one only.
            Assert.Equal(new[] { false, true }, new[] { "_buttonRefreshFree", "_buttonRefresh/_labelRefreshCost" }.Select(part => dlg.transform.Find(part).gameObject.activeInHierarchy).ToArray());
            // Ten throws for ten of the eleven dice props held: DiceTenWinPopup lays the reply's ten rewards, one
            // under each of its places (the slot's template hidden), their multipliers settled once they spin;
            // its close goes back to the dice, one prop left, the ten throws enabled again.
            GameObject tenButton = dlg.transform.Find("_buttonPlayTen").gameObject;
            Assert.Equal("10", PrefabParts.Click(game, tenButton, "casino:crap")["number"].ToString());
            DiceTenWinPopup ten = null;
            Assert.True(game.RunUntil(() => (ten = Object.FindObjectOfType<DiceTenWinPopup>()) != null, 300));
            DiceRewardWinSlot[] won = ten.GetComponentsInChildren<DiceRewardWinSlot>();
            Assert.Equal(Enumerable.Range(0, 10).Select(i => "_iconRewardWinNodes" + i), won.Select(s => s.transform.parent.name));
            Assert.False(ten.transform.Find("_itemPrefab").gameObject.activeSelf);
            Assert.All(won, s => Assert.Equal(4004, s.GetComponentInChildren<ItemIconRenderer>().ItemId));
            Assert.All(won, s => Assert.Equal("1", s.transform.Find("countNode/count").GetComponent<UILabel>().text));
            Assert.True(game.RunUntil(() => won.All(s => s.WinMultiAnimPlayed && s.transform.Find("_labelRewardMultiplier").GetComponent<UILabel>().text == "x1"), 300));
            PrefabParts.Click(game, ten.transform.Find("OnCloseBtnPressed").gameObject, null);
            Assert.Null(Object.FindObjectOfType<DiceTenWinPopup>());
            Assert.True(dlg.gameObject.activeInHierarchy);
            Assert.Equal(1, DicePayload.Instance.TempDiceData.PropsCount);
            Assert.Equal("1", dlg.transform.Find("_labelPropsCount").GetComponent<UILabel>().text);
            Assert.True(tenButton.GetComponent<UIButton>().isEnabled);
            // One throw for the one dice prop left; the reply spends it, and the next throw asks for more instead.
            GameObject one = dlg.transform.Find("_buttonPlayOne").gameObject;
            Assert.Equal("1", PrefabParts.Click(game, one, "casino:crap")["number"].ToString());
            game.RunFrames(200);
            Assert.Equal(0, DicePayload.Instance.TempDiceData.PropsCount);
            Assert.Equal("SCORE: 10", dlg.transform.Find("_labelScore").GetComponent<UILabel>().text);
            int throws = game.Received("casino:crap").Length;
            PrefabParts.Click(game, one, null);
            Assert.NotNull(Object.FindObjectOfType<CommonConfirmPopup>());
            Assert.Equal(throws, game.Received("casino:crap").Length);
            Assert.True(game.Click(EngineLoop.PathOf(Object.FindObjectOfType<CommonConfirmPopup>().gameObject) + "/OnCloseButtonClicked"));
            // The throw's 10 points open the first of the score's two boxes: one of its rewards chosen and exchanged.
            Assert.True(game.Click(EngineLoop.PathOf(dlg.gameObject) + "/OnScorePressed"));
            DicePointsBoxSlot[] boxes = Object.FindObjectOfType<DicePointExchangePopup>().table.GetComponentsInChildren<DicePointsBoxSlot>();
            Assert.Equal(2, boxes.Length);
            Assert.False(boxes[1].button.isEnabled);
            Assert.True(game.Click(EngineLoop.PathOf(boxes[0].UIRewards[0].gameObject)));
            var exchange = PrefabParts.Click(game, boxes[0].button.gameObject, "casino:exchangeCrapsReward");
            Assert.Equal(new[] { "1", "1" }, new[] { exchange["line"].ToString(), exchange["index"].ToString() });
            Assert.False(boxes[0].button.gameObject.activeSelf);
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void TheDicesScoreRewardHeldShowsItsPointsTillItIsLetGo()
    {
        try
        {
            Assert.True(game.Click("/UIManager/ui2DCamera/PublicHUD(Clone)/entries/DiceHUD/rootNode"));
            DicePlayDlg dlg = null;
            Assert.True(game.RunUntil(() => (dlg = Object.FindObjectOfType<DicePlayDlg>()) != null, 300));
            game.RunFrames(2);
            // The slot of a score reward held down: its custom tip shows the points; let go, it closes.
            DiceRewardSlot score = dlg.GetComponentsInChildren<DiceRewardSlot>()
                .First(r => r.transform.parent.name.StartsWith("_iconRewardNodes") && r.transform.Find("_labelRewardScore").GetComponent<UILabel>().text != "");
            string points = score.transform.Find("_labelRewardScore").GetComponent<UILabel>().text;
            Assert.True(game.Press(EngineLoop.PathOf(score.gameObject)));
            game.RunFrames(40);
            var tip = Object.FindObjectOfType<ItemTipPopup>();
            Assert.True(tip.customInfo.gameObject.activeInHierarchy);
            Assert.Contains(tip.customInfo.GetComponentsInChildren<UILabel>(), l => l.text == points);
            Assert.True(game.Release());
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<ItemTipPopup>() == null, 5));
        }
        finally
        {
            BackToCity();
        }
    }

    [Fact]
    public void TheMarksmanAtTheTavernShootsOnceThenLacksCoins()
    {
        try
        {
            // The tavern's marksman: its round started (casino:getLuckyInfo), the targets to shoot at.
            Assert.NotNull(game.RunUntilReceived("casino:getLuckyInfo", () => game.TapCircle(Map + "tavern", "icon_marksman")));
            MarksmanPlayDlg dlg = null;
            Assert.True(game.RunUntil(() => (dlg = Object.FindObjectOfType<MarksmanPlayDlg>()) != null, 300));
            game.RunFrames(2);
            MarksmanRewardItemRenderer[] targets = dlg.itemParents.SelectMany(p => p.GetComponentsInChildren<MarksmanRewardItemRenderer>()).ToArray();
            Assert.Equal(3, targets.Length);
            Assert.False(dlg.itemPrefab.activeSelf);
            // The give-up is free (its free button shown): the paid one's gold cost is hidden with it.
            Assert.Equal(new[] { true, false }, new[] { dlg.freeAbandonButton.gameObject, dlg.abandonNeedGoldText.gameObject }.Select(g => g.activeInHierarchy).ToArray());
            // The first shot costs one of the five coins (1K wood) held; the reply opens the first target.
            Assert.Equal("1", PrefabParts.Click(game, targets[0].transform.Find("rewardFrameRootNode").gameObject, "casino:luckyOpen")["index"].ToString());
            game.RunFrames(90);
            Assert.Equal(1, MarksmanPayload.Instance.TempMarksmanData.RewardDataList[0].RewardOpenedStep);
            Assert.Equal(4, MarksmanPayload.Instance.TempMarksmanData.PropsCount);
            // The second shot costs five: the coins lacking are offered, from the store.
            PrefabParts.Click(game, targets[1].transform.Find("rewardFrameRootNode").gameObject, null);
            Assert.True(game.Click("/UIManager/ui2DCamera/GetMorePropsPopup(Clone)/OnGetMoreButtonClicked"));
            Assert.NotNull(Object.FindObjectOfType<IAPStoreDialog>());
        }
        finally
        {
            BackToCity();
        }
    }
}
