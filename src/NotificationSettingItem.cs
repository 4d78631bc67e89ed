/*
 * One toggle row in the notification settings list. A click flips Selected, which swaps the
 * selected and normal sprites, and then saves the new state for the row's type through
 * NotificationManager.
 */
using UnityEngine;

public class NotificationSettingItem : MonoBehaviour
{
    public UILabel title;
    public UILabel desc;
    public UISprite selectedImg;
    public UISprite normalImg;

    bool _selected = false;

    [System.NonSerialized]
    public int type;

    public bool Selected
    {
        get
        {
            return _selected;
        }
        set
        {
            // Sprites switch only on a real change. A new instance starts at false, so assigning
            // false leaves both sprites as the prefab has them.
            if (_selected != value)
            {
                _selected = value;
                NGUITools.SetActive(selectedImg.gameObject, _selected);
                NGUITools.SetActive(normalImg.gameObject, !_selected);
            }
        }
    }

    public void OnClickHandler()
    {
        Selected = !Selected;

        NotificationManager.Instance.SaveSetting(type, Selected);
    }
}
