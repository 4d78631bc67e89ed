/*
 * Pools GameObjects cloned from one prefab. Init supplies the prefab and a parent transform.
 * Allocate hands out the most recently returned clone, or a fresh Instantiate when none is usable.
 * Recycle pushes an object back onto the stack under that parent. Every handed-out object gets
 * OnInitialize on its IRecycle components, and every returned one gets OnFinalize, so components
 * can reset themselves. Clear destroys only the objects currently in the stack, then unloads
 * assetPath through AssetManager.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 缓存池：缓存由同一个资源克隆出来的GameObject
/// </summary>
public class CacheInfoEx
{
    public string prefabName;
    public string assetPath;

    public CacheInfoExState state;

    GameObject m_Prefab;
    Transform m_RootNode;

    // 缓存的对象栈数据
    Stack<GameObject> m_CacheStack = new Stack<GameObject>();

    /// <summary>
    /// 缓存对象初始化
    /// </summary>
    public void Init(GameObject prefab, Transform root)
    {
        m_Prefab = prefab;
        m_RootNode = root;
    }

    /// <summary>
    /// 获取资源对象
    /// </summary>
    public GameObject prefab
    {
        get { return m_Prefab; }
    }

    /// <summary>
    /// 分配一个对象
    /// </summary>
    public GameObject Allocate()
    {
        // Before Init, or once the prefab has been destroyed, there is nothing to clone, so null
        // is returned.
        if (!m_Prefab)
        {
            return null;
        }

        GameObject go = null;
        if (HasCachedGameObject)
        {
            go = m_CacheStack.Pop();
        }

        // A popped entry may have been destroyed while it sat in the stack, and Unity's bool check
        // treats it as missing. In that case a new clone replaces it and the dead entry is
        // dropped.
        if (!go)
        {
            go = Object.Instantiate(m_Prefab) as GameObject;
        }

        if (!go)
        {
            return null;
        }

        // Replaces the "(Clone)" suffix that Instantiate adds, so every pooled object carries
        // prefabName.
        go.name = this.prefabName;
        InitializeComponents(go);
        return go;
    }

    /// <summary>
    /// 获取是否具有缓存对象
    /// </summary>
    public bool HasCachedGameObject
    {
        get { return m_CacheStack.Count > 0; }
    }

    /// <summary>
    /// 清除对象
    /// </summary>
    public void Clear()
    {
        while (m_CacheStack.Count > 0)
        {
            GameObject go = m_CacheStack.Pop();
            if (go)
            {
                Object.Destroy(go);
            }
        }

        AssetManager.Instance.UnLoadAsset(assetPath);
    }

    /// <summary>
    /// 资源回池
    /// </summary>
    public void Recycle(GameObject go)
    {
        if (!go)
        {
            return;
        }

        FinalizeComponents(go);
        // Moves the idle object out of the caller's hierarchy and groups it under the pool root.
        go.transform.parent = m_RootNode;
        m_CacheStack.Push(go);
    }

    /// <summary>
    /// 缓存对象初始化
    /// </summary>
    static void InitializeComponents(GameObject go)
    {
        if (!go)
        {
            return;
        }

        // Passing an interface type returns every component that implements IRecycle. The cast
        // below checks each one.
        Component[] comps = go.GetComponents(typeof(IRecycle));
        for (int i = 0; i < comps.Length; ++i)
        {
            IRecycle recycle = comps[i] as IRecycle;
            if (recycle != null)
            {
                recycle.OnInitialize();
            }
        }
    }

    /// <summary>
    /// 缓存对象析构
    /// </summary>
    static void FinalizeComponents(GameObject go)
    {
        if (!go)
        {
            return;
        }

        Component[] comps = go.GetComponents(typeof(IRecycle));
        for (int i = 0; i < comps.Length; ++i)
        {
            IRecycle recycle = comps[i] as IRecycle;
            if (recycle != null)
            {
                recycle.OnFinalize();
            }
        }
    }
}
