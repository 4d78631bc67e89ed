/// <summary>
/// Progress is the stats-table count for the formula, through UseStats.
/// </summary>
public class UseStatsPresent : BasePresent
{
    public UseStatsPresent()
    {
    }

    public override void Refresh()
    {
        UseStats();
    }
}
