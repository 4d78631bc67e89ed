using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes sprites from textures for the map's sprite banners and keeps them, so the banner can
/// drop them all when it shows something else.
/// </summary>
public class SpriteCreator
{
    private List<Sprite> _created = new List<Sprite>();

    /// <summary>
    /// A sprite covering the whole texture at the path, pivoted at its centre; null when the
    /// texture cannot be loaded.
    /// </summary>
    public Sprite CreateSprite(string texturePath)
    {
        Texture2D texture = AssetManager.Instance.HandyLoad(texturePath, typeof(Texture2D)) as Texture2D;
        if (texture == null)
        {
            return null;
        }
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        _created.Add(sprite);
        return sprite;
    }

    public void DestroyAllCreated()
    {
        for (int i = 0; i < _created.Count; i++)
        {
            if (_created[i] != null)
            {
                Object.Destroy(_created[i]);
            }
        }
        _created.Clear();
    }
}
