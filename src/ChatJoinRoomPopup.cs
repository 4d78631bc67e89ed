/*
 * Popup that runs the base show step and then shows its joinRoomDlg; hiding only runs the base
 * step.
 */
using UI;

public class ChatJoinRoomPopup : Popup 
{
    public const string POPUP_TYPE = "Chat/ChatJoinRoomPopup";

    public JoinRoomDlg joinRoomDlg;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
         base.OnShow(orgParam); 
        joinRoomDlg.Show();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
     
    }

    public class Parameter : Popup.PopupParameter
    { 
    }
}
