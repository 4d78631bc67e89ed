using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the self-contained popups (those that close themselves) from Prefab/UI/Popups/ under the
/// 2D camera and hands back their component. Dispose destroys the ones still open.
/// </summary>
public class PopupManager
{
    private static PopupManager _instance;

    private readonly List<GameObject> _opened = new List<GameObject>();

    public static PopupManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PopupManager();
            }
            return _instance;
        }
    }

    public T Open<T>(string path) where T : Component
    {
        GameObject prefab = AssetManager.Instance.HandyLoad(UI.UIManager.POPUP_PREFAB_PATH + path, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            D.error("PopupManager: can not load {0}", path);
            return null;
        }
        GameObject go = NGUITools.AddChild(UI.UIManager.inst.ui2DCamera.gameObject, prefab);
        _opened.RemoveAll(o => o == null);
        _opened.Add(go);
        return go.GetComponent<T>();
    }

    public void Dispose()
    {
        for (int i = 0; i < _opened.Count; i++)
        {
            if (_opened[i] != null)
            {
                Object.Destroy(_opened[i]);
            }
        }
        _opened.Clear();
    }
}
