using UI;

/// <summary>
/// Popup that creates a chat room in two steps: the name and privacy first, then the title.
/// </summary>
public class ChatCreateRoomPopup : Popup
{
    public const string POPUP_TYPE = "Chat/ChatCreateRoomPopup";

    public CreateRoomStepDlg1 createDlg1;
    public CreateRoomStepDlg2 createDlg2;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        createDlg2.Hide();
        createDlg1.Show();
    }
}
