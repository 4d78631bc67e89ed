/*
 * Announces the start of an activity. OnShow picks the knight title and description or the
 * gold-event ones from the parameter's isKnight flag, and leaves the labels as they are when the
 * parameter has another type. The main button closes the popup and, if a GameObject named
 * "activity" exists, mounts a hint on it; the close button only closes. Reset fills the serialized
 * panel by finding the two labels by child path.
 */
using UnityEngine;
using UI;

public class ActivityStartNotifyPopup : Popup
{
    [System.Serializable]
    public class Panel
    {
        public UILabel title;
        public UILabel description;
    }

    [SerializeField]
    private Panel panel;


    public class Parameter : UI.Popup.PopupParameter
    {
        public long activityId;
        public bool isKnight;

    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        var param = orgParam as Parameter;
        if (param != null)
        {
            if (param.isKnight)
            {
                panel.title.text = Utils.XLAT("event_fallen_knight_name");
                panel.description.text = Utils.XLAT("event_fallen_knight_description");
            }
            else
            {
                panel.title.text = Utils.XLAT("event_gold_event_name");
                panel.description.text = Utils.XLAT("event_gold_event_description");
            }
        }
    }

    public void OnButtonClick()
    {
        UI.UIManager.inst.ClosePopup(ID);
        GameObject go = GameObject.Find("activity");
        if (go != null)
        {
            LinkerHub.Instance.MountHint(go.transform);
        }
    }

    public void OnCloseClick()
    {
        UI.UIManager.inst.ClosePopup(ID);
    }

    public void Reset()
    {
        Transform child = transform.Find("LittleTitle/rewards");
        panel.title = child.GetComponent<UILabel>();
        child = transform.Find("DiscriptionLabel");
        panel.description = child.GetComponent<UILabel>();
    }
}
