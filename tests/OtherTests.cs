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
            Assert.True(game.Click(AccountTests.Settings + "/buttonsGrid/settings"));
            // The toast rests hidden (a shown one keeps any other out): the settings change shows it.
            Assert.True(game.Click(AccountTests.Settings + "/prioritySelectionOff"));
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
            game.CloseAll();
        }
    }

    [Fact]
    public void TheBeginnerTutorialTalksBlocksTheCityAndRecordsEachStepAsThePlayerTapsThrough()
    {
        TutorialManager tutorial = TutorialManager.Instance;
        UICamera hudCamera = UI.UIManager.inst.ui2DCamera.GetComponent<UICamera>();
        int hudMask = hudCamera.eventReceiverMask;
        try
        {
            // A building's finish goes on with the beginner pipeline (this variant's "testb_beginner")
            // where the player left it: from its first step on a new device.
            NewTutorial.Instance.CheckTrigger(CitadelSystem.inst.GetBuildControllerFromBuildingID(30004));
            game.RunFrames(2);
            Assert.True(tutorial.IsRunning);
            Assert.Equal("Tutorial_beginner.1", tutorial.DataQueue[0].name);
            Assert.True(tutorial.TutorialDialogObj.npcGroup.activeInHierarchy);
            Assert.Equal(0, (int)hudCamera.eventReceiverMask);

            // The player taps each talk away; each step's end is recorded, the last as finished.
            const string Talk = "/UIManager/ui2DOverlayCamera/TutorialB(Clone)/npcGroup";
            foreach (string next in new[] { "Tutorial_beginner.2", "Tutorial_beginner.3", "finished" })
            {
                var sent = game.RunUntilReceived("Player:setTutorial", () => Assert.True(game.Click(Talk)));
                Assert.Equal("{\"testb_beginner\":\"" + next + "\"}", (string)sent["tutorial"]);
                game.RunFrames(30);
            }
            Assert.True(game.RunUntil(() => !tutorial.IsRunning, 300));
            Assert.Equal(hudMask, (int)hudCamera.eventReceiverMask);
            Assert.True(tutorial.CheckTutorialIsFinish());
        }
        finally
        {
            tutorial.Terminate();
            game.CloseAll();
        }
    }

    [Fact]
    public void TheDebugConsoleRunsItsEquipmentCommandAgainstTheServer()
    {
        // The debug object of a developers' scene: the menu and its console (none in the start scene).
        var debug = new GameObject("DebugMenu");
        debug.AddComponent<DebugMenu>();
        DebugConsole console = debug.AddComponent<DebugConsole>();
        try
        {
            int sent = game.Received("Item:setInventoryItem").Length;
            console.EnterCommand("-spi EQUIP_BOOTS_SCOUT_White");
            Assert.True(game.RunUntil(() => game.Received("Item:setInventoryItem").Length > sent, 300));
            var request = game.Received("Item:setInventoryItem")[sent];
            Assert.Equal(100001, (int)request["item_property_id"]);
            Assert.Equal(10001, (long)request["uid"]);
            Assert.Equal("-spi EQUIP_BOOTS_SCOUT_White", console.PreviousCommand());
        }
        finally
        {
            Object.DestroyImmediate(debug);
            game.RunFrames(2);
        }
    }
}
