/*
 * Sprite view data plus a tint color and effect asset names.
 */
using UnityEngine;

public class DragonViewData : SpriteViewData
{
    public Color color = Color.black;

    public string[] vfxs;
}
