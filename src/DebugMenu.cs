/*
 * Unity debug panel that samples frame rate, holds tables of named server endpoints, and draws
 * IMGUI panels that send debug requests, store server choices in PlayerPrefs, open and close test
 * popups, add hero equipment and switch accounts. Start builds the tab renderer array and attaches
 * a LogConsole to the same GameObject. Update counts frames and sets initFinish once a PublicHUD
 * appears. That flag also makes InitEquipArea return early, so the equipment lists and the layout
 * scaling are only set up if InitEquipArea runs first. The static helpers at the end turn nested
 * Hashtable and ArrayList data into one-line text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using System.IO;
using Ixnelix.Payment;

/// <summary>
/// Start calls gameObject.AddComponent, so the menu has to live on a GameObject, and the LogConsole
/// it creates shares that object.
/// </summary>
public class DebugMenu : MonoBehaviour
{
    #region Parameter
    /// <summary>
    /// Static, so the tab1 toggle writes one value for the whole process rather than one per menu
    /// instance.
    /// </summary>
    public static bool ShowBlockBoundary = false;

    // display menu config
    private bool _display = false;
    /// <summary>
    /// Also used as the LogConsole width in SetupLogPage, so the log page matches the menu width.
    /// </summary>
    private const float debugMenuWidthConst = 800.0f;
    private const float debugMenuHeightConst = 600.0f; // fixed height const

    private const float DELTA_CLICK_TIME = 1f;
    private float lastClickTime = -10f;
    /// <summary>
    /// Length in seconds of one frame-rate window; Update recomputes _fps only after more than this
    /// much real time has passed since _lastInterval.
    /// </summary>
    private float _updateInterval = 1f;
    /// <summary>
    /// Real time at which the current frame-rate window started; reset each time a sample is taken.
    /// </summary>
    private float _lastInterval;
    /// <summary>
    /// Frames counted since _lastInterval; cleared back to zero with each sample.
    /// </summary>
    private int _frames = 0;
    /// <summary>
    /// Milliseconds per frame, derived from _fps rather than measured on its own.
    /// </summary>
    private float _ms;
    private float _fps;

    /// <summary>
    /// Position of the "Custom" entry in serverURLs, whose URL is empty; tab3 stores this index
    /// together with a typed URL.
    /// </summary>
    public const int SERVER_URL_CUSTOM_INDEX = 0;
    /// <summary>
    /// Position of the entry built from NetApi.DefaultServerURL.
    /// </summary>
    public const int SERVER_URL_DEFAULT_INDEX = 1;

    public const int ADD_EQP_RECT_X = 0;
    public const int ADD_EQP_RECT_Y = 100;
    public const int ADD_EQP_RECT_WIDTH = 600;
    public const int ADD_EQP_RECT_HEIGHT = 300;
    public const int EACH_LINE_STEP = 100;

    private Vector3 scale = Vector3.one;

     // console
    private DebugConsole console;
    /// <summary>
    /// Text of the console field; kept across GUI events because GUI.TextField returns the edited
    /// text and the caller must store it.
    /// </summary>
    private string consoleInput = string.Empty;
    /// <summary>
    /// Name of the control that had focus when Console last ran; keys are matched against this
    /// older value before it is refreshed.
    /// </summary>
    private string focusedControlName = string.Empty;

    // tabs
    private int selectTab = 0;
    /// <summary>
    /// Page renderers indexed by tab number, filled in Start: 0 draws the log page, 1 the account
    /// page.
    /// </summary>
    private Action[] uifunc = null;

    // hidden login cache
    long fakeHostUid = 0;
    long orgHostUid = 0;

    long contactUid = 0;
    /// <summary>
    /// Flipped by the HIDE button in tab5; the alert shows only when the flag was false before the
    /// click, so every second click shows it.
    /// </summary>
    private bool testFullscreen = false;

    /// <summary>
    /// Announcement text edited in the tab5 text area and sent as "content" by the Test Annoucement
    /// button.
    /// </summary>
    private string annoucementTest = string.Empty;

    // check connection
    private bool initFinish = false;

    // equipment area
    private string _eqpQualityName;
    private string _eqpIDName = string.Empty;
    private string _eqpTypeName = string.Empty;
    private static string _eqpFilePath = null;
    /// <summary>
    /// Type names; a type's position here is meant to match its position in _eqps and _eqpsIndex.
    /// </summary>
    private ArrayList _eqpType = null;
    /// <summary>
    /// Position of the selected type in _eqpType, _eqps and _eqpsIndex.
    /// </summary>
    private int _eqpTypeIndex = 0;
    /// <summary>
    /// One ArrayList of EquipmentInfo per type, in the same order as _eqpType.
    /// </summary>
    private ArrayList _eqps = null;
    /// <summary>
    /// For each type, the boxed int position of the selected item in that type's list in _eqps.
    /// </summary>
    private ArrayList _eqpsIndex = null;

    // Log Page
    private LogConsole _log = null;

    private Vector2 _scrollPosition = Vector2.zero;
#endregion

    #region Unity Functions
    // Use this for initialization
    void Start () {

        // Starts the first window at the current real time, so the first sample does not include
        // time spent before Start; realtimeSinceStartup ignores Time.timeScale.
        _lastInterval = Time.realtimeSinceStartup;
        _frames = 0;

        // Tab4str is created as new string[10], whose slots start as null; this loop turns every
        // slot into an empty string.
        for (int i = 0; i < Tab4str.Length; i++)
        {
            Tab4str[i] = string.Empty;
        }

        uifunc = null;
        uifunc = new Action[2];
        uifunc[0] = LogPageRenderer;
        uifunc[1] = AccountPageRenderer;

        // Adds the LogConsole here so it exists before any renderer runs; the console starts
        // disabled.
        SetupLogPage();
    }

    /// <summary>
    /// Exact number of stationary touches CheckTouchCount requires.
    /// </summary>
    private static int MAX_COUNT = 5;
    // Update is called once per frame
    void Update()
    {
        // FindObjectOfType runs every frame until a PublicHUD is found; once initFinish is true
        // the && stops the search.
        if(!initFinish && FindObjectOfType<PublicHUD>() != null)
        {
            initFinish = true;
        }

        _frames++;
        float timeNow = Time.realtimeSinceStartup;
        // Example: 63 frames over 1.05 s gives _fps = 60 and _ms = 1000 / 60 ≈ 16.67.
        if (timeNow > _lastInterval + _updateInterval)
        {
            _fps = _frames / (timeNow - _lastInterval);
            // Mathf.Max keeps the divisor above zero, so _ms stays finite even if _fps were 0.
            _ms = 1000.0f / Mathf.Max(_fps, 0.00001f);
            _frames = 0;
            _lastInterval = timeNow;
        }
    }

    /// <summary>
    /// True only when at least MAX_COUNT touches exist and exactly MAX_COUNT of them are
    /// stationary. Five still fingers give true; six still fingers give false; six fingers with one
    /// moving give true.
    /// </summary>
    private bool CheckTouchCount()
    {
        // Returning early skips the loop over Input.touches when too few fingers are down.
        if (Input.touchCount < MAX_COUNT)
        {
            return false;
        }

        int stationaryCount = 0;

        foreach (var item in Input.touches)
        {
            if (item.phase == TouchPhase.Stationary)
            {
                stationaryCount++;
            }
        }

        return stationaryCount == MAX_COUNT;
    }

    public static char[] SERVER_URL_SPLIT_CHARS = new char[] { ' ', '\t' };

    private static List<KeyValuePair<string, string>> _serverURLs = null;
    /// <summary>
    /// Built once on the first read, then reused. Index 0 is the empty "Custom" entry and index 1
    /// the default; tab2 skips index 0, and the *_INDEX constants rely on this order. It is a List
    /// rather than a dictionary, so lookups go by position and a name may appear more than once.
    /// </summary>
    public static List<KeyValuePair<string, string>> serverURLs
    {
        get
        {
            if (_serverURLs == null)
            {
                _serverURLs = new List<KeyValuePair<string, string>>();
                _serverURLs.Add(new KeyValuePair<string, string>("Custom", string.Empty));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-default", NetApi.DefaultServerURL));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-dev", "http://dev.game.example/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-devtest", "http://ci.game.example/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-china", "http://china.game.example/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-global", "http://global.game.example/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-self", "http://127.0.0.1/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("teltatix_master", "http://review.game.example:8000/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-alice", "http://10.0.15.39/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-bob", "http://10.0.33.48/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-carol", "http://10.0.15.42/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-dave", "http://10.0.0.74:8080/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-erin", "http://10.0.0.126:8080/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-frank", "http://10.0.15.33/api/"));

                _serverURLs.Add(new KeyValuePair<string, string>("dw-grace", "http://10.0.61.43/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-grace-stable", "http://10.0.61.43:81/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-heidi", "http://10.0.0.151:8080/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-ivan", "http://10.0.15.32/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-wonderwar_kuafu", "http://crossserver.game.example/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-docker", "http://192.168.99.100/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-wonderwar", "http://wonderwar.game.example/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-ptr", "http://ptr.game.example/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-judy", "http://10.0.33.138/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-grace", "http://10.0.61.43/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-mallory", "http://10.0.32.185/api/"));
            }
            return _serverURLs;
        }
    }

    private static List<KeyValuePair<string, string>> _serverToolURLs = null;
    /// <summary>
    /// Lazily built like serverURLs with the same first two slots: "Custom" with an empty URL, then
    /// the value from NetApi.DefaultToolServerURL. tab6 lists every entry after index 0.
    /// </summary>
    public static List<KeyValuePair<string, string>> serverToolURLs
    {
        get
        {
            if (_serverToolURLs == null)
            {
                _serverToolURLs = new List<KeyValuePair<string, string>>();
                _serverToolURLs.Add(new KeyValuePair<string, string>("Custom", string.Empty));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-default", NetApi.DefaultToolServerURL));

                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-dev", "http://dev.game.example:8080/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-devtest", "http://ci.game.example:8000/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-china", "http://china.game.example:8080/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-global", "http://china.game.example:8080/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-self", "http://192.168.99.100/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("teltatix_master", "http://review.game.example:8000/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-oscar", "http://10.0.1.121/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-dave", "http://10.0.1.112:8000/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-erin", "http://10.0.0.126:8080/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-heidi", "http://10.0.0.151:8080/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-ivan", "http://10.0.15.32/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-ivan-wireless", "http://10.0.38.37/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-docker", "http://192.168.99.100/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-ptr", "http://ptr.game.example/api/"));
            }
            return _serverToolURLs;
        }
    }

    private static string[] _serverNameList = null;
    /// <summary>
    /// The cached field is cleared first, so each read builds a fresh array from the current
    /// serverURLs. Entry i holds the name of serverURLs[i].
    /// </summary>
    public static string[] serverNameList
    {
        get
        {
            _serverNameList = null;
            if (_serverNameList == null)
            {
                _serverNameList = new string[serverURLs.Count];
                for (int i = 0, imax = serverURLs.Count; i < imax; i++)
                {
                    _serverNameList[i] = serverURLs[i].Key;
                }
            }
            return _serverNameList;
        }
    }

    private static string[] _serverUrlList = null;
    /// <summary>
    /// Rebuilt on every read, like serverNameList; serverUrlList[i] and serverNameList[i] describe
    /// the same serverURLs entry.
    /// </summary>
    public static string[] serverUrlList
    {
        get
        {
            _serverUrlList = null;
            if (_serverUrlList == null)
            {
                _serverUrlList = new string[serverURLs.Count];
                for (int i = 0, imax = serverURLs.Count; i < imax; i++)
                {
                    _serverUrlList[i] = serverURLs[i].Value;
                }
            }
            return _serverUrlList;
        }
    }
    #endregion

    #region tabName render

    /// <summary>
    /// Draws the console input along the bottom 24 pixels of the screen and handles its keys. Keys
    /// are checked against the focus name saved on the previous call, then the name is refreshed,
    /// then the next control is named "DebugConsole". Without that naming,
    /// GUI.GetNameOfFocusedControl could not report the field, and Enter and the arrow keys would
    /// be ignored.
    /// </summary>
    void Console()
    {
        var e = Event.current;

        if (e.type == EventType.keyDown && string.Equals(focusedControlName, "DebugConsole"))
        {
            // Accepts either Enter key or a newline character. Blank input is not sent, and the
            // field is cleared only after a command is sent.
            if (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter || e.character == '\n')
            {
                if (!string.IsNullOrEmpty(consoleInput))
                {
                    DebugConsole.Instance.EnterCommand(consoleInput);
                    consoleInput = string.Empty;
                }
            }

            // Up and Down replace the typed text with the value returned by DebugConsole's history
            // calls, which discards any unsent edit.
            if (e.keyCode == KeyCode.UpArrow)
            {
                consoleInput = DebugConsole.Instance.PreviousCommand();
            }

            if (e.keyCode == KeyCode.DownArrow)
            {
                consoleInput = DebugConsole.Instance.NextCommand();
            }
        }

        focusedControlName = GUI.GetNameOfFocusedControl();

        GUI.SetNextControlName("DebugConsole");
        consoleInput = GUI.TextField(new Rect(0, Screen.height - 24, Screen.width, 24), consoleInput);
    }

    /// <summary>
    /// Three rows of debug buttons: account reset, server-side upgrades and test hooks; building
    /// and announcement requests; then the announcement text box.
    /// </summary>
    void tab5()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Bomb!!\n(Delete Player)", GUILayout.Width(200.0f), GUILayout.Height(100.0f)))
        {
            string uuid = SystemInfo.deviceUniqueIdentifier;
            string url = NetApi.GetCurrentUrl();

            // The AccountId is sent as the uuid parameter. The WWW object is not kept, so its
            // response is never read, and the restart below is requested straight away.
            new WWW(url + "?key=1&class=Debug&method=resetAccountByUUID&params[uuid]=" + AccountManager.Instance.AccountId);

            // Deep restart, the same one the restart button in tab2 asks for.
            GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Deep);
        }

        if (GUILayout.Button("Build All Building to 30", GUILayout.Width(200.0f), GUILayout.Height(100.0f)))
        {
            // Debug loader request that identifies the player by uid and city_id; the next button
            // uses the same pair of parameters.
            RequestManager.inst.SendLoader("debug:allBuildingFullLevel", Utils.Hash("uid", PlayerData.inst.uid, "city_id", PlayerData.inst.cityId));
        }

        if (GUILayout.Button("Unlock All Tech", GUILayout.Width(200.0f), GUILayout.Height(100.0f)))
        {
            RequestManager.inst.SendLoader("debug:allResearchFullLevel", Utils.Hash("uid", PlayerData.inst.uid, "city_id", PlayerData.inst.cityId));
        }

        if (GUILayout.Button("Send LocalNotifaction", GUILayout.Width(100.0f), GUILayout.Height(100.0f)))
        {
        }

        if (GUILayout.Button("Show HelpShift FASQS", GUILayout.Width(100.0f), GUILayout.Height(100.0f)))
        {
            AccountManager.Instance.ShowFASQs();
        }

        if (GUILayout.Button("Show HelpShift ShowConversation", GUILayout.Width(100.0f), GUILayout.Height(100.0f)))
        {
            List<Funplus.FunplusProduct> list = PaymentManager.Instance.ProductList;
            string strProduct = string.Empty;
            for (int i = 0; i < list.Count; i++)
            {
                strProduct = list[i].GetProductId();
            }
        }

        if (GUILayout.Button("HIDE", GUILayout.Width(200.0f), GUILayout.Height(100.0f)))
        {
            if (!testFullscreen)
            {
                UI.Alert.Show("123");
            }
            testFullscreen = !testFullscreen;
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("build hall of war1", GUILayout.Width(100.0f), GUILayout.Height(100.0f)))
        {
            // Each of the three build buttons sends debug:addBuilding for the current city and
            // differs only in the "type" string.
            RequestManager.inst.SendLoader("debug:addBuilding", Utils.Hash("uid", PlayerData.inst.uid, "city_id", PlayerData.inst.cityId, "type", "war_rally_1"));
        }

        if (GUILayout.Button("build Embassy", GUILayout.Width(100.0f), GUILayout.Height(100.0f)))
        {
            RequestManager.inst.SendLoader("debug:addBuilding", Utils.Hash("uid", PlayerData.inst.uid, "city_id", PlayerData.inst.cityId, "type", "embassy_1"));
        }

        if (GUILayout.Button("build Market", GUILayout.Width(100.0f), GUILayout.Height(100.0f)))
        {
            RequestManager.inst.SendLoader("debug:addBuilding", Utils.Hash("uid", PlayerData.inst.uid, "city_id", PlayerData.inst.cityId, "type", "marketplace_1"));
        }

        if (GUILayout.Button("unload unuesd resource", GUILayout.Width(100.0f), GUILayout.Height(100.0f)))
        {
            // Resources.UnloadUnusedAssets frees loaded assets that nothing references any more.
            Resources.UnloadUnusedAssets();
        }

        if (GUILayout.Button("Test Annoucement", GUILayout.Width(100.0f), GUILayout.Height(100.0f)))
        {
            // Sends whatever is in the text area at the bottom of this tab; an empty area sends an
            // empty string.
            RequestManager.inst.SendLoader("player:sendAnnouncement", Utils.Hash("uid", PlayerData.inst.uid, "content", annoucementTest));
        }

        if (GUILayout.Button("TEST GOOGLE PLAY GAMES", GUILayout.Width(200.0f), GUILayout.Height(100.0f)))
        {
            GooglePlayGameManager.Instance.ToggleDebugUI();
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        annoucementTest = GUILayout.TextArea(annoucementTest);
        GUILayout.EndHorizontal();
    }

    private string tab3InputStr = "http://";

    /// <summary>
    /// Stores the typed URL with ServerIndex 0, which is SERVER_URL_CUSTOM_INDEX, then hides the
    /// menu. The choice is only written to PlayerPrefs; nothing here reconnects.
    /// </summary>
    void tab3()
    {
        GUILayout.BeginVertical();
        tab3InputStr = GUILayout.TextField(tab3InputStr);
        if (GUILayout.Button("Change Server"))
        {
            PlayerPrefs.SetInt("ServerIndex", 0);
            PlayerPrefs.SetString("ServerURL", tab3InputStr);
            _display = false;
        }
        GUILayout.EndVertical();
    }

    private string nativeRtn = string.Empty;

    /// <summary>
    /// Restart and data-clearing buttons, a grid of preset servers from serverURLs, and a boost
    /// button.
    /// </summary>
    void tab2()
    {
        GUILayout.BeginHorizontal();
        // The label includes NetApi.GetCurrentUrl(), so the button shows which server is in use.
        if (GUILayout.Button("restart game " + NetApi.GetCurrentUrl(), GUILayout.Width(400.0f), GUILayout.Height(60.0f)))
        {
            GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Deep);
        }
        if (GUILayout.Button("clear " + Application.persistentDataPath, GUILayout.Width(400.0f), GUILayout.Height(60.0f)))
        {
            // Recursive delete of the whole persistent data folder; Directory.Delete throws if
            // that folder no longer exists.
            Directory.Delete(Application.persistentDataPath, true);
        }

        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        // Loops over Count - 1 entries and reads i + 1, so index 0 ("Custom", empty URL) gets no
        // button. After i = 2, 5, 8… the row is closed and a new one opened, giving three buttons
        // per row; 266.66666 is 800 / 3, the menu width.
        for (int i = 0; i < serverURLs.Count - 1; i++)
        {
            if (GUILayout.Button(serverURLs[i + 1].Key, GUILayout.Width(266.66666f), GUILayout.Height(50.0f)))
            {
                // Writes only ServerURL; unlike tab3 it leaves ServerIndex as it was.
                PlayerPrefs.SetString("ServerURL", serverURLs[i + 1].Value);
            }
            if (i % 3 == 2)
            {
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("boost", GUILayout.Width(266.66666f), GUILayout.Height(50.0f)))
        {
            GameEngine.Instance.events.Publish_OnBoostButton();
        }

        if (GUILayout.Button("callnative", GUILayout.Width(266.66666f), GUILayout.Height(50.0f)))
        {
        }
        GUILayout.Label(""+nativeRtn);
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Same three-per-row grid as tab2, built from serverToolURLs.
    /// </summary>
    void tab6()
    {
        GUILayout.BeginHorizontal();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        for (int i = 0; i < serverToolURLs.Count - 1; i++)
        {
            if (GUILayout.Button(serverToolURLs[i + 1].Key, GUILayout.Width(266.66666f), GUILayout.Height(50.0f)))
            {
                // The PlayerPrefs key is the value of NetApi.DefaultToolServerURL. The value is
                // read from _serverToolURLs, which the serverToolURLs getter in the loop condition
                // has already filled.
                PlayerPrefs.SetString(NetApi.DefaultToolServerURL, _serverToolURLs[i + 1].Value);
            }
            if (i % 3 == 2)
            {
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("" + nativeRtn);
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Two columns: equipment tools with the block toggle and language reset on the left, and troop
    /// test buttons on the right.
    /// </summary>
    void tab1()
    {
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical(GUILayout.Width(400.0f));
        if (GUILayout.Button("Default Armor Load", GUILayout.Height(50.0f)))
        {
            // Sends one add-inventory request for each of the five fixed equipment IDs, one at a
            // time.
            ConfigManager cm = ConfigManager.inst;
            Hero_EquipmentData tmpEQPData = null;
            tmpEQPData = cm.DB_Hero_Equipment.GetData("EQUIP_BOOTS_SCOUT_White");
            ItemInventory.Instance.SendAddInventory(tmpEQPData);
            tmpEQPData = cm.DB_Hero_Equipment.GetData("EQUIP_CHEST_SCOUT_White");
            ItemInventory.Instance.SendAddInventory(tmpEQPData);
            tmpEQPData = cm.DB_Hero_Equipment.GetData("EQUIP_GAUNTLETS_SCOUT_White");
            ItemInventory.Instance.SendAddInventory(tmpEQPData);
            tmpEQPData = cm.DB_Hero_Equipment.GetData("EQUIP_HELM_SCOUT_White");
            ItemInventory.Instance.SendAddInventory(tmpEQPData);
            tmpEQPData = cm.DB_Hero_Equipment.GetData("EQUIP_WEAP_PLAINSWORDSHIELD_White");
            ItemInventory.Instance.SendAddInventory(tmpEQPData);
        }

        GUILayout.BeginVertical(GUILayout.Width(400.0f));
        GUILayout.BeginHorizontal();
        GUILayout.Label("Type");
        // Notice shown while there are no equipment types or no equipment lists.
        if (_eqpType == null || _eqps.Count <= 0)
        {
            GUILayout.Label("Equipment Type not exist");
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("ID", GUILayout.Height(50.0f));
        int tmpTypeIndex = _eqpTypeIndex;
        int tmpEQPIndex = 0;
        if (_eqpsIndex != null && _eqpsIndex.Count > 0)
        {
            tmpEQPIndex = (int)_eqpsIndex[_eqpTypeIndex];
        }
        if (_eqps == null || _eqps.Count <= 0)
        {
            GUILayout.Label("Equipment ID not exist");
        }

        GUILayout.EndHorizontal();

        // errorFlag starts at 0. It becomes -1 if the typed type is not found, then drops by 2 and
        // gains 2 back only if the typed ID is in the selected type's list. Both found gives 0,
        // type missing gives -1, ID missing gives -2, both missing gives -3. If the type is
        // missing, _eqpTypeIndex stays as before, so the ID is searched in the previously selected
        // type.
        if (GUILayout.Button("Add Equipment", GUILayout.Height(50.0f)))
        {
            int errorFlag = 0;
            if (_eqpType != null && _eqpType.Count > 0 && _eqps != null && _eqps.Count > 0)
            {
                int typeIndex = -1;
                if ((typeIndex = _eqpType.IndexOf(_eqpTypeName)) >= 0)
                {
                    _eqpTypeIndex = typeIndex;
                }
                else
                {
                    errorFlag = -1;
                }
                errorFlag -= 2;
                foreach (EquipmentInfo item in (ArrayList)_eqps[_eqpTypeIndex])
                {
                    if (item.ID.Equals(_eqpIDName))
                    {
                        _eqpsIndex[_eqpTypeIndex] = ((ArrayList)_eqps[_eqpTypeIndex]).IndexOf(item);
                        errorFlag += 2;
                        break;
                    }
                }
                // The name fields are reset from the current selection, so after a failed match
                // they go back to the last valid type and ID.
                _eqpTypeName = GetCurEquipmentInfo().type;
                _eqpIDName = GetCurEquipmentInfo().ID;
                _eqpQualityName = errorFlag == 0 ?
                    string.Empty :
                    errorFlag == -1 ?
                        "Type ERROR" : errorFlag == -2 ?
                            "ID ERROR" : "Type & ID ERROR";
                // These unlayouted GUI calls draw at fixed positions and only in the event where
                // the button reports a click; their return values are ignored.
                GUI.TextField(new Rect(215.0f, 252.0f, 200.0f, 20.0f), _eqpIDName);
                GUI.TextField(new Rect(215.0f, 212.0f, 200.0f, 20.0f), _eqpTypeName);
                GUI.Label(new Rect(215.0f, 290.0f, 200.0f, 20.0f), _eqpQualityName);
                // Reached with errorFlag >= 0 only when both type and ID matched, and then the
                // selected entry is added.
                if (errorFlag >= 0)
                {
                    AddEquipment(GetCurEquipmentInfo().ID);
                }
            }
        }

        ShowBlockBoundary = GUILayout.Toggle(ShowBlockBoundary, "Show Block Boundary");

        if (GUILayout.Button("Default English", GUILayout.Height(50.0f)))
        {
            // Writes the language preference under the key "I2 Language"; other code has to read
            // it before it has any effect.
            PlayerPrefs.SetString("I2 Language", "English");
        }

        GUILayout.EndVertical();
        GUILayout.EndVertical();
        GUILayout.BeginVertical(GUILayout.Width(400.0f));

        if (GUILayout.Button("Add one troop", GUILayout.Width(266.66666f), GUILayout.Height(60.0f)))
        {
            PresureTest.Instance.AddTroops1();
        }
        if (GUILayout.Button("Add ten troop", GUILayout.Width(266.66666f), GUILayout.Height(60.0f)))
        {
            PresureTest.Instance.AddTroops2();
        }
        if (GUILayout.Button("Add one troop no dragon", GUILayout.Width(266.66666f), GUILayout.Height(60.0f)))
        {
            // This button flips FramerateSampler.Instance.needFake rather than calling
            // PresureTest.
            FramerateSampler.Instance.needFake = !FramerateSampler.Instance.needFake;
        }
        if (GUILayout.Button("Add ten troop no dragon", GUILayout.Width(266.66666f), GUILayout.Height(60.0f)))
        {
            PresureTest.Instance.AddTroops4();
        }
        if (GUILayout.Button("Add one troop no troop", GUILayout.Width(266.66666f), GUILayout.Height(60.0f)))
        {
            PresureTest.Instance.AddTroops5();
        }
        if (GUILayout.Button("Add ten troop no troop", GUILayout.Width(266.66666f), GUILayout.Height(60.0f)))
        {
            PresureTest.Instance.AddTroops6();
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
    }

    #region tab1 enumerate

    /// <summary>
    /// Looks up one equipment entry by ID in the config table and sends an add-inventory request
    /// for it, the same per-item steps Default Armor Load uses.
    /// </summary>
    public void AddEquipment(string equipment)
    {
        ConfigManager cm = ConfigManager.inst;
        Hero_EquipmentData tmpEQPData = null;
        tmpEQPData = cm.DB_Hero_Equipment.GetData(equipment);
        ItemInventory.Instance.SendAddInventory(tmpEQPData);
    }

#endregion

    /// <summary>
    /// Scales every stored layout value in place by SCALE_FACTOR_X or SCALE_FACTOR_Y and truncates
    /// it to int. Each call scales the already-scaled values again: with factors of 2,
    /// FIRST_LINE_START_Y goes 100 → 200 on the first call and 400 on the second. The
    /// THIRD_LINE_START fields are not scaled.
    /// </summary>
    private static void _FreshData()
    {
        FIRST_LINE_START_X = (int)(FIRST_LINE_START_X * SCALE_FACTOR_X);
        FIRST_LINE_START_Y = (int)(FIRST_LINE_START_Y * SCALE_FACTOR_Y);
        FIRST_LABEL_WIDTH = (int)(FIRST_LABEL_WIDTH * SCALE_FACTOR_X);
        FIRST_LABEL_HEITH = (int)(FIRST_LABEL_HEITH * SCALE_FACTOR_Y);
        FIRST_LABEL_X = (int)(FIRST_LABEL_X * SCALE_FACTOR_X);
        FIRST_LABEL_Y = (int)(FIRST_LABEL_Y * SCALE_FACTOR_Y);
        FIRST_BUTTON_1_WIDTH = (int)(FIRST_BUTTON_1_WIDTH * SCALE_FACTOR_X);
        FIRST_BUTTON_1_HEIGHT = (int)(FIRST_BUTTON_1_HEIGHT * SCALE_FACTOR_Y);
        FIRST_BUTTON_1_X = (int)(FIRST_BUTTON_1_X * SCALE_FACTOR_X);
        FIRST_BUTTON_1_Y = (int)(FIRST_BUTTON_1_Y * SCALE_FACTOR_Y);
        FIRST_TEXT_WIDTH = (int)(FIRST_TEXT_WIDTH * SCALE_FACTOR_X);
        FIRST_TEXT_HEIGHT = (int)(FIRST_TEXT_HEIGHT * SCALE_FACTOR_Y);
        FIRST_TEXT_X = (int)(FIRST_TEXT_X * SCALE_FACTOR_X);
        FIRST_TEXT_Y = (int)(FIRST_TEXT_Y * SCALE_FACTOR_Y);
        FIRST_BUTTON_2_WIDTH = (int)(FIRST_BUTTON_2_WIDTH * SCALE_FACTOR_X);
        FIRST_BUTTON_2_HEIGHT = (int)(FIRST_BUTTON_2_HEIGHT * SCALE_FACTOR_Y);
        FIRST_BUTTON_2_X = (int)(FIRST_BUTTON_2_X * SCALE_FACTOR_X);
        FIRST_BUTTON_2_Y = (int)(FIRST_BUTTON_2_Y * SCALE_FACTOR_Y);

        SECOND_LINE_START_X = (int)(SECOND_LINE_START_X * SCALE_FACTOR_X);
        SECOND_LINE_START_Y = (int)(SECOND_LINE_START_Y * SCALE_FACTOR_Y);
        SECOND_LABEL_WIDTH = (int)(SECOND_LABEL_WIDTH * SCALE_FACTOR_X);
        SECOND_LABEL_HEITH = (int)(SECOND_LABEL_HEITH * SCALE_FACTOR_Y);
        SECOND_LABEL_X = (int)(SECOND_LABEL_X * SCALE_FACTOR_X);
        SECOND_LABEL_Y = (int)(SECOND_LABEL_Y * SCALE_FACTOR_Y);
        SECOND_BUTTON_1_WIDTH = (int)(SECOND_BUTTON_1_WIDTH * SCALE_FACTOR_X);
        SECOND_BUTTON_1_HEIGHT = (int)(SECOND_BUTTON_1_HEIGHT * SCALE_FACTOR_Y);
        SECOND_BUTTON_1_X = (int)(SECOND_BUTTON_1_X * SCALE_FACTOR_X);
        SECOND_BUTTON_1_Y = (int)(SECOND_BUTTON_1_Y * SCALE_FACTOR_Y);
        SECOND_TEXT_WIDTH = (int)(SECOND_TEXT_WIDTH * SCALE_FACTOR_X);
        SECOND_TEXT_HEIGHT = (int)(SECOND_TEXT_HEIGHT * SCALE_FACTOR_Y);
        SECOND_TEXT_X = (int)(SECOND_TEXT_X * SCALE_FACTOR_X);
        SECOND_TEXT_Y = (int)(SECOND_TEXT_Y * SCALE_FACTOR_Y);
        SECOND_BUTTON_2_WIDTH = (int)(SECOND_BUTTON_2_WIDTH * SCALE_FACTOR_X);
        SECOND_BUTTON_2_HEIGHT = (int)(SECOND_BUTTON_2_HEIGHT * SCALE_FACTOR_Y);
        SECOND_BUTTON_2_X = (int)(SECOND_BUTTON_2_X * SCALE_FACTOR_X);
        SECOND_BUTTON_2_Y = (int)(SECOND_BUTTON_2_Y * SCALE_FACTOR_Y);

        THIRD_BUTTON_WIDTH = (int)(THIRD_BUTTON_WIDTH * SCALE_FACTOR_X);
        THIRD_BUTTON_HEIGHT = (int)(THIRD_BUTTON_HEIGHT * SCALE_FACTOR_Y);
        THIRD_BUTTON_X = (int)(THIRD_BUTTON_X * SCALE_FACTOR_X);
        THIRD_BUTTON_Y = (int)(THIRD_BUTTON_Y * SCALE_FACTOR_Y);
    }

    #region tab3 enumerate
    /// <summary>
    /// Popup ID typed in tab4, used by its Hide button.
    /// </summary>
    private int popupId = 0;
    /// <summary>
    /// IDs of popups opened from tab4, oldest first; Top closes from the end of this list.
    /// </summary>
    private List<int> popups = new List<int>();
    private PlayerData _playerData;
    private int Tab4Type;
    private string[] Tab4str = new string[10];

    public void tab4()
    {
        GUILayout.BeginVertical();

        // int.TryParse sets popupId to 0 when the text is not a number, so typing letters turns
        // the field back into "0" on the next draw.
        int.TryParse(GUILayout.TextField(popupId.ToString()), out popupId);

        GUILayout.BeginHorizontal();
        // The Button call comes first in the &&, so the button is drawn even when UIManager.inst
        // is null; a click then does nothing.
        if (GUILayout.Button("Show") && UIManager.inst != null)
        {
            popups.Add(UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter()
            {
                description = "Test",
                title = "Test"
            }).ID);
        }
        if (GUILayout.Button("Hide") && UIManager.inst != null)
        {
            // Only popups opened from this tab can be hidden; other IDs are ignored.
            if (popups.Contains(popupId))
            {
                popups.Remove(popupId);
                UIManager.inst.ClosePopup(popupId);
            }
        }
        if (GUILayout.Button("Top") && UIManager.inst != null)
        {
            // Closes the most recently opened tracked popup and drops its ID, so repeated clicks
            // close popups last-in, first-out.
            if (popups.Count > 0)
            {
                UIManager.inst.ClosePopup(popups[popups.Count - 1]);
                popups.RemoveAt(popups.Count - 1);
            }
        }
        if (GUILayout.Button("List"))
        {
            for (int index = 0; index < popups.Count; ++index)
            {
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();
    }

    /// <summary>
    /// Base sizes for a 800 x 480 layout; a line is label 80 + button 80 + text 360 + button 80 =
    /// 600 wide.
    /// </summary>
    public const int LINE_HEIGHT = 80;
    public const int LINE_WIDTH = 600;

    public const int LABEL_WIDTH = 80;
    public const int LABEL_HEIGHT = 80;
    public const int BUTTON_WIDTH = 80;
    public const int BUTTON_HEIGHT = 80;
    public const int TEXT_AREA_WIDTH = 360;
    public const int TEXT_AREA_HEIGHT = 80;


    /// <summary>
    /// Computed once, when the class is first initialised, from the screen size at that moment.
    /// Example: 1280 x 720 gives 1.6 and 1.5.
    /// </summary>
    public static float SCALE_FACTOR_X = Screen.width / 800.0f;
    public static float SCALE_FACTOR_Y = Screen.height / 480.0f;

    /// <summary>
    /// Static initialisers run in textual order, so each derived position sees the earlier values:
    /// the first button is at x = 80, the text area at 160 and the second button at 520, all at y =
    /// 100.
    /// </summary>
    public static int FIRST_LINE_START_X = 0;
    public static int FIRST_LINE_START_Y = 100;
    public static int FIRST_LABEL_WIDTH = LABEL_WIDTH;
    public static int FIRST_LABEL_HEITH = LABEL_HEIGHT;
    public static int FIRST_LABEL_X = FIRST_LINE_START_X;
    public static int FIRST_LABEL_Y = FIRST_LINE_START_Y;
    public static int FIRST_BUTTON_1_WIDTH = BUTTON_WIDTH;
    public static int FIRST_BUTTON_1_HEIGHT = BUTTON_HEIGHT;
    public static int FIRST_BUTTON_1_X = FIRST_LABEL_X + FIRST_LABEL_WIDTH;
    public static int FIRST_BUTTON_1_Y = FIRST_LINE_START_Y;
    public static int FIRST_TEXT_WIDTH = TEXT_AREA_WIDTH;
    public static int FIRST_TEXT_HEIGHT = TEXT_AREA_HEIGHT;
    public static int FIRST_TEXT_X = FIRST_BUTTON_1_X + FIRST_BUTTON_1_WIDTH;
    public static int FIRST_TEXT_Y = FIRST_LINE_START_Y;
    public static int FIRST_BUTTON_2_WIDTH = BUTTON_WIDTH;
    public static int FIRST_BUTTON_2_HEIGHT = BUTTON_HEIGHT;
    public static int FIRST_BUTTON_2_X = FIRST_TEXT_X + FIRST_TEXT_WIDTH;
    public static int FIRST_BUTTON_2_Y = FIRST_LINE_START_Y;

    /// <summary>
    /// Same column layout as the first line, 100 units lower.
    /// </summary>
    public static int SECOND_LINE_START_X = 0;
    public static int SECOND_LINE_START_Y = 200;
    public static int SECOND_LABEL_WIDTH = LABEL_WIDTH;
    public static int SECOND_LABEL_HEITH = LABEL_HEIGHT;
    public static int SECOND_LABEL_X = SECOND_LINE_START_X;
    public static int SECOND_LABEL_Y = SECOND_LINE_START_Y;
    public static int SECOND_BUTTON_1_WIDTH = BUTTON_WIDTH;
    public static int SECOND_BUTTON_1_HEIGHT = BUTTON_HEIGHT;
    public static int SECOND_BUTTON_1_X = SECOND_LABEL_X + SECOND_LABEL_WIDTH;
    public static int SECOND_BUTTON_1_Y = SECOND_LINE_START_Y;
    public static int SECOND_TEXT_WIDTH = TEXT_AREA_WIDTH;
    public static int SECOND_TEXT_HEIGHT = TEXT_AREA_HEIGHT;
    public static int SECOND_TEXT_X = SECOND_BUTTON_1_X + SECOND_BUTTON_1_WIDTH;
    public static int SECOND_TEXT_Y = SECOND_LINE_START_Y;
    public static int SECOND_BUTTON_2_WIDTH = BUTTON_WIDTH;
    public static int SECOND_BUTTON_2_HEIGHT = BUTTON_HEIGHT;
    public static int SECOND_BUTTON_2_X = SECOND_TEXT_X + SECOND_TEXT_WIDTH;
    public static int SECOND_BUTTON_2_Y = SECOND_LINE_START_Y;

    /// <summary>
    /// A single full-width button line, 600 wide at y = 300.
    /// </summary>
    public static int THIRD_LINE_START_X = 0;
    public static int THIRD_LINE_START_Y = 300;
    public static int THIRD_BUTTON_WIDTH = LINE_WIDTH;
    public static int THIRD_BUTTON_HEIGHT = BUTTON_HEIGHT;
    public static int THIRD_BUTTON_X = THIRD_LINE_START_X;
    public static int THIRD_BUTTON_Y = THIRD_LINE_START_Y;
    #endregion

#region tab5 enumerate

    /// <summary>
    /// Each call adds another LogConsole component; Start calls it once. The console starts
    /// disabled, is as wide as the menu and is 400 high.
    /// </summary>
    void SetupLogPage()
    {
        _log = gameObject.AddComponent<LogConsole>();
        _log.enabled = false;
        _log.width = debugMenuWidthConst;
        _log.height = 400.0f;
    }
    
    void LogPageRenderer()
    {
        
    }

    private string _accountId = string.Empty;

    /// <summary>
    /// Shows the current account ID and switches to the typed ID when the button is pressed; the
    /// typed text is passed as it is, even when empty.
    /// </summary>
    void AccountPageRenderer()
    {
        GUILayout.Label("Current Account:" + AccountManager.Instance.AccountId);

        GUILayout.BeginHorizontal();
        GUILayout.Label("Account Id:");
        _accountId = GUILayout.TextArea(_accountId);
        GUILayout.EndHorizontal();
        if (GUILayout.Button("Change And Restart"))
        {
            AccountManager.Instance.ChangeAccount(_accountId);
        }
    }

#endregion

#endregion

#region assist function

    /// <summary>
    /// Returns at once if initFinish is already true, which Update sets once a PublicHUD exists, or
    /// if ConfigManager is not loaded. Otherwise it creates empty equipment lists, runs the
    /// one-time layout scaling and sets initFinish so it does not run again.
    /// </summary>
    void InitEquipArea()
    {
        if (initFinish)
            return;
        if (ConfigManager.inst == null)
        {
            return;
        }
        _eqpType = new ArrayList();
        _eqpTypeIndex = 0;
        _eqps = new ArrayList();
        _eqpsIndex = new ArrayList();
        _FreshData();
        initFinish = true;
    }

    /// <summary>
    /// Two-level lookup: the selected type's list in _eqps, then the index saved for that type in
    /// _eqpsIndex. It needs a non-empty list for the selected type and a saved index within that
    /// list's range.
    /// </summary>
    private EquipmentInfo GetCurEquipmentInfo()
    {
        return (EquipmentInfo)((ArrayList)_eqps[_eqpTypeIndex])[(int)_eqpsIndex[_eqpTypeIndex]];
    }

    /// <summary>
    /// The enum member's name is lowercased for the "type" field, so a member named X is sent as
    /// "x". The local event is published right after the request is queued, not when a server reply
    /// arrives.
    /// </summary>
    void addReource(CityManager.ResourceTypes inType, int inCount) {

        string type=inType.ToString().ToLower();

        Hashtable parameters=new Hashtable();
        parameters ["city_id"] = CityManager.inst.GetCityID();
        parameters ["type"] = type;
        parameters ["value"] = inCount;

        RequestManager.inst.SendLoader ("Debug:addResources",parameters );
        addResourceCallBack (inType, inCount);
    }

    public void addResourceCallBack(CityManager.ResourceTypes inType, int inCount) {
        GameEngine.Instance.events.Publish_onUseAddResourceItem (inType, inCount);
    }

    /// <summary>
    /// Recursive one-line dump. {"a":1,"b":{"c":2}} becomes " { a : 1, b :  { c : 2,  },  }, ",
    /// with keys in Hashtable enumeration order rather than insertion order. Entries whose value is
    /// null are left out along with their key, and a key that is not a string makes the foreach
    /// cast throw.
    /// </summary>
    public static string GetHashtableInfo(Hashtable hashtable)
    {
        string info = " { ";
        foreach (string key in hashtable.Keys)
        {
            object value = hashtable[key];
            if (value != null)
            {
                if (value is Hashtable)
                {
                    info = info + key + " : " + GetHashtableInfo(value as Hashtable);
                }
                else if (value is ArrayList)
                {
                    info = info + key + " : " + GetArrayListInfo(value as ArrayList);
                }
                else
                {
                    info = info + key + " : " + value.ToString() + ", ";
                }
            }
        }
        info += " }, ";
        return info;
    }

    /// <summary>
    /// Same recursion for lists, labelled by position. Plain values get no separator after them, so
    /// [1, 2] becomes " [ 0 : 11 : 2 ], ".
    /// </summary>
    public static string GetArrayListInfo(ArrayList arraylist)
    {
        string info = " [ ";
        for (int index = 0; index < arraylist.Count; index++)
        {
            object value = arraylist[index];
            if (value != null)
            {
                if (value is Hashtable)
                {
                    info = info + index + " : " + GetHashtableInfo(value as Hashtable);
                }
                else if (value is ArrayList)
                {
                    info = info + index + " : " + GetArrayListInfo(value as ArrayList);
                }
                else
                {
                    info = info + index + " : " + value.ToString();
                }
            }
        }
        info += " ], ";
        return info;
    }

    /// <summary>
    /// Builds one declaration line per entry; for an entry "hp" the line is int i_hp =
    /// GetIndex(header, "hp"); followed by a newline.
    /// </summary>
    public static void printIndex(ArrayList arr)
    {
        string code = string.Empty;
        for (int i = 0; i < arr.Count; i++)
        {
            code = code + "int i_" + arr[i] + " = GetIndex(header, \"" + arr[i] + "\");\n";
        }
    }
#endregion

    /// <summary>
    /// Pairs an equipment ID with its type name. Add Equipment compares ID against the typed text
    /// and copies both fields back into the name fields.
    /// </summary>
    private class EquipmentInfo
    {
        public string ID;
        public string type;

        public EquipmentInfo()
        {
            ID = type = null;
        }

        public EquipmentInfo(string tmpID, string tmpType, string tmpQuality)
        {
            ID = tmpID;
            type = tmpType;
        }
    }
}
