using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using Object = UnityEngine.Object;

/// <summary>
/// Loads the game's assets by path (e.g. "Prefab/UI/Common/CollectedItem"). With bundles the path
/// is looked up in the asset-to-bundle map that VersionManager loads and the asset is taken from
/// its bundle (loaded through BundleManager when not yet there); without them, and for any path
/// no bundle holds, it comes from Resources. Loaded assets are kept by path: Load counts a user
/// that UnLoadAsset gives back, HandyLoad takes the asset without counting.
/// </summary>
public class AssetManager
{
    /// <summary>
    /// This build ships its assets in Resources; the bundle states skip their work while false.
    /// </summary>
    public static bool IsLoadAssetFromBundle = false;

    private static AssetManager _instance;

    public static AssetManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AssetManager();
            }
            return _instance;
        }
    }

    private class Entry
    {
        public Object asset;
        public int refCount;
    }

    private class AsyncRequest
    {
        public string path;
        public Type type;
        public Action<Object, bool> callback;
    }

    private readonly Dictionary<string, Entry> _assets = new Dictionary<string, Entry>();
    private readonly List<AsyncRequest> _requests = new List<AsyncRequest>();
    /// <summary>
    /// Bundles asked of BundleManager and not yet answered.
    /// </summary>
    private readonly HashSet<string> _loadingBundles = new HashSet<string>();

    public void Init()
    {
        if (IsLoadAssetFromBundle)
        {
            BundleManager.Instance.onBundleLoadFinished -= OnBundleLoadFinished;
            BundleManager.Instance.onBundleLoadFinished += OnBundleLoadFinished;
        }
    }

    /// <summary>
    /// The asset at path, or null; not counted.
    /// </summary>
    public Object HandyLoad(string path, Type type = null)
    {
        Entry entry = LoadEntry(path, type);
        return entry != null ? entry.asset : null;
    }

    /// <summary>
    /// The asset at path, or null; counted until UnLoadAsset gives it back.
    /// </summary>
    public Object Load(string path, Type type = null)
    {
        Entry entry = LoadEntry(path, type);
        if (entry == null)
        {
            return null;
        }
        entry.refCount++;
        return entry.asset;
    }

    /// <summary>
    /// Calls back on a later frame with the asset and whether it was found; with bundles the
    /// bundle is fetched first when needed. The asset is counted as with Load.
    /// </summary>
    public void LoadAsync(string path, Action<Object, bool> callback, Type type = null)
    {
        if (string.IsNullOrEmpty(path))
        {
            if (callback != null)
            {
                callback(null, false);
            }
            return;
        }
        _requests.Add(new AsyncRequest { path = path, type = type, callback = callback });
        Oscillator.Instance.StartCoroutine(RunRequest(_requests[_requests.Count - 1]));
    }

    /// <summary>
    /// Gives back one use of the asset and drops a pending LoadAsync of it made with callback; the
    /// asset is forgotten when no use is left.
    /// </summary>
    public void UnLoadAsset(string path, Type type = null, Action<Object, bool> callback = null)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        if (callback != null)
        {
            _requests.RemoveAll(r => r.path == path && r.callback == callback);
        }
        Entry entry;
        if (_assets.TryGetValue(path, out entry))
        {
            entry.refCount--;
            if (entry.refCount <= 0)
            {
                _assets.Remove(path);
            }
        }
    }

    /// <summary>
    /// The bundle holding the asset at fullName, or null when it comes from Resources.
    /// </summary>
    public string GetBundleNameFromPath(string fullName)
    {
        if (string.IsNullOrEmpty(fullName))
        {
            return null;
        }
        string bundleName;
        if (VersionManager.Instance.Asset2Bundle.map.TryGetValue(fullName, out bundleName))
        {
            return bundleName;
        }
        return null;
    }

    /// <summary>
    /// Writes the kept assets and their use counts to the log.
    /// </summary>
    public void PrintContent()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("AssetManager: {0} assets kept", _assets.Count);
        foreach (var kv in _assets)
        {
            sb.AppendFormat("\n{0} ({1})", kv.Key, kv.Value.refCount);
        }
        Debug.Log(sb.ToString());
    }

    /// <summary>
    /// Forgets every kept asset and pending load; for a deep restart.
    /// </summary>
    public void ClearTempData()
    {
        _assets.Clear();
        _requests.Clear();
        _loadingBundles.Clear();
    }

    Entry LoadEntry(string path, Type type)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        Entry entry;
        if (_assets.TryGetValue(path, out entry) && entry.asset != null && (type == null || type.IsInstanceOfType(entry.asset)))
        {
            return entry;
        }

        Object asset = null;
        string bundleName = IsLoadAssetFromBundle ? GetBundleNameFromPath(path) : null;
        if (bundleName != null)
        {
            AssetBundle ab = GetLoadedBundle(bundleName);
            if (ab == null)
            {
                ab = BundleManager.Instance.LoadBundleFromLocal(bundleName);
                BundleManager.Instance.RecordBundle(ab);
            }
            if (ab != null)
            {
                asset = ab.LoadAsset(AssetName(path), type ?? typeof(Object));
            }
        }
        else
        {
            asset = Resources.Load(path, type ?? typeof(Object));
        }
        if (asset == null)
        {
            return null;
        }

        if (entry == null)
        {
            entry = new Entry();
            _assets[path] = entry;
        }
        entry.asset = asset;
        return entry;
    }

    IEnumerator RunRequest(AsyncRequest request)
    {
        yield return null;

        string bundleName = IsLoadAssetFromBundle ? GetBundleNameFromPath(request.path) : null;
        if (bundleName != null && GetLoadedBundle(bundleName) == null)
        {
            if (_loadingBundles.Add(bundleName))
            {
                BundleManager.Instance.LoadBundle(bundleName);
            }
            while (_loadingBundles.Contains(bundleName) && _requests.Contains(request))
            {
                yield return null;
            }
        }

        // Dropped by UnLoadAsset while waiting.
        if (!_requests.Remove(request))
        {
            yield break;
        }
        Object asset = Load(request.path, request.type);
        if (request.callback != null)
        {
            request.callback(asset, asset != null);
        }
    }

    void OnBundleLoadFinished(LoadingBundle bundle)
    {
        _loadingBundles.Remove(bundle.name);
    }

    static AssetBundle GetLoadedBundle(string bundleName)
    {
        AssetBundle ab;
        if (BundleManager.Instance.Ablist.TryGetValue(bundleName, out ab) && ab != null)
        {
            return ab;
        }
        if (BundleManager.Instance.AbCache.TryGetObject(bundleName, out ab))
        {
            return ab;
        }
        return null;
    }

    /// <summary>
    /// Assets sit in their bundle under the last part of their path.
    /// </summary>
    static string AssetName(string path)
    {
        return path.Substring(path.LastIndexOf('/') + 1);
    }
}
