/// <summary>
/// Quests keep the base 0/1 or 1/1 finished check. Achievements compare ResearchManager's completed
/// research count with Count, clamped. The icon is a texture.
/// </summary>
public class QuestResearchPresent : BasePresent
{
    public QuestResearchPresent()
    {
    }

	public override void Refresh()
    {
        if(this.Data.Type == PresentData.DataType.Quest)
        {
            base.Refresh();
        }
        else
        {
            int totalCount = this.Count;
            int currentCount = ResearchManager.inst.CompleteCount;
            if(currentCount > totalCount)
            {
                currentCount = totalCount;
            }
            ProgressValue = (float)(currentCount)/(float)(totalCount);
            ProgressContent = currentCount + "/" + totalCount;
        }
    }

	public override int IconType
	{
		get{
			return ICON_UITEXTURE;
		}
	}
}
