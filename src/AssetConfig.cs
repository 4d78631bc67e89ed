using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where the downloaded files live on the device, and which bundles are kept open for the whole
/// session or were packed with LZMA.
/// </summary>
public static class AssetConfig
{
    /// <summary>
    /// The bundles that the loading screen and the first dialogs are built from; BundleManager
    /// keeps them open instead of in its frequency cache.
    /// </summary>
    public static readonly List<string> basicBundleList = new List<string>
    {
        "static+basic_common",
        "static+basic_gui2",
        "static+scene_ui",
    };

    /// <summary>
    /// Bundles that the CDN serves LZMA-packed (5 property bytes, 8 length bytes, then the data).
    /// </summary>
    public static readonly HashSet<string> compressBundleList = new HashSet<string>();

    /// <summary>
    /// The downloaded config files, their version list and the last manifest.
    /// </summary>
    public static string localPath
    {
        get { return Application.persistentDataPath + "/config"; }
    }

    /// <summary>
    /// The downloaded bundles and bundle version lists, named "version=name".
    /// </summary>
    public static string BundleCacheDir
    {
        get { return Application.persistentDataPath + "/bundles"; }
    }

    public static bool IsUseCompress(string bundlename)
    {
        return compressBundleList.Contains(bundlename);
    }
}
