/*
 * Builds visuals from an image name onto Target, reporting success through OnCompleteHandler, then
 * releases.
 */
using UnityEngine;

public interface IBuilder
{
    void Build(string image);

    void Release();

    /// <summary>
    /// The bool passed to OnCompleteHandler reports whether the build succeeded.
    /// </summary>
    System.Action<bool> OnCompleteHandler { get; set; }
    GameObject Target { get; set; }
    bool needTempIcon { get; set; }
    bool useWidgetSetting { get; set; }
    Texture CustomMissingTexture { get; set; }
}
