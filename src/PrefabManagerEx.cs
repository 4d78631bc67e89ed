using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns copies of prefabs and takes them back for reuse. A prefab is named by a route that
/// AddRouteMapping ties to an asset path, or else by its name in the tiles folder
/// ("Prefab/Tiles/" + name). Destroy parks a copy, inactive, under this object until the same
/// prefab is spawned again; ClearCache destroys the parked copies. Made on first use on its own
/// object that lives across scene loads.
/// </summary>
public class PrefabManagerEx : MonoBehaviour
{
    public const string DEFAULT_ROUTE_PATH = "Prefab/Tiles/";

    private static PrefabManagerEx _instance;

    private class SpawnRequest
    {
        public PrefabSpawnRequestEx handle;
        public string name;
        public GameObject prefab;
        public Transform parent;
        public PrefabSpawnRequestCallback callback;
        public object userData;
    }

    private readonly Dictionary<string, string> _routes = new Dictionary<string, string>();
    /// <summary>
    /// The pool of each prefab's parked copies.
    /// </summary>
    private readonly Dictionary<GameObject, CacheInfoEx> _cache = new Dictionary<GameObject, CacheInfoEx>();
    /// <summary>
    /// The prefab each spawned copy came from.
    /// </summary>
    private readonly Dictionary<GameObject, GameObject> _sources = new Dictionary<GameObject, GameObject>();
    private readonly List<SpawnRequest> _requests = new List<SpawnRequest>();

    public static PrefabManagerEx Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("PrefabManagerEx");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<PrefabManagerEx>();
            }
            return _instance;
        }
    }

    public static bool IsAlive
    {
        get { return _instance != null; }
    }

    public void AddRouteMapping(string name, string path)
    {
        _routes[name] = path;
    }

    /// <summary>
    /// A copy of the named prefab under parent, or null when there is no such asset.
    /// </summary>
    public GameObject Spawn(string name, Transform parent)
    {
        GameObject prefab = AssetManager.Instance.HandyLoad(GetPath(name), typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            D.error("PrefabManagerEx: can not find prefab {0}", name);
            return null;
        }
        return Spawn(prefab, parent);
    }

    /// <summary>
    /// A parked copy of prefab, or a new one, placed under parent at its local origin and shown.
    /// </summary>
    public GameObject Spawn(GameObject prefab, Transform parent)
    {
        if (prefab == null)
        {
            return null;
        }
        // The pool hands out a parked copy or a new one, its IRecycle parts initialized.
        GameObject go = Pool(prefab).Allocate();
        _sources[go] = prefab;

        Transform t = go.transform;
        t.parent = parent;
        t.localPosition = prefab.transform.localPosition;
        t.localRotation = prefab.transform.localRotation;
        t.localScale = prefab.transform.localScale;
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Spawns on a later frame, once the prefab is loaded, and hands the copy to callback with
    /// userData; a request marked cancel spawns nothing.
    /// </summary>
    public PrefabSpawnRequestEx SpawnAsync(string name, Transform parent, PrefabSpawnRequestCallback callback, object userData = null)
    {
        SpawnRequest request = new SpawnRequest();
        request.handle = new PrefabSpawnRequestEx();
        request.name = name;
        request.parent = parent;
        request.callback = callback;
        request.userData = userData;
        _requests.Add(request);
        StartCoroutine(RunSpawnRequest(request));
        return request.handle;
    }

    /// <summary>
    /// As SpawnAsync by name, for a prefab already loaded: the copy comes on the next frame.
    /// </summary>
    public PrefabSpawnRequestEx SpawnAsync(GameObject prefab, Transform parent, PrefabSpawnRequestCallback callback, object userData = null)
    {
        SpawnRequest request = new SpawnRequest();
        request.handle = new PrefabSpawnRequestEx();
        request.prefab = prefab;
        request.parent = parent;
        request.callback = callback;
        request.userData = userData;
        _requests.Add(request);
        StartCoroutine(RunSpawnRequest(request));
        return request.handle;
    }

    IEnumerator RunSpawnRequest(SpawnRequest request)
    {
        if (request.prefab != null)
        {
            yield return null;
            _requests.Remove(request);
            if (request.handle.cancel || (object)request.parent != null && request.parent == null)
            {
                yield break;
            }
            GameObject spawned = Spawn(request.prefab, request.parent);
            if (request.callback != null)
            {
                request.callback(spawned, request.userData);
            }
            yield break;
        }
        bool done = false;
        Object loaded = null;
        string path = GetPath(request.name);
        AssetManager.Instance.LoadAsync(path, (obj, ret) =>
        {
            loaded = obj;
            done = true;
        }, typeof(GameObject));
        while (!done && !request.handle.cancel)
        {
            yield return null;
        }
        _requests.Remove(request);
        if (!done)
        {
            AssetManager.Instance.UnLoadAsset(path);
            yield break;
        }
        AssetManager.Instance.UnLoadAsset(path);
        // The parent may be gone by the time the prefab arrives.
        if (request.handle.cancel || (object)request.parent != null && request.parent == null)
        {
            yield break;
        }
        GameObject go = Spawn(loaded as GameObject, request.parent);
        if (request.callback != null)
        {
            request.callback(go, request.userData);
        }
    }

    public void CancelAllSpawnRequests()
    {
        for (int i = 0; i < _requests.Count; i++)
        {
            _requests[i].handle.cancel = true;
        }
        _requests.Clear();
    }

    /// <summary>
    /// Parks a spawned copy for reuse; an object that was not spawned here is destroyed.
    /// </summary>
    public void Destroy(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        GameObject prefab;
        if (!_sources.TryGetValue(go, out prefab) || prefab == null)
        {
            _sources.Remove(go);
            Object.Destroy(go);
            return;
        }
        _sources.Remove(go);
        go.SetActive(false);
        Pool(prefab).Recycle(go);
    }

    CacheInfoEx Pool(GameObject prefab)
    {
        CacheInfoEx pool;
        if (!_cache.TryGetValue(prefab, out pool))
        {
            pool = new CacheInfoEx();
            pool.prefabName = prefab.name;
            pool.Init(prefab, transform);
            _cache.Add(prefab, pool);
        }
        return pool;
    }

    /// <summary>
    /// Destroys every parked copy.
    /// </summary>
    public void ClearCache()
    {
        foreach (CacheInfoEx pool in _cache.Values)
        {
            pool.Clear();
        }
        _cache.Clear();
    }

    string GetPath(string name)
    {
        string path;
        if (_routes.TryGetValue(name, out path))
        {
            return path;
        }
        return DEFAULT_ROUTE_PATH + name;
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
