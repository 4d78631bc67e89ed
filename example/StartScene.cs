// The host's part: the objects of Unity's start scene, laid out as the scene file names them (an object
// and its scripts by class name), and the client's server setting. The test fixture opens it the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.SceneManagement;

public static class StartScene
{
    /// <summary>The client's server setting (NetApi.ServerUrlField): the API root every request goes to.</summary>
    public const string ServerUrlSetting = "ServerURL";

    /// <summary>
    /// Opens the start scene against the server at that API root (e.g. http://127.0.0.1:8765/api/).
    /// Its objects wake in this order: the UI first (GameEngine's Awake takes UIManager.inst), then the
    /// scene's managers, then GameEngine, whose Start opens the Preloader. Null when all is laid out,
    /// else the scripts the game does not have yet.
    /// </summary>
    public static string Open(string serverUrl)
    {
        FindProjectFolder();
        PlayerPrefs.SetString(ServerUrlSetting, serverUrl);
        PlayerPrefs.Save();

        var missing = new List<string>();
        foreach (string script in new[] { "UI.UIManager", "AudioManager", "TutorialManager", "LinkerHub", "DebugMenu", "DebugConsole", "GameEngine", "RequestManager" })
            if (Script(script) == null) missing.Add(script);
        if (missing.Count > 0) return string.Join(", ", missing);

        // Unity lays the scene's objects again whenever the start scene loads again (the game's restart
        // loads "BootScene", build index 0).
        if (!watching)
        {
            watching = true;
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (mode == LoadSceneMode.Single && scene.buildIndex == 0) Lay();
            };
        }
        Lay();
        return null;
    }

    static bool watching;

    /// <summary>The start scene's objects.</summary>
    static void Lay()
    {
        // The UI: the UIManager prefab (UI.UIManager and the components it requires), named as the
        // scene names it and its root ("/UIManager/UI Root").
        GameObject uiPrefab = Resources.Load<GameObject>("UIManager");
        GameObject ui = (GameObject)UnityEngine.Object.Instantiate(uiPrefab);
        ui.name = "UIManager";
        Transform root = ui.transform.Find("uiRoot");
        if (root != null) root.name = "UI Root";

        // The scene's managers, each found by its class (FindObjectOfType) where it is used.
        GameObject audio = new GameObject("AudioManager");
        audio.AddComponent<AudioSource>();
        audio.AddComponent(Script("AudioManager"));
        new GameObject("TutorialManager").AddComponent(Script("TutorialManager"));
        new GameObject("LinkerHub").AddComponent(Script("LinkerHub"));

        // The debug object: the menu and its console. It is the start scene's: it waits for the HUD
        // (DebugMenu.Update), its log page's LogConsole keeps it across the start scene's reloads, and the
        // copy a reload lays again takes itself away (DebugConsole.Awake).
        GameObject debug = new GameObject("DebugMenu");
        debug.AddComponent(Script("DebugMenu"));
        debug.AddComponent(Script("DebugConsole"));

        // GameEngine's object, with the request queue it takes from itself. Its serialized fields keep
        // their blanks: needDeactive lists nothing, iconLookupTable and nameLookupTable nobody reads.
        GameObject engine = new GameObject("GameEngine");
        engine.AddComponent(Script("RequestManager"));
        engine.AddComponent(Script("GameEngine"));
    }

    /// <summary>The game's script of that class name, or null while it is not built.</summary>
    static Type Script(string name)
    {
        return Assembly.Load("Game").GetType(name);
    }

    /// <summary>The project folder (holding Assets/): the stand-in engine's, else the first one up from this program.</summary>
    static void FindProjectFolder()
    {
        if (Directory.Exists(Path.Combine(EngineLoop.ProjectFolder, "Assets"))) return;
        for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\')))
            if (Directory.Exists(Path.Combine(dir, "Assets")))
            {
                EngineLoop.ProjectFolder = dir;
                return;
            }
    }
}
