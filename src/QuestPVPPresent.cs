/*
 * Measures PvP goals from user profile counters, choosing the counter from the formula text; the
 * icon is a texture.
 */
using DB;

public class QuestPVPPresent : BasePresent
{
    public QuestPVPPresent()
    {
    }

    public override void Refresh()
    {
        string formula = this.Formula;
        // The exact formula "killed_troop" is measured with the troops_lost counter.
        if(formula == "killed_troop")
        {
            int totalCount = this.Count;
            int currentCount = (int)DBManager.inst.DB_UserProfileDB.Get("troops_lost");
            if(currentCount > totalCount){
                currentCount = totalCount;
            }
            ProgressValue = (float)(currentCount)/(float)(totalCount);
            ProgressContent = currentCount + "/" + totalCount;
        }
        else if(formula.IndexOf('@') > -1)
        {
            this.UseStats();
        }
        else 
        {
            int totalCount = this.Count;
            int troopKillCount = (int)DBManager.inst.DB_UserProfileDB.Get("troops_killed");
            int attackCount = (int)(DBManager.inst.DB_UserProfileDB.Get("attack_won") + DBManager.inst.DB_UserProfileDB.Get("attack_lost"));
            int attackWinCount = (int)DBManager.inst.DB_UserProfileDB.Get("attack_won");
            int currentCount = 0;
            // Checked in order, "kill" first and then "win"; any other formula counts all attacks,
            // won plus lost. Example: 4 won and 3 lost give 7.
            if(formula.IndexOf("kill") >-1)
            {
                currentCount = troopKillCount;
            }
            else if(formula.IndexOf("win") >-1)
            {
                currentCount = attackWinCount;
            }
            else
            {
                currentCount = attackCount;
            }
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
