/*
 * Popup that shows a question with two labelled buttons from its Parameter and runs the callback
 * of whichever button is clicked first.
 */
using System;
using UI;

/// <summary>
/// A question with a yes and a no button. The box closes before the chosen button's callback
/// runs, so the callback may open another popup.
/// </summary>
public class MessageBoxWith2Buttons : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public string title;
        public string content;
        public string yes;
        public string no;
        public Action yesCallback;
        public Action noCallback;
    }

    public UILabel title;
    public UILabel content;
    public UILabel yesLabel;
    public UILabel noLabel;
    public UIButton yesButton;
    public UIButton noButton;

    private Action _yesCallback;
    private Action _noCallback;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter param = orgParam as Parameter;
        if (param != null)
        {
            title.text = param.title;
            content.text = param.content;
            yesLabel.text = param.yes;
            noLabel.text = param.no;
            _yesCallback = param.yesCallback;
            _noCallback = param.noCallback;
        }
        // Each handler is added only while its button has none, so reopening the same instance
        // does not stack handlers.
        if (yesButton != null && yesButton.onClick.Count == 0)
        {
            yesButton.onClick.Add(new EventDelegate(OnYesButtonClick));
        }
        if (noButton != null && noButton.onClick.Count == 0)
        {
            noButton.onClick.Add(new EventDelegate(OnNoButtonClick));
        }
    }

    public void OnYesButtonClick()
    {
        Close(_yesCallback);
    }

    public void OnNoButtonClick()
    {
        Close(_noCallback);
    }

    void Close(Action callback)
    {
        // Both callbacks are cleared before closing, so after either click neither can run again,
        // not even from the other button.
        _yesCallback = null;
        _noCallback = null;
        UIManager.inst.ClosePopup(ID);
        if (callback != null)
        {
            callback();
        }
    }
}
