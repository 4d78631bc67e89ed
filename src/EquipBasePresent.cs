/// <summary>
/// Computes equipment progress. Quests, and achievements whose formula lacks "quality", use the
/// plain UseStats lookup. Otherwise the text after the first '=' is taken as the quality value, and
/// progress is read under the rebuilt stats key "level=-1&amp;quality=&lt;value&gt;" and clamped to
/// Count. Example: formula "quality=3" with Count 4 and a stats count of 6 reads key
/// "level=-1&amp;quality=3" and shows 4/4.
/// </summary>
public class EquipBasePresent : BasePresent
{
    public EquipBasePresent()
    {
    }

    public override void Refresh()
    {
        if(this.Data.Type == PresentData.DataType.Quest)
        {
            this.UseStats();
        }
        else
        {
            int configLevel = -1;
            if(this.Formula.IndexOf("quality") > -1)
            {
                int needCount = this.Count;
                configLevel = this.Formula.IndexOf('=');
                string quality = this.Formula.Substring(configLevel+1, this.Formula.Length -(configLevel+1));
                int levelValue = -1;
                int.TryParse(quality, out levelValue);
                string formula = "level=-1&quality="+quality;
                DB.StatsData statsData = DB.DBManager.inst.DB_Stats.Get(formula);
                int count = 0;
                if(statsData != null){
                    count = (int)statsData.count;
                }
                if(count > needCount){
                    count = needCount;
                }
                ProgressValue = (float)(count)/(float)(needCount);
                ProgressContent = count + "/" + needCount;
            }
            else
            {
                this.UseStats();
            }
        }
    }
}
