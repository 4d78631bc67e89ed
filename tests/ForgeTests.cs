// Jobs 9-11: the forge with equipment and gems, the wishing well, and building glory, decorations and
// rural blocks; opened as the player opens them, from the city's buildings.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

[Collection(GameCollection.Name)]
public class ForgeTests
{
    const string Buildings = "/CitadelSystem/CityMapPrefabs(Clone)/BuildingRoot/";
    readonly GameFixture game;

    public ForgeTests(GameFixture game)
    {
        this.game = game;
    }

    /// <summary>Taps the building, then the button of its touch circle showing that icon.</summary>
    void TapBuildingButton(string building, string icon)
    {
        Assert.True(game.Click(Buildings + building));
        string circle = Buildings + building + "/CityTouchCircle(Clone)";
        string button = game.Screen(circle).Split('\n').Select(l => l.Split(" | ")[0]).First(p => p.EndsWith("/" + icon));
        Assert.True(game.Click(button.Substring(0, button.LastIndexOf('/'))));
        game.RunFrames(2);
    }

    static void BackToCity(GameFixture game)
    {
        UI.UIManager.inst.CloseDlg();
        UI.UIManager.inst.CloseAllPopup();
        BuildingController.UnselectBuilding();
        game.RunFrames(2);
        // An exception logged on the way stops the game's time for its restart box.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheForgeLeadsToForgingGemRefiningMeltingAndSteel()
    {
        try
        {
            TapBuildingButton("forge", "icon_city_info");
            var info = UnityEngine.Object.FindObjectOfType<ForgeBuildingInfoDlg>();
            Assert.Equal("LV 1[aaaaaa]/3", info.levelLabel.text);
            Assert.Equal(new[] { "[00ff00]+1.00 %[-]+[00ff00]1.00 %[-]", "[00ff00]+1.00 %[-]+[00ff00]1.00 %[-]" }, new[] { info.valueLabel1.text, info.valueLabel2.text });
            BackToCity(game);

            // The profile's helmet slot holds nothing: the forge (built) is offered in place of the armory,
            // and lists the scroll held, the sword it forges picked.
            AccountTests.OpenProfile(game);
            Assert.True(game.Click("/UIManager/ui2DCamera/PlayerProfileDlg(Clone)/equipment/helmet"));
            var forge = (UIButton)typeof(PlayerEquipmentDialog).GetField("m_GotoForgeButton", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(UnityEngine.Object.FindObjectOfType<PlayerEquipmentDialog>());
            Assert.True(forge.isEnabled);
            PrefabParts.Click(game, forge.gameObject, null);
            var scrolls = UnityEngine.Object.FindObjectOfType<EquipmentForgeDlg>().scrollContent.content;
            Assert.Equal(107301, scrolls.current.scrollInfo.internalId);
            Assert.Equal("1", scrolls.current.amount.text);
            Assert.Equal("00:01:00", scrolls.info.bottom.timeCost.text);
            // No forging runs: its timer, speed-up price and notice do not show; nor does the benefits' row template.
            Assert.False(scrolls.info.bottom.timerHUDUIItem.gameObject.activeInHierarchy || scrolls.info.bottom.goldSpeedupLabel.gameObject.activeInHierarchy || scrolls.info.bottom.desLabel.gameObject.activeInHierarchy || scrolls.info.benefitContent.template.gameObject.activeSelf);
            // No blank row beside the list's (the picked one is the list's), and no goto label with no goto button.
            Assert.True(scrolls.transform.Find("current") == null && scrolls.gotoBtnLabel == null);
            game.BackToCity();
            BackToCity(game);

            // The armory, from the armour slot's piece held; its gem tab: the gem held shows its experience,
            // and its refining lists the other gem to feed it.
            AccountTests.OpenProfile(game);
            Assert.True(game.Click("/UIManager/ui2DCamera/PlayerProfileDlg(Clone)/equipment/armor"));
            Assert.True(game.Click("/UIManager/ui2DCamera/PlayerEquipmentDlg(Clone)/m_GotoArmoryButton"));
            var treasury = UnityEngine.Object.FindObjectOfType<EquipmentTreasuryDlg>();
            Assert.True(treasury.equipmentContent.gameObject.activeSelf);
            // The gem handbook's button, with its label, shows on the gems tab only.
            Assert.False(treasury.gemHandbookBtn.gameObject.activeInHierarchy || treasury.gemHandbookLabel.gameObject.activeInHierarchy);
            // Its scrolls tab lists the sword's scroll held.
            Assert.True(game.Click("/UIManager/ui2DCamera/EquipmentTreasuryDlg(Clone)/tabBar/bar/buttons2"));
            Assert.Equal(107301, treasury.scrollContent.content.current.scrollInfo.internalId);
            // No blank row beside the list's; the goto label lies on its goto button.
            Assert.True(treasury.scrollContent.content.transform.Find("current") == null && treasury.scrollContent.content.gotoBtnLabel.transform.parent.name == "OnGogoForgeClick");
            // Its bottom shows the forge buttons, not the forging's timer; the tabs' benefit row templates do not show.
            Assert.True(treasury.scrollContent.content.info.bottom.normalBtn.gameObject.activeInHierarchy);
            Assert.DoesNotContain(new GameObject[] { treasury.scrollContent.content.info.bottom.timerHUDUIItem.gameObject, treasury.scrollContent.content.info.bottom.goldSpeedupLabel.gameObject, treasury.scrollContent.content.info.bottom.desLabel.gameObject, treasury.scrollContent.content.info.benefitContent.template.gameObject, treasury.equipmentContent.info.benefitContent.template.gameObject }, part => part.activeInHierarchy);
            Assert.True(game.Click("/UIManager/ui2DCamera/EquipmentTreasuryDlg(Clone)/tabBar/bar/buttons6"));
            Assert.True(treasury.gemContent.gameObject.activeSelf);
            Assert.Equal("20/100", treasury.gemContent.expValue.text);
            Assert.Equal("2/" + GemManager.Instance.GetGemBagCapacity(), treasury.gemContent.capacity.text);
            Assert.True(treasury.gemContent.refineBtn.isEnabled);
            // The gem handbook lists the attack gems, levels 1 and 2, under their category.
            Assert.True(game.Click("/UIManager/ui2DCamera/EquipmentTreasuryDlg(Clone)/gemHandbookBtn"));
            Assert.Equal(new[] { "+1", "+2" }, UnityEngine.Object.FindObjectOfType<EquipmentGemHandbookPopup>().GetComponentsInChildren<GemHandbookComponent>().Select(c => c.level.text));
            Assert.True(game.Click("/UIManager/ui2DCamera/EquipGemHandbookPopup(Clone)/OnCloseBtnClicked"));
            PrefabParts.Click(game, treasury.gemContent.refineBtn.gameObject, null);
            var refine = UnityEngine.Object.FindObjectOfType<EquipmentGemRefineDlg>();
            Assert.NotNull(refine);
            var feed = refine.GetComponentsInChildren<GemEnhanceComponent>().Single(c => c.gameObject.activeSelf);
            // The other gem picked is fed to it, after the confirmation: the refined gem's experience rises.
            Assert.True(game.Click(EngineLoop.PathOf(feed.toggle.gameObject)));
            Assert.True(game.Click("/UIManager/ui2DCamera/EquipmentGemRefineDlg(Clone)/OnEnhanceConfirmClick"));
            Assert.False(UnityEngine.Object.FindObjectOfType<GemEnhanceConfirmPopup>().template.gameObject.activeSelf);
            var fed = PrefabParts.Click(game, game.Find("/UIManager/ui2DCamera/EquipmentGemEnhanceConfirmPopup(Clone)/OnConfirmBtnClick"), "UserGem:upgradeGem");
            Assert.Equal(feed.gemData.ID, (long)fed["ate_ids"][0]);
            Assert.True(game.RunUntil(() => game.Find("/UIManager/ui2DCamera/EquipmentGemRefineDlg(Clone)/_TopInfo/_Slider/_ExpLabel").GetComponent<UILabel>().text == "30/100", 60));
            game.BackToCity();
            BackToCity(game);

            // The sword held has a gem slot open at its enhance 0: the gem in the bag is embedded, shown in the slot;
            // then taken out by the reclaim held, by a reclaim bought, and at last destroyed.
            const string U = "/UIManager/ui2DCamera/";
            const string Slot = U + "PlayerEquipmentDlg(Clone)/m_RightNormal/m_BenefitScrollView/m_BenefitTable/m_equipmentGemContainer/EquipmentGemItem(Clone)/grid/slotTemplate(Clone)";
            Func<string> slot = () => game.Find(Slot + "/label").GetComponent<UILabel>().text;
            Action embed = () =>
            {
                Assert.True(game.Click(Slot));
                // Gems lie in the bag: the no-gem tip does not show.
                Assert.False(UnityEngine.Object.FindObjectOfType<EquipmentGemInsetPopup>().emptyTip.gameObject.activeInHierarchy);
                Assert.True(game.Click(U + "EquipmentGemInsetPopup(Clone)/m_Grid/m_GemItemSlot(Clone)/m_Toggle"));
                Assert.Equal(102901, (long)PrefabParts.Click(game, game.Find(U + "EquipmentGemInsetPopup(Clone)/OnEmbedGemPressed"), "UserGem:inlayGem")["gem_id"]);
                Assert.True(game.RunUntil(() => slot() == "+1", 60));
            };
            AccountTests.OpenProfile(game);
            Assert.True(game.Click(U + "PlayerProfileDlg(Clone)/equipment/armor"));
            embed();
            Assert.True(game.Click(Slot));
            Assert.Equal(102012, (int)PrefabParts.Click(game, game.Find(U + "EquipmentGemRemovePopup(Clone)/m_Reclaim/OnReclaimPressed"), "Item:useConsumableItem")["item_id"]);
            Assert.True(game.RunUntil(() => slot() == "", 60));
            embed();
            Assert.True(game.Click(Slot));
            PrefabParts.Click(game, game.Find(U + "EquipmentGemRemovePopup(Clone)/m_BuyAndUse/OnBuyAndUsePressed"), "Item:buyAndUseConsumableGoods");
            Assert.True(game.RunUntil(() => slot() == "", 60));
            embed();
            Assert.True(game.Click(Slot));
            PrefabParts.Click(game, game.Find(U + "EquipmentGemRemovePopup(Clone)/OnDestroyPressed"), "UserGem:destroyGem");
            Assert.True(game.RunUntil(() => slot() == "" && DB.DBManager.inst.DB_Gems.GetGemData(102901) == null, 60));
            game.BackToCity();
            BackToCity(game);

            // A gem held in the bag, used: its popup's go-to-armory opens the armory.
            var bag = game.Link<ItemStoreAndShopDlg>("ItemStore/ItemStoreDlg");
            ItemRenderer gem = bag.itemStore.GetComponentsInChildren<ItemRenderer>().Single(r => r.ItemID == 102009);
            PrefabParts.Click(game, gem.gameObject, null);
            PrefabParts.Click(game, gem.GetComponentInParent<ItemGroupRenderer>().useBt.gameObject, "Item:useConsumableItem");
            Assert.True(game.RunUntil(() => game.Find(U + "GemUsedDetailPopup(Clone)/_ConfirmButton") != null, 60));
            Assert.True(game.Click(U + "GemUsedDetailPopup(Clone)/_ConfirmButton"));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<EquipmentTreasuryDlg>());
            game.BackToCity();
            BackToCity(game);

            // The furnace, the magic store's smelter, melts a chip held into a rune.
            Assert.True(game.Click("/CitadelSystem/CityMapPrefabs(Clone)/MapRoot/buildings/black_market"));
            game.RunFrames(5);
            Assert.True(game.Click("/CitadelSystem/CityMapPrefabs(Clone)/MapRoot/buildings/black_market/CityTouchCircle(Clone)/btnTemplate(Clone)[1]"));
            Assert.True(game.RunUntil(() => game.Find("/UIManager/ui2DCamera/MagicStoreDialog(Clone)/OpenMagicSelter") != null, 60));
            Assert.True(game.Click("/UIManager/ui2DCamera/MagicStoreDialog(Clone)/OpenMagicSelter"));
            var melt = UnityEngine.Object.FindObjectOfType<FurnaceItemsDlg>();
            Assert.Equal("MagicSelterDlg(Clone)", melt.name);
            FurnaceItem chips = melt.contents[0].GetComponentsInChildren<FurnaceItem>().Single();
            Assert.Equal("10", chips.count.text);
            // No reward row shows before a pick (the rows' template is hidden); the pick shows its reward's row.
            Assert.Empty(melt.rewards.GetComponentsInChildren<FurnaceReward>());
            PrefabParts.Click(game, chips.gameObject, null);
            var count = UnityEngine.Object.FindObjectsOfType<ItemUseOrBuyPopup>().Single(p => p.gameObject.activeInHierarchy);
            PrefabParts.Click(game, count.useBt.gameObject, null);
            Assert.True(melt.rewards.selterBt.isEnabled);
            Assert.Equal("x1", melt.rewards.GetComponentsInChildren<FurnaceReward>().Single().itemCount.text);
            PrefabParts.Click(game, melt.rewards.selterBt.gameObject, null);
            var sure = UnityEngine.Object.FindObjectsOfType<ChooseConfirmationBox>().Single(p => p.gameObject.activeInHierarchy);
            var smelt = PrefabParts.Click(game, sure.yesButton.gameObject, "magicStore:smeltingGoods");
            Assert.Equal(1, (int)((System.Text.Json.Nodes.JsonObject)smelt["goods"])["102005"]);
            // The reply takes the chip and gives its rune: the row counts nine.
            Assert.True(game.RunUntil(() => chips.count.text == "9", 60));
            BackToCity(game);

            // The steel shortcut: the three steel items held are used by count.
            var steel = game.Link<SteelItemsDlg>("Equipment/SteelItemsDlg");
            ShortCutItemRenderer row = steel.grid.GetComponentsInChildren<ShortCutItemRenderer>().Single();
            Assert.Equal("3", row.count.text);
            PrefabParts.Click(game, row.transform.Find("useButton").gameObject, null);
            var popup = UnityEngine.Object.FindObjectsOfType<ItemUseOrBuyPopup>().Single(p => p.gameObject.activeInHierarchy);
            Assert.Equal(102003, (int)PrefabParts.Click(game, popup.useBt.gameObject, "Item:useConsumableItem")["item_id"]);
            // The list is built again on the reply: the row shows the two left.
            Assert.True(game.RunUntil(() => steel.grid.GetComponentsInChildren<ShortCutItemRenderer>().SingleOrDefault()?.count.text == "2", 60));
            Assert.Equal(100, PlayerData.inst.userData.currency.steel);
            BackToCity(game);

            // The sword forged: its scroll's forge lacks the 100 steel (the profile's load tells none), bought
            // with gold; the forge's minute runs, then its bubble collects the sword into the bag.
            AccountTests.OpenProfile(game);
            Assert.True(game.Click(U + "PlayerProfileDlg(Clone)/equipment/helmet"));
            Assert.True(game.Click(U + "PlayerEquipmentDlg(Clone)/m_GotoForgeButton"));
            Assert.True(game.Click(U + "EquipmentForgeDlg(Clone)/scrollContent/content/info/bottom/normal/normalBtn"));
            var sent = PrefabParts.Click(game, game.Find(U + "BuildingResPopUp(Clone)/actionBtn"), "Blacksmith:forge");
            Assert.Equal(107301, (int)sent["scroll_id"]);
            Assert.Null(UnityEngine.Object.FindObjectOfType<EquipmentForgeDlg>());
            game.BackToCity();
            Assert.NotNull(game.Find(Buildings + "forge/CityTimerbar"));
            // The forge opened again shows the forging's timer, not its buttons; the timer's speed-up, for gold, ends it.
            AccountTests.OpenProfile(game);
            Assert.True(game.Click(U + "PlayerProfileDlg(Clone)/equipment/helmet"));
            Assert.True(game.Click(U + "PlayerEquipmentDlg(Clone)/m_GotoForgeButton"));
            Assert.False(UnityEngine.Object.FindObjectOfType<EquipmentForgeDlg>().scrollContent.content.info.bottom.normalBtn.gameObject.activeInHierarchy);
            Assert.NotNull(game.RunUntilReceived("City:speedUpByGold", () => Assert.True(game.Click(U + "EquipmentForgeDlg(Clone)/scrollContent/content/info/bottom/forging/timerHUDUIItem/speedUpBt"))));
            game.BackToCity();
            Assert.True(game.RunUntil(() => game.Find(Buildings + "forge/CollectionUI") != null, 100));
            PrefabParts.Click(game, game.Find(Buildings + "forge/CollectionUI"), "Blacksmith:collect");
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<EquipmentForgeSuccessfullyPopup>() != null, 60));
            Assert.Equal(107201, DB.DBManager.inst.GetInventory(BagType.Hero).GetMyItemByItemID(1002).internalId);
            Assert.Null(game.Find(Buildings + "forge/CollectionUI"));
            Assert.True(game.Click(U + "EquipmentForgeSuccessfullyPopup(Clone)/OnCloseBtnClick"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<EquipmentForgeSuccessfullyPopup>());
            BackToCity(game);

            // The armour slot holds two pieces now, the state's and the sword: the one picked is put on, the other
            // takes its place, then that is taken off.
            const string Piece = U + "PlayerEquipmentDlg(Clone)/m_RightNormal/";
            AccountTests.OpenProfile(game);
            Assert.True(game.Click(U + "PlayerProfileDlg(Clone)/equipment/armor"));
            int first = (int)PrefabParts.Click(game, game.Find(Piece + "m_EquipButton"), "Hero:equip")["item_id"];
            Assert.True(game.RunUntil(() => PlayerData.inst.heroData.equipments.GetSlotEquipID(1) == first, 60));
            Assert.True(game.RunUntil(() => game.Toast() == "Equipment put on.", 60));
            // The sword is of a suit: its one-piece benefit is reached, its two-piece one not.
            Assert.Equal(new[] { "(1/1)", "(1/2)" }, UnityEngine.Object.FindObjectOfType<EquipmentSuitItem>().GetComponentsInChildren<EquipmentSuitBenefitItem>()
                .Select(b => b.transform.Find("_labelCondition").GetComponent<UILabel>().text));
            var other = UnityEngine.Object.FindObjectsOfType<HeroItemSlot>().Single(s => s.transform.parent.name == "m_ItemGrid" && s.ItemData.itemId != first);
            Assert.True(game.Click(EngineLoop.PathOf(other.gameObject)));
            var replace = PrefabParts.Click(game, game.Find(Piece + "m_ReplaceButton"), "Hero:replaceEquipment");
            Assert.Equal(first, (int)replace["old_item_id"]);
            Assert.True(game.RunUntil(() => PlayerData.inst.heroData.equipments.GetSlotEquipID(1) == (int)other.ItemData.itemId, 60));
            Assert.Equal(other.ItemData.itemId, (int)PrefabParts.Click(game, game.Find(Piece + "m_UnequipButton"), "Hero:unequip")["item_id"]);
            Assert.True(game.RunUntil(() => PlayerData.inst.heroData.equipments.GetSlotEquipID(1) == 0 && game.Find(Piece + "m_EquipButton") != null, 60));
            Assert.True(game.RunUntil(() => game.Toast() == "Equipment taken off.", 600));
            game.BackToCity();
            BackToCity(game);

            // The armory's chips tab: the sword scroll's chip held, ten of the five a scroll takes, synthesizes the
            // scroll; its success popup synthesizes again, and its view shows the scroll on the scrolls tab.
            AccountTests.OpenProfile(game);
            Assert.True(game.Click(U + "PlayerProfileDlg(Clone)/equipment/armor"));
            Assert.True(game.Click(U + "PlayerEquipmentDlg(Clone)/m_GotoArmoryButton"));
            Assert.True(game.Click(U + "EquipmentTreasuryDlg(Clone)/tabBar/bar/buttons0"));
            Assert.Equal("[FFFFFF]10[-]/5", game.Find(U + "EquipmentTreasuryDlg(Clone)/scrollChipContent/grid/template(Clone)/amount").GetComponent<UILabel>().text);
            Assert.Equal(107501, (int)PrefabParts.Click(game, game.Find(U + "EquipmentTreasuryDlg(Clone)/scrollChipContent/synthesizeBtn"), "Blacksmith:combineScroll")["chip_id"]);
            Assert.True(game.RunUntil(() => game.Find(U + "SynthesizeSuccessfullyPopup(Clone)/synthesizeBtn") != null, 60));
            PrefabParts.Click(game, game.Find(U + "SynthesizeSuccessfullyPopup(Clone)/synthesizeBtn"), "Blacksmith:combineScroll");
            Assert.True(game.RunUntil(() => game.Find(U + "SynthesizeSuccessfullyPopup(Clone)/OnViewBtnClick") != null, 60));
            Assert.True(game.Click(U + "SynthesizeSuccessfullyPopup(Clone)/OnViewBtnClick"));
            // The tab shows at once, the scroll is picked a tenth of a second later.
            game.RunFrames(30);
            var armory = UnityEngine.Object.FindObjectOfType<EquipmentTreasuryDlg>();
            Assert.True(armory.scrollContent.gameObject.activeSelf);
            Assert.Equal(107301, armory.scrollContent.content.current.scrollInfo.internalId);
            // The sword held: its scroll leads to the sword's enhance, whose benefit row templates do not show.
            Assert.True(game.Click(U + "EquipmentTreasuryDlg(Clone)/scrollContent/content/info/normal/OnGogoForgeClick"));
            var enhance = UnityEngine.Object.FindObjectOfType<EquipmentEnhanceDlg>();
            Assert.False(enhance.currentBenefits.template.gameObject.activeSelf || enhance.nextBenefits.template.gameObject.activeSelf);
            game.BackToCity();
        }
        finally
        {
            BackToCity(game);
        }
    }

    [Fact]
    public void APieceHeldInTheProfilesEquipmentShowsItsTipTillItIsLetGo()
    {
        try
        {
            // The armour slot's piece held down: after half a second its tip shows, the piece's equipment part
            // in the tip's first column; let go, the tip closes.
            AccountTests.OpenProfile(game);
            Assert.True(game.Click("/UIManager/ui2DCamera/PlayerProfileDlg(Clone)/equipment/armor"));
            // The piece picked shows its benefit.
            var benefit = game.Find("/UIManager/ui2DCamera/PlayerEquipmentDlg(Clone)/m_RightNormal/m_BenefitScrollView/m_BenefitTable/m_BenefitRenderer(Clone)").GetComponent<HeroItemBenefitRenderer>();
            Assert.Equal("Infantry Health", benefit.m_Title.text);
            Assert.Contains("+5.00 %", benefit.m_Degree.text);
            HeroItemSlot row = UnityEngine.Object.FindObjectsOfType<HeroItemSlot>().First(s => s.transform.parent.name == "m_ItemGrid");
            Assert.True(game.Press(EngineLoop.PathOf(row.gameObject)));
            game.RunFrames(5);
            Assert.Null(UnityEngine.Object.FindObjectOfType<ItemTipPopup>());
            game.RunFrames(35);
            var tip = UnityEngine.Object.FindObjectOfType<ItemTipPopup>();
            Assert.True(tip.equipInfo.gameObject.activeInHierarchy);
            Assert.Same(tip.containers[0].table.transform, tip.equipInfo.transform.parent);
            Assert.Equal(row.ItemData.itemId, tip.equipInfo.equipComponent.componentData.itemId);
            // Its benefit follows it in the tip.
            var tipBenefit = tip.benefitContent.grid.GetComponentInChildren<EquipmentBenefitComponent>();
            Assert.Equal("Infantry Health", tipBenefit.descriptionLabel.text);
            Assert.Contains("+5.00 %", tipBenefit.valueLabel.text);
            Assert.True(game.Release());
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ItemTipPopup>() == null, 5));
        }
        finally
        {
            game.BackToCity();
            BackToCity(game);
        }
    }

    [Fact]
    public void TheWishingWellShowsItsYieldsAndGrantsAWishForGold()
    {
        try
        {
            TapBuildingButton("wish_well", "icon_city_info");
            var info = UnityEngine.Object.FindObjectOfType<WishWellBuildingInfoDlg>();
            Assert.Equal(new[] { "1000", "1000", "250", "100", "3" },
                new[] { info.valueLabel1, info.valueLabel2, info.valueLabel3, info.valueLabel4, info.valueLabel5 }.Select(l => l.text));
            // The well's other info dialog, with the well still selected.
            var more = game.Link<BuildingInfoWishWellDialog>("BuildingInfo/BuildingInfoWishWellDialog");
            Assert.Equal("1/30", more.m_Level.text);
            Assert.EndsWith(": 250", more.m_Ore.text);
            Assert.EndsWith(": 3", more.m_Gem.text);
            BackToCity(game);

            TapBuildingButton("wish_well", "icon_wish_well");
            game.RunFrames(5);
            var popup = UnityEngine.Object.FindObjectOfType<WishWellPopup>();
            WishWellItemRenderer food = popup.m_WishWellItems[0];
            // The wish's animation is a template that does not show before a wish.
            Assert.False(popup.m_AnimControlPrefab.activeInHierarchy);
            Assert.True(food.gameObject.activeInHierarchy);
            Assert.Equal("1,000", food.m_Count.text);
            Assert.Equal("5", food.m_Price.text);

            Assert.Equal("food", (string)PrefabParts.Click(game, food.gameObject, "Wishing:wish")["type"]);
            game.RunFrames(5);
            // The second gold wish of food costs the table's second price; the wish shows its double gain.
            Assert.Equal("10", food.m_Price.text);
            var anim = popup.m_RootNode.GetComponentInChildren<WishWellAnimController>();
            Assert.Equal("2,000", anim.m_Quantity.text);
            Assert.Equal("x2", anim.m_Critical.text);

            // With no free gem left, the well offers the three gems held: two of them are used, and are the well's.
            const string Use = "/UIManager/ui2DCamera/UseItemPopup(Clone)/";
            Assert.True(game.Click("/UIManager/ui2DCamera/WishWellPopup(Clone)/m_AddButton"));
            Assert.True(game.Click(Use + "OnAdd"));
            Assert.True(game.Click(Use + "OnAdd"));
            Assert.True(game.Click(Use + "OnSubstract"));
            Assert.Equal("2", game.Find(Use + "m_Input").GetComponent<UIInput>().value);
            var used = PrefabParts.Click(game, game.Find(Use + "m_UseButton"), "Item:useConsumableItem");
            Assert.Equal(122301, (int)used["item_id"]);
            Assert.Equal(2, (int)used["amount"]);
            Assert.True(game.RunUntil(() => popup.m_GemCount.text.EndsWith(": 2") && !popup.m_AddButton.gameObject.activeSelf, 60));
            Assert.True(game.Click("/UIManager/ui2DCamera/WishWellPopup(Clone)/OnCloseButtonPressed"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<WishWellPopup>());
        }
        finally
        {
            BackToCity(game);
        }
    }

    [Fact]
    public void AStrongholdsLookPreviewedAndReplacedInTheSameFrameLeavesOnlyTheLast()
    {
        try
        {
            TapBuildingButton("stronghold", "icon_decoration");
            var decoration = UnityEngine.Object.FindObjectOfType<BuildingDecorationDlg>();
            BuildingDecoration stronghold = CitadelSystem.inst.MStronghold.GetComponent<BuildingDecoration>();
            stronghold.PreView("");
            game.RunFrames(2);
            // The gold look is picked, and before it has loaded the city's own look, none, is shown again.
            decoration.OnItemSelected(102007);
            stronghold.PreView("");
            game.RunFrames(5);
            Assert.Null(game.Find(Buildings + "stronghold/decoration_gold_city"));
        }
        finally
        {
            BackToCity(game);
        }
    }

    [Fact]
    public void ABuildingsGloryRisesTheStrongholdIsDecoratedAndARuralBlockUnlocks()
    {
        try
        {
            // The forge's glory: level 0 to 1 takes two of the three stones held.
            TapBuildingButton("forge", "icon_glory_upgrade");
            var glory = UnityEngine.Object.FindObjectOfType<BuildingGloryUpgradeDlg>();
            Func<string, string> label = name => ((UILabel)typeof(BuildingGloryUpgradeDlg).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(glory)).text;
            Assert.Equal("2", label("_labelButtonPropsCount"));
            Assert.Equal("3", label("_labelPropsCount"));
            // Its benefit row's template does not show.
            Assert.False(glory.transform.Find("_itemPrefab").gameObject.activeInHierarchy);
            var sent = PrefabParts.Click(game, ((UIButton)typeof(BuildingGloryUpgradeDlg).GetField("_buttonUpgradeGlory", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(glory)).gameObject, "City:upgradeGlory");
            Assert.Equal(102001, (long)sent["building_id"]);
            // The reply raises the forge's glory to 1 (the table's last) and takes the two stones.
            Assert.True(game.RunUntil(() => label("_labelPropsCount") == "1", 60));
            Assert.EndsWith("1/1", label("_labelLevelProgress"));
            // Maxed: the upgrade button hides, and its cost with it.
            Func<string, GameObject> part = name => ((Component)typeof(BuildingGloryUpgradeDlg).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(glory)).gameObject;
            Assert.DoesNotContain(new[] { "_buttonUpgradeGlory", "_textureButtonProps", "_labelButtonPropsCount" }, name => part(name).activeInHierarchy);
            // Its help tells of the glory (help_inside's row): its title and description.
            Assert.True(game.Click("/UIManager/ui2DCamera/BuildingGloryUpgradeDlg(Clone)/OnGloryHelpBtnPressed"));
            Assert.Equal("Building Glory", game.Find("/UIManager/ui2DCamera/HelpPopup(Clone)/title").GetComponent<UILabel>().text);
            Assert.StartsWith("Use glory stones", game.Find("/UIManager/ui2DCamera/HelpPopup(Clone)/description").GetComponent<UILabel>().text);
            Assert.True(game.Click("/UIManager/ui2DCamera/HelpPopup(Clone)/OnCloseClick"));
            BackToCity(game);

            // The stronghold's decorations: a gold one is bought and put on at once.
            TapBuildingButton("stronghold", "icon_decoration");
            var decoration = UnityEngine.Object.FindObjectOfType<BuildingDecorationDlg>();
            // It opens on the city's view: only the kingdom view's button shows, not the kingdom's view.
            Assert.Equal(new[] { false, true, false, false }, new[] { decoration.cityBt.gameObject, decoration.kingdomBt.gameObject, decoration.target, decoration.kingdomtarget }.Select(o => o.activeInHierarchy));
            var shop = decoration.itemsShop;
            ShopItemRenderer gold = shop.GetComponentsInChildren<ShopItemRenderer>().Single(r => r.Shop_ID == 102105);
            Assert.Equal("300", gold.priceLabel.text);
            PrefabParts.Click(game, gold.buyButton.gameObject, null);
            var confirm = UnityEngine.Object.FindObjectsOfType<MessageBoxWith2Buttons>().Single(p => p.gameObject.activeInHierarchy);
            Assert.Equal(102105, (int)PrefabParts.Click(game, confirm.yesButton.gameObject, "Item:buyAndUseConsumableGoods")["goods_id"]);
            // The reply puts the gold decoration on the stronghold, for the 300 gold it cost.
            Assert.True(game.RunUntil(() => game.Find(Buildings + "stronghold/decoration_gold_city") != null, 120));
            Assert.Equal(700, PlayerData.inst.hostPlayer.Currency);
        }
        finally
        {
            BackToCity(game);
        }

        // The city map's first locked block (rural_unblock.json: stronghold 2, 1,000 food and wood).
        const string block = "/CitadelSystem/CityMapPrefabs(Clone)/MapRoot/Rural/ruralBlock1";
        try
        {
            Assert.True(game.Click(block));
            var unlock = UnityEngine.Object.FindObjectOfType<RuralBlockUnlockDialog>();
            Assert.Equal(new[] { "/1,000", "/1,000" }, unlock.GetComponentsInChildren<ConstructionRequirementBtn>()
                .Where(b => b.gameObject.activeSelf).Select(b => b.mRequirementLabel.text.Substring(b.mRequirementLabel.text.IndexOf('/'))));
            // The resources are enough: no row shows its get-more button, nor its label.
            Assert.DoesNotContain(unlock.GetComponentsInChildren<ConstructionRequirementBtn>(), b => b.mGetMoreBtn.activeInHierarchy || b.mLabel.gameObject.activeInHierarchy);
            var sent = PrefabParts.Click(game, unlock.transform.Find("unlockBtn").gameObject, "City:blockUnlock");
            Assert.Equal(7401, (int)sent["block_id"]);
            Assert.False((bool)sent["instant"]);
            // The answer closes the dialog and the block falls, then leaves the map.
            Assert.True(game.RunUntil(() => game.Find(block) == null, 3000));
            Assert.Null(UnityEngine.Object.FindObjectOfType<RuralBlockUnlockDialog>());
        }
        finally
        {
            BackToCity(game);
        }
    }
}

/// <summary>What the tests of ForgeTests and EventTests do as the loop's `send` does.</summary>
static class PrefabParts
{
    /// <summary>Calls the handler that a button wired in the prefab calls on that object (the loop's
    /// `send`), then runs frames until the server took that action (if one is named); its params.</summary>
    public static System.Text.Json.Nodes.JsonObject Send(GameFixture game, GameObject target, string method, string action)
    {
        return Act(game, () => Assert.Null(EngineLoop.Execute("send " + EngineLoop.PathOf(target) + " " + method, TextWriter.Null)), method, action);
    }

    /// <summary>Taps the button as the loop's `click` does, then as Send.</summary>
    public static System.Text.Json.Nodes.JsonObject Click(GameFixture game, GameObject button, string action)
    {
        return Act(game, () => Assert.True(game.Click(EngineLoop.PathOf(button)), EngineLoop.PathOf(button) + " took no tap"), button.name, action);
    }

    static System.Text.Json.Nodes.JsonObject Act(GameFixture game, Action act, string method, string action)
    {
        int before = action == null ? 0 : game.Received(action).Length;
        string errors = "";
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) errors += "\n" + text + "\n" + stack; };
        Application.logMessageReceived += log;
        try
        {
            act();
            game.RunFrames(1);
            Assert.True(errors.Length == 0, method + " logged" + errors);
            if (action == null) return null;
            Assert.True(game.RunUntil(() => game.Received(action).Length > before, 300), action + " not sent" + errors);
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
        game.RunFrames(2);
        return game.Received(action).Last();
    }
}
