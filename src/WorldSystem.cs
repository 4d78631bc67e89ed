/*
 * Singleton for the world map view. Create instantiates the WorldSystem prefab under the UI root
 * only once; the root comes from UIManager or, if that is absent, a scene path lookup.
 * EnterWorldSystem initializes the map and its data and switches the HUD. It also enables the tile
 * camera, saving its position and boundary before recentering on the origin. ExitWorldSystem
 * restores those saved values and destroys the map and itself, clearing the singleton. It
 * therefore relies on EnterWorldSystem having run first.
 */
using UnityEngine;
using UI;

public class WorldSystem : MonoBehaviour
{
    public WorldMap WMap;

    static WorldSystem _singleton = null;
    public static WorldSystem Instance { get { return _singleton; } }

    public static WorldSystem Create()
    {
        if (_singleton == null)
        {
            GameObject uiRoot = null;
            if (UIManager.inst != null)
            {
                uiRoot = UIManager.inst.uiRoot.gameObject;                
            }
            else
            {
                uiRoot = GameObject.Find("/UIManager/UI Root");                
            }

            GameObject go = NGUITools.AddChild(uiRoot, AssetManager.Instance.HandyLoad("Prefab/World/WorldSystem", null) as GameObject);
            _singleton = go.GetComponent<WorldSystem>();
        }

        return _singleton;
    }

    PublicHUD _hud;

    public void EnterWorldSystem()
    {
        WMap.Init();
        WorldMapData.Instance.Initialize();

        _hud = UIManager.inst.publicHUD;
        if (_hud != null)
        {
            _hud.SwitchToPart(GAME_LOCATION.WORLD);
        }
        if (UIManager.inst.tileCamera != null)
        {
            UIManager.inst.tileCamera.gameObject.SetActive(true);

            // Saved here so ExitWorldSystem can put the camera back where the city view left it.
            cachePosition = UIManager.inst.tileCamera.transform.position;
            cacheBound = UIManager.inst.tileCamera.Boundary;

            UIManager.inst.tileCamera.SetTargetLookPosition(Vector3.zero, false);
        }
    }
    Vector3 cachePosition;
    Rect cacheBound;
    
    public void ExitWorldSystem()
    {
        UIManager.inst.tileCamera.transform.position = cachePosition;
        UIManager.inst.tileCamera.Boundary = cacheBound;

        Destroy(WMap.gameObject);
        Destroy(this.gameObject);
        // Cleared so a later Create builds a fresh instance.
        _singleton = null;
    }

}
