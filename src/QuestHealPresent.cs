/*
 * Shows the troops_healed profile counter against Count, clamped so the text never exceeds the
 * target.
 */
using DB;

public class QuestHealPresent : BasePresent
{
    public QuestHealPresent()
    {
    }

    public override void Refresh()
    {
        int totalCount = this.Count;
        int currentCount = (int)DBManager.inst.DB_UserProfileDB.Get("troops_healed");
        if(currentCount > totalCount){
            currentCount = totalCount;
        }
        ProgressValue = (float)(currentCount)/(float)(totalCount);
        ProgressContent = currentCount + "/" + totalCount;
    }
}
