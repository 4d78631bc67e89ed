using UnityEngine;

/// <summary>
/// A bundle that has just been opened: its name and the AssetBundle, handed to
/// BundleManager.onBundleLoadFinished listeners.
/// </summary>
public class LoadingBundle
{
    public string name;
    public AssetBundle ab;
}
