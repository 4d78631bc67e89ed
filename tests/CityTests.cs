// Jobs 4-8, the city: build and upgrade, speed-ups and boosts, resources, troops, research.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection(GameCollection.Name)]
public class CityTests
{
    readonly GameFixture game;
    const string Root = "/CitadelSystem/CityMapPrefabs(Clone)/BuildingRoot/";

    public CityTests(GameFixture game)
    {
        this.game = game;
    }

    /// <summary>Taps the round button of the building's touch circle that shows the sprite.</summary>
    bool ClickCircle(string building, string sprite)
    {
        string line = game.Screen(Root + building).Split('\n').FirstOrDefault(l => l.Contains("CityTouchCircle") && l.EndsWith("sprite: " + sprite));
        return line != null && game.Click(line.Substring(0, line.LastIndexOf('/')));
    }

    const string Map = "/CitadelSystem/CityMapPrefabs(Clone)/MapRoot/";
    const string Dialogs = "/UIManager/ui2DCamera/";

    /// <summary>Types into the input at the path as the loop's `type` does, then runs a frame.</summary>
    void Type(string path, string text)
    {
        Assert.Null(UnityEngine.Headless.EngineLoop.Execute("type " + path + " " + text, System.IO.TextWriter.Null));
        game.RunFrames(1);
    }

    /// <summary>The idle effects shown on the building.</summary>
    int IdleEffects(string building)
    {
        return game.Screen(Root + building).Split('\n').Count(l => l.EndsWith("/fx_jianzhukongxian"));
    }

    /// <summary>Opens the barracks' train dialog from its touch circle.</summary>
    TrainTroopDlg OpenTraining()
    {
        Assert.True(game.Click(Root + "barracks"));
        Assert.True(ClickCircle("barracks", "icon_city_training"));
        return UnityEngine.Object.FindObjectOfType<TrainTroopDlg>();
    }

    /// <summary>Does what the player does, then runs frames until the server took that action; its params, or null.</summary>
    System.Text.Json.Nodes.JsonObject Sends(string action, Action act)
    {
        int before = game.Received(action).Length;
        act();
        return game.RunUntil(() => game.Received(action).Length > before, 300) ? game.Received(action).Last() : null;
    }

    /// <summary>Has the player's state answered again (the well's load answers it): the city's troops and buildings as they started.</summary>
    void StateAsItStarted()
    {
        Sends("Wishing:loadData", () => MessageHub.inst.GetPortByAction("Wishing:loadData").SendRequest(null, null, true));
    }

    [Fact]
    public void UpgradingAFarmQueuesItsBuildAndCancellingTakesItBack()
    {
        const string Hud = "/UIManager/ui2DCamera/PublicHUD(Clone)/buildQueueUI/normal/";
        try
        {
            Assert.True(game.Click(Root + "farm"));
            Assert.True(ClickCircle("farm", "icon_city_upgrade"));
            var construction = UI.UIManager.inst.GetDlg<BuildingConstruction>("BuildingConstruction");
            Assert.Equal("1", construction.mCurLevel.text);
            Assert.Equal("2", construction.mTargetLevel.text);
            Assert.Equal("40s", construction.mConstructionTimeBoost.text);
            var sent = Sends("City:upgradeObject", () => Assert.True(game.Click(Dialogs + "BuildingConstruction(Clone)/mBuildBtn")));
            Assert.Equal(30004, (int)sent["building_id"]);
            Assert.Equal("free", (string)sent["queue"]);
            Assert.True(game.RunUntil(() => CityManager.inst.GetBuildingFromID(30004).mBuildingJobID == 101001, 100));
            Assert.NotEmpty(game.Find(Hud + "time").GetComponent<UILabel>().text);
            Assert.NotNull(game.Find(Hud + "buildingIconParent/ui_building_farm_l1(Clone)"));

            // The farm's info dialog offers to cancel the upgrade; yes sends the cancel and the queue empties.
            Assert.True(game.Click(Root + "farm"));
            Assert.True(ClickCircle("farm", "icon_city_info"));
            Assert.True(game.Click("/UIManager/ui2DCamera/ResourceBuildingInfoDlg(Clone)/leftBtn"));
            Assert.NotNull(Sends("City:cancelBuild", () => Assert.True(game.Click(Dialogs + "MessageBoxWithIconAnd2Buttons(Clone)/yesButton"))));
            Assert.True(game.RunUntil(() => CityManager.inst.GetBuildingFromID(30004).mBuildingJobID == 0, 100));
            game.RunFrames(2);
            Assert.Equal("", game.Find(Hud + "time").GetComponent<UILabel>().text);
            Assert.Null(JobManager.Instance.GetJob(101001));
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void SpeedingUpAnUpgradeSpendsTheChosenSpeedUpItemsOnItsJob()
    {
        try
        {
            Assert.True(game.Click(Root + "farm"));
            Assert.True(ClickCircle("farm", "icon_city_upgrade"));
            Assert.NotNull(Sends("City:upgradeObject", () => Assert.True(game.Click(Dialogs + "BuildingConstruction(Clone)/mBuildBtn"))));
            Assert.True(game.RunUntil(() => game.Find(Root + "farm/CityTimerbar") != null, 100));
            Assert.True(game.Click(Root + "farm"));
            Assert.True(ClickCircle("farm", "icon_city_speedup"));
            var popup = UnityEngine.Object.FindObjectOfType<SpeedUpPopUp>();
            // The ten 1-minute speed-ups held are offered first, all of them: ten minutes off.
            Assert.Equal("10", popup.inputLabel.value);
            Assert.Equal("00:10:00", popup.normalTime.text);
            // Only the first row is marked, and the artifact's view (no time hammer) does not show in the items' view.
            Assert.Equal(new[] { true, false, false }, popup.group.TotalIcons.Select(i => ((SpeedUpItem)i).selectedImage.gameObject.activeSelf));
            Assert.DoesNotContain(new[] { popup.artifactUsedButton.gameObject, popup.artifactName.gameObject, popup.transform.Find("artifactView/OnNormalSpeedupBtnPressed").gameObject }, part => part.activeInHierarchy);
            // The count's minus takes one off, its plus puts it back.
            Assert.True(game.Click(Dialogs + "SpeedUpPopUp(Clone)/countContent/OnRemoveButtonPress"));
            Assert.Equal("9", popup.inputLabel.value);
            Assert.True(game.Click(Dialogs + "SpeedUpPopUp(Clone)/countContent/OnAddButtonPress"));
            Assert.Equal("10", popup.inputLabel.value);
            // A count typed moves the count's bar to it; the minus then takes one off that: two used.
            Type(Dialogs + "SpeedUpPopUp(Clone)/countContent/inputLabel", "3");
            Assert.Equal(0.3f, popup.countProgress.value, 3);
            Assert.True(game.Click(Dialogs + "SpeedUpPopUp(Clone)/countContent/OnRemoveButtonPress"));
            var sent = Sends("Item:useConsumableItem", () => Assert.True(game.Click(Dialogs + "SpeedUpPopUp(Clone)/useButton")));
            Assert.Equal(4001, (int)sent["item_id"]);
            Assert.Equal(2, (int)sent["amount"]);
            Assert.Equal(101001, (int)sent["job_id"]);
            // The reply leaves eight held: the popup offers them, eight minutes off.
            Assert.True(game.RunUntil(() => popup.inputLabel.value == "8" && popup.normalTime.text == "00:08:00", 100));
            Assert.True(game.Click(Dialogs + "SpeedUpPopUp(Clone)/OnCloseHandler"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<SpeedUpPopUp>());
            // The circle's gold speed-up, confirmed, ends the upgrade: the farm stands at level 2.
            Assert.True(game.Click(Root + "farm"));
            Assert.True(ClickCircle("farm", "gold_speed_up"));
            Assert.NotNull(Sends("City:speedUpByGold", () => Assert.True(game.Click(Dialogs + "GoldConsumePopup(Clone)/confirmButton"))));
            Assert.True(game.RunUntil(() => JobManager.Instance.GetJob(101001) == null && CityManager.inst.GetBuildingFromID(30004).mLevel == 2, 100));
        }
        finally
        {
            game.CloseAll();
            if (JobManager.Instance.GetJob(101001) != null)
                Sends("City:cancelBuild", () => CityManager.inst.CancelBuild(30004, null));
            game.RunUntil(() => JobManager.Instance.GetJob(101001) == null, 100);
            StateAsItStarted();
        }
    }

    [Fact]
    public void TappingAFullLumberMillCollectsItsWood()
    {
        // The second lumber mill (state/city.json) last collected long ago: its collect bubble is up.
        const string Mill = Root + "lumber_mill[1]";
        try
        {
            Assert.True(game.RunUntil(() => game.Find(Mill + "/CollectionResUI") != null, 100));
            Assert.Equal("wood_icon", game.Find(Mill + "/CollectionResUI/useUS").GetComponent<UISprite>().spriteName);
            var sent = Sends("City:collectResource", () =>
            {
                Assert.True(game.Click(Mill + "/CollectionResUI"));
                // What the mill held, its storage of 1,000, rises from it.
                Assert.Equal("+1000", game.Find(Mill + "/Resourcecollection(Clone)").GetComponent<ResourceCollection>().content.text);
            });
            Assert.Equal(101002, (int)sent["building_ids"][0]);
            // The answer raises the HUD's wood by what was collected.
            Assert.True(game.RunUntil(() => game.Find("/UIManager/ui2DCamera/PublicHUD(Clone)/mWood/mResourceValue").GetComponent<UILabel>().text == "51K", 100));
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void HealingTheWoundedQueuesThemAllAndTheHospitalClosesTheDialog()
    {
        const string Dlg = "/UIManager/ui2DCamera/HospitalHealDlg(Clone)/";
        try
        {
            // The player stands on the hospital (its gold heal heals in the building selected in the city), then opens its dialog.
            Assert.True(game.Click(Root + "hospital"));
            var heal = game.Link<UI.HospitalHealDlg>("HospitalHealDlg");
            // The wounded of state/city.json, 30 infantry and 10 archers, one row each, all chosen.
            var rows = game.Screen(Dlg + "grid").Split('\n').Where(l => l.EndsWith("/progressBar/input/label | label: 30") || l.EndsWith("/progressBar/input/label | label: 10"));
            Assert.Equal(2, rows.Count());
            Assert.Equal(2, game.Screen(Dlg.TrimEnd('/')).Split('\n').Count(l => l.EndsWith("/disMissBtn | button")));
            Assert.Equal("40", heal.actionPanel.selectedCount.text);
            // The hospital's room (state/city.json's healing capacity): 40 of 50.
            Assert.Equal("40/50", heal.capacityLabel.text);

            // A row's dismiss lets 5 of the 30 infantry go, after a yes.
            string infantry = rows.First(l => l.EndsWith("label: 30"));
            Assert.True(game.Click(infantry.Substring(0, infantry.IndexOf("/progressBar/")) + "/disMissBtn"));
            Type(Dialogs + "DissmissHealTroopPopup(Clone)/progressBar/input", "5");
            Assert.True(game.Click(Dialogs + "DissmissHealTroopPopup(Clone)/dismissBtn"));
            var dismissed = Sends("City:dismissHospitalTroops", () => Assert.True(game.Click(Dialogs + "DismissTroopConfirmPopup(Clone)/okBtn")));
            Assert.Equal(5, (int)dismissed["troops"]["infantry_t1"]);
            // The reply leaves 25 infantry wounded: the row and the total show them.
            Assert.True(game.RunUntil(() => heal.actionPanel.selectedCount.text == "35", 60));

            var sent = Sends("City:healTroops", () => Assert.True(game.Click(Dlg + "actionPanel/toHealGameobject/normalBtn")));
            Assert.Equal("30010", (string)sent["building_id"]);
            Assert.Equal(25, (int)sent["troops"]["infantry_t1"]);
            Assert.Equal(10, (int)sent["troops"]["ranged_t1"]);
            Assert.True(game.RunUntil(() => !UI.UIManager.inst.IsDlgExist("HospitalHealDlg"), 100));
            Assert.Equal(101011, CityManager.inst.GetBuildingFromID(30010).mTrainingJobID);
            // The answer holds the troops asked as healing: the hospital's timer bar counts them.
            Assert.True(game.RunUntil(() => game.Find(Root + "hospital/CityTimerbar/mDetail") != null, 100));
            Assert.Equal("Healing 35", game.Find(Root + "hospital/CityTimerbar/mDetail").GetComponent<UILabel>().text);
            Assert.StartsWith("3m ", game.Find(Root + "hospital/CityTimerbar/mTimeLabel").GetComponent<UILabel>().text);
            // Opened again while it heals, the dialog shows the healing's part, whose cancel (after a yes) takes it back.
            // The heal buttons and their costs lie in the part it hides meanwhile.
            Assert.False(game.Link<UI.HospitalHealDlg>("HospitalHealDlg").actionPanel.normalBtn.gameObject.activeInHierarchy);
            Assert.True(game.Click(Dlg + "actionPanel/healingGameobject/busyPanel/OnCanelBtnClick"));
            Assert.NotNull(Sends("City:cancelHealing", () => Assert.True(game.Click(Dialogs + "CancelHealConfirmPopup(Clone)/OnYesBtnClick"))));
            Assert.True(game.RunUntil(() => JobManager.Instance.GetJob(101011) == null, 100));
            // Healed again, its timer's speed-up asks the gold for the time left, then spends it: the healing ends, the troops back in the city.
            Assert.NotNull(Sends("City:healTroops", () => Assert.True(game.Click(Dlg + "actionPanel/toHealGameobject/normalBtn"))));
            Assert.True(game.RunUntil(() => JobManager.Instance.GetJob(101011) != null, 100));
            game.Link<UI.HospitalHealDlg>("HospitalHealDlg");
            Assert.True(game.Click(Dlg + "actionPanel/healingGameobject/busyPanel/timerHUDUIItem/speedUpBt"));
            Assert.NotNull(Sends("City:speedUpByGold", () => Assert.True(game.Click(Dialogs + "GoldConsumePopup(Clone)/confirmButton"))));
            Assert.True(game.RunUntil(() => JobManager.Instance.GetJob(101011) == null && CityManager.inst.MyCityData.cityTroops.GetTroopsCount("infantry_t1") == 125, 100));

            // The gold heal, with the wounded back (the state as it started): on the hospital, the dialog's gold heal asks its
            // gold, then heals the 30 infantry and 10 archers at once: the dialog closes with a toast, the city holds them, the hospital none.
            StateAsItStarted();
            Assert.True(game.Click(Root + "hospital"));
            Assert.Equal("40/50", game.Link<UI.HospitalHealDlg>("HospitalHealDlg").capacityLabel.text);
            Assert.True(game.Click(Dlg + "actionPanel/toHealGameobject/instantBtn"));
            Assert.Equal("4", game.Find(Dialogs + "GoldConsumePopup(Clone)/LB_GOLDNUM").GetComponent<UILabel>().text);
            var instant = Sends("City:healTroops", () => Assert.True(game.Click(Dialogs + "GoldConsumePopup(Clone)/confirmButton")));
            Assert.Equal("30010 true 30 10", $"{instant["building_id"]} {instant["instant"]} {instant["troops"]["infantry_t1"]} {instant["troops"]["ranged_t1"]}");
            Assert.True(game.RunUntil(() => !UI.UIManager.inst.IsDlgExist("HospitalHealDlg") && game.Toast() == "Troops healed.", 600));
            Assert.Equal(130, CityManager.inst.MyCityData.cityTroops.GetTroopsCount("infantry_t1"));
            Assert.Null(JobManager.Instance.GetJob(101011));
            Assert.Equal("0/50", game.Link<UI.HospitalHealDlg>("HospitalHealDlg").capacityLabel.text);
        }
        finally
        {
            game.CloseAll();
            Sends("City:cancelHealing", () => MessageHub.inst.GetPortByAction("City:cancelHealing").SendRequest(Utils.Hash("city_id", 20001, "building_id", "30010", "job_id", 101011), null, true));
            game.RunUntil(() => JobManager.Instance.GetJob(101011) == null, 100);
            StateAsItStarted();
        }
    }

    [Fact]
    public void StartingAResearchFromTheUniversityTreeMakesItTheCurrentOne()
    {
        const string Tree = "/UIManager/ui2DCamera/ResearchTreeDlg(Clone)/GridParent/", Detail = "/UIManager/ui2DCamera/ResearchDetailDlg(Clone)/mBuildingInfoDlg/";
        try
        {
            Assert.True(game.Click(Root + "university"));
            Assert.True(ClickCircle("university", "icon_research_progress"));
            // tech.json's tree 1: farming, then logging that needs it, joined by a line.
            TechSlot farming = game.Find(Tree + "slot_1_1").GetComponent<TechSlot>();
            // The slot, line and circle templates do not show.
            var treeDlg = UnityEngine.Object.FindObjectOfType<ResearchTreeDlg>();
            Assert.DoesNotContain(new[] { treeDlg.ResearchTreeSlot, treeDlg.LinePrefab, treeDlg.CirclePrefab }, t => t.activeInHierarchy);
            Assert.Equal("0/2", farming.rankLabel.text);
            Assert.NotNull(game.Find(Tree + "slot_1_2"));
            Assert.Contains(game.Screen(Tree.TrimEnd('/')).Split('\n'), l => l.StartsWith(Tree + "line_"));
            Assert.True(game.Click(Tree + "slot_1_1"));
            Assert.Equal("1m 0s", game.Find(Detail + "mConstructionTimeNormal").GetComponent<UILabel>().text);
            // No research runs: the timer and its speed-up do not show.
            var detail = UnityEngine.Object.FindObjectOfType<ResearchDetailDlg>();
            Assert.False(detail.timerHUDUIItem.gameObject.activeInHierarchy || detail.speedUpGoldLabel.gameObject.activeInHierarchy || detail.concelPanelContent.gameObject.activeInHierarchy);
            Assert.Equal("50,000/100", game.Find(Detail + "mFoodReqBtn[1]/mRequirementLabel").GetComponent<UILabel>().text);
            // A requirement row's label shows only with its get-more button (hidden where the requirement is met).
            Assert.All(detail.GetComponentsInChildren<ConstructionRequirementBtn>(), b => Assert.Equal(b.mGetMoreBtn.activeInHierarchy, b.mLabel.gameObject.activeInHierarchy));
            // A reward row's description box is hidden, shows on a tap of the row and goes on a tap of the box.
            var power = game.Find(Detail + "mRewardPower[1]").GetComponent<ConstructionRewardBtn>();
            Assert.False(power.mDescriptionPopup.activeInHierarchy);
            Assert.True(game.Click(Detail + "mRewardPower[1]"));
            Assert.True(power.mDescriptionPopup.activeInHierarchy);
            Assert.True(game.Click(Detail + "mRewardPower[1]/mDescriptionPopup"));
            Assert.False(power.mDescriptionPopup.activeInHierarchy);
            var sent = Sends("Research:startResearch", () => Assert.True(game.Click(Detail + "mBuildBtn")));
            Assert.Equal(101111, (int)sent["research_id"]);
            Assert.True(game.RunUntil(() => ResearchManager.inst.CurrentResearch != null, 100));
            Assert.Equal(101111, ResearchManager.inst.CurrentResearch.InternalID);
            Assert.False(UI.UIManager.inst.IsDlgExist("Research/ResearchDetailDlg"));
            // The university shows the research's timer, its minute counting down.
            Assert.True(game.RunUntil(() => game.Find(Root + "university/CityTimerbar/mTimeLabel") != null, 100));
            Assert.Matches(@"^(1m 0s|[1-5]?[0-9]s)$", game.Find(Root + "university/CityTimerbar/mTimeLabel").GetComponent<UILabel>().text);
            // The tree opens again while the research runs: its slot shows the research's progress.
            Assert.True(game.Click(Root + "university"));
            Assert.True(ClickCircle("university", "icon_research_progress"));
            Assert.NotNull(game.Find(Tree + "slot_1_1/progress"));
            // Its slot's speed-up, for gold, ends the research: farming stands at its first level.
            Assert.True(game.Click(Tree + "slot_1_1"));
            Assert.True(game.Click(Dialogs + "ResearchingStatePopup(Clone)/speedupBtn"));
            Assert.NotNull(Sends("City:speedUpByGold", () => Assert.True(game.Click(Dialogs + "GoldConsumePopup(Clone)/confirmButton"))));
            Assert.True(game.RunUntil(() => ResearchManager.inst.CurrentResearch == null && game.Find(Tree + "slot_1_1").GetComponent<TechSlot>().rankLabel.text == "1/2", 100));
            // Its next level's instant start pays the gold that its confirmation shows.
            Assert.True(game.Click(Tree + "slot_1_1"));
            Assert.True(game.Click(Detail + "mInstBuidBtn"));
            string gold = game.Find(Dialogs + "GoldConsumePopup(Clone)/LB_GOLDNUM").GetComponent<UILabel>().text;
            Assert.NotEqual("0", gold);
            sent = Sends("Research:startResearch", () => Assert.True(game.Click(Dialogs + "GoldConsumePopup(Clone)/confirmButton")));
            Assert.Equal(gold + " true", $"{sent["gold"]} {sent["instant"]}");
        }
        finally
        {
            game.CloseAll();
            Sends("Research:cancelResearch", () => MessageHub.inst.GetPortByAction("Research:cancelResearch").SendRequest(Utils.Hash("uid", 10001, "city_id", 20001, "research_id", 101111), null, true));
            game.RunUntil(() => ResearchManager.inst.CurrentResearch == null, 100);
        }
    }

    [Fact]
    public void AStablesBuiltOnAFreePlotEndsAndTrainsCavalry()
    {
        try
        {
            // Plot41 is one of the free urban plots of the city map; the stables is among what it offers.
            Assert.True(game.Click(Map + "Urban/Plot41"));
            string stables = game.Screen(Dialogs + "ConstructionSelectDlg(Clone)/grid").Split('\n').Single(l => l.EndsWith("/mBuildingName | label: stables_name"));
            Assert.True(game.Click(stables.Substring(0, stables.IndexOf("/mBuildingName"))));
            game.RunFrames(30);
            Assert.True(game.Click(Dialogs + "ConstructionSelectDlg(Clone)/mBuildBtn"));
            var sent = Sends("City:addObject", () => Assert.True(game.Click(Dialogs + "BuildingConstruction(Clone)/mBuildBtn")));
            Assert.Equal(41, (int)sent["slot_id"]);
            Assert.Equal("stables", (string)sent["type_id"]);
            // The answer stands the new building up on the plot, which the map then hides.
            Assert.True(game.RunUntil(() => CityManager.inst.GetBuildingFromID(122001) != null, 100));
            Assert.Equal(41, CitadelSystem.inst.GetBuildControllerFromBuildingID(122001).SlotID);
            Assert.Null(game.Find(Map + "Urban/Plot41"));
            // Its ten seconds up, the server tells the build's end with a later answer: the job goes.
            Assert.True(game.RunUntil(() => CityManager.inst.GetBuildingFromID(122001).mBuildingJobID == 0, 60000));
            Assert.Null(JobManager.Instance.GetJob(122002));

            // The new stables trains cavalry.
            Assert.True(game.Click(Root + "stables"));
            Assert.True(ClickCircle("stables", "icon_city_training"));
            Type(Dialogs + "TrainTroopDlg(Clone)/countInput", "10");
            var train = Sends("City:trainTroop", () => Assert.True(game.Click(Dialogs + "TrainTroopDlg(Clone)/trainButton")));
            Assert.Equal(122001, (int)train["building_id"]);
            Assert.Equal("cavalry_t1", (string)train["troop_class"]);
        }
        finally
        {
            CitadelSystem.inst.OnCityMapClicked();
            game.CloseAll();
            if (JobManager.Instance.GetJob(101031) != null)
                Sends("City:cancelTrain", () => MessageHub.inst.GetPortByAction("City:cancelTrain").SendRequest(Utils.Hash("city_id", 20001, "building_id", 122001), null, true));
            game.RunUntil(() => JobManager.Instance.GetJob(101031) == null, 100);
        }
    }

    [Fact]
    public void TheHousesInfoDemolishesItOverHalfItsBuildTime()
    {
        try
        {
            Assert.True(game.Click(Root + "house"));
            Assert.True(ClickCircle("house", "icon_city_info"));
            Assert.True(game.Click(Dialogs + "ResourceBuildingInfoDlg(Clone)/leftBtn"));
            // Half the house's build time of 10 seconds.
            Assert.Equal("00:00:05", UnityEngine.Object.FindObjectOfType<DestroyConfirmPopup>().normalTime.text);
            Assert.True(game.Click(Dialogs + "DestroyConfirmPopup(Clone)/normalButton"));
            var sent = Sends("City:deconstructObject", () => Assert.True(game.Click(Dialogs + "DestroyFinalConfirmPopup(Clone)/yesButton")));
            Assert.Equal(30008, (int)sent["building_id"]);
            Assert.False((bool)sent["instant"]);
            // The answer's job runs on the house: its timer shows.
            Assert.True(game.RunUntil(() => game.Find(Root + "house/CityTimerbar/mTimeLabel") != null, 100));
            Assert.Equal(JobEvent.JOB_BUILDING_DECONSTRUCTION, JobManager.Instance.GetJob(101041).GetJobEvent());
            Assert.InRange(JobManager.Instance.GetJob(101041).LeftTime(), 0, 5);
        }
        finally
        {
            game.CloseAll();
            Sends("City:cancelBuild", () => CityManager.inst.CancelDeconstruct(30008, null));
            game.RunUntil(() => JobManager.Instance.GetJob(101041) == null, 100);
        }
    }

    [Fact]
    public void TheWallsDefenseRisesAndTheMilitaryTentShowsItsInfo()
    {
        try
        {
            Assert.True(game.Click(Root + "walls"));
            Assert.True(ClickCircle("walls", "icon_defend"));
            // The cool-down's time left shows only once an increase cools down.
            var wall = UnityEngine.Object.FindObjectOfType<WallDefense>();
            Assert.False(wall.m_CoolDownTimer.gameObject.activeInHierarchy);
            var sent = Sends("City:addCityDefenseValue", () => Assert.True(game.Click(Dialogs + "WallDefense(Clone)/m_IncreaseDefense")));
            Assert.Equal(20001, (int)sent["city_id"]);
            // The answer raises the city's defense by the config's ten.
            Assert.True(game.RunUntil(() => game.Find(Dialogs + "WallDefense(Clone)/m_DefenseLabel").GetComponent<UILabel>().text.EndsWith("1,010/2,000"), 60));
            Assert.True(wall.m_CoolDownTimer.gameObject.activeInHierarchy);
            game.CloseAll();
            // The walls', the marketplace's and the dragon lair's info show each benefit's value.
            foreach (string building in new[] { "walls", "marketplace", "dragon_lair" })
            {
                game.TapCircle(Root + building, "icon_city_info");
                Assert.All(UnityEngine.Object.FindObjectOfType<BuildingInfoBaseDlg>().GetComponentsInChildren<UILabel>().Where(l => l.name.StartsWith("valueLabel")), l => Assert.NotEqual("", l.text));
                game.CloseAll();
            }

            Assert.True(game.Click(Root + "military_tent"));
            Assert.True(ClickCircle("military_tent", "icon_city_info"));
            Assert.Equal("LV 1[aaaaaa]/3", UnityEngine.Object.FindObjectOfType<MilitaryTentBuildingInfoDlg>().levelLabel.text);
            // Its more info (the base dialog's right button) opens the tent's levels, closed by their button.
            Assert.True(game.Click(Dialogs + "MilitaryTentBuildingInfoDlg(Clone)/rightBtn"));
            var levels = UnityEngine.Object.FindObjectOfType<BuildingInfoMoreInfoBasePopup>();
            Assert.Equal(3, levels.elementGrid.transform.childCount);
            // A benefit's cell is shown as its property formats it.
            Assert.Equal("+2,000", game.Find(Dialogs + "BuildingInfoMoreInfoBasePopup(Clone)/elementGrid/elementStyle0(Clone)/element(Clone)[2]").GetComponent<UILabel>().text);
            // The rows' and the cells' templates do not show.
            Assert.DoesNotContain(new[] { levels.elementStyle0, levels.elementStyle1, levels.header.element }, template => template.activeInHierarchy);
            Assert.True(game.Click(Dialogs + "BuildingInfoMoreInfoBasePopup(Clone)/OnClosePressed"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<BuildingInfoMoreInfoBasePopup>());
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheBarracksAndTheUniversityShowWhatTheirUpgradesUnlock()
    {
        try
        {
            // Level 2 of each unlocks nothing: the dialog looks on through the levels to 30 for what one unlocks.
            foreach (string building in new[] { "barracks", "university" })
            {
                Assert.True(game.Click(Root + building));
                Assert.True(ClickCircle(building, "icon_city_upgrade"));
                var construction = UI.UIManager.inst.GetDlg<BuildingConstruction>("BuildingConstruction");
                Assert.NotNull(construction);
                Assert.Equal("2", construction.mTargetLevel.text);
                Assert.False(construction.consructionInfo.unitTemplate.gameObject.activeSelf || construction.consructionInfo.researchTemplate.gameObject.activeSelf);
                // No level up to 30 unlocks anything, so the unlocks' panel hides rather than name level 30.
                Assert.False(construction.consructionInfo.gameObject.activeSelf);
                // Its reward rows show, their description boxes hidden.
                Assert.NotEmpty(construction.GetComponentsInChildren<ConstructionRewardBtn>());
                Assert.DoesNotContain(construction.GetComponentsInChildren<ConstructionRewardBtn>(), r => r.mDescriptionPopup.activeInHierarchy);
                Assert.True(game.Click(Dialogs + "BuildingConstruction(Clone)/BT_Close"));
                Assert.Null(UnityEngine.Object.FindObjectOfType<BuildingConstruction>());
            }
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void ASecondSpeedUpItemPickedEndsATraining()
    {
        try
        {
            OpenTraining();
            Type(Dialogs + "TrainTroopDlg(Clone)/countInput", "10");
            Assert.NotNull(Sends("City:trainTroop", () => Assert.True(game.Click(Dialogs + "TrainTroopDlg(Clone)/trainButton"))));
            Assert.True(game.RunUntil(() => CityManager.inst.GetBuildingFromID(30011).mTrainingJobID == 101031, 100));
            Assert.True(game.Click(Root + "barracks"));
            Assert.True(ClickCircle("barracks", "icon_city_speedup"));
            // The second item of the popup, the 5-minute speed-up, is picked and used on the training.
            Assert.True(game.Click(Dialogs + "SpeedUpPopUp(Clone)/group/table/iconPrefab(Clone)[1]"));
            // Its mark alone shows.
            Assert.Equal(new[] { false, true, false }, UnityEngine.Object.FindObjectOfType<SpeedUpPopUp>().group.TotalIcons.Select(i => ((SpeedUpItem)i).selectedImage.gameObject.activeSelf));
            var sent = Sends("Item:useConsumableItem", () => Assert.True(game.Click(Dialogs + "SpeedUpPopUp(Clone)/useButton")));
            Assert.Equal(4002, (int)sent["item_id"]);
            Assert.Equal(101031, (int)sent["job_id"]);
            // The answer takes its five minutes off the training's end, which ends it: the ten infantry join the city's.
            Assert.Equal(1, (int)sent["amount"]);
            Assert.True(game.RunUntil(() => JobManager.Instance.GetJob(101031) == null && CityManager.inst.MyCityData.cityTroops.GetTroopsCount("infantry_t1") == 110, 100));
        }
        finally
        {
            game.CloseAll();
            if (JobManager.Instance.GetJob(101031) != null)
                Sends("City:cancelTrain", () => MessageHub.inst.GetPortByAction("City:cancelTrain").SendRequest(Utils.Hash("city_id", 20001, "building_id", 30011), null, true));
            game.RunUntil(() => JobManager.Instance.GetJob(101031) == null, 100);
            StateAsItStarted();
        }
    }

    [Fact]
    public void TheFarmCollectsItsFoodAndOffersTheHeldFoodBoost()
    {
        try
        {
            // The second farm (state.json) last collected long ago: its bubble shows food, and a tap collects it.
            Assert.True(game.RunUntil(() => game.Find(Root + "farm[1]/CollectionResUI") != null, 100));
            Assert.Equal("food_icon", game.Find(Root + "farm[1]/CollectionResUI/useUS").GetComponent<UISprite>().spriteName);
            var sent = Sends("City:collectResource", () => Assert.True(game.Click(Root + "farm[1]/CollectionResUI")));
            Assert.Equal(30005, (int)sent["building_ids"][0]);
            Assert.True(game.RunUntil(() => game.Find("/UIManager/ui2DCamera/PublicHUD(Clone)/mFood/mResourceValue").GetComponent<UILabel>().text == "51K", 100));
            // Its circle offers the two food boosts held (state/city.json) first.
            Assert.True(game.Click(Root + "farm[1]"));
            game.RunFrames(5);
            Assert.Equal("food_icon", game.Find(Root + "farm[1]/CityTouchCircle(Clone)/btnTemplate(Clone)/attatchGO/type").GetComponent<UISprite>().spriteName);
            // One is used on the farm: its boost runs a day, and no timer bar shows it (a bar tells of a building's or a training's job).
            var used = Sends("Item:useConsumableItem", () => Assert.True(game.Click(Root + "farm[1]/CityTouchCircle(Clone)/btnTemplate(Clone)")));
            Assert.Equal(30005, (int)used["building_id"]);
            game.RunFrames(30);
            Assert.Null(game.Find(Root + "farm[1]/CityTimerbar"));
        }
        finally
        {
            CitadelSystem.inst.OnCityMapClicked();
            game.CloseAll();
        }
    }

    [Fact]
    public void TheStrongholdsMoveTakesABuildingToAnotherPlot()
    {
        try
        {
            Assert.True(game.Click(Root + "stronghold"));
            Assert.True(ClickCircle("stronghold", "icon_city_info"));
            Assert.False(UnityEngine.Object.FindObjectOfType<BuildingInfoStronghold>().mBuildingItemPrefab.activeSelf);
            // Its two headers, the urban buildings' and the rural ones', carry their titles.
            Assert.Equal(new[] { "stronghold_buildinfo_uppercase_bonuses_urban_building", "stronghold_buildinfo_uppercase_bonuses_rural_building" },
                UnityEngine.Object.FindObjectOfType<BuildingInfoStronghold>().GetComponentsInChildren<LabelBinder>().Select(b => b.mLabels[0].text));
            Assert.True(game.Click(Dialogs + "BuildingInfoStronghold(Clone)/mBuildingMove"));
            game.RunFrames(2);
            // The second farm (slot 5) is picked, then the free rural Plot15.
            Assert.True(game.Click(Root + "farm[1]/movablecircle/movablecircle"));
            game.RunFrames(2);
            Assert.True(game.Click(Map + "Rural/Plot15/movablecircle/movablecircle"));
            // One confirmation (the plot's circle, reused from the pool, answers once).
            Assert.Single(UnityEngine.Object.FindObjectsOfType<GoldConsumePopup>());
            var sent = Sends("City:moveObject", () => Assert.True(game.Click(Dialogs + "GoldConsumePopup(Clone)/confirmButton")));
            Assert.Equal(30005, (int)sent["building_id"]);
            Assert.Equal(15, (int)sent["slot_id"]);
            Assert.True(game.RunUntil(() => CityManager.inst.GetBuildingFromID(30005).mSlotid == 15, 100));
            Assert.NotNull(game.Find(Map + "Rural/Plot5"));
            Assert.Null(game.Find(Map + "Rural/Plot15"));
        }
        finally
        {
            BuildingMoveManager.Instance.ExitBuildingMove();
            game.CloseAll();
        }
    }

    [Fact]
    public void TrainingTenInfantryAtTheBarracksQueuesThemAndCancellingTakesThemBack()
    {
        try
        {
            // The idle barracks shows its idle effect once, however long it idles.
            game.RunFrames(120);
            Assert.Equal(1, IdleEffects("barracks"));
            var dialog = OpenTraining();
            Type(Dialogs + "TrainTroopDlg(Clone)/countInput", "10");
            // Ten infantry cost 500 food and 500 wood (unit_stats.json) and take 100 seconds.
            Assert.EndsWith("/500", dialog.costs.food.text);
            Assert.Equal("1m 40s", dialog.trainTimeLabel.text);
            var sent = Sends("City:trainTroop", () => Assert.True(game.Click(Dialogs + "TrainTroopDlg(Clone)/trainButton")));
            Assert.Equal(30011, (int)sent["building_id"]);
            Assert.Equal("infantry_t1", (string)sent["troop_class"]);
            Assert.Equal(10, (int)sent["troop_count"]);
            Assert.True(game.RunUntil(() => CityManager.inst.GetBuildingFromID(30011).mTrainingJobID == 101031, 100));
            Assert.EndsWith(" 10", game.Find(Root + "barracks/CityTimerbar/mDetail").GetComponent<UILabel>().text);
            // While it trains, the idle effect goes.
            Assert.True(game.RunUntil(() => IdleEffects("barracks") == 0, 60));
            // The reply takes the cost from the city's food.
            Assert.Equal(49500, PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD));

            // The barracks' training button now offers to cancel; yes sends the cancel and the job goes.
            OpenTraining();
            Assert.True(game.Click(Dialogs + "TrainTroopDlg(Clone)/cancelButton"));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<CancelTrainPopup>());
            Assert.Equal(30011, (int)Sends("City:cancelTrain", () => Assert.True(game.Click(Dialogs + "CancelTrainPopup(Clone)/m_OkayButton")))["building_id"]);
            Assert.True(game.RunUntil(() => JobManager.Instance.GetJob(101031) == null, 100));
            Assert.Null(UnityEngine.Object.FindObjectOfType<TrainTroopDlg>());
            Assert.Equal(50000, PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD));
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TrainingMoreThanTheResourcesAllowIsNotSent()
    {
        try
        {
            OpenTraining();
            // 1,500 infantry would take 75,000 food and wood, of the 50,000 held: the lack is shown instead.
            Type(Dialogs + "TrainTroopDlg(Clone)/countInput", "1500");
            int before = game.Received("City:trainTroop").Length;
            Assert.True(game.Click(Dialogs + "TrainTroopDlg(Clone)/trainButton"));
            Assert.Equal(new[] { "25K", "25K" }, game.Screen(Dialogs + "BuildingResPopUp(Clone)").Split('\n')
                .Where(l => l.Contains("/count | label: ")).Select(l => l.Substring(l.LastIndexOf(' ') + 1)));
            game.RunFrames(10);
            Assert.Equal(before, game.Received("City:trainTroop").Length);
            Assert.True(game.Click(Dialogs + "BuildingResPopUp(Clone)/OnCloseBtnPressed"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<BuildingResPopUp>());
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheTavernOpensItsOwnCircle()
    {
        try
        {
            Assert.True(game.Click(Map + "buildings/tavern"));
            string circle = game.Screen(Map + "buildings/tavern/CityTouchCircle(Clone)");
            Assert.Contains("sprite: icon_dally_rewards", circle);
            Assert.Contains("sprite: icon_casino", circle);
        }
        finally
        {
            CitadelSystem.inst.OnCityMapClicked();
            game.CloseAll();
        }
    }

    [Fact]
    public void ACircleButtonsIconKeepsItsSpritesAspect()
    {
        UISpriteData sprite = null;
        int width = 0, height = 0;
        try
        {
            Func<UISprite> icon = () => game.Find(Root + "farm").GetComponentsInChildren<UISprite>().Single(s => s.spriteName == "icon_city_info" && s.GetComponentInParent<CityTouchCircleBtn>() != null);
            Assert.True(game.Click(Root + "farm"));
            // Its info's icon is a tall one, 50 by 80, when the circle opens again.
            sprite = icon().atlas.GetSprite("icon_city_info");
            width = sprite.width;
            height = sprite.height;
            sprite.width = 50;
            sprite.height = 80;
            CitadelSystem.inst.OnCityMapClicked();
            game.RunFrames(2);
            Assert.True(game.Click(Root + "farm"));
            game.RunFrames(5);
            // It shows at that aspect, drawn 1.6 times as tall as wide.
            UISprite shown = icon();
            Assert.Equal(1.6f, shown.height * shown.transform.localScale.y / (shown.width * shown.transform.localScale.x), 2);
        }
        finally
        {
            if (sprite != null)
            {
                sprite.width = width;
                sprite.height = height;
            }
            CitadelSystem.inst.OnCityMapClicked();
            game.CloseAll();
        }
    }

    [Fact]
    public void TappingTheHUDsWoodOffersTheItemsThatGiveWoodAndOneIsUsed()
    {
        try
        {
            Assert.True(game.Click("/UIManager/ui2DCamera/PublicHUD(Clone)/mWood"));
            var dialog = UnityEngine.Object.FindObjectOfType<UserOrBuyResourceItemsDlg>();
            Assert.NotNull(dialog);
            Assert.Equal(1, dialog.SelectedIndex);
            // The wood tab's first row, the five 1K wood held: its use asks the count, then uses one.
            const string Row = "/UIManager/ui2DCamera/UserOrBuyResourceItemsDlg(Clone)/grid/itemPrefab(Clone)";
            Assert.Equal("5", game.Find(Row + "/count").GetComponent<UILabel>().text);
            Assert.True(game.Click(Row + "/useContent/useButton"));
            var sent = Sends("Item:useConsumableItem", () => Assert.True(game.Click("/UIManager/ui2DCamera/ItemUseOrBuyPopup(Clone)/useContent/useBt")));
            Assert.Equal(4005, (int)sent["item_id"]);
            Assert.True(game.RunUntil(() => game.Find(Row + "/count").GetComponent<UILabel>().text == "4", 60));
            Assert.Equal("51K", game.Find("/UIManager/ui2DCamera/UserOrBuyResourceItemsDlg(Clone)/wood").GetComponent<UILabel>().text);
            // The food tab lists the items that give food.
            Assert.True(game.Click("/UIManager/ui2DCamera/UserOrBuyResourceItemsDlg(Clone)/bar/buttons0"));
            Assert.Equal(0, dialog.SelectedIndex);
            // The ore tab lists the 1K ore: the shop's (bought and used at once), or the one held (an altar summon
            // gives five) in its stead; one is used, the ore rises.
            Assert.True(game.Click("/UIManager/ui2DCamera/UserOrBuyResourceItemsDlg(Clone)/bar/buttons4"));
            bool held = DB.DBManager.inst.DB_Item.GetQuantity(4006) > 0;
            Assert.True(game.Click(Row + (held ? "/useContent/useButton" : "/buyContent/buyButton")));
            sent = Sends(held ? "Item:useConsumableItem" : "Item:buyAndUseConsumableGoods",
                () => Assert.True(game.Click("/UIManager/ui2DCamera/ItemUseOrBuyPopup(Clone)/" + (held ? "useContent/useBt" : "buyContent/buyAndUseBt"))));
            Assert.Equal(held ? 4006 : 104006, (int)sent[held ? "item_id" : "goods_id"]);
            Assert.True(game.RunUntil(() => game.Find("/UIManager/ui2DCamera/UserOrBuyResourceItemsDlg(Clone)/ore").GetComponent<UILabel>().text == "11K", 60));
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheVaultListsItsThreeSlotsAndTheFirstTakesADeposit()
    {
        try
        {
            Assert.True(game.Click(Map + "buildings/vault"));
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<VaultDlg>() != null, 120));
            Assert.NotEmpty(game.Received("player:loadUserBank"));
            game.RunFrames(5);
            // The vault's config rows: 5%, 20% and 50% over one, three and seven days.
            Assert.Equal(new[] { "5%", "20%", "50%" }, game.Screen(Dialogs + "VaultDlg(Clone)/grid").Split('\n')
                .Where(l => l.Contains("/interestCount | label: ")).Select(l => l.Substring(l.LastIndexOf(' ') + 1)));
            var slots = UnityEngine.Object.FindObjectOfType<VaultDlg>().GetComponentsInChildren<VaultSlotItemRenderer>();
            Assert.Equal(new[] { "1", "3", "7" }, slots.Select(r => r.dayDepositValue.text));
            // No slot holds a deposit: none shows a deposit's bar.
            Assert.DoesNotContain(slots, r => r.depositingProgressSlider.gameObject.activeInHierarchy);
            // The first slot, open, takes the least deposit, 100 of the 1,000 gold held.
            Assert.True(game.Click(Dialogs + "VaultDlg(Clone)/grid/itemPrefab(Clone)"));
            // The amount's + moves its bar one gold up, its - one down again; the slot's least and most are shown,
            // the parts of a deposit made hidden.
            var popup = UnityEngine.Object.FindObjectOfType<VaultDepositWithdrawPopup>();
            Assert.Equal("100 Gold", popup.depositMinAmount.text);
            Assert.DoesNotContain(new Component[] { popup.progressSlider, popup.progressValue }, c => c.gameObject.activeInHierarchy);
            // At the least, the - moves nothing (and throws nothing).
            PrefabParts.Click(game, game.Find(Dialogs + "VaultDepositWithdrawPopup(Clone)/depositRootNode/OnSliderSubtractBtnDown"), null);
            Assert.Equal("100", popup.depositGoldAmountText.text);
            Assert.True(game.Click(Dialogs + "VaultDepositWithdrawPopup(Clone)/depositRootNode/OnSliderPlusBtnDown"));
            Assert.Equal("101", popup.depositGoldAmountText.text);
            Assert.True(game.Click(Dialogs + "VaultDepositWithdrawPopup(Clone)/depositRootNode/OnSliderSubtractBtnDown"));
            Assert.Equal("100", popup.depositGoldAmountText.text);
            var sent = Sends("player:saveGold", () => Assert.True(game.Click(Dialogs + "VaultDepositWithdrawPopup(Clone)/twoButtonRootNode/depositButton")));
            Assert.Equal(7701, (int)sent["slot_id"]);
            Assert.Equal(100, (int)sent["gold_amount"]);
            Assert.True(game.RunUntil(() => PlayerData.inst.userData.currency.gold == 900, 100));
            // The reply's bank: the first slot shows the deposit's bar and time left, the popup its progress.
            Assert.True(game.RunUntil(() => slots[0].depositingProgressValue.gameObject.activeInHierarchy && popup.progressValue.gameObject.activeInHierarchy, 100));
            // Its early withdrawal asks first (the two buttons' part); its okay takes the 100 back (player:drawGold):
            // the popup offers the deposit again, the slot holds none.
            Assert.True(game.Click(Dialogs + "VaultDepositWithdrawPopup(Clone)/oneButtonRootNode/withdrawButton"));
            Assert.Null(game.Find(Dialogs + "VaultConfirmationPopup(Clone)/oneButtonRootNode"));
            Assert.NotNull(Sends("player:drawGold", () => Assert.True(game.Click(Dialogs + "VaultConfirmationPopup(Clone)/twoButtonRootNode/okayButton"))));
            Assert.True(game.RunUntil(() => PlayerData.inst.userData.currency.gold == 1000 && popup.depositRootNode.activeInHierarchy && !slots[0].depositingProgressValue.gameObject.activeInHierarchy, 100));
            Assert.Null(UnityEngine.Object.FindObjectOfType<VaultConfirmationPopup>());
            // After the +'s and -'s, an amount typed moves the bar to it: 550 of 100 to 1,000, halfway.
            Assert.Null(UnityEngine.Headless.EngineLoop.Execute("type " + Dialogs + "VaultDepositWithdrawPopup(Clone)/depositRootNode/depositGoldAmount 550", System.IO.TextWriter.Null));
            Assert.Equal(0.5f, popup.depositProgressSlider.value, 3);
            // A locked slot's tap offers its unlock (the one button's part); the box closes.
            Assert.True(game.Click(Dialogs + "VaultDepositWithdrawPopup(Clone)/closeBtn"));
            Assert.True(game.Click(Dialogs + "VaultDlg(Clone)/grid/itemPrefab(Clone)[1]"));
            Assert.NotNull(game.Find(Dialogs + "VaultConfirmationPopup(Clone)/oneButtonRootNode/earnButton"));
            Assert.True(game.Click(Dialogs + "VaultConfirmationPopup(Clone)/closeBtn"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<VaultConfirmationPopup>());
        }
        finally
        {
            game.CloseAll();
            // The gold goes back as the server would push it: the alliance's usurp (AllianceTests) costs the 1,000 held.
            MapTests.Push(Utils.Hash("user", new System.Collections.ArrayList { Utils.Hash("uid", 10001, "currency", Utils.Hash("gold", 1000)) }));
        }
    }

    [Fact]
    public void TheStrongholdsCityInfoShowsTheCitysFiguresAndAResourcesDetails()
    {
        try
        {
            Assert.True(game.Click(Root + "stronghold"));
            Assert.True(ClickCircle("stronghold", "city_info"));
            // The food panel: the income, the upkeep, the food held and the capacity.
            var food = UnityEngine.Object.FindObjectOfType<CityInfoDlg>().mFoodPanel.GetComponent<LabelBinder>();
            Assert.Equal(Utils.FormatThousands(((long)PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD)).ToString()), food.mLabels[2].text);
            // A tap on it opens its details: a row for each of the two farms.
            Assert.True(game.Click(Dialogs + "CityInfoDlg(Clone)/mFoodPanel"));
            var detail = UnityEngine.Object.FindObjectOfType<CityInfoDetailDlg>();
            Assert.Equal(2, detail.mResourcesSubPage.mBuildingItems.Count);
            // Only the food's panel shows: the other pages' panels, figures and scroll views stay hidden.
            Assert.All(new[] { detail.mCombatPanel, detail.mHospitalPanel, detail.mWoodPanel, detail.mSilverPanel, detail.mOrePanel, detail.mCombatBonuses.mTotalTroops.gameObject, detail.mOtherResourcesSubPage.mOverallIncome.gameObject, detail.otherResScrollView.gameObject }, part => Assert.False(part.activeInHierarchy));
            Assert.True(game.Click(Dialogs + "CityInfoDetail(Clone)/OnCloseBtnPressed"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<CityInfoDetailDlg>());
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheStrongholdsBoostsUseAHeldAttackBoostAndShowItRunning()
    {
        const string Row = Dialogs + "BoostMenu(Clone)/container/containerPrefab(Clone)/grid/itemPrefab(Clone)";
        try
        {
            Assert.True(game.Click(Root + "stronghold"));
            Assert.True(ClickCircle("stronghold", "icon_kingdom_city_boost"));
            // The battle category comes first, its one boost the attack boost (config boosts.json), not running.
            Assert.Null(game.Find(Row + "/progressBar"));
            Assert.True(game.Click(Row));
            // The two 1-day attack boosts held (state/city.json), offered for use.
            Assert.Equal(1, UnityEngine.Object.FindObjectOfType<BoostsItemsDlg>().items.size);
            // Its row's icon names the item and counts those held.
            Assert.Equal(new[] { "1-Day Attack Boost", "x2" }, new[] { "labels0", "labels2" }.Select(l => game.Find(Dialogs + "Boosts_Items(Clone)/grid/itemPrefab(Clone)/icon/" + l).GetComponent<UILabel>().text));
            var sent = Sends("Item:useConsumableItem", () => Assert.True(game.Click(Dialogs + "Boosts_Items(Clone)/grid/itemPrefab(Clone)/useBtn")));
            Assert.Equal(5201, (int)sent["item_id"]);
            Assert.Equal(1, (int)sent["amount"]);
            // The use goes back to the boost menu, where the attack boost runs its day.
            Assert.True(game.RunUntil(() => game.Find(Row + "/progressBar") != null, 100));
            // A day left: "1d 00:00:00" in the second it starts, then "23:59:..".
            Assert.Matches("^(1d 00:00:00|23:59:)", game.Find(Row + "/remainTime").GetComponent<UILabel>().text);
            Assert.Equal(1, ItemBag.Instance.GetItemCount(5201));
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheEmbassyShowsAnAllysReinforcementOnBothTabsAndSendsItHome()
    {
        const string Embassy = Dialogs + "EmbassyDlg(Clone)/";
        const string Table = Embassy + "specificContainer/troops/scrollView/table";
        try
        {
            // The embassy's circle opens its info, its level's room for reinforcements.
            game.TapCircle(Root + "embassy", "icon_city_info");
            Assert.Equal("LV 1[aaaaaa]/3", UnityEngine.Object.FindObjectOfType<EmbassyBuildingInfoDlg>().levelLabel.text);
            Assert.Equal("+1,000[00ff00]+0[-]", UnityEngine.Object.FindObjectOfType<EmbassyBuildingInfoDlg>().valueLabel1.text);
            // And its help time and count (the configs' 60 and 5, with the embassy's 10 and 1).
            Assert.Equal(new[] { "[00ff00]+70[-][00ff00]+10[-]", "[00ff00]+6[-][00ff00]+1[-]" }, new[] { UnityEngine.Object.FindObjectOfType<EmbassyBuildingInfoDlg>().valueLabel2.text, UnityEngine.Object.FindObjectOfType<EmbassyBuildingInfoDlg>().valueLabel3.text });
            Assert.True(game.Click(Dialogs + "EmbassyBuildingInfoDlg(Clone)/BT_Close"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<EmbassyBuildingInfoDlg>());
            // With no alliance, the embassy (the game's link) offers the alliances to join, and no send-all-home.
            game.Link<PopupEmbassyDlg>("EmbassyDlg");
            Assert.DoesNotContain("OnSendAllTroopsHomeClick", game.Screen(Embassy.TrimEnd('/')));
            Assert.True(game.Click(Embassy + "JoinAllianceContainer/OnJoinAllianceClick"));
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<AllianceJoinDlg>() != null, 60));
            game.CloseAll();

            // In an alliance, the reinforcements: an ally's 200 infantry and 100 archers, of the embassy's room of 1,000.
            game.JoinAlliance(105001);
            Assert.True(game.Click(Dialogs + "PublicHUD(Clone)/mAllianceBtn"));
            Assert.True(game.RunUntil(() => game.Find(Dialogs + "AllianceDlg(Clone)/mOverviewRoot/reinforcements") != null, 60));
            Assert.NotNull(Sends("PVP:getReinforceList", () => Assert.True(game.Click(Dialogs + "AllianceDlg(Clone)/mOverviewRoot/reinforcements"))));
            Assert.True(game.RunUntil(() => game.Find(Embassy + "summaryContainer/reinforcements/total")?.GetComponent<UILabel>().text == "300/1000", 60));
            Assert.Equal(new[] { "100", "200" }, UnityEngine.Object.FindObjectOfType<PopupEmbassyDlg>().GetComponentsInChildren<EmbassySlotBarDetail>()
                .Select(d => d.transform.Find("troopCount").GetComponent<UILabel>().text).OrderBy(t => t));
            // The other tab: a row a march, the ally's, sent home on its yes; then all.
            Assert.NotNull(Sends("Alliance:getAllianceMemberInfo", () => Assert.True(game.Click(Embassy + "tagContainer/OnTagSpecificClick"))));
            // (beside a reinforcement on its way, where the war list was loaded)
            string Row = null;
            Assert.True(game.RunUntil(() => (Row = game.RowWhere(Table, "playerName", "WolfKing") + "/") != "/", 60));
            Assert.Equal("300", game.Find(Row + "troopCount").GetComponent<UILabel>().text);
            Assert.True(game.Click(Row + "BT_SendTroopsHome"));
            Assert.Equal(105101, (long)Sends("City:sendEmbassyTroopsBack", () => Assert.True(game.Click(Dialogs + "DoubleButtonPopup(Clone)/BTN_rightButton")))["back_uid"]);
            Assert.True(game.RunUntil(() => game.RowWhere(Table, "playerName", "WolfKing") == null, 60));
            Assert.True(game.Click(Embassy + "tagContainer/OnSendAllTroopsHomeClick"));
            Assert.NotNull(Sends("City:sendEmbassyAllTroopsBack", () => Assert.True(game.Click(Dialogs + "DoubleButtonPopup(Clone)/BTN_rightButton"))));
            // The list lays its rows out a moment after it is built again.
            game.RunFrames(10);
            Assert.True(game.Click(Embassy + "BT_Close"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<PopupEmbassyDlg>());
        }
        finally
        {
            game.CloseAll();
            game.LeaveAlliance();
        }
    }

    [Fact]
    public void TheFortressShowsItsTrapRoomAndTrainsTraps()
    {
        try
        {
            game.TapCircle(Root + "fortress", "icon_city_info");
            var info = UnityEngine.Object.FindObjectOfType<TrapBuildingInfoDlg>();
            Assert.Equal("[B4B4B4]1,000[-][54AE07]+0[-]", info.valueLabel1.text);
            Assert.Equal("[B4B4B4]100[-][54AE07]+0[-]", info.valueLabel2.text);
            game.CloseAll();

            // Its training trains traps, a hundred at most at once; the training is cancelled as the barracks'.
            game.TapCircle(Root + "fortress", "icon_city_training");
            Assert.Equal("/100", UnityEngine.Object.FindObjectOfType<TrainTroopDlg>().limitLabel.text);
            Type(Dialogs + "TrainTroopDlg(Clone)/countInput", "10");
            var sent = Sends("City:trainTroop", () => Assert.True(game.Click(Dialogs + "TrainTroopDlg(Clone)/trainButton")));
            Assert.Equal(101006, (int)sent["building_id"]);
            Assert.Equal("trap_t1", (string)sent["troop_class"]);
            Assert.True(game.RunUntil(() => CityManager.inst.GetBuildingFromID(101006).mTrainingJobID == 101031, 100));
            game.TapCircle(Root + "fortress", "icon_city_training");
            Assert.True(game.Click(Dialogs + "TrainTroopDlg(Clone)/cancelButton"));
            Assert.NotNull(Sends("City:cancelTrain", () => Assert.True(game.Click(Dialogs + "CancelTrainPopup(Clone)/m_OkayButton"))));
            Assert.True(game.RunUntil(() => JobManager.Instance.GetJob(101031) == null, 100));
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void ATroopSetSavedAtTheParadeGroundFillsTheMarchDialog()
    {
        const string Alloc = Dialogs + "MarchAllocDlg(Clone)/";
        Action openGather = () =>
        {
            WarTests.TapTileOnTheMap(game, 98, 102);
            Assert.True(game.Click("/PVPSystem(Clone)/Map/KingdomCircleMenu/KingdomTouchCircle(Clone)/btnTemplate(Clone)[1]"));
            Assert.True(game.RunUntil(() => game.Find(Alloc + "troopCount") != null, 60));
        };
        try
        {
            // A gather's march dialog, no set saved yet, leads to the parade ground.
            openGather();
            Assert.True(game.Click(Alloc + "hasSlot/emptyMarchData/OnGotoParadeGround"));
            Assert.True(game.RunUntil(GameFixture.InCity), game.Screen());
            Assert.True(game.Click(Root + "parade_ground"));
            Assert.Equal("170/170", game.Find(Dialogs + "ParadeGroundDlg(Clone)/totalTroopsCount").GetComponent<UILabel>().text);
            // Its first set slot: three archers saved.
            Assert.True(game.Click(Dialogs + "ParadeGroundDlg(Clone)/slots0"));
            // The dragon at home shows in its home part only: no marching panel, skill icon template or owner's labels.
            const string Dragon = Dialogs + "MarchResetDlg(Clone)/dragonSlider/";
            Assert.NotNull(game.Find(Dragon + "inCityContainer/dragonInfo/dragonIcon"));
            Assert.Null(game.Find(Dragon + "marchingDragonInfo") ?? game.Find(Dragon + "marchingContainer/marchingDragonInfo") ?? game.Find(Dragon + "inCityContainer/dragonInfo/skillGroup/iconPrefab") ?? game.Find(Dragon + "inCityContainer/dragonInfo/dragonOwnerName"));
            TroopSlider archers = UnityEngine.Object.FindObjectOfType<MarchResetDlg>().list.Single(t => t.troopInfo.ID == "ranged_t1");
            for (int i = 0; i < 3; i++)
                game.Tap(archers.BT_increase.gameObject);
            var saved = Sends("city:setTroopMarshalling", () => Assert.True(game.Click(Dialogs + "MarchResetDlg(Clone)/button")));
            Assert.Equal(3, (int)saved["troop_marshalling"]["1"]["troops"]["ranged_t1"]);
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<MarchResetDlg>() == null, 60));
            game.CloseAll();

            // The march dialog's first set fills the march with them; the third set is not unlocked.
            openGather();
            Assert.True(game.Click(Alloc + "hasSlot/marchBar/slot1"));
            Assert.Equal("3 / 1,000", game.Find(Alloc + "troopCount").GetComponent<UILabel>().text);
            Assert.False(game.Find(Alloc + "hasSlot/marchBar/slot3").GetComponent<UIButton>().isEnabled);
        }
        finally
        {
            game.BackToCity();
        }
    }
}
