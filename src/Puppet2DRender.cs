/*
 * Shows a character as a loaded animation prefab under animationRoot or, if that prefab fails to
 * load, as a texture in a UITexture, then applies a grey or normal look. Build starts this chain.
 * Release unloads both paths and resets them, so the next Build reloads even with the same paths.
 */
using UnityEngine;

public class Puppet2DRender : MonoBehaviour
{
    public UITexture texture;
    public Transform animationRoot;

    string texturePath = string.Empty;
    string animationPath = string.Empty;

    bool isGrey;

    /// <summary>
    /// Reloads when either path changes. If neither changes, only the grey state is reapplied.
    /// </summary>
    public void Build(string texturePath,string animationPath, bool isGrey = false)
    {
        this.isGrey = isGrey;
        // The same paths as last time mean the content is already shown, so only the grey state is
        // changed.
        if (this.texturePath != texturePath || this.animationPath != animationPath)
        {
            texture.mainTexture = null;
        }
        else
        {
            if (isGrey)
            {
                GreyUtility.Grey(gameObject);
            }
            else
            {
                GreyUtility.Normal(gameObject);
            }
            return;
        }

        // DestroyImmediate removes each child at once so childCount drops; a deferred destroy
        // would leave this loop spinning.
        while (animationRoot.childCount > 0)
        {
            DestroyImmediate(animationRoot.GetChild(0).gameObject);
        }

        this.texturePath = texturePath;
        this.animationPath = animationPath;
        AssetManager.Instance.LoadAsync(animationPath, OnAnimationResultHandler, null);
    }

    void OnAnimationResultHandler(Object result, bool success)
    {
        // A missing animation falls back to loading the texture path stored in Build.
        if (result != null)
        {
            var animation = NGUITools.AddChild(animationRoot.gameObject, result as GameObject);
            // Scaled up by a factor of 100 relative to animationRoot.
            animation.transform.localScale = Vector3.one * 100;
            if (isGrey)
            {
                GreyUtility.Grey(gameObject);
            }
            else
            {
                GreyUtility.Normal(gameObject);
            }
        }
        else
        {
            AssetManager.Instance.LoadAsync(texturePath, OnTextureHandler, null);
        }

    }

    void OnTextureHandler(Object result, bool success)
    {
        if (result != null)
        {
            texture.mainTexture = result as Texture2D;
            if (isGrey)
            {
                GreyUtility.Grey(gameObject);
            }
            else
            {
                GreyUtility.Normal(gameObject);
            }
        }
    }


    public void Release()
    {
        AssetManager.Instance.UnLoadAsset(texturePath);
        AssetManager.Instance.UnLoadAsset(animationPath);
        texturePath = string.Empty;
        animationPath = string.Empty;
    }
}
