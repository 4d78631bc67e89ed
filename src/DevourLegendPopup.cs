/*
 * Confirms a devour: OnShow keeps the caller's OkayCallback, okay closes the popup and then runs
 * it, close drops it unrun.
 */
using System;
using UI;

/// <summary>
/// Asks before legends are devoured (they are gone for good); okay runs the devour.
/// </summary>
public class DevourLegendPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public Action OkayCallback;
    }

    private Action _okayCallback;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter parameter = orgParam as Parameter;
        // A missing or other parameter leaves no callback, so okay only closes.
        _okayCallback = parameter != null ? parameter.OkayCallback : null;
    }

    public void OnOkayButtonClicked()
    {
        // Clearing the field before closing means a second click finds nothing, so the devour runs
        // at most once.
        Action callback = _okayCallback;
        _okayCallback = null;
        UIManager.inst.ClosePopup(ID, null);
        if (callback != null)
            callback();
    }

    public void OnCloseButtonClicked()
    {
        _okayCallback = null;
        UIManager.inst.ClosePopup(ID, null);
    }
}
