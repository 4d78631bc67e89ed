using System.Collections;
using DB;

/// <summary>
/// One watchtower entry: a march or rally heading for the player, how the watchtower colours it
/// (1 attack, 2 reinforce, 3 trade) and how urgent it is. The event id is the id of the march or
/// rally it watches.
/// </summary>
public class UserWatchTowerData : BaseData
{
    public static class Params
    {
        public const string KEY = "watch_tower";
        public const string EVENT_ID = "event_id";
        public const string TYPE = "type";
        public const string COLOR = "color";
        public const string URGENT_LEVEL = "urgent_level";
    }

    public long EventId;

    public WatchType Type;

    public int Color;

    public int UrgentLevel;

    public bool IsMarch
    {
        get { return Type == WatchType.March; }
    }

    public bool Decode(object orgData, long updateTime)
    {
        if (!CheckAndResetUpdateTime(updateTime))
            return false;
        Hashtable data = orgData as Hashtable;
        if (data == null)
            return false;
        bool ret = false;
        ret |= DatabaseTools.UpdateData(data, Params.EVENT_ID, ref EventId);
        ret |= DatabaseTools.UpdateData(data, Params.TYPE, ref Type);
        ret |= DatabaseTools.UpdateData(data, Params.COLOR, ref Color);
        ret |= DatabaseTools.UpdateData(data, Params.URGENT_LEVEL, ref UrgentLevel);
        return ret;
    }
}
