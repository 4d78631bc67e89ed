/*
 * Lazily created singleton that owns the PVP map scene. Setup tears down any previous scene,
 * instantiates the PVPSystem prefab, hands the map data to its PVPController and turns on the tile
 * camera; Shutdown reverses these steps. Show and Hide toggle the root object and forward to the
 * controller. The read-only properties pass straight through to the controller, so they need Setup
 * to have run.
 */
using UnityEngine;

public class PVPSystem
{
    private GameObject _root = null;

    private PVPController _controller = null;

    private DynamicMapData _mapData = null;


    private static PVPSystem _instance;

    /// <summary>
    /// 单例
    /// </summary>
    /// <value>The instance.</value>
    public static PVPSystem Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PVPSystem();
            }

            return _instance;
        }
    }

    public bool IsAvailable
    {
        // Relies on Unity's object-to-bool conversion, so it is false before Setup, after
        // Shutdown, and once the instantiated root has been destroyed.
        get { return _root; }
    }

    public bool IsReady
    {
        get { return _controller.IsReady; }
    }

    public PVPMap Map
    {
        get { return _controller.Map; }
    }

    public Troops.TroopViewPool troopViewManager
    {
        get { return _controller.troopViewManager; }
    }

    public PVPController Controller
    {
        get { return _controller; }
    }

    public void Setup(DynamicMapData mapData)
    {
        Shutdown();

        _mapData = mapData;

        // HandyLoad yields the prefab asset; the instantiated copy then replaces it in _root, so
        // Shutdown destroys only the scene instance.
        _root = AssetManager.Instance.HandyLoad("Prefab/Kingdom/PVPSystem", null) as GameObject;
        _root = GameObject.Instantiate(_root) as GameObject;

        _controller = _root.GetComponent<PVPController>();
        _controller.Setup(mapData);
        UI.UIManager.inst.tileCamera.gameObject.SetActive(true);
    }

    public void Shutdown()
    {
        // The camera is switched off first, even when nothing was set up, because Setup calls
        // Shutdown before every load.
        UI.UIManager.inst.tileCamera.gameObject.SetActive(false);
        if (_controller)
        {
            _controller.Shutdown();
        }

        if (_root)
        {
            GameObject.Destroy(_root);
        }

        _root = null;
        _controller = null;
        _mapData = null;
    }

    public void Show(bool focus = true)
    {
        _root.SetActive(true);
        _controller.Show(focus);
    }

    public void Hide()
    {
        _root.SetActive(false);
        _controller.Hide();
    }
}
