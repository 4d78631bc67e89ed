/*
 * Confirmation popup for descending a floor. The caller passes a Parameter with ConfirmCallback,
 * which runs only on confirm, and both buttons close the popup.
 */
using System;
using UI;

public class EnterNextFloorConfirmPopup : Popup
{
    private Parameter _parameter;

    public class Parameter : Popup.PopupParameter
    {
        public Action ConfirmCallback;
    }

    /// <summary>
    /// If the parameter is not a Parameter, the cast gives null and confirming only closes the
    /// popup.
    /// </summary>
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        _parameter = orgParam as Parameter;
    }

    public void OnButtonConfirmClicked()
    {
        if (_parameter != null && _parameter.ConfirmCallback != null)
        {
            _parameter.ConfirmCallback();
        }
        UIManager.inst.ClosePopup(ID);
    }

    public void OnButtonCloseClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
