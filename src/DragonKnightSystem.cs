/*
 * Starts and stops the dragon knight dungeon through a lazily created singleton. Setup builds the
 * room manager, caches missing bundles through DragonKnightAssetLoader, then loads and
 * instantiates the system prefab. That prefab's DragonKnightController gives access to the HUDs
 * and the battle scene. Show, Hide and Shutdown touch the root object only once it exists.
 */
using UnityEngine;

public class DragonKnightSystem
{
    private GameObject _root;
    private RoomManager _roomManager;
	private DragonKnightController _controller;
	
	private DragonKnightSystem() { }

    private static DragonKnightSystem _instance = null;
    public RoomManager RoomManager { get { return _roomManager; } }
	public DragonKnightController Controller { get { return _controller; } }

    
    public static DragonKnightSystem Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DragonKnightSystem();
            }

            return _instance;
        }

    }

    /// <summary>
    /// True once the root object exists; a destroyed root counts as not ready under Unity's object
    /// null check.
    /// </summary>
    public bool IsReady { get { return _root; } }

    public void Setup()
    {
        _roomManager = new RoomManager();
        _roomManager.Init();

        string[] bundles = DragonKnightBundleConfiguration.Instance.GetNonCachedBundleNames();
        // One loading step per bundle plus one for the system prefab. That step is added on
        // success or failure so the count can complete.
        LoadingScreenDivide.Instance.Show(bundles.Length + 1);
        DragonKnightAssetLoader.Instance.Initialize(bundles, () =>
            {
                string path = "Prefab/DragonKnight/Objects/System/DragonKnightSystem";
                AssetManager.Instance.LoadAsync(path, (UnityEngine.Object o, bool ret)=> 
                {
                    if (ret)
                    {
                        _root = UnityEngine.Object.Instantiate(o, Vector3.zero, Quaternion.identity) as GameObject;
						_controller = _root.GetComponent<DragonKnightController>();
						_controller.RoomHud.Show();
						// Show stops the current music, so the dungeon music is started after it.
						Show();

                        AudioManager.Instance.PlayBGM("bgm_dungeon");

                        Controller.BattleHud.HideSpeedAndQuickBattle();
                        Controller.BattleHud.MyHUD.Reset();
                        Controller.BattleHud.DisableSkillBar();
                        RoomManager.StartSearch();
                        LoadingScreenDivide.Instance.Add();
                        LoadingScreenDivide.Instance.ShowTip(Utils.XLAT("load_scene_tip"));
                        // The tutorial is considered only outside the arena, and only when it is
                        // neither skipped nor recorded as finished.
                        if(_roomManager.CurrentRoom.RoomType != "arena")
                        {
                            if (NewTutorial.skipTutorial) return;
                            string isTutorial = NewTutorial.Instance.GetRecordPoint("Tutorial_hole_dragon_rider");

                            if ("finished" != isTutorial)
                            {
                                NewTutorial.Instance.InitTutorial("Tutorial_hole_dragon_rider");
                                NewTutorial.Instance.LoadTutorialData (isTutorial);
                            }
                        }
						
                    }
                    else
                    {
                        LoadingScreenDivide.Instance.Add();
                    }
                    AssetManager.Instance.UnLoadAsset(path);
                });
            }
        );
    }

    public void Shutdown()
    {
        Hide();
        _roomManager = null;
		_controller = null;
        if (IsReady)
        {
            GameObject.Destroy(_root);
            _root = null;
        }

        // Runs whether or not the root was ever created.
        BattleManager.Instance.Shutdown();
        AudioManager.Instance.StopCurrentBGM();
    }

    public void Show()
    {
        if (IsReady)
        {
            _root.SetActive(true);
        }
        AudioManager.Instance.StopCurrentBGM();
        UI.UIManager.inst.publicHUD.SwitchToPart(GAME_LOCATION.DRAGON_KNIGHT);
    }

    public void Hide()
    {
        if (IsReady)
        {
            _root.SetActive(false);
        }
        AudioManager.Instance.StopCurrentBGM();
    }
}
