/*
 * Popup that shows a title, a text and a button label from its Parameter, and runs the given
 * callback at most once when the button is clicked.
 */
using System;
using UI;

/// <summary>
/// A message with one button. The box closes before the button's callback runs, so the callback
/// may open another popup.
/// </summary>
public class MessageBoxWith1Button : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public string Title;
        public string Content;
        public string Okay;
        public Action OkayCallback;
    }

    public UILabel title;
    public UILabel content;
    public UILabel okayLabel;
    public UIButton okayButton;

    private Action _okayCallback;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter param = orgParam as Parameter;
        // A parameter of another type leaves the earlier texts and callback in place.
        if (param != null)
        {
            title.text = param.Title;
            content.text = param.Content;
            okayLabel.text = param.Okay;
            _okayCallback = param.OkayCallback;
        }
        if (okayButton != null && okayButton.onClick.Count == 0)
        {
            okayButton.onClick.Add(new EventDelegate(OnOkayButtonClick));
        }
    }

    public void OnOkayButtonClick()
    {
        // The callback is taken and cleared before closing, so a second click, or a reopen without
        // a new callback, cannot run it again.
        Action callback = _okayCallback;
        _okayCallback = null;
        UIManager.inst.ClosePopup(ID);
        if (callback != null)
        {
            callback();
        }
    }
}
