using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a player's portrait: the built-in portrait at once and, when the player uploaded an
/// icon, that picture once it has been downloaded from its address. Downloaded pictures are kept
/// by address. A target asked again before a download ends shows only what it was asked last.
/// Made on first use on its own object that lives across scene loads.
/// </summary>
public class CustomIconLoader : MonoBehaviour
{
    private static CustomIconLoader _instance;

    private readonly Dictionary<string, Texture2D> _icons = new Dictionary<string, Texture2D>();
    /// <summary>
    /// The address each target was last asked to show ("" for the portrait alone).
    /// </summary>
    private readonly Dictionary<Object, string> _latest = new Dictionary<Object, string>();
    private readonly HashSet<string> _downloading = new HashSet<string>();

    public static CustomIconLoader Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("CustomIconLoader");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<CustomIconLoader>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Builds the portrait at portraitPath into texture (with the builder's temporary icon while
    /// it loads when needTempIcon), then the custom icon at customIconUrl when there is one.
    /// </summary>
    public void requestCustomIcon(UITexture texture, string portraitPath, string customIconUrl, bool needTempIcon = true)
    {
        if (texture == null)
        {
            return;
        }
        string url = customIconUrl ?? string.Empty;
        _latest[texture] = url;
        // The custom icon goes on once the portrait is built, so the portrait cannot cover it.
        BuilderFactory.Instance.Build(texture, portraitPath, ok => RequestIcon(texture, url), needTempIcon);
    }

    public void requestCustomIcon(Material material, string portraitPath, string customIconUrl, bool needTempIcon = true)
    {
        if (material == null)
        {
            return;
        }
        string url = customIconUrl ?? string.Empty;
        _latest[material] = url;
        Texture portrait = AssetManager.Instance.HandyLoad(portraitPath, typeof(Texture)) as Texture;
        if (portrait != null)
        {
            material.mainTexture = portrait;
        }
        RequestIcon(material, url);
    }

    void RequestIcon(Object target, string url)
    {
        if (string.IsNullOrEmpty(url) || !IsLatest(target, url))
        {
            return;
        }
        Texture2D icon;
        if (_icons.TryGetValue(url, out icon) && icon != null)
        {
            Apply(target, icon);
            return;
        }
        if (_downloading.Add(url))
        {
            StartCoroutine(Download(url));
        }
    }

    IEnumerator Download(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        _downloading.Remove(url);

        Texture2D icon = null;
        if (string.IsNullOrEmpty(www.error))
        {
            icon = www.texture;
            if (icon != null)
            {
                _icons[url] = icon;
            }
        }
        else
        {
            D.warn("custom icon {0} failed: {1}", url, www.error);
        }

        List<Object> targets = new List<Object>();
        foreach (var kv in _latest)
        {
            if (kv.Key == null)
            {
                targets.Add(kv.Key);
            }
            else if (kv.Value == url && icon != null)
            {
                Apply(kv.Key, icon);
            }
        }
        // Targets destroyed meanwhile are forgotten.
        for (int i = 0; i < targets.Count; i++)
        {
            _latest.Remove(targets[i]);
        }
    }

    bool IsLatest(Object target, string url)
    {
        string latest;
        return target != null && _latest.TryGetValue(target, out latest) && latest == url;
    }

    static void Apply(Object target, Texture2D icon)
    {
        UITexture texture = target as UITexture;
        if (texture != null)
        {
            texture.mainTexture = icon;
            return;
        }
        Material material = target as Material;
        if (material != null)
        {
            material.mainTexture = icon;
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
