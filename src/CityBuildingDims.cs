using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The size of a building's art by its icon key ("stronghold_l3"): the size of its texture
/// under Texture/Buildings/, 0 by 0 when there is none.
/// </summary>
public static class CityBuildingDims
{
    private const string TEXTURE_PATH = "Texture/Buildings/";

    private static readonly Dictionary<string, Vector2> _dims = new Dictionary<string, Vector2>();

    public static void Get(string key, out int width, out int height)
    {
        Vector2 dims;
        if (!_dims.TryGetValue(key, out dims))
        {
            Texture texture = AssetManager.Instance.HandyLoad(TEXTURE_PATH + key, typeof(Texture2D)) as Texture;
            dims = texture != null ? new Vector2(texture.width, texture.height) : Vector2.zero;
            _dims[key] = dims;
        }
        width = (int)dims.x;
        height = (int)dims.y;
    }
}
