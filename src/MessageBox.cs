/*
 * Popup that shows a title and a text from its Parameter and closes itself when its close button
 * is clicked.
 */
using UI;

/// <summary>
/// A message with a title and a close button.
/// </summary>
public class MessageBox : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public string Title;
        public string Content;
    }

    public UILabel title;
    public UILabel content;
    public UIButton closeButton;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter param = orgParam as Parameter;
        if (param != null)
        {
            title.text = param.Title;
            content.text = param.Content;
        }
        // The handler is added only while the button has none, so reopening the same instance does
        // not run it twice per click.
        if (closeButton != null && closeButton.onClick.Count == 0)
        {
            closeButton.onClick.Add(new EventDelegate(OnCloseButtonClick));
        }
    }

    public void OnCloseButtonClick()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
