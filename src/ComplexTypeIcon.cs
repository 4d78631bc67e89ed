/*
 * Shows one icon as an NGUI sprite, a BuilderFactory texture, or an instantiated prefab, chosen on
 * each call. SetData first hides every form, then stores type and subType, and only then calls
 * GetPath, because GetPath reads those fields; the name is appended to the prefix it returns. A
 * prefab icon replaces the earlier children of gameObjectIcon and is scaled down to fit within
 * MAX_SIZE.
 */
using UnityEngine;

public class ComplexTypeIcon : MonoBehaviour {
    public enum ImageType
    {
        None = 0,
        UISprite = 1,
        UITexture = 2,
        GO = 3
    }
    public enum SubType
    {
        None = 0,
        Items =1,
        Daily = 2,
        Building = 3
    }

    public UISprite normalSprite;
    public UITexture textureIcon;
    public GameObject gameObjectIcon;
    /// <summary>
    /// Set only through SetData.
    /// </summary>
    [System.NonSerialized]
    public ImageType type;
    public SubType subType;

    /// <summary>
    /// Largest width and height, in pixels, that a prefab icon's UI2DSprite keeps after scaling.
    /// </summary>
    public int MAX_SIZE = 310;

    public void SetData(string name,ImageType type,SubType subType)
    {
        HideAll();
        this.type = type;
        this.subType = subType;
        string path = GetPath();
        path += name;
        // ImageType.None matches no case, so after HideAll every form stays hidden.
        switch (type)
        {
            case ImageType.UISprite:
                SetUISprite(path);
                break;
            case ImageType.UITexture:
                SetUITexture(path);
                break;
            case ImageType.GO:
                SetGo(path);
                break;
        }
    }

    private void SetUISprite(string name)
    {
        // For sprites GetPath returns an empty prefix, so the sprite name is just the name passed
        // to SetData.
        normalSprite.spriteName = name;
        SetChild(normalSprite,true);
    }

    private void SetUITexture(string path)
    {
        BuilderFactory.Instance.HandyBuild(textureIcon, path, null);
        SetChild(textureIcon, true);
    }

    private void SetGo(string path)
    {
        GameObject prefab = AssetManager.Instance.HandyLoad(path, (System.Type)null) as GameObject;
        NGUITools.SetActive(gameObjectIcon, true);
        if (prefab != null)
        {
            // The old texture is released and the old children destroyed only when the prefab
            // loads; if it fails to load, the earlier children stay in place. Children are
            // destroyed from the last index down.
            Clear();
            for (int i = gameObjectIcon.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(gameObjectIcon.transform.GetChild(i).gameObject);
            }
            GameObject go = NGUITools.AddChild(gameObjectIcon, prefab);
            go.GetComponent<UI2DSprite>().depth = 3;
            UI2DSprite sprite = go.GetComponent<UI2DSprite>();
            // Width is checked before height, and each check keeps the aspect ratio; 620x400
            // becomes 310x200, while 200x500 skips the first check and becomes 124x310.
            if (sprite.width > MAX_SIZE)
            {
                float rate = ((float)MAX_SIZE) / sprite.width;
                sprite.width = MAX_SIZE;
                sprite.height = (int)(sprite.height * rate);

            }

            if (sprite.height > MAX_SIZE)
            {
                float rate = ((float)MAX_SIZE) / sprite.height;
                sprite.height = MAX_SIZE;
                sprite.width = (int)(sprite.width * rate);
            }
        }
    }

    public void Clear()
    {
        if (textureIcon != null)
        {
            BuilderFactory.Instance.Release(textureIcon);
        }
    }


	private string GetPath()
    {
        // Building prefabs, item textures and daily-reward textures each get their own prefix; any
        // other combination gets an empty one.
        if (type == ImageType.GO && subType == SubType.Building)
        {
            return "Prefab/UI/BuildingPrefab/ui_";
        }
        else if (type == ImageType.UITexture)
        {
            if (subType == SubType.Items)
            {
                return Utils.GetUITextPath();
            }
            else if (subType == SubType.Daily)
            {
                return "Texture/Daily_reward/";
            }
        }
        return string.Empty;
    }

    private void HideAll()
    {
        if (gameObjectIcon != null)
        {
            NGUITools.SetActive(gameObjectIcon, false);
        }
        SetChild(normalSprite);
        SetChild(textureIcon);
    }

    /// <summary>
    /// Hides the widget by default; a null widget is ignored.
    /// </summary>
    private void SetChild(UIWidget ui, bool visable = false)
    {
        if (ui != null)
        {
            NGUITools.SetActive(ui.gameObject, visable);
        }
    }

}
