/*
 * Shows a yes/no confirmation popup for bookmark deletion. The caller supplies optional onYes and
 * onNo callbacks in the parameter. Each button closes the popup first and then runs its callback
 * if one was given.
 */
using UI;

public class BookmarkDeletePopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public OnYesCallback onYes;
        public OnNoCallback onNo;
    }

    public delegate void OnYesCallback();
    public delegate void OnNoCallback();

    private Parameter m_Parameter;

    public override void OnShow (UIControler.UIParameter orgParam)
    {
        base.OnShow (orgParam);
        m_Parameter = orgParam as Parameter;
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnYesPressed()
    {
        // The popup closes before the callback runs, so the callback may open other popups.
        OnClosePressed ();
        // A null callback is skipped; the button then only closes the popup.
        if (m_Parameter.onYes != null)
        {
            m_Parameter.onYes();
        }
    }

    public void OnNoPressed()
    {
        OnClosePressed ();
        if (m_Parameter.onNo != null)
        {
            m_Parameter.onNo();
        }
    }
}
