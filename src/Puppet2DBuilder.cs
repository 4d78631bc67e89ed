/*
 * Loads a Texture2D into the target's UITexture. MissingTexture is shown until the load ends, and
 * again when the result is not a Texture2D; Clear empties the texture.
 */
using UnityEngine;

/// <summary>
/// UI2D容器容身Builder
/// </summary>
public class Puppet2DBuilder : BaseBuilder
{

    UITexture uiTexture;

    protected override void Prepare()
    {
        if (Target == null)
        {
            return;
        }
        // The component is fetched and the placeholder set only on the first Prepare after
        // creation or after Clear.
        if (uiTexture == null)
        {
            uiTexture = Target.GetComponent<UITexture>();
            IsSuccess = false;
            uiTexture.mainTexture = MissingTexture;
        }

    }

    protected override void Clear()
    {
        if (uiTexture != null)
        {
            uiTexture.mainTexture = null;
            uiTexture = null;
        }
    }

    protected override string GetPath()
    {
        return ImageName;
    }

    protected override void ResultHandler(Object result)
    {
        var tex2d = result as Texture2D;
        if (tex2d != null)
        {
            IsSuccess = true;
            uiTexture.mainTexture = tex2d;
        }
        else
        {
            IsSuccess = false;
            uiTexture.mainTexture = MissingTexture;
        }
    }
}
