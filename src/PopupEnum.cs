/// <summary>
/// Names of the popups opened by name through UIManager.OpenPopup (each the popup's prefab name).
/// </summary>
public static class PopupEnum
{
    public const string SingleButtonPopup = "SingleButtonPopup";
    public const string DoubleButtonPopup = "DoubleButtonPopup";
}
