// Jobs 37-40: legends, heroes (council hero cards), artifacts and Merlin trials, each from its dialog as
// the player opens it, against the player's data in stubs/GameServer/data/state/hero.json.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

[Collection(GameCollection.Name)]
public class HeroTests
{
    readonly GameFixture game;

    public HeroTests(GameFixture game)
    {
        this.game = game;
    }

    static T Open<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>Taps the owner's child at that path.</summary>
    void Tap(Component owner, string child)
    {
        game.Tap(owner.transform.Find(child).gameObject);
    }

    static MerlinTrialsRankSlot[] RankRows(MerlinTrialsRankDlg rank)
    {
        return rank.transform.Find("_table").GetComponentsInChildren<MerlinTrialsRankSlot>();
    }

    static string Label(Component owner, string child)
    {
        return owner.transform.Find(child).GetComponent<UILabel>().text;
    }

    /// <summary>Whether an object of one of those names (a row template, a part the code hides) shows under the owner.</summary>
    static bool Shows(Component owner, params string[] names)
    {
        return owner.GetComponentsInChildren<Transform>().Any(t => names.Contains(t.name));
    }

    [Fact]
    public void TheLegendChamberListsTheLegendSummonsAnotherAndTheFirstDevoursIt()
    {
        try
        {
            LegendListDlg list = game.Link<LegendListDlg>("Legend/LegendListDlg");
            Assert.Equal("3", list.totalLegend.text);
            LegendItem row = list.grid.GetComponentsInChildren<LegendItem>().Single(r => r.legendID == 106001 && r.content.activeSelf);
            Assert.Equal("320", row.legendPower.text);
            game.Tap(row.gameObject);
            LegendDetailDlg detail = Open<LegendDetailDlg>();
            // 150 xp lies between the level-2 (100) and level-3 (300) totals of legend_point.
            Assert.Equal("2", detail.legenLevel.text);
            Assert.Equal("150/300", detail.currentXp.text);
            // Its tabs: the story's shows the story in place of the skills, the skills' brings them back.
            game.Tap(detail.legendHistroyNormalBt);
            Assert.True(detail.legendStroy.gameObject.activeInHierarchy && !detail.skillList.activeInHierarchy);
            game.Tap(detail.skillListNormalBt);
            Assert.True(detail.skillList.activeInHierarchy && !detail.legendStroy.gameObject.activeInHierarchy);
            // Its skill: the icon shows the skill's text; the upgrade (100 silver) takes it to its second, last level.
            LegendSkillItem skill = detail.skills[0];
            game.Tap(skill.skillIcon.gameObject);
            Tap(Open<CommonDetailDlg>(), "OnCloseHandler");
            var upgrade = game.RunUntilReceived("Legend:upgradeSkill", () => game.Tap(skill.upgradeButton.gameObject));
            Assert.Equal("106302", upgrade["skill_id"].ToString());
            Assert.True(game.RunUntil(() => !skill.upgradeContent.activeSelf, 60));
            Assert.False(Shows(skill, "sliver", "skillPoint"));
            Tap(detail, "BT_Back");

            // The summons: the two legends not recruited, for 1,000 and 50,000 silver; the first is summoned.
            Tap(list, "GetMoreHeroes");
            var summon = Open<LegendRecruitment>();
            Assert.False(summon.lcTemplate.gameObject.activeInHierarchy);
            LegendCard card = Card(summon, 106002);
            var sent = game.RunUntilReceived("Legend:recruit", () => game.Tap(card.gameObject));
            Assert.Equal("106002", sent["legend_config_id"].ToString());
            Assert.Equal("126001", sent["building_id"].ToString());
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_Legend.GetLegend(106002) != null, 60));
            // Summoned, it leaves the summons.
            Assert.Null(Card(summon, 106002));
            Tap(summon, "OpenHeroList");
            game.RunFrames(1);
            // The free slot shows no legend's level, march or troops.
            Assert.All(list.grid.GetComponentsInChildren<LegendItem>().Where(r => !r.content.activeSelf), r => Assert.False(Shows(r, "legendLevel", "marchImage", "infantry", "ranged", "cavalry", "siege")));

            // The first legend's experience: its devour tab offers the new one, whose 50 xp it takes.
            row = list.grid.GetComponentsInChildren<LegendItem>().Single(r => r.legendID == 106001 && r.content.activeSelf);
            game.Tap(row.gameObject);
            Tap(Open<LegendDetailDlg>(), "AddExp");
            var feed = Open<LegendAddExpAndDevourDialog>();
            Assert.True(game.Click(EngineLoop.PathOf(feed.m_Tabs.mTabs[1].mNormal)));
            LegendDevourSlot food = feed.m_DevourPage.m_Grid.GetComponentsInChildren<LegendDevourSlot>().Single();
            Assert.Equal(106002, food.GetLegendData().LegendID);
            game.Tap(food.gameObject);
            Assert.True(feed.m_DevourPage.m_DevourButton.isEnabled);
            game.Tap(feed.m_DevourPage.m_DevourButton.gameObject);
            var devour = game.RunUntilReceived("Legend:devour", () => Tap(Open<DevourLegendPopup>(), "OnOkayButtonClicked"));
            Assert.Equal("106001", devour["legend_id"].ToString());
            Assert.Equal("[106002]", devour["devoured_legends"].ToJsonString());
            // The reply: 200 xp for the first, the second gone.
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_Legend.GetLegend(106002) == null, 60));
            Assert.Equal(200, DB.DBManager.inst.DB_Legend.GetLegend(106001).Xp);
            // Back in the list, laid again: the first legend still leads, the two free slots behind it.
            Tap(feed, "BT_Back");
            Tap(Open<LegendDetailDlg>(), "BT_Back");
            Assert.Equal(new long[] { 106001, 0, 0 }, list.grid.GetChildList().Select(t => t.GetComponent<LegendItem>()).Select(r => r.content.activeSelf ? r.legendID : 0));
        }
        finally
        {
            game.CloseAll();
        }
    }

    static LegendCard Card(LegendRecruitment summon, int legend)
    {
        return summon.wc.GetComponentsInChildren<LegendCard>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.reqCoinLbl.text != "" && CardLegend(c) == legend);
    }

    static int CardLegend(LegendCard card)
    {
        return ((LegendCard.Data)typeof(LegendCard).GetField("_data", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(card)).configId;
    }

    [Fact]
    public void ASummonedLegendIsDismissedAfterItsConfirm()
    {
        try
        {
            // A legend summoned from its card's detail (its info), which goes back to the summons, then its detail's
            // dismiss: the confirm's yes sends Legend:disband, whose reply takes it away, and the detail goes back to the list.
            LegendListDlg list = game.Link<LegendListDlg>("Legend/LegendListDlg");
            Tap(list, "GetMoreHeroes");
            game.Tap(Card(Open<LegendRecruitment>(), 106002).infoBtn);
            Assert.Equal("1000", Open<LegendRecruitDlg>().costSliver.text);
            // Its skill, in its skills' tab: the icon shows the skill's text.
            game.Tap(Assert.Single(Open<LegendRecruitDlg>().skillList.GetComponentsInChildren<LegendSkillNormalItem>()).skillIcon.gameObject);
            Tap(Open<CommonDetailDlg>(), "OnCloseHandler");
            var recruit = game.RunUntilReceived("Legend:recruit", () => Tap(Open<LegendRecruitDlg>(), "recruitButton"));
            Assert.Equal("106002", recruit["legend_config_id"].ToString());
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_Legend.GetLegend(106002) != null && Open<LegendRecruitDlg>() == null, 60));
            Tap(Open<LegendRecruitment>(), "OpenHeroList");
            game.RunFrames(1);
            game.Tap(list.grid.GetComponentsInChildren<LegendItem>().Single(r => r.legendID == 106002 && r.content.activeSelf).gameObject);
            Tap(Open<LegendDetailDlg>(), "dismissButton");
            var sent = game.RunUntilReceived("Legend:disband", () => Tap(Open<DoubleButtonPopup>(), "BTN_rightButton"));
            Assert.Equal("106002", sent["legend_id"].ToString());
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_Legend.GetLegend(106002) == null && Open<LegendDetailDlg>() == null, 60));
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void ALegendTheSilverCannotPayIsNotSummoned()
    {
        try
        {
            // The list's button to more legends opens the summons: 50,000 silver asked, 10,000 held: the card's tap sends nothing.
            Tap(game.Link<LegendListDlg>("Legend/LegendListDlg"), "GetMoreHeroes");
            var summon = Open<LegendRecruitment>();
            LegendCard card = Card(summon, 106003);
            Assert.StartsWith("[ff0000]50K[-]", card.reqCoinLbl.text);
            Assert.Null(game.RunUntilReceived("Legend:recruit", () => game.Tap(card.gameObject), 30));
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheAltarsTowerSetsTheIdleLegendToDefend()
    {
        try
        {
            // The hero altar's tower: the idle legend is offered; picked and confirmed, it defends.
            var tower = game.Link<LegendTowerDlg>("Legend/LegendTowerDlg");
            LegendSlot slot = tower.GetComponentsInChildren<LegendSlot>().Single(s => s.legendId == 106001);
            game.Tap(slot.gameObject);
            var defender = tower.GetComponentInChildren<LegendTowerDenfeseSlot>();
            Assert.Equal("Lv. 2", Label(defender, "level"));
            UIButton confirm = tower.transform.Find("BT_Confirm").GetComponent<UIButton>();
            Assert.True(confirm.isEnabled);
            var sent = game.RunUntilReceived("Legend:defendAltar", () => game.Tap(confirm.gameObject));
            Assert.Equal("106001", sent["legend"].ToString());
            // The reply sets it defending: nothing is left to confirm.
            Assert.True(game.RunUntil(() => !confirm.isEnabled, 60));
            Assert.True(DB.DBManager.inst.DB_Legend.GetLegend(106001).Status == (int)LEGEND_STATUS.Defend);
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheHeroInventorySummonsAHeroFromItsFragmentsAndTheCouncilAppointsTheOwnedCard()
    {
        try
        {
            HeroInventoryDlg dlg = game.Link<HeroInventoryDlg>("HeroCard/HeroInventoryDlg");
            HeroInventorySlot[] slots = dlg.GetComponentsInChildren<HeroInventorySlot>().Where(s => s.transform.parent != dlg.transform).ToArray();
            Assert.Equal(2, slots.Length);
            HeroInventorySlot summonable = slots.Single(s => s.HeroSummonable);
            // The owned card shows its level; the other hero shows its fragments against its quality's summon count.
            Assert.Contains(slots, s => Label(s, "_parliamentHeroItem/_LabelLevel") == "5");
            Assert.Equal("40/30", Label(summonable, "_progressText"));
            // The heroes' tab shows nothing of the fragments' page: neither the picked fragments' part nor its hint.
            Assert.False(Shows(dlg, "_leftHeroFragmentRoot", "_noHeroFragmentHintTextHolder"));
            // Its row shows its fragments' detail, which closes.
            game.Tap(summonable.gameObject);
            Tap(Open<HeroFragmentDetailPopup>(), "OnButtonCloseClicked");
            Assert.Null(Open<HeroFragmentDetailPopup>());

            Tap(summonable, "_summonButton");
            Assert.True(game.RunUntil(() => game.Received("Legend:chipSummon").Length > 0, 60));
            Assert.Equal("106102", game.Received("Legend:chipSummon").Last()["legend_id"].ToString());
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<HeroRecruitLuckyDrawDialog>() != null, 60));
            // The draw's card turns face up (its clip's OnAnimationDone), then its close button shows.
            var draw = UnityEngine.Object.FindObjectOfType<HeroRecruitLuckyDrawDialog>();
            Assert.True(game.RunUntil(() => draw.m_CloseButton.gameObject.activeSelf, 120));
            Assert.NotNull(draw.m_Rotator.m_CardFront.GetComponentInChildren<ParliamentHeroCard>());
            // The reply gives the card: back in the inventory, both heroes are cards, the new one at level 1.
            game.Tap(draw.m_CloseButton.gameObject);
            Assert.Equal(new[] { "1", "5" }, dlg.GetComponentsInChildren<HeroInventorySlot>().Where(s => s.transform.parent != dlg.transform)
                .Select(s => Label(s, "_parliamentHeroItem/_LabelLevel")).OrderBy(l => l));
            // A card's tap shows it with its level's benefits, the hero book's rows.
            game.Tap(dlg.GetComponentsInChildren<HeroInventorySlot>().First(s => s.transform.parent != dlg.transform && Label(s, "_parliamentHeroItem/_LabelLevel") == "5").gameObject);
            Assert.Contains(Open<HeroInventoryInfoPopup>().GetComponentsInChildren<HeroBookBenefitItem>(), b => b.name.EndsWith("(Clone)"));
            Assert.False(Shows(Open<HeroInventoryInfoPopup>(), "_benefitItemPrefab"));
            // Level 5 of its quality's 50: none of the 600 xp to level 6 yet.
            Assert.Equal("0/600", Label(Open<HeroInventoryInfoPopup>(), "_levelProgressText"));
            // Its level-up offers the experience item held: one picked (its +) and used gives the card 100 xp.
            var info = Open<HeroInventoryInfoPopup>();
            Tap(info, "_levelUpButton");
            var levelUp = Open<HeroCardLevelUpPopup>();
            Assert.False(levelUp.transform.Find("_NoItemsHintGo").gameObject.activeSelf);
            Tap(levelUp, "_Grid/_Template(Clone)/_ProcessBar/addButton");
            var used = game.RunUntilReceived("Item:useMultiConsumableItem", () => Tap(levelUp, "_ConfirmButton"));
            Assert.Equal("{\"106156\":1}", used["items"].ToJsonString());
            Assert.True(game.RunUntil(() => Label(info, "_levelProgressText") == "100/600", 60));
            Tap(levelUp, "OnCloseClicked");
            // Its star upgrade: the second star's 20 fragments held (30 once its card was opened), it is asked for and the
            // card takes its second star.
            Assert.Equal(DB.DBManager.inst.DB_Item.GetQuantity(106151) + "/20", Label(info, "_heroStarProgressText"));
            var star = game.RunUntilReceived("Legend:upgradeStar", () => Tap(info, "_heroStarUpgradeButton"));
            Assert.Equal("106101", star["legend_id"].ToString());
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_LegendCard.Get(PlayerData.inst.uid, 106101).Star == 2, 60));
            game.CloseAll();

            // The council's first post (what its title's tap opens): of the two cards, the one of that post (parliament.json) is offered, appointed, then dismissed.
            var post = game.Link<HeroPositionAssignDlg>("HeroCard/HeroPositionAssignDlg", "HeroPositionAssignDlg+Parameter", "{\"heroPosition\":1}");
            Assert.Equal(new[] { 106101 }, post.GetComponentsInChildren<HeroPositionAssignSlot>().Where(s => s.LegendId != 0).Select(s => s.LegendId));
            GameObject appoint = post.transform.Find("_assignButton").gameObject, dismiss = post.transform.Find("_removeButton").gameObject;
            Assert.True(appoint.activeSelf && !dismiss.activeSelf);
            // Its level benefit is one of benefits.json.
            Assert.DoesNotContain(post.GetComponentsInChildren<UILabel>(), l => l.text.Contains("unknow"));
            game.Tap(appoint);
            Assert.True(game.RunUntil(() => dismiss.activeSelf && !appoint.activeSelf, 60));
            // No row template, no "no hero" hint, and the appoint's text went with its button.
            Assert.False(Shows(post, "_heroItemPrefab", "_benefitItemPrefab", "_noHeroHintNode", "_assignButtonText"));
            Assert.Equal("1", game.Received("Legend:appointLegend").Last()["position"].ToString());
            Assert.True(DB.DBManager.inst.DB_LegendCard.Get(PlayerData.inst.uid, 106101).PositionAssigned);
            game.Tap(dismiss);
            Assert.True(game.RunUntil(() => appoint.activeSelf && !dismiss.activeSelf, 60));
            Assert.False(DB.DBManager.inst.DB_LegendCard.Get(PlayerData.inst.uid, 106101).PositionAssigned);
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void AHeroCardIsOpenedFromTheBagAndADailyPackagesCardHeldShowsItsHero()
    {
        try
        {
            // The bag's general items hold the card of the council's first hero: its use opens it; the hero owned, the
            // draw turns up ten of his fragments, and the card leaves the bag.
            var store = game.Link<ItemStoreAndShopDlg>("ItemStore/ItemStoreDlg");
            Assert.True(game.Click("/UIManager/ui2DCamera/ItemStoreDlg(Clone)/itemStore/buttonBar/buttons2"));
            game.RunFrames(2);
            ItemRenderer card = store.itemStore.GetComponentsInChildren<ItemRenderer>().Single(r => r.ItemID == 106152);
            game.Tap(card.gameObject);
            var opened = game.RunUntilReceived("Legend:openHeroCard", () => game.Tap(card.GetComponentInParent<ItemGroupRenderer>().useBt.gameObject));
            Assert.Equal("106152", opened["item_id"].ToString());
            HeroRecruitLuckyDrawDialog draw = null;
            Assert.True(game.RunUntil(() => (draw = Open<HeroRecruitLuckyDrawDialog>()) != null && draw.m_CloseButton.gameObject.activeSelf, 120));
            Assert.Equal("X10", Label(draw.m_Rotator.m_CardFront.GetComponentInChildren<ParliamentHeroCard>(), "_LabelFragmentCount"));
            game.Tap(draw.m_CloseButton.gameObject);
            Assert.Equal(0, DB.DBManager.inst.DB_Item.GetQuantity(106152));
            game.CloseAll();

            // The day's first package offers such a card: held, its tip shows the hero, whose tap shows his fragments' detail.
            const string Daily = "/UIManager/ui2DCamera/IAPDailyRechargePopup(Clone)/tableArray0/itemGroupPrefab(Clone)/itemRender2";
            const string Hud = "/UIManager/ui2DCamera/PublicHUD(Clone)/entries/IAPDailyRechargeHUD/m_RootNode";
            Assert.True(game.RunUntil(() => game.Find(Hud) != null, 600));
            Assert.True(game.Click(Hud));
            Assert.True(game.RunUntil(() => game.Find(Daily) != null, 120));
            Assert.True(game.Press(Daily));
            game.RunFrames(40);
            ItemTipHeroInfo tip = Open<ItemTipPopup>().heroInfo;
            Assert.True(tip.normal.activeInHierarchy);
            Assert.Equal(ConfigManager.inst.DB_ParliamentHero.Get(106101).Name, Label(tip.heroSlot, "_heroNameText"));
            game.Tap(tip.heroSlot.gameObject);
            Assert.NotNull(Open<HeroFragmentDetailPopup>());
            Assert.True(game.Release());
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheArtifactSlotEquipsAndRemovesTheArtifactTheKingdomListsItsArtifactsAndTheStoreSellsOne()
    {
        try
        {
            // The lord's profile: its first artifact slot opens the slot's artifacts.
            Tap(AccountTests.OpenProfile(game), "allArtifactSlot0");
            var dlg = Open<PlayerArtifactDialog>();
            ArtifactItem item = dlg.GetComponentsInChildren<ArtifactItem>().Single(i => i.ArtifactData != null && i.transform.parent.name == "_artifactItemContainer");
            Assert.Equal(106201, item.ArtifactData.ArtifactId);

            game.Tap(item.gameObject);
            GameObject use = dlg.transform.Find("_buttonUse").gameObject;
            Assert.True(use.activeSelf);
            game.Tap(use);
            Assert.True(game.RunUntil(() => game.Received("Artifact:equip").Length > 0, 60));
            Assert.Equal("106201", game.Received("Artifact:equip").Last()["artifact_id"].ToString());
            // The reply puts the artifact in the hero's slot 1: the dialog offers to remove it.
            Assert.True(game.RunUntil(() => dlg.transform.Find("_buttonRemove").gameObject.activeSelf, 60));
            Assert.Equal(106201, PlayerData.inst.heroData.GetArtifactBySlotIndex(1).ArtifactId);
            Assert.False(use.activeSelf);

            // Taking it off empties the slot again and offers to use it.
            Tap(dlg, "_buttonRemove");
            Assert.True(game.RunUntil(() => game.Received("Artifact:unequip").Length > 0, 60));
            Assert.True(game.RunUntil(() => use.activeSelf, 60));
            Assert.Null(PlayerData.inst.heroData.GetArtifactBySlotIndex(1));

            // The kingdom's artifacts: one held by the player (marked on the mini map), one by no one.
            Tap(dlg, "OnButtonGotoArtifactRankClicked");
            Assert.True(game.RunUntil(() => game.Received("Artifact:loadArtifact").Length > 0, 60));
            Assert.Equal("1", game.Received("Artifact:loadArtifact").Last()["world_id"].ToString());
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ArtifactDlg>() != null, 60));
            var kingdom = UnityEngine.Object.FindObjectOfType<ArtifactDlg>();
            Assert.Equal(2, kingdom.grid.GetComponentsInChildren<ArtifactSlotItemRenderer>().Length);
            Assert.False(Shows(kingdom, "itemPrefab"));
            Assert.Equal(2, kingdom.artifactPrefab.transform.parent.GetComponentsInChildren<UITexture>().Count(t => t.name.StartsWith("artifactPrefab")));
            Tap(kingdom, "BT_Back");
            Tap(dlg, "BT_Back");

            // The artifact store (from the bought artifacts' inventory, the profile's bought-artifact slot): the shop's artifact for 500 gold, bought.
            Tap(Open<PlayerProfileDlg>(), "artifactTimeLimitedSlot");
            var inventory = Open<ArtifactBuyInventoryDlg>();
            Assert.False(Shows(inventory, "itemPrefab", "template"));
            // None picked: the picked artifact's labels and buttons stay hidden.
            Assert.False(inventory.leftArtifactName.gameObject.activeInHierarchy || inventory.leftArtifactEquipButton.gameObject.activeInHierarchy);
            Tap(inventory, "OnArtifactStoreBtnPressed");
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ArtifactSaleStoreDlg>() != null, 60));
            var store = UnityEngine.Object.FindObjectOfType<ArtifactSaleStoreDlg>();
            Assert.Equal("1,000", store.currency.text);
            Assert.False(Shows(store, "itemPrefab"));
            // The special sales' slots are free: none offers a buy button.
            Assert.DoesNotContain(store.specialSaleView.table.GetComponentsInChildren<UIButton>(), b => b.name.EndsWith("PriceButton"));
            Assert.Empty(store.specialSaleView.table.GetComponentsInChildren<UILabel>());
            Assert.Empty(inventory.specialSaleView.table.GetComponentsInChildren<UILabel>());
            ArtifactNormalSaleItemRenderer offer = store.table.GetComponentsInChildren<ArtifactNormalSaleItemRenderer>().Single();
            Assert.Equal("500", Label(offer, "artifactSalePrice"));
            Tap(offer, "buyButton");
            var confirm = UnityEngine.Object.FindObjectOfType<ArtifactConfirmBuyPopup>();
            // No sale: the plain price alone.
            Assert.True(confirm.artifactNoSpecialPrice.gameObject.activeInHierarchy);
            Assert.False(confirm.artifactSpecialPrice.gameObject.activeInHierarchy);
            Tap(confirm, "OnBuyBtnPressed");
            Assert.True(game.RunUntil(() => game.Received("Artifact:buyArtifact").Length > 0, 60));
            Assert.Equal("106251", game.Received("Artifact:buyArtifact").Last()["config_id"].ToString());
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ArtifactConfirmBuyPopup>() == null, 60));
            // The 500 gold paid: 500 left.
            Assert.True(game.RunUntil(() => store.currency.text == "500", 60));
            // The reply puts the bought artifact among the player's.
            Assert.True(game.RunUntil(() => PlayerData.inst.playerCityData.ArtifactsLimited.Values.Any(a => a.ArtifactId == 106202), 60));
            // Back in the inventory it lists, unexpired; picked, it is equipped in its slot, then taken off.
            Tap(store, "BT_Back");
            Assert.True(game.RunUntil(() => inventory.table.GetComponentsInChildren<ArtifactBuyInventoryItemRenderer>().Length == 1, 60));
            game.Tap(inventory.table.GetComponentInChildren<ArtifactBuyInventoryItemRenderer>().gameObject);
            var equip = game.RunUntilReceived("Artifact:equipLimit", () => game.Tap(inventory.leftArtifactEquipButton.gameObject));
            Assert.Equal("106202", equip["artifact_id"].ToString());
            Assert.True(game.RunUntil(() => inventory.leftArtifactRemoveButton.gameObject.activeSelf, 60));
            Assert.NotNull(game.RunUntilReceived("Artifact:unequipLimit", () => game.Tap(inventory.leftArtifactRemoveButton.gameObject)));
            Assert.True(game.RunUntil(() => inventory.leftArtifactEquipButton.gameObject.activeSelf, 60));
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void AnArtifactWhoseProtectionAndCooldownAreOverShowsNeitherTimer()
    {
        try
        {
            // The kingdom's artifact row ended both at time 0.
            Tap(AccountTests.OpenProfile(game), "allArtifactSlot0");
            var dlg = Open<PlayerArtifactDialog>();
            ArtifactItem item = dlg.GetComponentsInChildren<ArtifactItem>().Single(i => i.ArtifactData != null && i.transform.parent.name == "_artifactItemContainer");
            game.Tap(item.gameObject);
            Assert.True(dlg.transform.Find("_rootArtifactDetail").gameObject.activeSelf);
            Assert.False(dlg.transform.Find("_rootLeftProtectedTime").gameObject.activeSelf);
            Assert.False(dlg.transform.Find("_labelLeftCdTime").gameObject.activeSelf);
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void AMerlinTrialsLevelOpensFromTodaysTrialAndItsMarchGoesOutAgainstTheOpenCity()
    {
        try
        {
            var dlg = game.Link<MerlinTrialsDialog>("MerlinTrials/MerlinTrialsDialog");
            Assert.True(game.RunUntil(() => dlg._grid.GetComponentsInChildren<MerlinTrialElement>().Length == MerlinTrialsHelper.MAX_DAY, 60));
            // Today's trial (day 0, the dragon's): its challenge opens the level behind the clouds.
            Tap(dlg._grid.GetComponentsInChildren<MerlinTrialElement>()[0], "_challenge");
            Assert.True(game.RunUntil(() => Open<MerlinTrialsLevelDialog>() != null, 600));
            var level = Open<MerlinTrialsLevelDialog>();
            // Its second level, three battles done today: its two cities of merlin_trials_main, the first beaten, the second
            // open to attack. Its left arrow leads to the first level, both beaten; the right arrow back.
            MerlinTrialCityItem[] cities = level._cityRoot.GetComponentsInChildren<MerlinTrialCityItem>();
            Assert.Equal(new[] { 91415, 91416 }, cities.Select(c => c.BattleId));
            game.Tap(level._leftArrow.gameObject);
            Assert.True(game.RunUntil(() => level._cityRoot.GetComponentsInChildren<MerlinTrialCityItem>().All(c => c.BattleId < 91403 && c._monsterKilled.activeSelf), 300));
            game.Tap(level._rightArrow.gameObject);
            Assert.True(game.RunUntil(() => level._cityRoot.GetComponentsInChildren<MerlinTrialCityItem>().Any(c => c.BattleId == 91416), 300));
            cities = level._cityRoot.GetComponentsInChildren<MerlinTrialCityItem>();
            Assert.True(cities[0]._monsterKilled.activeSelf);
            Assert.False(cities[1]._lockGo.activeSelf || cities[1]._monsterKilled.activeSelf);

            // The city's tap opens its circle menu (its buttons grow in a tenth of a second), whose attack opens the march.
            game.RunFrames(300);
            game.Tap(cities[1].gameObject);
            game.RunFrames(10);
            // Its monster's detail offers the attack too (the march, whose back leads to the level again).
            game.Tap(cities[1]._checkBtn.gameObject);
            Tap(Open<MerlinTrialsMonsterDetailPopup>(), "_attackGo");
            var march = Open<MerlinTrialsMarchAllocDialog>();
            Assert.True(game.RunUntil(() => Label(march, "_troopAmount") == "3000", 60));
            Tap(march, "BT_Back");
            Assert.Null(Open<MerlinTrialsMarchAllocDialog>());
            game.Tap(cities[1].gameObject);
            game.RunFrames(10);
            game.Tap(cities[1]._attackBtn.gameObject);
            march = Open<MerlinTrialsMarchAllocDialog>();
            // Merlin:getCapacity: the trial's three troops of 1,000.
            Assert.True(game.RunUntil(() => Label(march, "_troopAmount") == "3000", 60));
            // The skill table's icon template stays hidden.
            Assert.False(march._skillGroup.iconPrefab.gameObject.activeSelf);
            var sent = game.RunUntilReceived("Merlin:combat", () => Tap(march, "OnMarchClick"));
            Assert.Equal("91416", sent["battleId"].ToString());
            // Won: the day's fourth battle is done; the attack show plays over the level, then leaves it.
            Assert.True(game.RunUntil(() => MerlinTrialsHelper.inst.GetCompleteNumbers(0) == 4, 60));
            Assert.True(game.RunUntil(() => Open<AnniversaryAttackShowPopup>() != null, 60));
            Assert.True(game.RunUntil(() => Open<AnniversaryAttackShowPopup>() == null, 1200));
            Assert.True(level.gameObject.activeInHierarchy);
            // The battle's report follows, won; closed, it marks the level complete and its second city beaten.
            var report = Open<MerlinTrialsWarReportPopup>();
            // Dated today (the time alone, no date), with the player's troops: 90 of his 100 infantry back.
            Assert.True(Label(report, "time").Length == "HH:mm".Length && Label(report.mytroopoverview, "survived") == "90", Label(report, "time"));
            Assert.NotNull(report.transform.Find("_textureBattleResult/fx_AnniversaryKingWarPopup_win(Clone)"));
            // No artifact won: its icon hides with the artifact's part.
            Assert.False(report.artifactIcon.gameObject.activeInHierarchy);
            Tap(report, "OnCloseClicked");
            Assert.True(level._cityRoot.GetComponentsInChildren<MerlinTrialCityItem>().Single(c => c.BattleId == 91416)._monsterKilled.activeSelf);
            Tap(Open<MerlinTrialsLevelCompletePopup>(), "OnConfirmClick");
            Assert.True(game.RunUntil(() => Open<MerlinTrialsLevelCompletePopup>() == null, 60));
            // Its mystery shop (open an hour) lists its pack at its package's price; its buy goes to the store, which
            // answers unpaid: the blocker lifts at once.
            Tap(level, "_mysteryRoot/OnMysteryRewardClick");
            var shop = Open<MerlinMysteryStorePopup>();
            MerlinMysterySlot pack = Assert.Single(shop.GetComponentsInChildren<MerlinMysterySlot>());
            Assert.Equal("$1.99", Label(pack, "_labelItemPrice"));
            Tap(pack, "OnBuyPressed");
            Assert.False(UI.UIManager.inst.manualBlocker.activeSelf);
            Tap(shop, "OnClosePressed");
            // Its history's battle (Merlin:getLogs) opens its report (Merlin:getOneLog), dated as the log's time.
            Tap(level, "OnHistoryClick");
            MerlinTrialsHistorySlot log = null;
            Assert.True(game.RunUntil(() => (log = Open<MerlinTrialsHistorySlot>()) != null, 60));
            game.RunUntilReceived("Merlin:getOneLog", () => Tap(log, "OnDetailPress"));
            Assert.True(game.RunUntil(() => Open<MerlinTrialsWarReportPopup>() != null, 60));
            var logged = Open<MerlinTrialsWarReportPopup>();
            Assert.StartsWith("2023-11-1", Label(logged, "time"));
            // Its troops: the player's 100 infantry, 5 dead, 5 wounded, 90 back, 50 killed; no claim nor labels of its own.
            Assert.Equal(new[] { "5", "5", "90", "50" }, new[] { "killed", "wounded", "survived", "kill" }.Select(l => Label(logged.mytroopoverview, l)));
            Assert.True(logged.btnCollectionBase == null && logged.winLbl == null && logged.lossLbl == null);
            Assert.False(logged.artifactIcon.gameObject.activeInHierarchy);
            Tap(Open<MerlinTrialsWarReportPopup>(), "OnCloseClicked");
            Tap(Open<MerlinTrialsHistoryPopup>(), "OnClosePress");
            // The level's back leads, behind the clouds, to the trials again.
            Tap(level, "BT_Back");
            Assert.True(game.RunUntil(() => game.Find("/UIManager/ui2DCamera/MelinTrialLevelDlg(Clone)") == null && game.Find("/UIManager/ui2DCamera/MerlinTrialsDialog(Clone)") != null, 600));
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void MerlinsTrialsShowTheWeekTheRankingAndTheExchangeStoreBuysWithMerlinCoins()
    {
        try
        {
            var dlg = game.Link<MerlinTrialsDialog>("MerlinTrials/MerlinTrialsDialog");
            // Merlin:getStatus: day 0 is on, three battles of it done and its daily chest waiting.
            Assert.True(game.RunUntil(() => dlg._grid.GetComponentsInChildren<MerlinTrialElement>().Length == MerlinTrialsHelper.MAX_DAY, 60));
            MerlinTrialElement today = dlg._grid.GetComponentsInChildren<MerlinTrialElement>()[0];
            Assert.True(today._dailyChest.activeSelf);
            Assert.False(today._maskGO.activeSelf);
            Assert.Equal(3, MerlinTrialsHelper.inst.GetCompleteNumbers(0));
            Assert.Equal("500", dlg._merlinCoinValue.text);

            // The total ranking: 12 players, ten a page, and the player's own rank.
            Tap(dlg, "OnTotalRankClick");
            var rank = UnityEngine.Object.FindObjectOfType<MerlinTrialsRankDlg>();
            Assert.True(game.RunUntil(() => Label(rank, "_labelRankPageText") == "1/2", 60));
            Assert.Equal("total", game.Received("Merlin:getLeaderBoard").Last()["groupId"].ToString());
            Assert.Equal("14", Label(rank, "_labelYourRank"));
            Assert.Equal(10, RankRows(rank).Length);
            Tap(rank, "OnNextClick");
            Assert.Equal("2/2", Label(rank, "_labelRankPageText"));
            Assert.Equal(new[] { "Knight11", "Knight12" }, RankRows(rank).Select(r => Label(r, "_labelPlayerName")));
            // The row template stays hidden beside its copies.
            Assert.False(rank.transform.Find("_itemPrefab").gameObject.activeSelf);
            Tap(rank, "BT_Back");

            Tap(dlg, "OnRedeemClick");
            var store = UnityEngine.Object.FindObjectOfType<MerlinExchangeStoreDlg>();
            MerlinExchangeSlot[] slots = store.GetComponentsInChildren<MerlinExchangeSlot>().Where(s => s.transform.parent != store.transform).ToArray();
            Assert.Equal(2, slots.Length);
            // The row template hidden; the category tabs: all (chosen), and the speed-up's and the chest's, the others selling nothing.
            const string Bar = "/UIManager/ui2DCamera/MerlinExchangeStoreDlg(Clone)/_buttonBar/";
            Assert.False(store.transform.Find("_itemPrefab").gameObject.activeSelf);
            Assert.Equal(new[] { "all", "speedup", "chest" }, store.transform.Find("_buttonBar").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
            Assert.True(game.Click(Bar + "chest/buttons10"));
            game.RunFrames(2);
            Assert.Equal(new[] { "Small Chest" }, store.GetComponentsInChildren<MerlinExchangeSlot>().Select(s => Label(s, "_labelItemName")));
            Assert.True(game.Click(Bar + "all/buttons0"));
            game.RunFrames(2);
            slots = store.GetComponentsInChildren<MerlinExchangeSlot>();
            Assert.Equal(2, slots.Length);
            game.Tap(slots[0].gameObject);
            var popup = UnityEngine.Object.FindObjectOfType<MerlinExchangePopup>();
            // One piece, for its 50 coins, to start with.
            Assert.Equal("50", Label(popup, "_labelMerlinCoinCount"));
            // The + and - move the count a step each.
            Tap(popup, "OnSliderPlusBtnDown");
            Assert.Equal("100", Label(popup, "_labelMerlinCoinCount"));
            Tap(popup, "OnSliderSubtractBtnDown");
            Assert.Equal("50", Label(popup, "_labelMerlinCoinCount"));
            // Two typed: two pieces for 100.
            Assert.Null(EngineLoop.Execute("type " + EngineLoop.PathOf(popup.transform.Find("_inputExchangeCount").gameObject) + " 2", TextWriter.Null));
            game.RunFrames(1);
            Assert.Equal("100", Label(popup, "_labelMerlinCoinCount"));
            Tap(popup, "_buttonExchange");
            Assert.True(game.RunUntil(() => game.Received("Merlin:buy").Length > 0, 60));
            Assert.Equal("91701", game.Received("Merlin:buy").Last()["shopId"].ToString());
            Assert.Equal("2", game.Received("Merlin:buy").Last()["amount"].ToString());
            Assert.True(game.RunUntil(() => Label(store, "_labelMerlinCoinCount") == "400", 60));
        }
        finally
        {
            game.CloseAll();
        }
    }
}
