/*
 * Extends SpriteView for dragons: after loading, it plays each effect named in its DragonViewData,
 * and it can tint, fade and orient the loaded model. A color change is stored in the view data as
 * well as set on the material, while an alpha change touches only the material.
 */
using UnityEngine;

public class DragonView : SpriteView
{
    #region AutoDefine
    public DragonView(){}
    #endregion

    protected override void OnLoad()
    {
        base.OnLoad();

        DragonViewData viewData = ViewData as DragonViewData;
        if (viewData != null && viewData.vfxs != null)
        {
            for (int index = 0; index < viewData.vfxs.Length; ++index)
            {
                PlayVfx(viewData.vfxs[index]);
            }
        }
    }

    public void SetColor(Color color)
    {
        DragonViewData viewData = ViewData as DragonViewData;
        if (viewData == null)
        {
            return;
        }
        // The color is recorded in the view data even when no renderer is loaded yet.
        viewData.color = color;

        if(MainRenderer == null)
            return;
        MainRenderer.material.SetColor("_Color", color);
    }

    public void SetAlpha(float alpha)
    {
        DragonViewData viewData = ViewData as DragonViewData;
        if (viewData == null)
        {
            return;
        }

        if (MainRenderer == null)
            return;
        // Reads the current tint so that only alpha changes and the RGB set by SetColor stays.
        Color color = MainRenderer.material.GetColor("_Color");
        color.a = alpha;
        MainRenderer.material.SetColor("_Color", color);
    }

    public void RotateInKingdom(Vector3 dir)
    {
        if (GameObject != null)
        {
            // Resetting to identity makes the result independent of earlier rotations. The model
            // is tilted 30 degrees about world X, turned to face dir while keeping its tilted up
            // axis, then pitched 20 degrees about its own right axis.
            GameObject.transform.rotation = Quaternion.identity;
            GameObject.transform.RotateAround(transform.position, Vector3.right, -30f);
            GameObject.transform.LookAt(GameObject.transform.position + dir, GameObject.transform.up);
            GameObject.transform.RotateAround(transform.position, GameObject.transform.right, -20f);
        }
    }

    public override void FaceTo(Transform target)
    {
        if(GameObject != null)
        {
            GameObject.transform.rotation = Quaternion.identity;
            GameObject.transform.RotateAround(transform.position, Vector3.right, -30f);
            // Same steps as RotateInKingdom, but aimed at the target's position instead of along a
            // direction.
            GameObject.transform.LookAt(target.position, GameObject.transform.up);
            GameObject.transform.RotateAround(transform.position, GameObject.transform.right, -20f);
        }
    }
}
