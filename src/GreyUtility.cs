/*
 * Recolors every active NGUI UISprite, UITexture and UI2DSprite and every Unity SpriteRenderer
 * under a GameObject, including the object itself, and sets a "_Grey" integer on each
 * SkinnedMeshRenderer's material. Grey applies one fixed color with _Grey 1, and Normal restores
 * white with _Grey 0. Custom applies the caller's color with _Grey 1 but leaves SpriteRenderers
 * unchanged. Grey and Custom do nothing when Shader.globalMaximumLOD is 100 or below; Normal has
 * no such check.
 */
using UnityEngine;

public class GreyUtility  {

    public static void Grey(GameObject obj)
    {

        // When the global shader LOD is 100 or less the object is left untouched, while a later
        // Normal call still resets colors to white.
        if (Shader.globalMaximumLOD <= 100)
        {

            return;

        }


        UISprite[] sprites = obj.GetComponentsInChildren<UISprite>();
        foreach (var sp in sprites)
        {
            sp.color = new Color(0.0f, 0.0f, 1.0f, 1.0f);
        }

        UITexture[] texures = obj.GetComponentsInChildren<UITexture>();
        foreach (var tex in texures)
        {
            tex.color = new Color(0.0f, 0.0f, 1.0f, 1.0f);

        }


        UI2DSprite[] sprite2Ds = obj.GetComponentsInChildren<UI2DSprite>();
        foreach (var sp in sprite2Ds)
        {
            sp.color = new Color(0.0f, 0.0f, 1.0f, 1.0f);

        }


        SpriteRenderer[] spriteRenderers = obj.GetComponentsInChildren<SpriteRenderer>();

        for (int i = 0, length = spriteRenderers.Length; i < length; i++)
        {
            spriteRenderers[i].color = new Color(0.0f, 0.0f, 1.0f, 1.0f);
        }


        var skinnedRenderers = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var skr in skinnedRenderers)
        {
            // Renderer.material returns a material instance owned by this renderer, so the flag
            // changes only these renderers and not other users of the shared material.
            skr.material.SetInt("_Grey", 1);
        }
    }


    public static void Normal(GameObject obj)       //对传入的UI按钮节点恢复正常颜色
    {


        UISprite[] sprites = obj.GetComponentsInChildren<UISprite>();
        foreach (var sp in sprites)
        {
            sp.color = UnityEngine.Color.white;
        }

        UITexture[] texures = obj.GetComponentsInChildren<UITexture>();
        foreach (var tex in texures)
        {
            tex.color = UnityEngine.Color.white;

        }


        UI2DSprite[] sprite2Ds = obj.GetComponentsInChildren<UI2DSprite>();
        foreach (var sp in sprite2Ds)
        {
            sp.color = UnityEngine.Color.white;

        }


        SpriteRenderer[] spriteRenderers = obj.GetComponentsInChildren<SpriteRenderer>();

        for (int i = 0, length = spriteRenderers.Length; i < length; i++)
        {
            spriteRenderers[i].color = UnityEngine.Color.white;
        }


        var skinnedRenderers = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var skr in skinnedRenderers)
        {
            skr.material.SetInt("_Grey", 0);
        }
    }

    public static void Custom(GameObject obj, Color color)
    {
        if (Shader.globalMaximumLOD <= 100)
        {

            return;

        }


        UISprite[] sprites = obj.GetComponentsInChildren<UISprite>();
        foreach (var sp in sprites)
        {
            sp.color = color;
        }

        UITexture[] texures = obj.GetComponentsInChildren<UITexture>();
        foreach (var tex in texures)
        {
            tex.color = color;
        }

        UI2DSprite[] sprite2Ds = obj.GetComponentsInChildren<UI2DSprite>();
        foreach (var sp in sprite2Ds)
        {
            sp.color = color;
        }
        // Custom sets the same _Grey value of 1 as Grey, whatever color is passed.
        var skinnedRenderers = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var skr in skinnedRenderers)
        {
            skr.material.SetInt("_Grey", 1);
        }
    }
}
