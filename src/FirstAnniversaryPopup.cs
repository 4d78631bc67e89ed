/// <summary>
/// The first anniversary's login event popup, opened from its HUD entry and at the anniversary's
/// start-up while today's reward is not yet got.
/// </summary>
public class FirstAnniversaryPopup : SuperLoginBasePopup
{
    protected override string ActivityId { get { return "super_log_in_1_year_celebration"; } }
}
