/*
 * Loads a Texture2D and wraps it in a Sprite for the target's UI2DSprite. The sprite stays empty
 * while loading and when the result is not a Texture2D.
 */
using UnityEngine;

/// <summary>
/// UI2D容器容身Builder
/// </summary>
public class UI2DSpriteBuilder : BaseBuilder
{

    UI2DSprite uiTexture;

    protected override void Prepare()
    {
        if (Target == null)
        {
            return;
        }
        if (uiTexture == null)
        {
            uiTexture = Target.GetComponent<UI2DSprite>();
            IsSuccess = false;
            uiTexture.sprite2D = null;
        }

    }

    protected override void Clear()
    {
        // Only the cached reference is dropped; the sprite already shown stays on the widget.
        if (uiTexture != null)
        {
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
            // The sprite covers the whole texture, with its pivot at the centre.
            var sprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f));
            uiTexture.sprite2D = sprite;
        }
        else
        {
            IsSuccess = false;
            uiTexture.sprite2D = null;
        }
    }
}
