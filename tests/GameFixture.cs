// Test helper: starts the game's server stand-in and the game as the example does (StartScene), on a
// device folder of its own, and runs it into the city once. The engine's state is the process's, so the
// game tests share one game: mark them [Collection(GameCollection.Name)] and take GameFixture in their
// constructor. Each test starts where the one before left the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public sealed class GameFixture : IDisposable
{
    public GameServer Server { get; }

    public GameFixture()
    {
        EngineLoop.DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Server = GameServer.Start();
        Server.Log = null;
        string missing = StartScene.Open(Server.ApiUrl);
        if (missing != null) throw new InvalidOperationException("The game cannot start yet: not built: " + missing);
        if (!RunUntil(InCity)) throw new InvalidOperationException("The start did not reach the city:\n" + Screen());
        OpeningSteps = PassTheOpening();
        RunFrames(2);
    }

    const string AnniversaryPackagesClose = "/UIManager/ui2DCamera/AnniversaryIapMainDlg(Clone)/BT_Close";

    const string TutorialTalk = "/UIManager/ui2DOverlayCamera/TutorialB(Clone)/npcGroup";

    /// <summary>The tutorial steps the start showed, in order.</summary>
    public List<string> OpeningSteps { get; }

    /// <summary>Whether a talk step of the tutorial showed its click step's pointer (arrow, mask or trigger).</summary>
    public bool OpeningTalkPointed { get; private set; }

    /// <summary>What a new player does first: the mine's upgrade, running at the sign-in, ends shortly after
    /// (the start's loads answer it done); a building's finish opens the beginner tutorial where this device
    /// has not finished it, and the player taps its talk box through, then closes the anniversary's packages where
    /// they open over the city. The steps shown, in order (none where
    /// the tutorial was finished before).</summary>
    public List<string> PassTheOpening()
    {
        var shown = new List<string>();
        RunUntil(() => TutorialManager.Instance.IsRunning && Find(TutorialTalk) != null, 300);
        while (TutorialManager.Instance.IsRunning && shown.Count < 20)
        {
            shown.Add(TutorialManager.Instance.DataQueue[0].name);
            TutorialDialog talk = TutorialManager.Instance.TutorialDialogObj;
            OpeningTalkPointed |= talk.arrow.activeInHierarchy || talk.mask.gameObject.activeInHierarchy || talk.clickTriger.gameObject.activeInHierarchy;
            Click(TutorialTalk);
            RunFrames(30);
        }
        // While the anniversary runs, its packages open over the city at the start; the player closes them.
        if (RunUntil(() => Find(AnniversaryPackagesClose) != null, 300)) Click(AnniversaryPackagesClose);
        return shown;
    }

    /// <summary>GameEngine in city mode, the public HUD up and the loading screen gone.</summary>
    public static bool InCity()
    {
        PublicHUD hud = UnityEngine.Object.FindObjectOfType<PublicHUD>();
        return GameEngine.Instance != null && GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.CityMode
            && hud != null && hud.gameObject.activeInHierarchy && !UI.UIManager.inst.splashScreen.gameObject.activeSelf;
    }

    /// <summary>Runs frames until the condition holds (true) or maxFrames ran (false).</summary>
    public bool RunUntil(Func<bool> condition, int maxFrames = 3000)
    {
        return EngineLoop.RunUntil(condition, maxFrames);
    }

    public void RunFrames(int n)
    {
        EngineLoop.RunFrames(n);
    }

    /// <summary>The active object at a `screen` path ("/UIManager/ui2DCamera/PublicHUD(Clone)/mQuestBtn"), or null.</summary>
    public GameObject Find(string path)
    {
        return EngineLoop.FindByPath(path);
    }

    /// <summary>The text of the toast showing, or null.</summary>
    public string Toast()
    {
        return Find("/UIManager/ui2DOverlayCamera/StandardToast(Clone)/content")?.GetComponent<UILabel>().text;
    }

    /// <summary>The path of the active child of the object at `parent` whose label at `label` below it reads `text`,
    /// or null: a list's row found by what it shows, whatever its place.</summary>
    public string RowWhere(string parent, string label, string text)
    {
        GameObject list = Find(parent.TrimEnd('/'));
        if (list == null) return null;
        foreach (Transform row in list.transform)
        {
            Transform shown = row.Find(label);
            if (row.gameObject.activeInHierarchy && shown != null && shown.gameObject.activeInHierarchy && shown.GetComponent<UILabel>()?.text == text)
                return EngineLoop.PathOf(row.gameObject);
        }
        return null;
    }

    /// <summary>What the loop's `screen` command shows: every active object, or those under a path.</summary>
    public string Screen(string path = null)
    {
        return path == null ? EngineLoop.DescribeScreen() : EngineLoop.DescribeScreen(Find(path));
    }

    /// <summary>Taps the active object at the path as NGUI's camera does, then runs a frame; false when
    /// there is no such object or nothing took the tap.</summary>
    public bool Click(string path)
    {
        GameObject go = Find(path);
        bool taken = go != null && EngineLoop.Click(go);
        EngineLoop.RunFrame();
        return taken;
    }

    /// <summary>Puts a finger down on the active object at the path and holds it, as the loop's `press` does, then
    /// runs a frame; false when there is no such object or nothing took the press.</summary>
    public bool Press(string path)
    {
        GameObject go = Find(path);
        bool taken = go != null && EngineLoop.PressHook(go);
        EngineLoop.RunFrame();
        return taken;
    }

    /// <summary>Lifts the finger held, as the loop's `release` does, then runs a frame; false when none was held.</summary>
    public bool Release()
    {
        bool lifted = EngineLoop.ReleaseHook(null);
        EngineLoop.RunFrame();
        return lifted;
    }

    /// <summary>Opens a dialog as the game does (Prefab/UI/Dialogs/&lt;dialogType&gt;) and runs a frame.</summary>
    public T OpenDialog<T>(string dialogType, UI.UIControler.UIParameter param = null) where T : UI.Dialog
    {
        UI.Dialog dialog = UI.UIManager.inst.OpenDlg(dialogType, param);
        EngineLoop.RunFrame();
        return dialog as T;
    }

    /// <summary>The params of each request of that action ("call init", "Class:method") the server took, in order.</summary>
    public System.Text.Json.Nodes.JsonObject[] Received(string action)
    {
        return Server.Received.Where(r => r.Action == action).Select(r => r.Params).ToArray();
    }

    /// <summary>Does what the player does, then runs frames until the server took a request of that
    /// action; the params of the first one taken after the act began, or null. Counted before the act,
    /// since a dialog may ask as it opens.</summary>
    public System.Text.Json.Nodes.JsonObject RunUntilReceived(string action, Action act, int maxFrames = 300)
    {
        int before = Received(action).Length;
        act();
        return RunUntil(() => Received(action).Length > before, maxFrames) ? Received(action)[before] : null;
    }

    /// <summary>Taps the building at the path, then its touch circle's button that shows the sprite.</summary>
    public void TapCircle(string building, string sprite)
    {
        Xunit.Assert.True(Click(building));
        RunFrames(5);
        string line = Screen(building).Split('\n').FirstOrDefault(l => l.Contains("CityTouchCircle") && l.EndsWith("sprite: " + sprite));
        Xunit.Assert.True(line != null, Screen(building));
        Xunit.Assert.True(Click(line.Substring(0, line.LastIndexOf('/'))));
    }

    /// <summary>Opens a dialog by the game's own link, as `send /LinkerHub LHGotoDialog {"dType":...}` does
    /// (with its parameter's class and fields where it takes one), and waits for it.</summary>
    public T Link<T>(string dialog, string parameterClass = null, string parameter = null) where T : Component
    {
        string link = "{\"dType\":\"" + dialog + "\"" + (parameterClass == null ? "" : ",\"dParaClassName\":\"" + parameterClass
            + "\",\"dPara\":\"" + parameter.Replace("\"", "\\\"") + "\"") + "}";
        Xunit.Assert.Null(EngineLoop.Execute("send /LinkerHub LHGotoDialog " + link, TextWriter.Null));
        Xunit.Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null, 600), dialog + " did not open");
        RunFrames(1);
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>Joins the alliance as its join list's join button does (Alliance:joinAlliance, whose reply makes the
    /// player a member), and waits for the membership.</summary>
    public void JoinAlliance(long allianceId)
    {
        AllianceManager.Instance.JoinAlliance(allianceId, null);
        Xunit.Assert.True(RunUntil(() => PlayerData.inst.allianceId == allianceId, 300));
    }

    /// <summary>Closes the map's circle and every dialog, and from a map takes the HUD's kingdom button back to the
    /// city; waits for the city.</summary>
    public void BackToCity()
    {
        UI.UIManager.inst.CloseKingdomTouchCircle();
        CloseAll();
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
            Xunit.Assert.True(Click("/UIManager/ui2DCamera/PublicHUD(Clone)/mKingdomBtn"));
        Xunit.Assert.True(RunUntil(InCity), Screen());
    }

    /// <summary>A tap on the march's troops on the map, which opens its circle.</summary>
    public void OpenMarchCircle(long marchId)
    {
        var view = GameEngine.Instance.marchSystem.marches[marchId].troopsView;
        Vector3 at = UI.UIManager.inst.tileCamera.GetComponent<Camera>().WorldToScreenPoint(view._clickCollider.bounds.center);
        Xunit.Assert.Null(EngineLoop.Execute("tap " + (int)at.x + " " + (int)at.y, Console.Out));
        RunFrames(2);
        Xunit.Assert.Equal(CircleMode.Troop, KingdomTouchCircle.Instance.Para.mode);
    }

    /// <summary>A tap on the object, which must take it.</summary>
    public void Tap(GameObject go)
    {
        Xunit.Assert.True(Click(EngineLoop.PathOf(go)), EngineLoop.PathOf(go));
    }

    /// <summary>The mail, on its battle reports, as a player opens it: the one tap of the first commit that leads to it
    /// is the view-mail button of the anniversary tournament's history (the HUD's tournament entry, the tournament, its
    /// history).</summary>
    public void OpenMail()
    {
        const string U = "/UIManager/ui2DCamera/", Annv = U + "AnniversaryMainDlg(Clone)/";
        Xunit.Assert.True(Click(U + "PublicHUD(Clone)/entries/AnniversaryTournamentHUD/rootNode"));
        Xunit.Assert.True(RunUntil(() => Find(Annv + "_catalogTable/_catalogItemPrefab(Clone)[1]") != null, 60));
        Xunit.Assert.True(Click(Annv + "_catalogTable/_catalogItemPrefab(Clone)[1]"));
        Xunit.Assert.NotNull(RunUntilReceived("anniversary:getChallengeHistory", () => Xunit.Assert.True(Click(Annv + "Root/Top/Btn_histroy"))));
        Xunit.Assert.True(Click(U + "AllianceMagicWarLogPop(Clone)/_viewMailButton"));
        Xunit.Assert.True(RunUntil(() => Find(U + "MailMainDlg(Clone)") != null, 60));
        RunFrames(10);
    }

    /// <summary>Leaves the player's alliance, if any, as the alliance dialog's leave does.</summary>
    public void LeaveAlliance()
    {
        if (PlayerData.inst.allianceId == 0) return;
        AllianceManager.Instance.LeaveAlliance(PlayerData.inst.allianceId, null);
        RunUntil(() => PlayerData.inst.allianceId == 0, 300);
    }

    /// <summary>Closes every dialog and popup, back to the city's HUD, and runs the frames that take.</summary>
    public void CloseAll()
    {
        UI.UIManager.inst.CloseDlg();
        UI.UIManager.inst.CloseAllPopup();
        RunFrames(2);
    }

    public void Dispose()
    {
        EngineLoop.Quit();
        Server.Dispose();
        try { Directory.Delete(EngineLoop.DataFolder, true); } catch (Exception) { }
    }
}

[CollectionDefinition(Name)]
public sealed class GameCollection : ICollectionFixture<GameFixture>
{
    public const string Name = "Game";
}
