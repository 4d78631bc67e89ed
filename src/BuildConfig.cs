using UnityEngine;

/// <summary>
/// The folders of the build tools: where BuildLoader writes the configs it fetches, and the
/// caches packed into the streaming assets that the game reads before its first download.
/// </summary>
public static class BuildConfig
{
    public static string CONFIG_FOLDER
    {
        get { return Application.dataPath + "/Config"; }
    }

    public static string CONFIG_CACHE_FOLDER
    {
        get { return Application.streamingAssetsPath + "/config"; }
    }

    public static string BUNDLE_CACHE_FOLDER
    {
        get { return Application.streamingAssetsPath + "/bundles"; }
    }
}
