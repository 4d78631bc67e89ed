/// <summary>
/// Uses base binary progress and a UI sprite icon, leaving IconPath empty.
/// </summary>
public class QuestLegendPresent : BasePresent
{
    public QuestLegendPresent()
    {
    }

	public override int IconType
	{
		get{
			return ICON_UISPRITE;
		}
	}
}
