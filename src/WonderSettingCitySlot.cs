/*
 * One selectable city slot in the wonder settings grid. Setup stores its 1-based index and loads
 * the icon texture. A click forwards that index to onButtonClick; Selected toggles the tick and
 * SetEnable toggles the button.
 */
using UnityEngine;
using System;

public class WonderSettingCitySlot : MonoBehaviour {
    public System.Action<int> onButtonClick;

    public int index;
    public UITexture icon;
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

    public void Setup(int inIndex, string iconPath)
    {
        index = inIndex;
        BuilderFactory.Instance.HandyBuild(icon, iconPath, null);
    }

    public void OnButtonClick()
    {
        if(onButtonClick != null)
        {
            onButtonClick(index);
        }
    }

    /// <summary>
    /// Fills the references by finding the children named "Building" and "Tick" and this object's
    /// UIButton.
    /// </summary>
    public void Reset()
    {
        icon = transform.FindChild("Building").GetComponent<UITexture>();
        checker = transform.FindChild("Tick");
        BT_checker = GetComponent<UIButton>();
    }
}
