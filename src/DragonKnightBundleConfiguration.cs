/*
 * Lazily loads the list of bundle names from a JSON text asset through a singleton, then reports
 * which of those bundles BundleManager has not cached. GetNonCachedBundleNames builds on
 * GetBundleNames, so the first call of either one triggers the load.
 */
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;

public class DragonKnightBundleConfiguration
{
    public const string ASSET_PATH = "Prefab/DragonKnight/Objects/DragonKnightBundles";

    private class BundleConfiguratue
    {
        public string[] Bundles;
    }

    private BundleConfiguratue _configuration;
    private static DragonKnightBundleConfiguration _instance;
    public static DragonKnightBundleConfiguration Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DragonKnightBundleConfiguration();
            }

            return _instance;
        }
    }

    public string[] GetBundleNames()
    {
        // Only the first call loads, parses and unloads the asset; later calls return the same
        // array.
        if (_configuration == null)
        {
            UnityEngine.TextAsset asset = AssetManager.Instance.Load(DragonKnightBundleConfiguration.ASSET_PATH) as UnityEngine.TextAsset;
            _configuration = JsonReader.Deserialize<BundleConfiguratue>(asset.text);
            AssetManager.Instance.UnLoadAsset(DragonKnightBundleConfiguration.ASSET_PATH);
        }

        return _configuration.Bundles;
    }

    public string[] GetNonCachedBundleNames()
    {
        string[] bundles = this.GetBundleNames();
        List<string> nonCached = new List<string>();
        // The configuration's order is kept. For example, a, b, c with b cached gives a, c.
        foreach (string bundle in bundles)
        {
            if (!BundleManager.Instance.IsBundleCached(bundle))
            {
                nonCached.Add(bundle);
            }
        }

        return nonCached.ToArray();
    }
}
