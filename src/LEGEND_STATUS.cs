/// <summary>
/// What a recruited legend is doing (LegendData.Status): home and free, out with a march, or
/// defending the hero altar (the legend tower).
/// </summary>
public enum LEGEND_STATUS
{
    Idle = 0,
    March = 1,
    Defend = 2,
}
