using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses copies of one prefab. Initialize names the prefab and the root where released copies
/// wait, inactive; it may be called again with the same pair without losing the pool. AddChild
/// and Allocate hand out a waiting copy (the first given back first, so rows released and taken again
/// keep their order under a shared root) or a new one; Release gives one back; Clear destroys the
/// waiting copies.
/// </summary>
public class GameObjectPool
{
    private GameObject _prefab;
    private GameObject _root;
    private readonly Queue<GameObject> _free = new Queue<GameObject>();

    public void Initialize(GameObject prefab, GameObject root)
    {
        _prefab = prefab;
        _root = root;
    }

    /// <summary>
    /// A copy under the root, active as the prefab is (a waiting copy too, as a new one would be:
    /// SteelItemsDlg switches the prefab on to have its rows come out on).
    /// </summary>
    public GameObject Allocate()
    {
        while (_free.Count > 0)
        {
            GameObject go = _free.Dequeue();
            if (go != null)
            {
                if (_prefab != null)
                    go.SetActive(_prefab.activeSelf);
                return go;
            }
        }
        if (_prefab == null)
        {
            return null;
        }
        return NGUITools.AddChild(_root, _prefab);
    }

    /// <summary>
    /// A copy placed under parent as NGUITools.AddChild places a new child.
    /// </summary>
    public GameObject AddChild(GameObject parent)
    {
        GameObject go = Allocate();
        if (go == null)
        {
            return null;
        }
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    public void Release(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        go.SetActive(false);
        if (_root != null)
        {
            go.transform.parent = _root.transform;
        }
        if (!_free.Contains(go))
        {
            _free.Enqueue(go);
        }
    }

    public void Clear()
    {
        while (_free.Count > 0)
        {
            GameObject go = _free.Dequeue();
            if (go != null)
            {
                Object.Destroy(go);
            }
        }
    }
}
