/// <summary>
/// What a timer counts down: the city's jobs (building, training, research, healing, forging)
/// and the map's (marches, gathering, encamping, shields). TIMER_NONE is a timer that is not
/// set; TIMER_INVALID one that is not known.
/// </summary>
public enum TimerType
{
    TIMER_INVALID = -1,
    TIMER_NONE = 0,
    TIMER_CONSTRUCT,
    TIMER_UPGRADE,
    TIMER_DESTRUCT,
    TIMER_TRAIN,
    TIMER_TRAP_BUILD,
    TIMER_RESEARCH,
    TIMER_HEAL,
    TIMER_FORGE,
    TIMER_DK_FORGE,
    TIMER_MARCH,
    TIMER_PVPMarch,
    TIMER_PVE,
    TIMER_GATHER,
    TIMER_ENCAMPING,
    TIMER_ANTI_SCOUT,
    TIMER_PEACE_SHIELD,
    TIMER_QUEST,
}
