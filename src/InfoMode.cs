/*
 * An NPC mode view that ignores its parameter and loads two fixed banner textures into its two
 * UITexture slots.
 */
using UnityEngine;
using I2.Loc;

public class InfoMode : MonoBehaviour,INPCMode {
    public UITexture banner1;
    public UITexture banner2;


    public void SeedData(object param)
    {
        BuilderFactory.Instance.HandyBuild(banner1, "Texture/baner_1", null);
        BuilderFactory.Instance.HandyBuild(banner2, "Texture/baner_2", null);
    }

}
