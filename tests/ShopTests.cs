// Jobs 12-15: the inventory and the use of items, the item stores, the in-app store and its packages
// (payments answer unpaid), and VIP.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

[Collection(GameCollection.Name)]
public class ShopTests
{
    readonly GameFixture game;

    public ShopTests(GameFixture game)
    {
        this.game = game;
    }

    static void BackToCity(GameFixture game)
    {
        CitadelSystem.inst.OnCityMapClicked();
        game.CloseAll();
        // An exception logged on the way stops the game's time for its restart box.
        Assert.Equal(1f, Time.timeScale);
    }

    const string Hud = "/UIManager/ui2DCamera/PublicHUD(Clone)";

    /// <summary>Taps the HUD's button at the path and runs a frame.</summary>
    void Press(string path)
    {
        Assert.True(game.Click(Hud + path), path);
        game.RunFrames(2);
    }

    const string Map = "/CitadelSystem/CityMapPrefabs(Clone)/MapRoot/buildings/";

    [Fact]
    public void VipShowsThePointsToTheNextLevelAndUsesAVipPointItem()
    {
        try
        {
            var vip = game.Link<VIPDlg>("VIP/VIPDlg");
            Assert.Equal("0 / 100", vip.xpProgressLabel.text);
            Assert.Equal("1", vip.streakCount.text);
            // Its levels, one row a level from the player's (1) up; his level's bonus listed; the row templates hidden.
            Assert.Equal(ConfigManager.inst.DB_VIP_Level.levelDatas.Count, vip.vipLevelTable.GetComponentsInChildren<VIPLevelUIEntry>().Length);
            Assert.Equal(new[] { "+5%" }, vip.statTable.GetComponentsInChildren<VIPStatEntry>().Select(e => e.statBonusAmount.text));
            Assert.False(vip.vipLevelTemplate.activeSelf || vip.statBonusTemplate.activeSelf);

            // Its "VIP points now" leads where the HUD's gold does: the in-app store.
            Assert.True(game.Click(EngineLoop.PathOf(vip.transform.Find("OnClickVIPPointsNow").gameObject)));
            game.RunFrames(2);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<IAPStoreDialog>());
            BackToCity(game);

            // The VIP base compares his level's bonuses with the next's (two rows each), its row templates hidden;
            // its add-points button lists the VIP point items.
            var vipBase = game.Link<VIPBacePopup>("VIP/VipBaseDlg");
            Assert.Equal(4, vipBase.entriesGrid.GetComponentsInChildren<VIPEntryRender>().Length);
            Assert.False(vipBase.templateDark.gameObject.activeSelf || vipBase.templateBright.gameObject.activeSelf);
            Assert.True(game.Click("/UIManager/ui2DCamera/VipBaseDlg(Clone)/addVIPPointBtn"));
            var points = UnityEngine.Object.FindObjectOfType<VIPPointItemsDlg>();
            game.RunFrames(1);
            VIPListItem row = points.items[0];
            Assert.Equal("x2", row.ownNum.text);
            Assert.True(row.useBtn.gameObject.activeInHierarchy);
            Assert.False(row.buyBtn.gameObject.activeInHierarchy);
            Assert.True(game.Click(EngineLoop.PathOf(row.useBtn.gameObject)));
            var popup = UnityEngine.Object.FindObjectOfType<ItemUseOrBuyPopup>();
            var used = PrefabParts.Click(game, popup.useBt.gameObject, "Item:useConsumableItem");
            Assert.Equal(102001, (int)used["item_id"]);
            game.RunFrames(2);
            // The server's answer closes the popup (its toast shown).
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ItemUseOrBuyPopup>(), p => p.gameObject.activeInHierarchy);

            // A VIP time item not owned (the VIP base's activate button lists them) is bought and used at its shop price.
            Assert.True(game.Click("/UIManager/ui2DCamera/VIPPointItemsDlg(Clone)/BT_Back"));
            Assert.True(game.Click("/UIManager/ui2DCamera/VipBaseDlg(Clone)/activeBtn"));
            var times = UnityEngine.Object.FindObjectOfType<VIPItemsDlg>();
            game.RunFrames(1);
            row = times.items[0];
            Assert.Equal("x0", row.ownNum.text);
            Assert.Equal("200", row.itemPrice.text);
            Assert.True(game.Click(EngineLoop.PathOf(row.buyBtn.gameObject)));
            popup = UnityEngine.Object.FindObjectsOfType<ItemUseOrBuyPopup>().Single(p => p.gameObject.activeInHierarchy);
            var bought = PrefabParts.Click(game, popup.buyAndUseBt.gameObject, "Item:buyAndUseConsumableGoods");
            Assert.Equal(102102, (int)bought["goods_id"]);
            // The VIP runs (its job): the base shows its time left, the activating button in the activate's stead.
            Assert.True(game.RunUntil(() => vipBase.vipRemainingLabel.text.StartsWith("23h") && vipBase.activingBtn.gameObject.activeInHierarchy && !vipBase.activeBtn.gameObject.activeInHierarchy, 120));
        }
        finally
        {
            BackToCity(game);
        }
    }

    [Fact]
    public void TheBagListsTheItemsHeldUsesTwoOfOneAndComposesAnother()
    {
        try
        {
            var store = game.Link<ItemStoreAndShopDlg>("ItemStore/ItemStoreDlg");
            game.RunFrames(2);
            ItemRenderer food = store.itemStore.GetComponentsInChildren<ItemRenderer>().Single(r => r.ItemID == 4004);
            Assert.Equal("5", food.labels[0].text);
            // No tile shows a mark of being picked, nor a cooldown (none runs); no group its details (name, use,
            // highlights); the top bar its tabs' chosen states.
            Assert.DoesNotContain(store.itemStore.GetComponentsInChildren<ItemRenderer>(), r => r.selectedImage.gameObject.activeInHierarchy || r.labelCdTime.gameObject.activeInHierarchy);
            Assert.DoesNotContain(store.itemStore.GetComponentsInChildren<ItemGroupRenderer>(), g => g.detailContent.activeSelf || g.itemName.gameObject.activeInHierarchy || g.bgs.Any(b => b.gameObject.activeInHierarchy));
            Assert.False(store.buttonBar.buttons[1].activeSelf || store.buttonBar.buttons[3].activeSelf);
            PrefabParts.Click(game, food.gameObject, null);
            var group = food.GetComponentInParent<ItemGroupRenderer>();
            Assert.True(group.detailContent.activeSelf);
            Assert.Single(group.bgs, b => b.gameObject.activeInHierarchy);
            Assert.True(group.useBt.gameObject.activeSelf);
            // Five 1K food held: the count to use is asked first; a tap on + moves it one up, to two.
            PrefabParts.Click(game, group.useBt.gameObject, null);
            var popup = UnityEngine.Object.FindObjectsOfType<ItemUseOrBuyPopup>().Single(p => p.gameObject.activeInHierarchy);
            Assert.Equal("/5", popup.maxCountLabel.text);
            Assert.Equal("1", popup.inputCountLabel.value);
            // The buy panel's parts stay hidden in use.
            Assert.DoesNotContain(new Component[] { popup.buytitle, popup.buyIcon, popup.buyProgressBar, popup.price, popup.buyAndUsePrice }, c => c.gameObject.activeInHierarchy);
            PrefabParts.Click(game, popup.rightButton.gameObject, null);
            Assert.Equal("2", popup.inputCountLabel.value);
            var used = PrefabParts.Click(game, popup.useBt.gameObject, "Item:useConsumableItem");
            Assert.Equal(4004, (int)used["item_id"]);
            Assert.Equal(2, (int)used["amount"]);
            game.RunFrames(2);
            // The server's reply carries the count left, three.
            Assert.Equal(3, DB.DBManager.inst.DB_Item.GetQuantity(4004));
            Assert.True(game.RunUntil(() => food.labels[0].text == "3", 30));

            // Ten chips make two of what five compose.
            ItemRenderer chip = store.itemStore.GetComponentsInChildren<ItemRenderer>().Single(r => r.ItemID == 102005);
            PrefabParts.Click(game, chip.gameObject, null);
            // The food's group, closed, hides its name and highlight with its details.
            Assert.False(food.GetComponentInParent<ItemGroupRenderer>().itemName.gameObject.activeInHierarchy || food.GetComponentInParent<ItemGroupRenderer>().bgs.Any(b => b.gameObject.activeInHierarchy));
            group = chip.GetComponentInParent<ItemGroupRenderer>();
            Assert.True(group.composeBt.gameObject.activeSelf);
            PrefabParts.Click(game, group.composeBt.gameObject, null);
            var compose = UnityEngine.Object.FindObjectsOfType<ItemComposePopup>().Single(p => p.gameObject.activeInHierarchy);
            Assert.Equal("2", compose.tarNum.text);
            PrefabParts.Click(game, compose.spb.addButton.gameObject, null);
            var composed = PrefabParts.Click(game, compose.useBtn.gameObject, "Item:compose");
            Assert.Equal(102301, (int)composed["compose_id"]);
            Assert.Equal(1, (int)composed["amount"]);
            BackToCity(game);

            // The bag's second tab, the general items: the VIP points held, and not the food.
            store = game.Link<ItemStoreAndShopDlg>("ItemStore/ItemStoreDlg");
            Assert.True(game.Click("/UIManager/ui2DCamera/ItemStoreDlg(Clone)/itemStore/buttonBar/buttons2"));
            game.RunFrames(2);
            var general = store.itemStore.GetComponentsInChildren<ItemRenderer>().Select(r => r.ItemID).ToList();
            Assert.Contains(102001, general);
            Assert.DoesNotContain(4004, general);
        }
        finally
        {
            BackToCity(game);
        }
    }

    [Fact]
    public void AnItemNotHeldIsNotUsed()
    {
        try
        {
            // The VIP time item, none held: its popup offers to buy and use it, not to use it.
            Assert.Equal(0, DB.DBManager.inst.DB_Item.GetQuantity(102002));
            // The base's activate button (or, while the VIP runs, its activating button) lists the VIP time items.
            var vipBase = game.Link<VIPBacePopup>("VIP/VipBaseDlg");
            Assert.True(game.Click(EngineLoop.PathOf((vipBase.activeBtn.gameObject.activeInHierarchy ? vipBase.activeBtn : vipBase.activingBtn).gameObject)));
            Assert.True(game.Click("/UIManager/ui2DCamera/VIPItemsDlg(Clone)/grid/itemPrefab(Clone)/buyBtn"));
            game.RunFrames(2);
            const string Popup = "/UIManager/ui2DCamera/ItemUseOrBuyPopup(Clone)/";
            Assert.Null(game.Find(Popup + "useContent/useBt"));
            Assert.NotNull(game.Find(Popup + "buyContent/buyAndUseBt"));
            // Its close closes it.
            Assert.True(game.Click(Popup + "OnCloseHandler"));
            Assert.True(game.RunUntil(() => game.Find(Popup + "buyContent/buyAndUseBt") == null, 10));
            // Nor does the bag's use go out for it.
            int before = game.Received("Item:useConsumableItem").Length;
            ItemBag.Instance.UseItem(102002, 1, null, null);
            game.RunFrames(5);
            Assert.Equal(before, game.Received("Item:useConsumableItem").Length);
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheItemStoresSellForGoldAndForRunes()
    {
        try
        {
            var store = game.Link<ItemStoreAndShopDlg>("ItemStore/ItemStoreDlg");
            // The shop's tab.
            Assert.True(game.Click(EngineLoop.PathOf(store.buttonBar.buttons[2])));
            game.RunFrames(2);
            Assert.True(store.shop.gameObject.activeSelf);
            Assert.False(store.itemStore.gameObject.activeSelf);
            // The row template stays hidden beside its copies, as does the shop's icon group's template (never copied).
            Assert.False(store.shop.groupPrefab.gameObject.activeSelf || store.shop.group.iconPrefab.gameObject.activeSelf);

            ShopItemRenderer food = store.shop.GetComponentsInChildren<ShopItemRenderer>().Single(r => r.Shop_ID == 102104);
            Assert.Equal("20", food.priceLabel.text);
            // A good's tap shows its detail in the tip's place.
            Assert.True(game.Click(EngineLoop.PathOf(food.gameObject)));
            game.RunFrames(2);
            Assert.True(store.shop.shopItemDetail.gameObject.activeSelf);
            PrefabParts.Click(game, food.buyButton.gameObject, null);
            var popup = UnityEngine.Object.FindObjectsOfType<ItemUseOrBuyPopup>().Single(p => p.gameObject.activeInHierarchy);
            var bought = PrefabParts.Click(game, popup.buybutton.gameObject, "Item:buyConsumableGoods");
            Assert.Equal(102104, (int)bought["goods_id"]);
            Assert.Equal(1, (int)bought["amount"]);
            // The reply: the 10K food held, the 20 gold it cost taken.
            Assert.True(game.RunUntil(() => store.gold.text == "980", 60));
            Assert.Equal(1, DB.DBManager.inst.DB_Item.GetQuantity(102004));
            // The shop's second tab, the general goods: the VIP points, and not the food.
            Assert.True(game.Click("/UIManager/ui2DCamera/ItemStoreDlg(Clone)/shop/buttonBar/buttons2"));
            game.RunFrames(2);
            var goods = store.shop.GetComponentsInChildren<ShopItemRenderer>().Select(r => r.Shop_ID).ToList();
            Assert.Contains(102101, goods);
            Assert.DoesNotContain(102104, goods);
            BackToCity(game);

            // The black market's magic store loads its goods on its next second: two 10K food for three of the five runes held.
            Assert.NotNull(game.RunUntilReceived("magicStore:loadGoods", () => game.TapCircle(Map + "black_market", "icon_magic_store")));
            MagicStoreDlg magic = UnityEngine.Object.FindObjectOfType<MagicStoreDlg>();
            MagicStoreItemSlot slot = null;
            Assert.True(game.RunUntil(() => (slot = magic.GetComponentsInChildren<MagicStoreItemSlot>().FirstOrDefault(s => s.name == "item_slot_100")) != null, 120));
            Assert.Equal(3, slot.costValue);
            // The runes' cost row template stays hidden beside its copies.
            Assert.False(magic.transform.Find("costItemPrefab").gameObject.activeSelf);
            Assert.Contains(slot.GetComponentsInChildren<UILabel>(), l => l.text == "x 2");
            Assert.Equal(1, (int)PrefabParts.Click(game, slot.transform.Find("BT_Buy").gameObject, "magicStore:buyGoods")["slot_id"]);
            // The reply: two runes left, the two 10K food held.
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_Item.GetQuantity(102008) == 2, 60));
            Assert.Equal(2, DB.DBManager.inst.DB_Item.GetQuantity(102004));
            // The day's first refresh is free: sent at once, it puts five 1K ore in the slot for two runes.
            PrefabParts.Click(game, game.Find("/UIManager/ui2DCamera/MagicStoreDialog(Clone)/BT_refresh"), "magicStore:refreshGoods");
            Assert.True(game.RunUntil(() => slot.costValue == 2, 120));
            Assert.Contains(slot.GetComponentsInChildren<UILabel>(), l => l.text == "x 5");
            BackToCity(game);

            // The buy-and-use box of a shop item, as a legend's skill points' + offers it (BuyAndUsePopup): five at once.
            var legends = game.Link<LegendListDlg>("Legend/LegendListDlg");
            Assert.True(game.Click(EngineLoop.PathOf(legends.grid.GetComponentsInChildren<LegendItem>().First(r => r.content.activeSelf).gameObject)));
            Assert.True(game.Click(EngineLoop.PathOf(UnityEngine.Object.FindObjectOfType<LegendDetailDlg>().transform.Find("OnAddBtnPress").gameObject)));
            var box = UnityEngine.Object.FindObjectsOfType<StoreBuyAndUseDialog>().Single(p => p.gameObject.activeInHierarchy);
            Assert.Equal("100", box.m_Price.text);
            Assert.Equal("500", box.m_totalPrice.text);
            var five = PrefabParts.Click(game, box.transform.Find("OnBuy5").gameObject, "Item:buyConsumableGoods");
            Assert.Equal(13001, (int)five["goods_id"]);
            Assert.Equal(5, (int)five["amount"]);
            // The five held, the box offers their use.
            Assert.True(game.RunUntil(() => box.m_UseButton.isEnabled, 60));
            Assert.EndsWith("]5[-]", box.m_OwnCount.text);
            Assert.Equal(13001, (int)PrefabParts.Click(game, box.m_UseButton.gameObject, "Item:useConsumableItem")["item_id"]);
            Assert.True(game.RunUntil(() => box.m_OwnCount.text.EndsWith("]4[-]"), 60));
            PrefabParts.Click(game, box.transform.Find("OnCloseBtnPress").gameObject, null);
            Assert.Null(UnityEngine.Object.FindObjectOfType<StoreBuyAndUseDialog>());
        }
        finally
        {
            BackToCity(game);
            // The gold goes back as the server would push it: the other tests count on the 1,000 held.
            MapTests.Push(new System.Collections.Hashtable { { "user", new System.Collections.ArrayList { Utils.Hash("uid", 10001, "currency", Utils.Hash("gold", 1000)) } } });
        }
    }

    [Fact]
    public void TheInAppStoreOffersGoldAndAnUnpaidPurchaseGivesNone()
    {
        try
        {
            // The HUD's gold.
            long held = PlayerData.inst.userData.currency.gold;
            string shown = Utils.FormatThousands(held.ToString());
            Press("/mGoldValue");
            var iap = UnityEngine.Object.FindObjectOfType<IAPStoreDialog>();
            Assert.Equal(shown, iap.m_GoldCount.text);
            // Each dialog's row templates stay hidden beside their rows.
            Assert.False(iap.m_PackagePrefab.activeInHierarchy || iap.m_GoldPrefab.activeInHierarchy);
            var gold = iap.m_Table.GetComponentsInChildren<IAPStoreGoldRenderer>().Single(r => r.GoldInfo.id == "gold_pack_1");
            Assert.Equal("500", gold.m_Quantity.text);
            Assert.Equal("+100", gold.m_Addition.text);
            Assert.True(gold.m_GoodButton.gameObject.activeSelf);
            Assert.Equal("$4.99", gold.m_GoodPrice.text);

            PrefabParts.Click(game, gold.m_GoodButton.gameObject, null);
            game.RunFrames(5);
            // The store answers unpaid: the blocker lifts and the gold stays.
            Assert.False(UI.UIManager.inst.manualBlocker.activeSelf);
            Assert.Equal(held, PlayerData.inst.userData.currency.gold);
            Assert.Equal(shown, iap.m_GoldCount.text);

            // The starter package the server lists (Player:getIapPackage): half price, and it too goes unpaid.
            var package = iap.m_Table.GetComponentsInChildren<IAPStorePackageRenderer>().Single(r => r.Package.id == "package_starter");
            Assert.Equal("50%", package.m_Panel.m_Discount.text);
            Assert.Equal("$9.99", package.m_Panel.m_Price2.text);
            // Its rewards (ten 1-minute speed-ups, five 1K food) list in its grid, its reward template hidden.
            Assert.False(package.m_ItemPrefab.activeSelf);
            Assert.Equal(new[] { "10", "5" }, package.m_Grid.GetComponentsInChildren<IAPStoreContentRenderer>().Select(c => c.m_ItemCount.text));
            BackToCity(game);
            Press("/entries/IAPHUD/m_RootNode");
            var recommended = UnityEngine.Object.FindObjectOfType<IAPRecommendedPackageDialog>();
            Assert.Equal("$9.99", recommended.m_Panel.m_Price2.text);
            // Its reward row template stays hidden.
            Assert.False(recommended.m_ItemPrefab.activeSelf);
            var order = PrefabParts.Click(game, recommended.m_Panel.transform.Find("buyButton").gameObject, "player:validateAndCreateOrder");
            Assert.Equal("package_starter", (string)order["package_id"]);
            Assert.Equal("group_starter", (string)order["group_id"]);
            game.RunFrames(90);
            Assert.False(UI.UIManager.inst.manualBlocker.activeSelf);
            Assert.Equal(held, PlayerData.inst.userData.currency.gold);
            BackToCity(game);

            // The month card, held (till 2030): 50 prosperity on its one reward level, its one cell; today's reward is
            // collected.
            game.TapCircle(Map + "dock", "icon_month_card");
            game.RunFrames(1);
            var month = UnityEngine.Object.FindObjectOfType<MonthCardPopup>();
            Assert.Equal("50", month.curPoint.text);
            Assert.Equal(1f, month.process.value, 3);
            Assert.Equal("X1", Assert.Single(month.mcitems).GetComponent<Icon>().labels[1].text);
            Assert.True(month.activeGroup.activeSelf);
            Assert.True(month.collectBtn.isEnabled);
            Assert.NotNull(PrefabParts.Click(game, month.collectBtn.gameObject, "Player:monthCardRewards"));
            // Collected today (the reply's award time), it cannot be collected again.
            Assert.True(game.RunUntil(() => !month.collectBtn.isEnabled, 60));
            // Its purchase lists the card on sale (30 days, 300 prosperity, $4.99), which goes unpaid.
            Assert.True(game.Click(EngineLoop.PathOf(month.activeBtn.gameObject)));
            game.RunFrames(2);
            MonthCardPurchaseItem card = Assert.Single(UnityEngine.Object.FindObjectOfType<MonthCardPurchasePopup>().purchaseItems);
            Assert.Equal(new[] { "300", "$4.99" }, new[] { card.purchaseItem.labels[2].text, card.purchaseItem.labels[3].text });
            Assert.True(game.Click(EngineLoop.PathOf(card.transform.Find("buyButton").gameObject)));
            game.RunFrames(90);
            Assert.False(UI.UIManager.inst.manualBlocker.activeSelf);
            Assert.Equal(1000, PlayerData.inst.userData.currency.gold);
            // Each closes by its close button.
            PrefabParts.Click(game, UnityEngine.Object.FindObjectOfType<MonthCardPurchasePopup>().transform.Find("closeBtn").gameObject, null);
            Assert.Null(UnityEngine.Object.FindObjectOfType<MonthCardPurchasePopup>());
            PrefabParts.Click(game, month.transform.Find("closeBtn").gameObject, null);
            Assert.Null(UnityEngine.Object.FindObjectOfType<MonthCardPopup>());
            BackToCity(game);

            // The limited-time rebate the server runs (player:paymentPackage): 120 of 500 gold topped up, three 10K food to win.
            Press("/entries/IapRebateHUD/rootNode");
            var rebates = UnityEngine.Object.FindObjectOfType<IapRebatePopup>();
            Assert.Equal("120/500", rebates.progressDetail.text);
            Assert.Equal(0.24f, rebates.progressBar.value, 3);
            Assert.False(rebates.itemPrefab.activeInHierarchy);
            Assert.Equal("3", rebates.table.GetComponentsInChildren<IapRebateRewardItemRenderer>().Single().itemCount.text);
            // Its close closes it; its recharge leads to the in-app store.
            PrefabParts.Click(game, rebates.transform.Find("closeBtn").gameObject, null);
            Assert.Null(UnityEngine.Object.FindObjectOfType<IapRebatePopup>());
            Press("/entries/IapRebateHUD/rootNode");
            PrefabParts.Click(game, UnityEngine.Object.FindObjectOfType<IapRebatePopup>().transform.Find("rechargeBtn").gameObject, null);
            Assert.Null(UnityEngine.Object.FindObjectOfType<IapRebatePopup>());
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<IAPStoreDialog>());
            BackToCity(game);

            // The top-up rebate the server runs (PaymentReturn:getPaymentReturnInfo): 120 topped up, its two tiers
            // (100 and 500) listed, the first to collect.
            Press("/entries/RebateHUD/rootNode");
            var rebate = UnityEngine.Object.FindObjectOfType<RebateByRechargeDlg>();
            Assert.False(rebate.itemPrefab.activeInHierarchy || rebate.chestPrefab.gameObject.activeInHierarchy);
            var tiers = rebate.table.GetComponentsInChildren<RebateRewardsSlotItemRenderer>();
            Assert.Equal(2, tiers.Length);
            RebateRewardsSlotItemRenderer reached = Assert.Single(tiers, t => t.collectBtn.gameObject.activeSelf);
            Assert.Equal("2", reached.rewardsInfo[0].itemCount.text);
            // Its reward held shows its tip (the 1K food) till it is let go.
            Assert.True(game.Press(EngineLoop.PathOf(reached.rewardsInfo[0].itemTexture.transform.parent.gameObject)));
            game.RunFrames(40);
            Assert.Equal("1,000 Food", UnityEngine.Object.FindObjectOfType<ItemTipPopup>().normalInfo.itemName.text);
            Assert.True(game.Release());
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ItemTipPopup>() == null, 5));
            // Its collect: the reply counts the tier collected, and the row says so.
            Assert.Equal("1", PrefabParts.Click(game, reached.collectBtn.gameObject, "PaymentReturn:gainPaymentReturnRewards")["step"].ToString());
            Assert.False(reached.collectBtn.gameObject.activeSelf);
            Assert.True(reached.collectedBtn.gameObject.activeSelf);
            BackToCity(game);

            // The daily recharge, shown on the HUD while its offers are not all bought: its popup asks for them.
            Assert.True(game.Find(Hud + "/entries/IAPDailyRechargeHUD/m_RootNode") != null);
            Assert.NotNull(game.RunUntilReceived("DailyPackage:getDailyPackages", () => Press("/entries/IAPDailyRechargeHUD/m_RootNode")));
            var daily = UnityEngine.Object.FindObjectOfType<IAPDailyRechargePopup>();
            // Its three packages, by type: their discounts and their rewards, three a row.
            Assert.True(game.RunUntil(() => daily.discountArrary[2].text == "30%", 120));
            Assert.Equal(new[] { "50%", "40%", "30%" }, daily.discountArrary.Select(l => l.text).ToArray());
            Assert.Equal(new[] { "$0.99", "$1.99", "$4.99" }, new[] { daily.prices[1].text, daily.prices[3].text, daily.prices[5].text });
            Assert.DoesNotContain(new[] { daily.itemGroupPrefab, daily.extralRewardsPrefab, daily.subscribeButton.gameObject, daily.subscribeLabel.gameObject, daily.subscribeDescription.gameObject }, o => o.activeInHierarchy);
            Assert.Equal(new[] { 1, 1, 2 }, daily.tableArray.Select(t => t.GetComponentsInChildren<IAPDailyRewardItemGroupRender>().Length).ToArray());
            // A package's buy asks the day's purchases again (no payment here: nothing is given); its close closes it.
            PrefabParts.Click(game, daily.buyButtons[0].gameObject, "DailyPackage:getStatusOfToday");
            Assert.Equal(1000, PlayerData.inst.userData.currency.gold);
            PrefabParts.Click(game, daily.transform.Find("closeBtn").gameObject, null);
            Assert.Null(UnityEngine.Object.FindObjectOfType<IAPDailyRechargePopup>());
        }
        finally
        {
            BackToCity(game);
        }
    }
}
