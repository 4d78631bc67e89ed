/*
 * Lazily loads a JSON text asset through a singleton into a string-to-float dictionary and returns
 * that same dictionary on every call.
 */
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;

public class DragonKnightUIConfiguration
{
    public const string ASSET_PATH = "Prefab/DragonKnight/Objects/DragonKnightUI";

    private Dictionary<string, float> _configuration;
    private static DragonKnightUIConfiguration _instance;
    public static DragonKnightUIConfiguration Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DragonKnightUIConfiguration();
            }

            return _instance;
        }
    }

    public Dictionary<string, float> GetConfiguration()
    {
        // After the first load the asset is unloaded and the cached dictionary itself is returned,
        // so a caller's edits are seen by all later callers.
        if (_configuration == null)
        {
            UnityEngine.TextAsset asset = AssetManager.Instance.Load(DragonKnightUIConfiguration.ASSET_PATH) as UnityEngine.TextAsset;
            _configuration = JsonReader.Deserialize<Dictionary<string, float>>(asset.text);
            AssetManager.Instance.UnLoadAsset(DragonKnightUIConfiguration.ASSET_PATH);
        }

        return _configuration;
    }
}
