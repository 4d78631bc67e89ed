/*
 * Show builds a texture into iconTexture through BuilderFactory, and Hide releases it.
 */
using UnityEngine;

public class IconRender : MonoBehaviour {
    public UITexture iconTexture;

    public void Show(string path)
    {
        BuilderFactory.Instance.HandyBuild(iconTexture, path, null);
    }
    public void Hide()
    {
        BuilderFactory.Instance.Release(iconTexture);
    }
}
