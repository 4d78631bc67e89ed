/*
 * One buff icon drawn on a MeshRenderer: SetData puts the texture from the buff's IconPath on the
 * renderer's material, and SetActive toggles the slot.
 */
using UnityEngine;
using DB;

public class RoundPlayerBuffSlot : MonoBehaviour
{
    public MeshRenderer m_Icon;

    public void SetData(DragonKnightTalentBuffInfo buffInfo)
    {
        // Unity's Renderer.material gives this renderer its own material instance, so the texture
        // change does not spread to other slots sharing the material.
        m_Icon.material.mainTexture = AssetManager.Instance.HandyLoad(buffInfo.IconPath, null) as Texture;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
