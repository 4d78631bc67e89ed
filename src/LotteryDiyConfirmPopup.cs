/*
 * Generic confirm popup. OnShow copies a title, content, button text and two optional callbacks
 * from a Parameter into fields and writes the texts to the labels. Each button closes the popup
 * and then runs its own callback if one was given.
 */
using System;
using UI;
using I2.Loc;

public class LotteryDiyConfirmPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public string title;
        public string content;
        public string buttonText;
        public Action onOkayButtonPressed;
        public Action onCloseButtonPressed;
    }

    public UILabel titleText;
    public UILabel contentText;
    public UILabel buttonText;

    private string _title;
    private string _content;
    private string _buttonText;
    private Action _onOkayButtonPressed;
    private Action _onCloseButtonPressed;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter param = orgParam as Parameter;
        // When the parameter is absent or of another type, the fields keep the values from an
        // earlier show, and those are displayed again.
        if (param != null)
        {
            _title = param.title;
            _content = param.content;
            _buttonText = param.buttonText;
            _onOkayButtonPressed = param.onOkayButtonPressed;
            _onCloseButtonPressed = param.onCloseButtonPressed;
        }

        UpdateUI();
    }

    public void OnOkayBtnPressed()
    {
        // Both handlers ask for the close first, so the callback runs with this popup already
        // closing.
        UIManager.inst.ClosePopup(ID);

        if (_onOkayButtonPressed != null)
        {
            _onOkayButtonPressed();
        }
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);

        if (_onCloseButtonPressed != null)
        {
            _onCloseButtonPressed();
        }
    }

    private void UpdateUI()
    {
        titleText.text = _title;
        contentText.text = _content;
        buttonText.text = _buttonText;
    }
}
