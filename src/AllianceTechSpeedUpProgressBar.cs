/*
 * Progress bar for choosing a speed-up count from 0 to maxCount. A maxCount of 0 disables it and
 * pins the bar at 0; otherwise the fill is count divided by maxCount.
 */
using UnityEngine;

public class AllianceTechSpeedUpProgressBar : StandardProgressBar
{
    public override void Init(int initcount, int maxcount)
    {
        maxCount = maxcount;
        if (maxCount == 0)
        {
            Enabled(false);
        }
        else
        {
            Enabled(true);
        }
        CurrentCount = initcount;
    }

    protected override void UpdateBarUI(int count)
    {
        if (maxCount == 0)
        {
            bar.value = 0;
        }
        else
        {
            bar.value = (float)count / (float)maxCount;
        }
    }
}
