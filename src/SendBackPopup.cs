/// <summary>
/// A popup during which GameEngine ignores the back key: IsRunning holds while it is shown.
/// </summary>
public class SendBackPopup : UI.Popup
{
    public static bool IsRunning { get; private set; }

    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
        IsRunning = true;
    }

    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        IsRunning = false;
        base.OnClose(orgParam);
    }
}
