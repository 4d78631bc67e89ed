/*
 * Assigns image loaders to NGUI widgets and tracks which widgets belong to open dialogs or popups.
 * Build either swaps an item-icon texture path for an AdvancedItemIcon child, or creates a
 * type-specific builder through Create, stores it per widget and starts its load. A second Build
 * on the same widget cancels the first one through its callback and Release. Register and
 * Unregister keep a name stack per UI kind, HandyBuild files widgets under the topmost matching
 * name, and Unregister releases every widget filed under the name it pops.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Builder工厂
/// </summary>
public class BuilderFactory : MonoBehaviour
{
	/// <summary>
	/// Defaults handed to every builder that Create makes; the builders show these when a load
	/// fails.
	/// </summary>
	public UIAtlas MissingAtlas;
	public string MissingSpriteName = "missingSprite";
	public Texture MissingTexture;


    static BuilderFactory _instance;
    /// <summary>
    /// One live builder per widget; Build releases an existing entry before it creates a new one.
    /// </summary>
    Dictionary<UIWidget, IBuilder> _builders = new Dictionary<UIWidget, IBuilder>();
    /// <summary>
    /// Custom missing textures keyed by path and filled on first request, so each path is loaded
    /// once even when the load yields null.
    /// </summary>
    Dictionary<string, Texture> _customMissingIconDict = new Dictionary<string, Texture>();
    /// <summary>
    /// The AdvancedItemIcon prefab, loaded on first use and duplicated for each widget that needs
    /// one.
    /// </summary>
    GameObject _advancedItemIcon;
 

    public static BuilderFactory Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    //build UIWidget
    public IBuilder Build(UIWidget uiWidget, string path, Action<bool> callBack = null, bool needtempicon = true, bool useWidgetSetting = false, bool needReplace = true, string customMissingIconPath = "")
    {
        // A destroyed or null widget, or an empty path, fails at once and reports false to the
        // caller.
        if (!uiWidget || string.IsNullOrEmpty(path))
        {
            if (callBack != null)
            {
                callBack.Invoke(false);
            }
            return null;
        }
        var existObjs = uiWidget.transform.GetComponentsInChildren<AdvancedItemIcon>(true);
        if (needReplace && path.Contains("Texture/ItemIcons/"))
        {
            // The prefix length is stripped from the start, e.g. "Texture/ItemIcons/sword" gives
            // the item name "sword".
            var name = path.Remove(0, "Texture/ItemIcons/".Length);
            // Known items are drawn by an AdvancedItemIcon instead of a texture: no builder is
            // created, the callback reports true and null is returned.
            if (ConfigManager.inst.DB_Items.Contains(name))
            {
                var tex = uiWidget as UITexture;
                if (tex != null)
                {
                    // Clearing the texture keeps the old image from showing behind the icon.
                    tex.mainTexture = null;
                }
                // Reuses the first icon already under the widget rather than stacking another one.
                if (existObjs != null && existObjs.Length > 0)
                {
                    existObjs[0].SetItemData(name, null, true, false);
                }
                else
                {
                    if(null == _advancedItemIcon)
                    {
                         _advancedItemIcon = AssetManager.Instance.HandyLoad("Prefab/UI/Common/AdvancedItemIcon", null) as GameObject;
                    }
                    var go = Utils.DuplicateGOB(_advancedItemIcon, uiWidget.transform);
                    var adv = go.GetComponent<AdvancedItemIcon>();
                    adv.SetItemData(name, null, true, false);

                    
                }

                if (callBack != null)
                {
                    callBack.Invoke(true);
                }
                return null;
            }
            else if (existObjs != null && existObjs.Length > 0)
            {
                // The path is not a known item, so a leftover icon from an earlier Build is
                // removed before the normal texture load.
                NGUITools.Destroy(existObjs[0].gameObject);
            }
        }
        else if (existObjs != null && existObjs.Length > 0)
        {
            NGUITools.Destroy(existObjs[0].gameObject);
        }

        IBuilder builder = null;
        if (_builders.ContainsKey(uiWidget))
        {
            // The previous load is superseded, so its caller is told false before its builder is
            // released.
            if (_builders[uiWidget].OnCompleteHandler != null)
            {
                _builders[uiWidget].OnCompleteHandler(false);
            }
            Release(uiWidget);
        }


        builder = Create(uiWidget);
        if (builder != null)
        {
            builder.OnCompleteHandler = callBack;
            builder.needTempIcon = needtempicon;
            builder.useWidgetSetting = useWidgetSetting;
            // The empty default path is cached too, so a call without a custom icon also goes
            // through this lookup.
            if (_customMissingIconDict.ContainsKey(customMissingIconPath))
            {
                builder.CustomMissingTexture = _customMissingIconDict[customMissingIconPath];
            }
            else
            {
                builder.CustomMissingTexture = AssetManager.Instance.Load(customMissingIconPath, typeof(UnityEngine.Texture)) as UnityEngine.Texture;
                _customMissingIconDict.Add(customMissingIconPath, builder.CustomMissingTexture);
            }
            builder.Build(path);
            return builder;
        }
        else
        {
            D.error("can not build  " + uiWidget.GetType().ToString() + " type!");
            return null;
        }
    }

    public IBuilder HandyBuild(UIWidget uiWidget, string path, Action<bool> callBack = null, bool needtempicon = true, bool useWidgetSetting = false, string customMissingIconPath = "")
    {

        Stack<string> stack = null;
        Dictionary<string, List<UIWidget>> collection = null;


        var hasDialogAncestor = false;
        // Only the topmost dialog and popup are checked; widgets under deeper entries are not
        // filed.
        if (dialogstack.Count > 0)
        {
            var dialog = dialogstack.Peek();
            hasDialogAncestor = HasParentByName(uiWidget.transform, dialog) != null;
        }

        var hasPopupAncestor = false;
        if (popupstack.Count > 0)
        {
            var popup = popupstack.Peek();
            hasPopupAncestor = HasParentByName(uiWidget.transform, popupstack.Peek()) != null;
        }

        if (hasDialogAncestor)
        {
            stack = dialogstack;
            collection = dialogwidgetcollection;

        }
        // This is checked after the dialog case, so when both match the widget is filed under the
        // popup.
        if (hasPopupAncestor)
        {
            stack = popupstack;
            collection = popupwidgetcollection;

        }


        // A widget outside any registered UI is still built normally, but Unregister never
        // releases it.
        if (stack != null)
        {


            var key = stack.Peek();
            List<UIWidget> builders = null;
            var result = collection.TryGetValue(key, out builders);
            if (result)
            {
                builders.Add(uiWidget);
            }
            else
            {
                Debug.LogWarning("can not find collection " + key);
            }


        }

        
        string customMissingIcon = customMissingIconPath;
        // needReplace is always true here, so item icon paths are always swapped for an
        // AdvancedItemIcon.
        return Build(uiWidget, path, callBack, needtempicon, useWidgetSetting, true, customMissingIcon);
    }

    /// <summary>
    /// Returns the nearest UI.UIControler on the transform or its ancestors, inactive ones
    /// included, when its name minus "(Clone)" occurs inside pname; e.g. an instance named
    /// "ShopDialog(Clone)" matches pname "ShopDialog". Only that nearest controller is tested, not
    /// the ones above it.
    /// </summary>
    internal Transform HasParentByName(Transform transform, string pname)
    {

        var parent = transform.GetComponentsInParent<UI.UIControler>(true);
        if (parent.Length > 0)
        {
            var name = parent[0].name.Replace("(Clone)", string.Empty);
            if (pname.Contains(name))
            {
                return parent[0].transform;
            }


        }

        return null;
    }
    /// <summary>
    /// 释放Builder资源
    /// </summary>
    /// <param name="uiWidget">Key</param>
    public void Release(UIWidget uiWidget)
    {
        if (null == uiWidget) return;
        // An icon child takes priority: it is torn down and the method returns without touching
        // any builder entry for this widget.
        var existObjs = uiWidget.GetComponentsInChildren<AdvancedItemIcon>(true);
        if (existObjs.Length > 0)
        {
            existObjs[0].Release();
            existObjs[0].gameObject.SetActive(false);
            // Unparenting first means later child searches no longer see the icon while Destroy
            // waits for the end of the frame.
            existObjs[0].transform.parent = null;
            Destroy(existObjs[0].gameObject);
            return;
        }
        if (_builders.ContainsKey(uiWidget))
        {
            var builder = _builders[uiWidget];
            builder.Release();
            _builders.Remove(uiWidget);
        }
    }

    /// <summary>
    ///  根据类型创建Builder
    /// </summary>
    /// <param name="uiWidget"></param>
    /// <returns></returns>
    protected IBuilder Create(UIWidget uiWidget)
    {
        // UISprite is tested first; any other widget type outside these three gets no builder, and
        // Build then logs an error.
        BaseBuilder builder = null;

        if (uiWidget is UISprite)
        {
            builder = new UISpriteBuilder();
        }
        else if (uiWidget is UITexture)
        {
            builder = new UITextureBuilder();
        }
        else if (uiWidget is UI2DSprite)
        {
            builder = new UI2DSpriteBuilder();
        }

        if (builder != null)
        {
            builder.Target = uiWidget.gameObject;
            builder.MissingAtlas = MissingAtlas;
            builder.MissingSpriteName = MissingSpriteName;
            builder.MissingTexture = MissingTexture;

            // Build releases any existing entry first, so this guard only matters when Create is
            // called directly.
            if (!_builders.ContainsKey(uiWidget))
            {
                _builders.Add(uiWidget, builder);
            }
            return builder;
        }

        return null;


    }

    /// <summary>
    /// Names of open dialogs and popups, newest on top; HandyBuild reads the top and Unregister
    /// pops it.
    /// </summary>
    readonly Stack<string> dialogstack = new Stack<string>();
    readonly Stack<string> popupstack = new Stack<string>();

    /// <summary>
    /// Widgets built through HandyBuild, listed under the dialog or popup name they were inside
    /// when built.
    /// </summary>
    readonly Dictionary<string, List<UIWidget>> dialogwidgetcollection = new Dictionary<string, List<UIWidget>>();
    readonly Dictionary<string, List<UIWidget>> popupwidgetcollection = new Dictionary<string, List<UIWidget>>();

    public enum UIType
    {
        dialog,
        popup,
    }

    internal void Register(string uiname, UIType type)
    {
        Stack<string> stack = null;
        Dictionary<string, List<UIWidget>> collection = null;
        if (type == UIType.dialog)
        {
            stack = dialogstack;
            collection = dialogwidgetcollection;
        }
        else
        {
            stack = popupstack;
            collection = popupwidgetcollection;
        }
        stack.Push(uiname);
        if (!collection.ContainsKey(uiname))
        {
            collection.Add(uiname, new List<UIWidget>());
        }
    }

    internal void Unregister(string uiname, UIType type)
    {
        Stack<string> stack = null;
        Dictionary<string, List<UIWidget>> collection = null;
        if (type == UIType.dialog)
        {
            stack = dialogstack;
            collection = dialogwidgetcollection;
        }
        else
        {
            stack = popupstack;
            collection = popupwidgetcollection;
        }

        // The top is popped before the comparison, so a name that does not match still removes the
        // top entry and only logs a warning.
        var top = stack.Pop();
        if (top == (uiname))
        {
            List<UIWidget> builders = null;
            var result = collection.TryGetValue(top, out builders);
            if (result)
            {
                // Each widget goes through Release, which handles both icon children and builders.
                foreach (var builder in builders)
                {
                    Release(builder);

                }

                builders.Clear();
                collection.Remove(top);

            }
            else
            {
                Debug.LogWarning("something wrong happened " + uiname);
            }
        }
        else
            Debug.LogWarning("wrong dialog stack " + top + " " + uiname);
    }

    public void LogCurrentStack()
    {
        foreach (var key in dialogstack)
        {
            List<UIWidget> builders = null;
            var result = dialogwidgetcollection.TryGetValue(key, out builders);
            if (result)
            {
                foreach (var builder in builders)
                {
                }
            }
        }

        foreach (var key in popupstack)
        {
            List<UIWidget> builders = null;
            var result = popupwidgetcollection.TryGetValue(key, out builders);
            if (result)
            {
                foreach (var builder in builders)
                {
                }
            }
        }
    }
}
