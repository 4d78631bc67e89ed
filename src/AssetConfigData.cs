/*
 * Holds a string-to-string asset configuration map that can absorb another config and then take
 * hotfix entries on top of it. Merge keeps existing keys over incoming ones, and CheckAssetHotfix
 * then overwrites or adds every entry from NetApi.inst.HotfixAssetContent, so after a merge the
 * hotfix values always win.
 */
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;

using BitConverter = System.BitConverter;

public class AssetConfigData
{
    public Dictionary<string, string> map = new Dictionary<string, string>();

    /// <summary>
    /// Null input does nothing, so the hotfix overlay runs only when a non-null config is merged.
    /// </summary>
    public void Merge(AssetConfigData assetConfigData)
    {
        if (assetConfigData != null)
        {            
            var ie = assetConfigData.map.Keys.GetEnumerator();
            while (ie.MoveNext())
            {
                if (!map.ContainsKey(ie.Current))
                {
                    map.Add(ie.Current, assetConfigData.map[ie.Current]);
                }
            }
            CheckAssetHotfix();
        }
    }

    private void CheckAssetHotfix()
    {
        // The hotfix object goes through JSON so it can be read back as a flat string dictionary;
        // the check below also skips the literal text "null".
        string hotfixAssetContent = Utils.Object2Json(NetApi.inst.HotfixAssetContent);

        if (string.IsNullOrEmpty(hotfixAssetContent) || hotfixAssetContent == "null")
            return;

        Dictionary<string, string> tempAssetDict = JsonReader.Deserialize<Dictionary<string, string>>(hotfixAssetContent);

        foreach (var item in tempAssetDict)
        {
            if (map.ContainsKey(item.Key))
            {
                map[item.Key] = item.Value;
            }
            else
            {
                map.Add(item.Key, item.Value);
            }
        }
    }
}

public class HotfixData
{
    // local path ->addition data
    public Dictionary<string, Dictionary<string, string>> bundle_dict = new Dictionary<string, Dictionary<string, string>>();

    public Dictionary<string, string> asset_dict = new Dictionary<string, string>();
}
