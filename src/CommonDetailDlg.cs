/*
 * Popup that fills its title and detail labels from the Parameter it is shown with, and closes
 * itself through UIManager by its own ID.
 */
using UnityEngine;
using UI;

public class CommonDetailDlg:UI.Popup
{
    public class Parameter : PopupParameter
    {
        public string title;
        public string detail;
    }

    public UILabel title;
    public UILabel detail;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Any other parameter type gives null here, and the next line then throws.
        Parameter parameter = orgParam as Parameter;
        title.text = parameter.title;
        detail.text = parameter.detail;
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID, null);
    }
}
