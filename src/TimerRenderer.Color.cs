using System.Collections;
using UnityEngine;
using DB;

/// <summary>
/// The colour of a march's timer bar: a march on its way to attack shows red.
/// </summary>
public partial class TimerRenderer
{
    static private bool GetTimerColor(JobHandle job, out Color color)
    {
        color = Color.white;
        if (job.GetJobEvent() != JobEvent.JOB_PVP_MARCHING)
            return false;
        Hashtable table = job.Data as Hashtable;
        MarchData marchData = table != null ? table["marchData"] as MarchData : null;
        if (marchData == null || !marchData.type.ToString().Contains("attack"))
            return false;
        color = Color.red;
        return true;
    }
}
