/// <summary>
/// The Christmas login event's popup, opened from its HUD entry.
/// </summary>
public class SuperLoginChristmasEvePopup : SuperLoginBasePopup
{
    protected override string ActivityId { get { return "super_log_in_christmas"; } }
}
