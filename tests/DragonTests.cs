// Jobs 35-36: the dragon and the dragon knight, from their dialogs as the player opens them, against the
// player's data in stubs/GameServer/data/state/hero.json.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

[Collection(GameCollection.Name)]
public class DragonTests
{
    readonly GameFixture game;

    public DragonTests(GameFixture game)
    {
        this.game = game;
    }

    const string City = "/CitadelSystem/CityMapPrefabs(Clone)/BuildingRoot/";

    /// <summary>Taps the building in the city, then the round button of its touch circle that shows the sprite.</summary>
    bool TapCircle(string building, string sprite)
    {
        Assert.True(game.Click(City + building));
        string line = game.Screen(City + building).Split('\n').FirstOrDefault(l => l.Contains("CityTouchCircle") && l.EndsWith("sprite: " + sprite));
        return line != null && game.Click(line.Substring(0, line.LastIndexOf('/')));
    }

    static T Open<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>The row of the armoury's scrolls tab that makes that piece of the knight's.</summary>
    static GameObject KnightsScroll(EquipmentTreasuryDlg treasury, int equipment)
    {
        return treasury.scrollContent.content.grid.GetComponentsInChildren<EquipmentScrollComponent>().Single(r => r.scrollInfo.equipmenID == equipment).gameObject;
    }

    [Fact]
    public void TheLairShowsTheDragonsPropertiesAndSkillsAndASkillIsSetOnTheAttackBar()
    {
        try
        {
            // The lair in the city: its circle offers its info and upgrade, no training.
            Assert.True(TapCircle("dragon_lair", "icon_city_info"));
            Assert.NotNull(Open<DragonLiarBuildingInfoDlg>());
            Assert.DoesNotContain("icon_city_training", game.Screen(City + "dragon_lair"));
            game.CloseAll();

            var dlg = game.Link<DragonPropertyDlg>("Dragon/DragonPropertyDlg");
            Assert.Equal("2500", dlg.powerItem.power.text);
            // 150 xp between the level-2 (100) and level-3 (300) totals of dragon.json.
            Assert.Equal(0.25f, dlg.powerItem.expBar.value, 3);
            // Tendency 1 (pure): the first light background and the light_1 tendency skill lit.
            Assert.True(dlg.light_01_bg.activeSelf);
            Assert.False(dlg.nomarlBg.activeSelf);
            DragonTendencySkillItemRenderer[] tendency = dlg.tendencySkillBar.GetComponentsInChildren<DragonTendencySkillItemRenderer>()
                .Where(r => r.tendencyBoost != null).ToArray();
            Assert.Equal(5, tendency.Length);
            Assert.Equal("light_1", tendency.Single(r => r.m_Active.activeSelf).tendencyBoost.ID);
            // The icons' template stays hidden; an icon's tap opens the tendency skills' popup on that skill (the lit one):
            // its level 1 (the dragon's) and 2, each row's bonus; a tap on another's icon shows that one, not lit.
            Assert.False(dlg.tendencySkillBar.m_ItemPrefab.activeSelf);
            game.Tap(tendency[3].gameObject);
            var tendencies = Open<DragonTendencySkillsPopup>();
            Assert.Equal("dragon_tendency_light_1 Lv.1 10% True", tendencies.m_SkillName1.text + " " + tendencies.m_SkillLevel.text + " " + tendencies.m_SkillBonus.text + " " + tendencies.m_ActivePanel.activeSelf);
            Assert.Equal(new[] { "1 10%", "2 20%" }, tendencies.m_LevelGrid.GetComponentsInChildren<DragonTendencySkillLevelRenderer>().Select(r => r.m_SkillLevel.text + " " + r.m_Bonus.text));
            game.Tap(tendencies.m_Grid.GetComponentsInChildren<DragonTendencySkillItemRenderer>()[0].gameObject);
            Assert.Equal("dragon_tendency_dark_2 True", tendencies.m_SkillName1.text + " " + tendencies.m_NotActivePanel.activeSelf);
            game.Tap(tendencies.transform.Find("OnClosePressed").gameObject);
            Assert.Null(Open<DragonTendencySkillsPopup>());

            // The skills: the dark panel holds the two dark groups; the assign button opens the skill bars.
            var skills = game.Link<DragonSkillDlg>("Dragon/DragonSkillDlg");
            Assert.Equal(2, skills.container[1].table.GetComponentsInChildren<DragonSkillItem>().Length);
            // The light group's first level wants a light point the dragon lacks: its get-more buys and uses the light item.
            game.Tap(skills.container[0].table.GetComponentInChildren<DragonSkillItem>().gameObject);
            DragonSkillRequire light = Open<DragonSkillUpgradePopup>().items[4];
            Assert.Equal("[FF0000FF]0[-]/1", light.contentLabel.text);
            game.Tap(light.getMoreButton.gameObject);
            var bought = game.RunUntilReceived("Item:buyAndUseConsumableGoods", () => game.Tap(Open<ItemUseOrBuyPopup>().buyAndUseBt.gameObject));
            Assert.Equal("106554", bought["goods_id"].ToString());
            Assert.True(game.RunUntil(() => light.contentLabel.text == "100/1", 60));
            Assert.False(light.getMoreButton.gameObject.activeSelf);
            // The point pays for the group's level 1, then its level 2 (dragon:upgradeSkill): its row shows level 2.
            DragonSkillUpgradePopup upgrade = Open<DragonSkillUpgradePopup>();
            Assert.NotNull(game.RunUntilReceived("dragon:upgradeSkill", () => game.Tap(upgrade.upgradeBtn.gameObject)));
            Assert.True(game.RunUntil(() => upgrade.levelLabel.text == "2", 60));
            Assert.Equal("106515", game.RunUntilReceived("dragon:upgradeSkill", () => game.Tap(upgrade.upgradeBtn.gameObject))["skill_id"].ToString());
            Assert.True(game.RunUntil(() => skills.container[0].table.GetComponentInChildren<DragonSkillItem>().skillLev.text == "2", 60));
            // The popup's own reset opens the group's reset purchase (200 gold), whose button buys and uses it for the
            // group: the reply takes the group's level 2 off, the popup closes and the row is back at level 1.
            game.Tap(upgrade.resetSkillBtn.gameObject);
            var resetOne = Open<UseOrBuyAndUseItemPopup>();
            Assert.Equal("dragon_skill_reset_skill_title", resetOne.titleLabel.text);
            Assert.Equal("200", resetOne.useValueLabel.text);
            var reset = game.RunUntilReceived("Item:buyAndUseConsumableGoods", () => game.Tap(resetOne.actionBtn.gameObject));
            Assert.Equal("106556 106503", reset["goods_id"] + " " + reset["group_id"]);
            Assert.True(game.RunUntil(() => Open<DragonSkillUpgradePopup>() == null && Open<UseOrBuyAndUseItemPopup>() == null, 60));
            Assert.Equal("1", skills.container[0].table.GetComponentInChildren<DragonSkillItem>().skillLev.text);
            Assert.Equal(new long[] { 106514 }, DB.DBManager.inst.DB_DragonSkill.GetSkillDataByGroupId(106503));
            // The reset opens the reset-all's purchase, bought: the groups learned keep their level 1.
            game.Tap(skills.resetButton.gameObject);
            Assert.Equal("dragon_skill_reset_skill_title", Open<UseOrBuyAndUseItemPopup>().titleLabel.text);
            Assert.Equal("106555", game.RunUntilReceived("Item:buyAndUseConsumableGoods", () => game.Tap(Open<UseOrBuyAndUseItemPopup>().actionBtn.gameObject))["goods_id"].ToString());
            Assert.True(game.RunUntil(() => Open<UseOrBuyAndUseItemPopup>() == null, 60));
            Assert.Equal(new long[] { 106511 }, DB.DBManager.inst.DB_DragonSkill.GetSkillDataByGroupId(106501));
            game.Tap(skills.assignButton.gameObject);
            var config = Open<DragonSkillConfigDialog>();
            game.RunFrames(1);
            // The attack tab: the learned dark group; its tap shows its detail, whose button sets it on the bar.
            Assert.True(config.m_Toggles[0].value);
            // Slots 3-8 open at dragon levels 4-9.
            Assert.Equal("Lv. 9", config.m_SkillBar.m_Slots[7].m_SlotUnlockLevel.text);
            DragonSkillConfigSlot learned = config.m_DarkPanel.m_Grid.GetComponentsInChildren<DragonSkillConfigSlot>().Single();
            Assert.False(learned.m_Equipped.activeSelf);
            // The panels' row templates stay hidden: no blank row (nor its equipped mark) shows beside the rows.
            Assert.False(config.m_LightPanel.m_ItemPrefab.activeSelf || config.m_DarkPanel.m_ItemPrefab.activeSelf);
            Assert.Equal("[106511]", SetOnTheBar(learned)["skill_column"]["attack"].ToJsonString());
            Assert.True(game.RunUntil(() => learned.m_Equipped.activeSelf, 60));
            Assert.Equal(106511, config.m_SkillBar.m_Slots[0].dragonSkillID);
            // The defend tab: the bar shows the skill set on it, not the attack's.
            game.Tap(config.m_Toggles[1].gameObject);
            learned = config.m_DarkPanel.m_Grid.GetComponentsInChildren<DragonSkillConfigSlot>().Single();
            Assert.False(learned.m_Equipped.activeSelf);
            Assert.Equal("[106511]", SetOnTheBar(learned)["skill_column"]["defend"].ToJsonString());
            Assert.True(game.RunUntil(() => learned.m_Equipped.activeSelf, 60));
            Assert.Equal(new[] { 106511 }, PlayerData.inst.dragonData.Skills.GetSkillBar("defend"));
            // Its slot's detail takes it off: the emptied slot shows no level.
            DragonSkillBarSlot slot = config.m_SkillBar.m_Slots[0];
            game.Tap(slot.gameObject);
            Assert.True(game.RunUntil(() => Open<DragonSkillDetailPopup>() != null, 60));
            Assert.NotNull(game.RunUntilReceived("dragon:updateSkillColumn", () => game.Tap(Open<DragonSkillDetailPopup>().m_Undistribute.gameObject)));
            Assert.True(game.RunUntil(() => slot.m_EmptyObject.activeSelf, 60));
            Assert.False(slot.m_SkillLevel.gameObject.activeInHierarchy || slot.m_labelStarLevel.gameObject.activeInHierarchy);
            // After the reset-all the enhance dialog lists the dark groups, the learned one first.
            var enhance = game.Link<DragonSkillEnhanceDlg>("Dragon/DragonSkillEnhanceDlg");
            game.RunFrames(1);
            Assert.Equal(new[] { 106511, 106512 }, enhance.transform.Find("_table").GetComponentsInChildren<DragonSkillEnhanceItem>().Select(g => g.SkillId));
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void ASkillGroupTakesAStarAndTheNextStarTheScrollsCannotPayIsRefused()
    {
        try
        {
            // Skill enhancement: the dark group learned at dragon level 1 is picked first, its next
            // star costs 2 of the 3 scrolls held; the other group wants dragon level 5 and stays locked.
            var enhance = game.Link<DragonSkillEnhanceDlg>("Dragon/DragonSkillEnhanceDlg");
            game.RunFrames(1);
            DragonSkillEnhanceItem[] groups = enhance.transform.Find("_table").GetComponentsInChildren<DragonSkillEnhanceItem>();
            Assert.Equal(new[] { 106511, 106512 }, groups.Select(g => g.SkillId));
            Assert.Equal(new[] { true, false }, groups.Select(g => g.transform.Find("_rootUnlocked").gameObject.activeSelf));
            // The light tab lists the light group, the dark tab the dark ones again.
            game.Tap(enhance.transform.Find("_toggleLight").gameObject);
            game.RunFrames(1);
            Assert.Equal(new[] { 106514 }, enhance.transform.Find("_table").GetComponentsInChildren<DragonSkillEnhanceItem>().Select(g => g.SkillId));
            game.Tap(enhance.transform.Find("_toggleDark").gameObject);
            game.RunFrames(1);
            Assert.False(enhance.transform.Find("_toggleLight").GetComponent<UIToggle>().value);
            groups = enhance.transform.Find("_table").GetComponentsInChildren<DragonSkillEnhanceItem>();
            Assert.Equal(new[] { 106511, 106512 }, groups.Select(g => g.SkillId));
            Assert.Equal("0%", Label(enhance, "_labelCurrentBonus"));
            Assert.Equal("5%", Label(enhance, "_labelNextBounus"));
            Assert.Equal("[ffffffff]3/2", Label(enhance, "_labelCostItemCount"));
            // The scroll's itemlist row gives the cost its item icon.
            Assert.NotNull(enhance.transform.Find("_textureCostItemIcon/AdvancedItemIcon"));

            var sent = game.RunUntilReceived("Dragon:upgradeSkillStar", () => game.Tap(enhance.transform.Find("_buttonEnhance").gameObject));
            Assert.Equal("106511", sent["skill_id"].ToString());
            // The reply gives the group its first star for 2 scrolls: 5% now, 10% next for 4, too few of the 1 left.
            Assert.True(game.RunUntil(() => Label(enhance, "_labelCurrentBonus") == "5%", 60));
            Assert.Equal("[ff0000ff]1[ffffffff]/4", Label(enhance, "_labelCostItemCount"));
            Assert.False(enhance.transform.Find("_buttonEnhance").GetComponent<UIButton>().isEnabled);

            // The group's reset and the reset-all each open their item's confirmation, whose button buys and uses it; the
            // replies take the stars off and give the scrolls back, so a star can be taken again before the reset-all.
            Assert.Equal("106551", Reset(groups[0].transform.Find("_buttonReset").gameObject)["goods_id"].ToString());
            Assert.True(game.RunUntil(() => Label(enhance, "_labelCurrentBonus") == "0%", 60));
            Assert.NotNull(game.RunUntilReceived("Dragon:upgradeSkillStar", () => game.Tap(enhance.transform.Find("_buttonEnhance").gameObject)));
            Assert.True(game.RunUntil(() => enhance.transform.Find("_buttonResetAll").GetComponent<UIButton>().isEnabled, 60));
            Assert.Equal("106552", Reset(enhance.transform.Find("_buttonResetAll").gameObject)["goods_id"].ToString());
            Assert.True(game.RunUntil(() => !PlayerData.inst.dragonData.HaveSkillGroupEnhanced(), 60));
            Assert.Equal("[ffffffff]3/2", Label(enhance, "_labelCostItemCount"));
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheChamberShowsTheKnightsProfileSkillsAndTalentsAndTheCaveOpensTheDungeon()
    {
        try
        {
            Assert.True(TapCircle("dragon_knight", "icon_dragon_knight"));
            var profile = Open<DragonKnightProfileDlg>();
            Assert.True(profile.summoned.activeSelf);
            Assert.False(profile.unSummon.activeSelf);
            // Its table: the knight's attack, defence, health and magic, then his strength, intelligence, armour
            // and constitution, from his base attributes (dragon_knight_profile.json's rows in their order).
            Assert.Equal(new[] { "40", "20", "500", "30", "10", "8", "6", "12" },
                profile.detailTable.GetComponentsInChildren<Icon>().Skip(1).Select(i => i.labels[1].text));
            Assert.Equal("2", profile.dragonKnightLevel.text);
            // 150 xp between the level-2 (100) and level-3 (300) totals of dragon_knight_level.json.
            Assert.Equal("50/200", Label(profile, "xpValue"));
            // The view of his equipment's effect: the one benefit of the armour he wears.
            game.Tap(profile.summoned.transform.Find("OnButtonViewEquipmentEffectClicked").gameObject);
            Assert.Single(Open<EquipmentEffectPopup>().GetComponentsInChildren<EquipmentEffectDetailItem>());
            game.Tap(Open<EquipmentEffectPopup>().transform.Find("closeBtn").gameObject);
            Assert.Null(Open<EquipmentEffectPopup>());
            game.Tap(profile.skillBtnLabel.transform.parent.gameObject);
            var skills = Open<DragonKnightSkillDlg>();
            // Stage 1 (to level 1) is mastered, stage 2 open at level 2, stage 3 (from level 6) locked,
            // and no stage after a locked one is shown.
            DragonKnightSkillStageRenderer[] stages = skills.grid.GetComponentsInChildren<DragonKnightSkillStageRenderer>();
            Assert.Equal(3, stages.Length);
            Assert.Equal(new[] { true, false, false }, stages.Select(r => r.masteredNode.activeSelf));
            Assert.Equal(new[] { false, false, true }, stages.Select(r => r.lockedNode.activeSelf));
            Assert.Single(stages[1].grid.GetComponentsInChildren<DragonKnightSkillItemRenderer>());
            game.CloseAll();

            // The armory: the knight's two armour pieces, the worn one first. The other's replace puts it on, its
            // take-off leaves the slot empty, its equip puts it on again.
            Assert.True(TapCircle("dragon_knight", "icon_armory"));
            string armory = EngineLoop.PathOf(Open<PlayerEquipmentDialog>().gameObject);
            Assert.True(game.Click(armory + "/m_ItemGrid/m_ItemRenderer(Clone)[1]"));
            var replace = game.RunUntilReceived("dragonKnight:replaceEquipment", () => Assert.True(game.Click(armory + "/m_RightNormal/m_ReplaceButton")));
            Assert.Equal("2001 2002", replace["old_item_id"] + " " + replace["new_item_id"]);
            Assert.True(game.RunUntil(() => game.Find(armory + "/m_RightNormal/m_UnequipButton") != null, 60));
            Assert.NotNull(game.RunUntilReceived("dragonKnight:unequip", () => Assert.True(game.Click(armory + "/m_RightNormal/m_UnequipButton"))));
            Assert.True(game.RunUntil(() => game.Find(armory + "/m_RightNormal/m_EquipButton") != null, 60));
            Assert.NotNull(game.RunUntilReceived("dragonKnight:equip", () => Assert.True(game.Click(armory + "/m_RightNormal/m_EquipButton"))));
            Assert.True(game.RunUntil(() => PlayerData.inst.dragonKnightData.equipments.GetSlotEquipID(1) == 2002, 60));
            // On to his armoury's scrolls: the armour's scroll leads to the enhance of the armour held, to its last level.
            game.Tap(Open<PlayerEquipmentDialog>().transform.Find("m_GotoArmoryButton").gameObject);
            var treasury = Open<EquipmentTreasuryDlg>();
            game.Tap(treasury.tabBar.bar.buttons[2]);
            game.Tap(KnightsScroll(treasury, 106701));
            // The benefit rows' templates stay hidden beside the rows made from them.
            Assert.False(treasury.scrollContent.content.info.benefitContent.template.gameObject.activeSelf || treasury.equipmentContent.info.benefitContent.template.gameObject.activeSelf);
            // No blank row beside the list's, the goto label on its button, no forging's part with none running, and
            // the handbook's label only with its button (the gems tab's).
            EquipmentForgeBottom bottom = treasury.scrollContent.content.info.bottom;
            Assert.True(treasury.scrollContent.content.transform.Find("current") == null && treasury.scrollContent.content.gotoBtnLabel.transform.parent.name == "OnGogoForgeClick" && bottom.normalBtn.gameObject.activeInHierarchy);
            Assert.DoesNotContain(new Component[] { bottom.timerHUDUIItem, bottom.goldSpeedupLabel, bottom.desLabel, treasury.gemHandbookLabel }, part => part.gameObject.activeInHierarchy);
            Assert.True(game.Click(EngineLoop.PathOf(treasury.scrollContent.gameObject) + "/content/info/normal/OnGogoForgeClick"));
            var enhance = Open<EquipmentEnhanceDlg>();
            Assert.NotNull(game.RunUntilReceived("dragonKnight:enhanceEquip", () => game.Tap(enhance.enhanceBtn.gameObject)));
            Assert.True(game.RunUntil(() => enhance.maxLevelRoot.activeSelf, 60));
            Assert.True(game.RunUntil(() => game.Toast() == "Equipment enhanced.", 600));
            game.CloseAll();
            // The helmet's scroll, whose piece he lacks, leads to his forge.
            Assert.True(TapCircle("dragon_knight", "icon_forge"));
            treasury = Open<EquipmentTreasuryDlg>();
            game.Tap(treasury.tabBar.bar.buttons[2]);
            game.Tap(KnightsScroll(treasury, 106702));
            Assert.True(game.Click(EngineLoop.PathOf(treasury.scrollContent.gameObject) + "/content/info/normal/OnGogoForgeClick"));
            // His forge: no blank row, no goto label, nor the forging's part or the benefit rows' template.
            ScrollContent forge = Open<EquipmentForgeDlg>().scrollContent;
            Assert.True(forge.content.transform.Find("current") == null && forge.content.gotoBtnLabel == null && forge.content.info.bottom.normalBtn.gameObject.activeInHierarchy);
            Assert.DoesNotContain(new Component[] { forge.content.info.bottom.timerHUDUIItem, forge.content.info.bottom.goldSpeedupLabel, forge.content.info.bottom.desLabel, forge.content.info.bottom.equipemntTextue, forge.content.info.benefitContent.template }, part => part.gameObject.activeInHierarchy);
            // A scroll's row held shows its tip till let go, as the lord's forge's.
            Assert.True(game.Press(EngineLoop.PathOf(forge.content.grid.GetComponentsInChildren<EquipmentScrollComponent>()[0].gameObject)));
            game.RunFrames(40);
            Assert.NotNull(Open<ItemTipPopup>());
            Assert.True(game.Release());
            Assert.True(game.RunUntil(() => Open<ItemTipPopup>() == null, 5));
            // His forging: its forge button (the steel lacking bought through BuildingResPopUp's) sends dragonKnight:forge,
            // whose job closes the forge and runs its minute on the chamber's timer.
            string forgeBottom = EngineLoop.PathOf(forge.content.info.bottom.gameObject);
            var forged = game.RunUntilReceived("dragonKnight:forge", () =>
            {
                Assert.True(game.Click(forgeBottom + "/normal/normalBtn"));
                if (game.Find("/UIManager/ui2DCamera/BuildingResPopUp(Clone)/actionBtn") != null)
                    Assert.True(game.Click("/UIManager/ui2DCamera/BuildingResPopUp(Clone)/actionBtn"));
            });
            Assert.Equal(106712, (int)forged["scroll_id"]);
            Assert.True(game.RunUntil(() => Open<EquipmentForgeDlg>() == null && game.Find(City + "dragon_knight/CityTimerbar") != null, 60));
            // The forge opened again shows the forging's part (its timer, price, notice and the helmet's picture), not its
            // buttons; the timer's speed-up (City:speedUpByGold) ends it and closes the forge.
            Assert.True(TapCircle("dragon_knight", "icon_forge"));
            treasury = Open<EquipmentTreasuryDlg>();
            game.Tap(treasury.tabBar.bar.buttons[2]);
            game.Tap(KnightsScroll(treasury, 106702));
            Assert.True(game.Click(EngineLoop.PathOf(treasury.scrollContent.gameObject) + "/content/info/normal/OnGogoForgeClick"));
            EquipmentForgeBottom forging = Open<EquipmentForgeDlg>().scrollContent.content.info.bottom;
            Assert.All(new Component[] { forging.timerHUDUIItem, forging.goldSpeedupLabel, forging.desLabel, forging.equipemntTextue }, part => Assert.True(part.gameObject.activeInHierarchy && part.transform.parent.name == "forging"));
            Assert.False(forging.normalBtn.gameObject.activeInHierarchy);
            var speedUp = game.RunUntilReceived("City:speedUpByGold", () => Assert.True(game.Click(forgeBottom + "/forging/timerHUDUIItem/speedUpBt")));
            Assert.Equal(126101, (int)speedUp["job_id"]);
            Assert.True(game.RunUntil(() => Open<EquipmentForgeDlg>() == null && game.Find(City + "dragon_knight/CityTimerbar") == null, 60));
            // Back from the map, the chamber's bubble holds the helmet: dragonKnight:collectEquip puts it in his bag.
            Assert.True(game.Click("/UIManager/ui2DCamera/PublicHUD(Clone)/mKingdomBtn"));
            Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode, 600));
            game.BackToCity();
            Assert.True(game.RunUntil(() => game.Find(City + "dragon_knight/CollectionUI") != null, 60));
            Assert.NotNull(game.RunUntilReceived("dragonKnight:collectEquip", () => Assert.True(game.Click(City + "dragon_knight/CollectionUI"))));
            Assert.True(game.RunUntil(() => Open<EquipmentForgeSuccessfullyPopup>() != null, 60));
            Assert.Equal(106702, DB.DBManager.inst.GetInventory(BagType.DragonKnight).GetMyItemByItemID(2003).internalId);
            Assert.Null(game.Find(City + "dragon_knight/CollectionUI"));
            Assert.True(game.Click("/UIManager/ui2DCamera/EquipmentForgeSuccessfullyPopup(Clone)/OnCloseBtnClick"));
            game.CloseAll();

            // The talents: the three trees' titles, the knight's 3 points left; the knight's tree (the tab
            // it opens on) shows its two talents of dragon_knight_talent_tree.json, none learned yet.
            Assert.True(TapCircle("dragon_knight", "icon_talent"));
            var talents = Open<DragonKnightTalentTreeDlg>();
            Assert.Contains(talents.GetComponentsInChildren<UILabel>(), l => l.text.EndsWith(": 3"));
            // The slot template stays hidden: only the tree's own slots show.
            DragonKnightTalentSlot[] slots = talents.GetComponentsInChildren<DragonKnightTalentSlot>();
            Assert.Equal(new[] { 106601, 106602 }, slots.Select(s => s.talentTreeId));
            Assert.Equal(new[] { "0/2", "0/1" }, slots.Select(s => s.panel.talentLevel.text));
            // A talent's slot opens its popup, whose learn button asks for its first level; the reply
            // gives it, and the slot and the popup move on to the next level, the tree to 2 points left.
            Assert.True(game.Click(EngineLoop.PathOf(slots[0].panel.icon.gameObject)));
            var talent = Open<DragonKnightTalentEnhancePopup>();
            Assert.True(talent.lvluppart.activeSelf);
            // It shows its copy of the slot alone, not the blank template beside it.
            Assert.Equal(106601, Assert.Single(talent.GetComponentsInChildren<DragonKnightTalentSlot>()).talentTreeId);
            Assert.Equal("+1%", talent.incBenefit.text);
            var learn = game.RunUntilReceived("DragonKnight:activeTalent", () => game.Click(EngineLoop.PathOf(talent.addPointBtn)));
            Assert.Equal("[106611]", learn["talent_list"].ToJsonString());
            Assert.True(game.RunUntil(() => slots[0].panel.talentLevel.text == "1/2", 60));
            Assert.Contains(talents.GetComponentsInChildren<UILabel>(), l => l.text.EndsWith(": 2"));
            Assert.Equal("+2%", talent.incBenefit.text);
            game.CloseAll();
            // A locked talent (its tree's second, wanting the first) offers no learn button.
            Assert.True(TapCircle("dragon_knight", "icon_talent"));
            slots = Open<DragonKnightTalentTreeDlg>().GetComponentsInChildren<DragonKnightTalentSlot>().Where(s => s.talentTreeId != 0).ToArray();
            game.Tap(slots[1].panel.icon.gameObject);
            Assert.False(Open<DragonKnightTalentEnhancePopup>().addPointBtn.activeInHierarchy);
            game.CloseAll();

            // The cave: the dungeon's entry with the knight's full stamina, the player's rank and the explorers' ranking.
            Assert.True(game.Click(EngineLoop.PathOf(Open<BuildingControllerDragonKnightCave>().gameObject)));
            Assert.True(game.RunUntil(() => Open<DragonKnightDungeonEntryPopup>() != null, 60));
            var entry = Open<DragonKnightDungeonEntryPopup>();
            Assert.Equal("110/110", entry.dungeonSpirit.text);
            Assert.EndsWith("3", entry.dungeonYourRank.text);
            DungeonRankItemRenderer[] ranks = entry.grid.GetComponentsInChildren<DungeonRankItemRenderer>();
            Assert.Equal(new[] { "(RT)Gawain", "Morgan" }, ranks.Select(r => r.playerName.text));
            Assert.False(entry.itemPrefab.activeSelf);
            Assert.True(entry.dungeonEnterButton.gameObject.activeSelf);
            // No cooldown runs (its end time is past), so its panel with the speed-up is hidden.
            Assert.False(entry.dungeonEndTime.transform.parent.gameObject.activeSelf);
            // The ranking's rewards: a row a rank of dungeon_ranking_reward.json (the first's two items, the second's one).
            game.Tap(entry.transform.Find("OnViewRewardsBtnPressed").gameObject);
            var rewards = Open<DragonKnightDungeonRewardsPopup>();
            Assert.Equal(new[] { 2, 1 }, rewards.table.GetComponentsInChildren<DungeonRewardItemRenderer>().Select(r => r.GetComponentsInChildren<DungeonRewardSubItemRenderer>().Length));
            game.Tap(rewards.transform.Find("OnCloseBtnPressed").gameObject);
            // The finish of a run: outside one, its use of the item and its purchase are off.
            game.Tap(entry.transform.Find("OnDungeonFinishBtnPressed").gameObject);
            var finish = Open<DragonKnightDungeonFinishPopup>();
            Assert.False(finish.useItemButton.isEnabled || finish.useGoldButton.isEnabled);
            game.Tap(finish.transform.Find("OnCloseBtnPressed").gameObject);
            Assert.Null(Open<DragonKnightDungeonFinishPopup>());
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void APlayerWithNoKnightSummonsOneOfTheGenderChosen()
    {
        string variant = game.Server.StateVariant;
        try
        {
            // The server plays a player whose dragon is at level 10 and who has no knight: the chamber's bubble
            // opens the profile on its summon, the male chosen.
            WarTests.SignInAgainAs(game, "noknight");
            Assert.True(game.RunUntil(() => game.Find(City + "dragon_knight/CollectionUI") != null, 60));
            Assert.True(game.Click(City + "dragon_knight/CollectionUI"));
            var profile = Open<DragonKnightProfileDlg>();
            Assert.True(profile.unSummon.activeSelf);
            Assert.True(profile.maleToggle.value);
            // The knight's own part (his skill, talent and equipment buttons, his experience) is hidden till he is summoned.
            string shown = game.Screen(EngineLoop.PathOf(profile.gameObject));
            Assert.All(new[] { "skillBtn", "OnTalentBtnClidk", "OnButtonViewEquipmentEffectClicked", "slider", "xpValue" }, part => Assert.DoesNotContain("/" + part, shown));
            // The female chosen: the male's toggle goes off and the preview shows her.
            game.Tap(profile.femaleToggle.gameObject);
            Assert.False(profile.maleToggle.value);
            Assert.True(game.RunUntil(() => profile.preview.GetComponentsInChildren<Transform>().Any(t => t.name.StartsWith("DragonKnightFemale")), 60));
            var summon = game.RunUntilReceived("DragonKnight:summon", () => game.Tap(profile.transform.Find("unSummon/OnSummonBtnClick").gameObject));
            Assert.Equal("f", summon["gender"].ToString());
            Assert.True(game.RunUntil(() => profile.summoned.activeSelf && !profile.unSummon.activeSelf, 60));
        }
        finally
        {
            game.CloseAll();
            WarTests.SignInAgainAs(game, variant);
        }
    }

    [Fact]
    public void ATypedNameBoughtAndUsedRenamesTheKnight()
    {
        try
        {
            // The profile's rename: the typed name is checked, then the rename item is bought with gold and used on it.
            Assert.True(TapCircle("dragon_knight", "icon_dragon_knight"));
            UITable table = Open<DragonKnightProfileDlg>().detailTable;
            Vector3[] rows = table.GetComponentsInChildren<Icon>().Select(i => i.transform.localPosition).ToArray();
            game.Tap(Open<DragonKnightProfileDlg>().summoned.transform.Find("OnChangeNameBtnClick").gameObject);
            var rename = Open<DragonKnightProfileRenamePopup>();
            game.RunFrames(10);
            Assert.NotNull(game.RunUntilReceived("City:checkCityNameAvailable", () =>
                Assert.Null(EngineLoop.Execute("type " + EngineLoop.PathOf(rename.mPlayerNameInput.gameObject) + " Percival", TextWriter.Null)), 120));
            Assert.True(game.RunUntil(() => rename.mGetAndUseBtn.isEnabled, 60));
            var sent = game.RunUntilReceived("Item:buyAndUseConsumableGoods", () => game.Tap(rename.mGetAndUseBtn.gameObject));
            Assert.Equal("21011", sent["goods_id"].ToString());
            Assert.Equal("Percival", sent["name"].ToString());
            Assert.True(game.RunUntil(() => PlayerData.inst.dragonKnightData.Name == "Percival" && Open<DragonKnightProfileRenamePopup>() == null, 60));
            Assert.True(game.RunUntil(() => Open<DragonKnightProfileDlg>().dragonKnightNameLabel.text == "Percival", 30));
            // The table laid again for the new name: its rows where they stood, no gap left by the old ones.
            game.RunFrames(5);
            Assert.Equal(rows, table.GetComponentsInChildren<Icon>().Select(i => i.transform.localPosition));
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheCavesDungeonIsEnteredItsChestOpenedItsFightWonAndItsWayOutLeadsBackToTheCity()
    {
        try
        {
            // The cave opens the dungeon's entry.
            Assert.True(game.Click(EngineLoop.PathOf(Open<BuildingControllerDragonKnightCave>().gameObject)));
            Assert.True(game.RunUntil(() => Open<DragonKnightDungeonEntryPopup>() != null, 60));
            var entry = Open<DragonKnightDungeonEntryPopup>();

            // A knight who has explored a floor picks the floor to start at (the first, the one offered).
            Assert.True(game.Click(EngineLoop.PathOf(entry.dungeonEnterButton.gameObject)));
            var pick = Open<DragonKnightDungeonPickFloorPopup>();
            Assert.False(pick.dungeonEnterButton.isEnabled);
            Assert.True(game.Click(EngineLoop.PathOf(pick.GetComponentInChildren<DungeonFloorPickItemRenderer>().dungeonFloorPickToggle.gameObject)));
            var enter = game.RunUntilReceived("DragonKnight:enterNewDungeon", () => game.Click(EngineLoop.PathOf(pick.dungeonEnterButton.gameObject)));
            Assert.Equal(1, (int)enter["level"]);

            // The dungeon's first room holds a chest: the minimap marks it, the knight's bar shows his health and mana.
            Assert.True(game.RunUntil(() => Open<MazeRoomChestItem>() != null && Open<MazeRoomChestItem>().GetComponentInChildren<UIButton>() != null, 300));
            Assert.Equal(GameEngine.GameMode.DragonKnight, GameEngine.Instance.CurrentGameMode);
            DragonKnightController dungeon = DragonKnightSystem.Instance.Controller;
            Assert.Contains("sprite: icon_dungeons_mini_map_chest", game.Screen(EngineLoop.PathOf(dungeon.RoomHud.gameObject)));
            Assert.Equal("500/500", dungeon.BattleHud.MyHUD.m_HealthNumber.text);
            // A tap opens the chest; its popup's open takes its two of food into the bag and the room is done.
            Assert.True(game.Click(EngineLoop.PathOf(Open<MazeRoomChestItem>().GetComponentInChildren<UIButton>().gameObject)));
            Assert.True(game.RunUntil(() => Open<DungeonOpenChestPopup>() != null, 120));
            Assert.Equal("X2", Label(Open<DungeonOpenChestPopup>(), "itemValue"));
            Assert.NotNull(game.RunUntilReceived("dragonKnight:openDungeonChest", () => game.Click(EngineLoop.PathOf(Open<DungeonOpenChestPopup>().transform.Find("OnOpenBtnClick").gameObject))));
            Assert.True(game.RunUntil(() => Open<DungeonOpenChestPopup>() == null, 60));
            Assert.Equal(2, DB.DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData().BagData[4004].count);
            Assert.Null(Open<MazeRoomChestItem>());
            // The bag shows the food; its cell's discard sends one of two (dragonKnight:discardBagItem), one left.
            game.Tap(dungeon.BattleHud.BagButton.gameObject);
            var bag = Open<DragonKnightDungeonInventoryPopup>();
            game.Tap(bag.div.GetComponentInChildren<DungenItemRender>().gameObject);
            game.Tap(bag.info.transform.Find("OnDiscardBtnClick").gameObject);
            var discard = game.RunUntilReceived("dragonKnight:discardBagItem", () => game.Tap(Open<DungeonInventoryDiscardPopup>().useBt.gameObject));
            Assert.Equal(1, (int)discard["count"]);
            Assert.True(game.RunUntil(() => Open<DungeonInventoryDiscardPopup>() == null, 60));
            Assert.Equal("1", bag.div.GetComponentInChildren<DungenItemRender>().amountLabel.text);
            game.Tap(bag.transform.Find("OnCloseBtnClick").gameObject);
            // The dungeon's items: none held, its hint shows.
            game.Tap(dungeon.BattleHud.ItemButotn.gameObject);
            Assert.True(Open<DragonKnightTemporaryItemPopup>().m_NoItems.activeSelf);
            game.Tap(Open<DragonKnightTemporaryItemPopup>().transform.Find("OnClosePressed").gameObject);

            // The way on (right, 10 stamina) is the floor's exit, where a goblin waits: the fight's splash starts the
            // fight, played round by round; won, the room is cleared and its stairs show, the knight's health as he ends.
            string room = EngineLoop.PathOf(dungeon.RoomHud.gameObject);
            Assert.True(game.Click(room + "/_ButtonRight"));
            Assert.True(game.RunUntil(() => Open<DragonKnightBattleSplashPopup>() != null, 120));
            Assert.Equal("90/110", dungeon.BattleHud.SpiritValue.text);
            var battle = game.RunUntilReceived("dragonKnight:battle", () => game.Click(EngineLoop.PathOf(Open<DragonKnightBattleSplashPopup>().transform.Find("OnStartGame").gameObject)), 3000);
            Assert.Equal(1, (int)battle["is_win"]);
            Assert.True(game.RunUntil(() => game.Find(room + "/_ButtonDown") != null, 120));
            Assert.Equal(battle["result"]["hp"] + "/500", dungeon.BattleHud.MyHUD.m_HealthNumber.text);

            // The stairs, confirmed, send the rooms searched and take the knight down to the next floor's first room.
            Assert.True(game.Click(room + "/_ButtonDown"));
            var go = game.RunUntilReceived("DragonKnight:dungeonGo", () => game.Click(EngineLoop.PathOf(Open<EnterNextFloorConfirmPopup>().transform.Find("OnButtonConfirmClicked").gameObject)));
            Assert.Equal("[[0,0],[1,0]]", go["path"].ToJsonString());
            Assert.True(game.RunUntil(() => game.Find(room + "/_ButtonForward") != null, 120));
            Assert.Equal(2, (int)game.Received("DragonKnight:toDungeonNextLevel").Last()["level"]);

            // The settings' skill setting lists the knight's active skill; the settings' way out sends the rooms
            // searched there and goes back to the city.
            Assert.True(game.Click(EngineLoop.PathOf(dungeon.BattleHud.SettingButton.gameObject)));
            game.Tap(Open<DragonKnightDungeonSettingPopup>().m_SkillButton.gameObject);
            var skills = Open<DragonKnightSkillSettingPopup>();
            var active = Assert.Single(skills.grid.GetComponentsInChildren<DragonKnightSkillSettingItemRenderer>());
            Assert.Equal(106614, active.TalentInfo.internalId);
            // Its icon dragged onto the first slot (150 left, 200 up) assigns it there; the reply marks it assigned.
            var assign = game.RunUntilReceived("dragonKnight:setSkill", () =>
                Assert.Null(EngineLoop.Execute("drag " + EngineLoop.PathOf(active.skillTexture.gameObject) + " -150 200", TextWriter.Null)));
            Assert.Equal("{\"1\":106614}", assign["skills"].ToJsonString());
            Assert.True(game.RunUntil(() => active.skillAssignedHint.gameObject.activeSelf, 60));
            game.Tap(skills.transform.Find("OnCloseBtnPressed").gameObject);
            Assert.True(game.Click(EngineLoop.PathOf(dungeon.BattleHud.SettingButton.gameObject)));
            var setting = Open<DragonKnightDungeonSettingPopup>();
            go = game.RunUntilReceived("DragonKnight:dungeonGo", () => game.Click(EngineLoop.PathOf(setting.transform.Find("OnStepOutBtnPressed").gameObject)));
            Assert.Equal(2, (int)go["level"]);
            Assert.Equal("[[0,0]]", go["path"].ToJsonString());
            // The city is laid again (the knight's mode disposed of it): its buildings are back.
            Assert.True(game.RunUntil(() => GameFixture.InCity() && game.Find(City + "stronghold") != null, 1200));
            Assert.False(DragonKnightSystem.Instance.IsReady);
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheEventsBuildingOffersNoKnightsArenaBelowStronghold15()
    {
        try
        {
            // The activity reply names the arena's season (dk_arena_activity), but a stronghold of 2 leaves it
            // unread: the events building's hub lists the other event only (GAMESERVER_STATE=stronghold15 plays
            // the player it opens to).
            Assert.Equal(2, PlayerData.inst.CityData.mStronghold.mLevel);
            Assert.True(game.Click(EngineLoop.PathOf(Open<BuildingControllerActivity>().gameObject)));
            Assert.True(game.RunUntil(() => Open<ActivityMainDlg>() != null, 300));
            game.RunFrames(3);
            Assert.True(ActivityManager.Intance.dkArenaActivity.IsEmpty());
            Assert.DoesNotContain(Open<ActivityMainDlg>().group.TotalIcons, i => ((IconData)i.data).Data is DKArenaActivityUIData);
            Assert.NotEmpty(Open<ActivityMainDlg>().group.TotalIcons);
        }
        finally
        {
            game.CloseAll();
        }
    }

    /// <summary>Taps the skill's row, then its detail's button that sets it on the bar; the request's params.</summary>
    System.Text.Json.Nodes.JsonObject SetOnTheBar(DragonSkillConfigSlot skill)
    {
        game.Tap(skill.gameObject);
        Assert.True(game.RunUntil(() => Open<DragonSkillDetailPopup>() != null, 60));
        return game.RunUntilReceived("dragon:updateSkillColumn", () => game.Tap(Open<DragonSkillDetailPopup>().m_Distribute.gameObject));
    }

    /// <summary>Taps a reset, then its confirmation's button; the params of the purchase it sends.</summary>
    System.Text.Json.Nodes.JsonObject Reset(GameObject button)
    {
        game.Tap(button);
        Assert.True(game.RunUntil(() => Open<UseOrBuyAndUseItemPopup>() != null, 60));
        return game.RunUntilReceived("Item:buyAndUseConsumableGoods", () => game.Tap(Open<UseOrBuyAndUseItemPopup>().actionBtn.gameObject));
    }

    static string Label(Component owner, string name)
    {
        return owner.GetComponentsInChildren<UILabel>(true).Single(l => l.name == name).text;
    }
}
