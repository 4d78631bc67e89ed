/*
 * Tracks monster kills. Formulas containing '@' go through the stats lookup; all others compare
 * the monsters_killed profile counter with Count, clamped. The icon is a texture.
 */
using DB;

public class QuestPVEPresent : BasePresent
{
    public QuestPVEPresent()
    {
    }

    public override void Refresh()
    {
        string formula = this.Formula;
        int isResourceOperation = formula.IndexOf('@');
        if(isResourceOperation > -1)
        {
            this.UseStats();
        }
        else
        {
            int totalCount = this.Count;
            int currentCount =(int) DBManager.inst.DB_UserProfileDB.Get("monsters_killed");
            if(currentCount > totalCount){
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
