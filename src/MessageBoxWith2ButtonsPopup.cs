using System;
using UI;

/// <summary>
/// A question with a left (confirm) and a right (cancel) button; only the left button does
/// something besides closing. The box closes before the callback runs, so the callback may open
/// another popup.
/// </summary>
public class MessageBoxWith2ButtonsPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public string titleString;
        public string contentString;
        public string leftLabelString;
        public string rightLabelString;
        public Action onLeftBtnClick;
    }

    public UILabel title;
    public UILabel content;
    public UILabel leftLabel;
    public UILabel rightLabel;

    private Action _onLeftBtnClick;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter param = orgParam as Parameter;
        if (param == null)
            return;
        title.text = param.titleString;
        content.text = param.contentString;
        leftLabel.text = param.leftLabelString;
        rightLabel.text = param.rightLabelString;
        _onLeftBtnClick = param.onLeftBtnClick;
    }

    public void OnLeftButtonClicked()
    {
        Action callback = _onLeftBtnClick;
        _onLeftBtnClick = null;
        UIManager.inst.ClosePopup(ID);
        if (callback != null)
            callback();
    }

    public void OnRightButtonClicked()
    {
        _onLeftBtnClick = null;
        UIManager.inst.ClosePopup(ID);
    }
}
