/*
 * Arena activity state that adds the next scheduled start, read from "next_start", to the shared
 * activity fields.
 */
using System;
using System.Collections;
using DB;
using UnityEngine;
using I2.Loc;

public class DKArenaActivityData : ActivityBaseData
{
    long _nextTime = 0;
	
    public DKArenaActivityData():base()
    {
    }

    public override ActivityType Type
    {
        get{return ActivityType.DKArena;}
    }

    public long NextTime
    {
        get { return _nextTime; }
    }

    /// <summary>
    /// While the activity runs, this counts seconds to its end. Otherwise it counts to the next
    /// start, so a missing "next_start" leaves 0 and gives a negative result.
    /// </summary>
    public override int RemainTime
    {
        get
        {
            if (IsStart())
            {
                return EndTime - NetServerTime.inst.ServerTimestamp;
            }
            return (int)NextTime - NetServerTime.inst.ServerTimestamp;
        }
    }
    

    public override void Decode(Hashtable source)
    {
        base.Decode(source);
        string id = string.Empty;
        if (source.ContainsKey("next_start") && source["next_start"] != null)
        {
            id = source["next_start"].ToString();
            long.TryParse(id, out _nextTime);
        }
    }
}
