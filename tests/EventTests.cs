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

    [Fact]
    public void TheEventsHubListsTheTimeLimitedEventAndItsDetailShowsStagePointsAndRanks()
    {
        try
        {
            // What the event building does on a tap: the events' state asked again, the hub opened on the reply.
            ActivityMainDlg hub = null;
            ActivityManager.Intance.LoadTimeLimitActivityData(() => hub = UI.UIManager.inst.OpenDlg("Activity/ActivityMainDlg", null, true, true, true) as ActivityMainDlg);
            Assert.True(game.RunUntil(() => hub != null, 300));
            game.RunFrames(3);
            Icon icon = Assert.Single(hub.group.TotalIcons, i => ((IconData)i.data).Data is TimeLimtActivityUIData);   // beside the alliance event
            Assert.IsType<TimeLimtActivityUIData>(((IconData)icon.data).Data);

            icon.SendMessage("OnClickHandler");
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

            // The stage ranking: asked of the server, its rows listed under their stage.
            Assert.NotNull(game.RunUntilReceived("activity:getStepRank", dlg.OnViewRankHistoryBtClick));
            game.RunFrames(5);
            TimeLimitActivityRankPopup popup = Object.FindObjectOfType<TimeLimitActivityRankPopup>();
            Assert.NotNull(popup);
            Assert.Equal(new[] { "1 [ASH] Lord Ash", "2 Player10001" }, popup.grid.GetComponentsInChildren<TimeLimitActivityRankItem>()
                .Where(r => r.rank.text.Length > 0).Select(r => r.rank.text + " " + r.name.text).ToArray());
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void AnAchievementDoneIsClaimedAndItsRowMovesOnToTheGroupsNextStar()
    {
        try
        {
            // The player's farmer achievement (two farms) is complete: its row offers the claim.
            AchievementDlg dlg = game.OpenDialog<AchievementDlg>("Achievement/AchievementDlg");
            game.RunFrames(2);
            AchievementItemRenderer row = Assert.Single(dlg.container.GetComponentsInChildren<AchievementItemRenderer>(), r => r.AchievementId != 0);
            Assert.Equal(107201, row.AchievementId);
            Assert.Equal("2/2", row.progressContent.text);
            Assert.True(row.claim.gameObject.activeSelf);
            Assert.Equal(0, row.stars.stars.Count(star => star.activeSelf));

            Assert.Equal("107201", game.RunUntilReceived("Achievement:collectReward", () => row.SendMessage("OnClaimHandler"))["achievement_id"].ToString());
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
            game.CloseAll();
        }
    }

    [Fact]
    public void TheCasinoWheelSpinsFreeOnceADayAndStopsOnTheSlotTheServerDrew()
    {
        try
        {
            CasinoDlg dlg = game.OpenDialog<CasinoDlg>("Casino/CasinoDlg");
            game.RunFrames(2);
            // No spin yet today: the spin is free, and the wheel shows its eight slots.
            Assert.Equal(8, dlg.itemTextures.Length);
            Assert.Equal(Color.white, dlg.spinCostLabel.color);

            Assert.NotNull(game.RunUntilReceived("casino:play", dlg.SpinButtonPressed));
            Assert.False(dlg.spinButton.enabled);
            // The server drew slot 4 (ore): after its turns the wheel rests there, 3 slots of 45 degrees on.
            Assert.True(game.RunUntil(() => dlg.spinButton.enabled, 400));
            Assert.Equal(135f, dlg.turntable.transform.localEulerAngles.z, 1);
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheAnniversaryListsItsPackageSectionWhichShowsTheFreePropsTheTopUpsEarned()
    {
        try
        {
            // In the anniversary's time (its game configs) the package and tournament sections are listed; the
            // package one, chosen at the start, opens its view on the server's answer: 2,500 gold topped up,
            // 4 props taken, more to take.
            const string freeProps = "/UIManager/ui2DCamera/AnniversaryMainDlg(Clone)/_iapView/_objHasFreeProps";
            AnniversaryMainDlg dlg = null;
            Assert.NotNull(game.RunUntilReceived("anniversary:getPackageInfo", () => dlg = game.OpenDialog<AnniversaryMainDlg>("Anniversary/AnniversaryMainDlg")));
            Assert.True(game.RunUntil(() => game.Find(freeProps) != null, 300));
            AnniversaryCatalog[] sections = dlg.transform.Find("_catalogTable").GetComponentsInChildren<AnniversaryCatalog>();
            Assert.Equal(new[] { AnniversaryCatalog.CatalogType.IAP_PACKAGE, AnniversaryCatalog.CatalogType.TOURNAMENT }, sections.Select(c => c.CurrentCatalogType).ToArray());

            // The tournament tab hides the package view; the package tab asks again and shows it.
            sections[1].SendMessage("OnCatalogClicked");
            Assert.Null(game.Find(freeProps));
            Assert.NotNull(game.RunUntilReceived("anniversary:getPackageInfo", () => sections[0].SendMessage("OnCatalogClicked")));
            Assert.True(game.RunUntil(() => game.Find(freeProps) != null, 300));
            Assert.Equal(2500, AnniversaryIapPayload.Instance.AnnvIapData.PayGoldNum);
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void AtTheAuctionTheLotsAreListedAndABidAboveTheLeadTakesIt()
    {
        try
        {
            // What the black market's auction button does: the lots asked for, the hall opened on the reply.
            Assert.Equal("0", game.RunUntilReceived("auction:getAuction", () => AuctionHelper.Instance.ShowAuctionScene(AuctionHelper.AuctionType.PUBLIC_AUCTION))["type"].ToString());
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<AuctionHallDlg>() != null, 300));
            game.RunFrames(2);
            AuctionItemRenderer lot = Assert.Single(Object.FindObjectOfType<AuctionHallDlg>().table.GetComponentsInChildren<AuctionItemRenderer>());
            Assert.Equal("1,000", lot.curPriceText.text);
            Assert.Equal("x5", lot.curItemCount.text);

            // The player offers 1,100 (the lead plus at least 50) and confirms.
            lot.curBiddingInput.value = "1100";
            lot.OnBiddingAmountInputChange();
            lot.OnBidButtonPressed();
            game.RunFrames(2);
            ChooseConfirmationBox confirm = Object.FindObjectOfType<ChooseConfirmationBox>();
            var bid = game.RunUntilReceived("auction:bid", () => confirm.OnYesHandler());
            Assert.Equal("107401", bid["auction_id"].ToString());
            Assert.Equal("1100", bid["price"].ToString());
            // The reply makes the player the leader at 1,100.
            Assert.True(game.RunUntil(() => lot.curPriceText.text.StartsWith("1,100"), 300));
            Assert.True(AuctionHelper.Instance.GetAuctionItemInfoList(AuctionHelper.AuctionType.PUBLIC_AUCTION)[0].isYourBiddingPrice);
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheJackpotPlaysOnceForGoldAndItsReelsRoll()
    {
        try
        {
            JackpotDlg dlg = game.OpenDialog<JackpotDlg>("Jackpot/JackpotDlg");
            Assert.Equal("10", dlg.costGoldCount.text);
            Assert.True(dlg.coinsBetButton.isEnabled);
            var bet = PrefabParts.Send(game, dlg.gameObject, "OnCoinsBetBtnPressed", "jackpot:gamble");
            Assert.Equal("gold", bet["gamble_type"].ToString());
            // The reels roll to the server's draw; the bets wait meanwhile.
            game.RunFrames(5);
            Assert.False(dlg.coinsBetButton.isEnabled);
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheTradingHallListsItsCatalog()
    {
        try
        {
            TradingHallDlg dlg = game.OpenDialog<TradingHallDlg>("TradingHall/TradingHallDlg");
            game.RunFrames(2);
            TradingHallCatalog catalog = Assert.Single(dlg.transform.Find("_catalogTable").GetComponentsInChildren<TradingHallCatalog>(), c => c.CatalogLevel == 1);
            Assert.Equal(ConfigManager.inst.DB_ExchangeHallSort1.Get("exchange_sort_resources").internalId, catalog.CatalogId);
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void DailyActivesListTheDaysTasks()
    {
        try
        {
            // The tavern opens it (the city's); here the game's own link to the popup.
            UI.UIManager.inst.OpenPopup("DailyActivy/DailyActiviesPopup", null);
            game.RunFrames(3);
            DailyActivesDlg dlg = Object.FindObjectOfType<DailyActivesDlg>();
            Assert.Equal(ConfigManager.inst.DB_DailyActivies.GetTotalActivyInfos().Count, dlg.grid.GetComponentsInChildren<DailyActivyItem>().Length);
            Assert.Equal("0", dlg.currentPoint.text);
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheSignInShowsTheWeekAndTodaysRewardIsCollected()
    {
        try
        {
            UI.UIManager.inst.OpenPopup("Sign/SignPopup", null);
            game.RunFrames(2);
            SignPopup popup = Object.FindObjectOfType<SignPopup>();
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, popup.m_Slots.Select(s => s.m_Day.text).ToArray());
            // Not signed in today: today's slot is the first, and it can be collected.
            Assert.True(popup.m_Slots[0].m_Today.activeSelf);
            Assert.True(popup.m_Collect.isEnabled);
            Assert.NotNull(PrefabParts.Send(game, popup.gameObject, "OnCollectButtonPressed", "Player:signIn"));
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void SevenDaysListTheFirstDaysGoodsAndQuests()
    {
        try
        {
            // The HUD's seven days entry.
            Assert.Null(EngineLoop.Execute("send /UIManager/ui2DCamera/PublicHUD(Clone)/entries/SevenDaysHUD OnClickHandler", System.IO.TextWriter.Null));
            game.RunFrames(2);
            SevenDaysDlg dlg = Object.FindObjectOfType<SevenDaysDlg>();
            Assert.Equal(0, dlg.daysBar.SelectedIndex);
            // Day 1's two goods (the wood, one of five bought) and its two quests.
            Assert.Equal(2, dlg.stores.grid.GetComponentsInChildren<SevenDaysStoreItemRenderer>().Length);
            Assert.Equal(2, dlg.quests.grid.GetComponentsInChildren<SevenDaysQuestRenderer>().Length);
            Assert.Equal(4, DB.DBManager.inst.DB_SevenDays.GetSaleItemDataRemain(1, 4005, 5));
        }
        finally
        {
            game.CloseAll();
        }
    }
}
