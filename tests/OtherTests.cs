// Jobs 46 (tutorial), 47 (notifications and toasts) and 48 (debug menu and console), through the game's own classes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

[Collection(GameCollection.Name)]
public class OtherTests
{
    readonly GameFixture game;

    public OtherTests(GameFixture game)
    {
        this.game = game;
    }

    [Fact]
    public void TappingABuildingsNotificationBringsThePlayerToThatBuilding()
    {
        try
        {
            // The device hands the game the tapped notification (a building finished: farm 30004).
            // (The notification plug-in sends it to the GameEngine object, as the loop's `send` does.)
            AccountTests.Send(game, "/GameEngine", "ReceiveLocalNotificaitonData",
                "{\"notification_id\":\"build_finish\",\"data\":{\"classname\":\"LPFocusSpecificBuilding\",\"id\":\"30004\",\"buildingType\":\"farm\"}}");
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<HintPrefab>() != null, 60));
            Transform farm = CitadelSystem.inst.GetBuildControllerFromBuildingID(30004).transform;
            Assert.Same(farm, Object.FindObjectOfType<HintPrefab>().transform.parent);
        }
        finally
        {
            // Gone as when the player drags the city away.
            LinkerHub.Instance.DisposeHintAnyway();
            UI.UIManager.inst.cityCamera.PopArg();
            game.CloseAll();
        }
    }

    [Fact]
    public void ARestingToastShowsOnASettingsChangeAndGoesAfterItsSeconds()
    {
        bool before = SettingManager.Instance.IsPrioritySelectionOff;
        try
        {
            AccountTests.OpenSettings(game);
            Assert.True(game.Click(AccountTests.Settings + "/menu/buttonsGrid/settings"));
            // The toast rests hidden (a shown one keeps any other out): the settings change shows it.
            Assert.True(game.Click(AccountTests.Settings + "/settings/scrollView/prioritySelectionOff"));
            game.RunFrames(1);
            Toast toast = UI.UIManager.inst.toast;
            Assert.True(toast.gameObject.activeInHierarchy && toast.background.gameObject.activeSelf);
            Assert.Equal(!before, SettingManager.Instance.IsPrioritySelectionOff);
            // It fades in, stays four seconds and goes.
            game.RunFrames(60);
            Assert.True(toast.gameObject.activeSelf);
            Assert.True(game.RunUntil(() => !toast.gameObject.activeSelf, 300));
        }
        finally
        {
            SettingManager.Instance.IsPrioritySelectionOff = before;
            game.BackToCity();
        }
    }

    [Fact]
    public void TheFirstRunOpensTheBeginnerTutorialWhichRecordsEachStepAsThePlayerTapsThrough()
    {
        // The fixture's start was the player's first run on a new device (GameFixture.PassTheOpening): the
        // mine's upgrade, running at the sign-in, ended shortly after; its finish opened the beginner
        // tutorial (this variant's "testb_beginner") from its first step, and the player tapped its
        // talk box through, shown without the click steps' pointer.
        Assert.Equal(new List<string> { "Tutorial_beginner.1", "Tutorial_beginner.2", "Tutorial_beginner.3" }, game.OpeningSteps);
        Assert.False(game.OpeningTalkPointed);
        // Each step's end was recorded for the player, the last as finished.
        var sent = game.Received("Player:setTutorial");
        Assert.Equal("{\"testb_beginner\":\"Tutorial_beginner.2\"}", (string)sent[0]["tutorial"]);
        Assert.Equal("{\"testb_beginner\":\"finished\"}", (string)sent[2]["tutorial"]);
        Assert.True(TutorialManager.Instance.CheckTutorialIsFinish());
        Assert.False(TutorialManager.Instance.IsRunning);
        Assert.Equal(2, CityManager.inst.GetBuildingFromID(30007).mLevel);
        Assert.Null(JobManager.Instance.GetJob(21501));
    }

    [Fact]
    public void TheDebugConsoleRunsItsEquipmentCommandAgainstTheServer()
    {
        // The start scene's debug object (nothing draws its menu or console field): its console takes
        // the line as the field's Return hands it over.
        DebugConsole console = game.Find("/DebugMenu").GetComponent<DebugConsole>();
        Assert.Same(DebugConsole.Instance, console);
        int sent = game.Received("Item:setInventoryItem").Length;
        AccountTests.Send(game, "/DebugMenu", "EnterCommand", "-spi EQUIP_BOOTS_SCOUT_White");
        Assert.True(game.RunUntil(() => game.Received("Item:setInventoryItem").Length > sent, 300));
        var request = game.Received("Item:setInventoryItem")[sent];
        Assert.Equal(100001, (int)request["item_property_id"]);
        Assert.Equal(10001, (long)request["uid"]);
        Assert.Equal("-spi EQUIP_BOOTS_SCOUT_White", console.PreviousCommand());
    }
}
