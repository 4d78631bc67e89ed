/*
 * One selectable flag slot in the wonder settings grid. Setup stores the server flag id and sprite
 * name. A click reports that id through onButtonClick; Selected toggles the tick and SetEnable the
 * button.
 */
using UnityEngine;
using System;

public class WonderSettingFlagSlot : MonoBehaviour {
    public System.Action<int> onButtonClick;

    public int serverStoredId;
    public UISprite icon;
    public Transform checker;

    public UIButton BT_checker;
    public void SetEnable(bool flag)
    {
        BT_checker.isEnabled = flag;
    }

    public void Selected(bool flag = true)
    {
        checker.gameObject.SetActive(flag);
    }

    public void Setup(int inIndex, string iconName)
    {
        serverStoredId = inIndex;
        icon.spriteName = iconName;
    }

    public void OnButtonClick()
    {
        if(onButtonClick != null)
        {
            onButtonClick(serverStoredId);
        }
    }

    /// <summary>
    /// Fills the references by finding the children named "Flag" and "Tick" and this object's
    /// UIButton.
    /// </summary>
    public void Reset()
    {
        icon = transform.FindChild("Flag").GetComponent<UISprite>();
        checker = transform.FindChild("Tick");
        BT_checker = GetComponent<UIButton>();
    }
}
