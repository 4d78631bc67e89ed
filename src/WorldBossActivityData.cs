/*
 * Activity data for the world boss event; it only reports the WorldBoss activity type.
 */
using UnityEngine;

public class WorldBossActivityData : ActivityBaseData
{
    public WorldBossActivityData()
        : base()
    {
    }

    public override ActivityType Type
    {
        get { return ActivityType.WorldBoss; }
    }
}
