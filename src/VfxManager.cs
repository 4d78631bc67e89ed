/*
 * Lazily created registry of effects keyed by Guid. Create loads the prefab, spawns it through
 * PrefabManagerEx, requires an IVfx component on it and registers it under a new effect id. The
 * CreateAndPlay overloads also play it on a target and return the id, or -1 when the target, the
 * uri or the component is missing. Startup hooks OnUpdate to the oscillator's per-second event,
 * which purges dead entries. Terminate destroys everything and unhooks it. Delete unregisters an
 * effect and hands its object back to PrefabManagerEx.
 */
using System.Collections.Generic;
using UnityEngine;

public class VfxManager
{
    private static VfxManager _instance;
    public static VfxManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new VfxManager();
            return _instance;
        }
    }

    private Dictionary<long, IVfx> _vfxMap = new Dictionary<long, IVfx>();
    /// <summary>
    /// Dead entries are collected here first because a Dictionary cannot be changed while it is
    /// being enumerated.
    /// </summary>
    private Queue<IVfx> _deleteCache = new Queue<IVfx>();

    public void Startup()
    {
        Oscillator.Instance.secondEvent += OnUpdate;
    }

    public void Terminate()
    {
        DeleteAll();

        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnUpdate;
        }
    }

    private void OnUpdate(int delta)
    {
        IVfx vfx = null;
        var enumerator = _vfxMap.GetEnumerator();
        while (enumerator.MoveNext())
        {
            vfx = enumerator.Current.Value;
            if (vfx == null || !vfx.IsAlive)
            {
                _deleteCache.Enqueue(vfx);
            }
        }

        // Removal happens only after the scan has finished.
        while (_deleteCache.Count > 0)
        {
            vfx = _deleteCache.Dequeue();
            Delete(vfx);
        }
    }

    public bool IsAlive(long guid)
    {
        IVfx vfx = null;
        if (_vfxMap.TryGetValue(guid, out vfx))
        {
            return vfx != null && vfx.IsAlive;
        }
        return false;
    }

    public long CreateAndPlay(string uri, IVfxTarget target)
    {
        if (target == null)
            return -1;
        IVfx vfx = Create(uri);
        if (vfx == null)
            return -1;

        vfx.Play(target);
        // The Guid was assigned in Create, so the caller can later query or delete the effect with
        // it.
        return vfx.Guid;
    }

    public IVfx Get(long uid)
    {
        if (_vfxMap.ContainsKey(uid))
        {
            return _vfxMap[uid];
        }
        return null;
    }

    public long CreateAndPlay(string uri, Transform target)
    {
        if (target == null)
            return -1;

        IVfx vfx = Create(uri);
        if (vfx == null)
            return -1;

        vfx.Play(target);
        return vfx.Guid;
    }

    public IVfx Create(string uri)
    {
        if (string.IsNullOrEmpty(uri))
            return null;

        GameObject prefab = AssetManager.Instance.HandyLoad(uri, null) as GameObject;

        // The id is taken before spawning; if the spawn or component check fails, it is never
        // registered.
        var guid = ClientIdCreater.CreateLongId(ClientIdCreater.IdType.EFFECT);

        var go = PrefabManagerEx.Instance.Spawn(prefab, PrefabManagerEx.Instance.transform);
        if (!go)
            return null;

        var vfx = go.GetComponent(typeof(IVfx)) as IVfx;
        if (vfx == null)
        {
            // A spawned object without an IVfx is returned to the pool so that it does not linger.
            if (go)
                PrefabManagerEx.Instance.Destroy(go);

            return null;
        }

        vfx.Guid = guid;
        _vfxMap.Add(guid, vfx);
        return vfx;
    }

    public void Delete(long guid)
    {
        // Negative ids, such as the -1 from a failed CreateAndPlay, are ignored.
        if (guid < 0)
            return;

        if (_vfxMap.ContainsKey(guid))
        {
            Delete(_vfxMap[guid]);
        }
    }

    public IVfx GetVfxByGuid(long guid)
    {
        IVfx vfx = null;

        _vfxMap.TryGetValue(guid, out vfx);

        return vfx;
    }

    public void Delete(IVfx vfx)
    {
        if (vfx == null) return;
        // Only registered effects are destroyed, so a second Delete of the same effect does
        // nothing.
        if (_vfxMap.Remove(vfx.Guid))
        {
            var monoVfx = vfx as Component;
            // Unity's check on Component is false once the effect has been destroyed elsewhere,
            // which leads to the warning branch.
            if (monoVfx)
            {
                // When PrefabManagerEx is not available, the entry is only unregistered.
                if (PrefabManagerEx.IsAlive)
                    PrefabManagerEx.Instance.Destroy(vfx.gameObject);
            }
            else
            {
                D.warn("vfx has destoryed without PrefabManager.");
            }
        }
    }

    public void DeleteAll()
    {
        var enumerator = _vfxMap.GetEnumerator();
        while (enumerator.MoveNext())
        {
            IVfx vfx = enumerator.Current.Value;
            var monoVfx = vfx as Component;
            // Only live effects are destroyed, but every entry is dropped by Clear below.
            if (vfx != null && monoVfx && vfx.IsAlive && PrefabManagerEx.IsAlive)
            {
                PrefabManagerEx.Instance.Destroy(vfx.gameObject);
            }
        }

        _vfxMap.Clear();
    }
}
