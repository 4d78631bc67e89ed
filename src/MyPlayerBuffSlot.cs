/*
 * One buff icon on an NGUI texture: SetData loads the icon from the buff's IconPath, and SetActive
 * toggles the slot's GameObject.
 */
using UnityEngine;
using DB;

public class MyPlayerBuffSlot : MonoBehaviour
{
    public UITexture m_Icon;

    public void SetData(DragonKnightTalentBuffInfo buffInfo)
    {
        m_Icon.mainTexture = AssetManager.Instance.HandyLoad(buffInfo.IconPath, null) as Texture;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
