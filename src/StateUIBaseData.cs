using I2.Loc;

/// <summary>
/// What the throne state popup shows of a throne (Avalon) or one of its towers: the title, the
/// kingdom, the state's text and remaining time, and who holds it. Data is the throne's or
/// tower's record; subclasses say whose occupier to show.
/// </summary>
public abstract class StateUIBaseData
{
    public enum DataType
    {
        Avalon,
        Tower,
    }

    /// <summary>
    /// The holder as the popup shows it.
    /// </summary>
    public class OccupyerInfo
    {
        public string UserName;
        public int Portrait;
        public string Icon;
        public bool IsJoinAlliance;
        public string AllianceName;
        public int Symbol;
    }

    public object Data { get; set; }

    public abstract DataType Type { get; }

    public abstract string Title { get; }

    public abstract long WorldId { get; }

    protected abstract long OccupyUserId { get; }

    protected abstract long OccupyAllianceId { get; }

    /// <summary>
    /// The state of the throne or tower ("unOpen", "fighting" or "protected").
    /// </summary>
    protected string State
    {
        get
        {
            DB.WonderData wonder = Data as DB.WonderData;
            if (wonder != null)
                return wonder.State;
            DB.WonderTowerData tower = Data as DB.WonderTowerData;
            return tower != null ? tower.State : string.Empty;
        }
    }

    /// <summary>
    /// Seconds until the state changes, never below zero.
    /// </summary>
    public virtual int RemainTime
    {
        get
        {
            DB.WonderData wonder = Data as DB.WonderData;
            if (wonder == null)
                return 0;
            int time = (int)wonder.StateChangeTime - NetServerTime.inst.ServerTimestamp;
            return time < 0 ? 0 : time;
        }
    }

    public string Desc
    {
        get
        {
            switch (State)
            {
                case DB.WonderData.STATE_FIGHTING:
                    return ScriptLocalization.Get("throne_challenge_status", true);
                case DB.WonderData.STATE_PROTECTED:
                case DB.WonderData.STATE_UNOPEN:
                    return ScriptLocalization.Get("throne_protected_status", true);
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// The holder, or null when nobody holds it or the holder's record is not loaded.
    /// </summary>
    public OccupyerInfo Occupyer
    {
        get
        {
            if (OccupyUserId == 0)
                return null;
            DB.UserData user = DB.DBManager.inst.DB_User.Get(OccupyUserId);
            if (user == null)
                return null;
            OccupyerInfo info = new OccupyerInfo();
            info.UserName = user.userName;
            info.Portrait = user.portrait;
            info.Icon = user.Icon;
            DB.AllianceData alliance = OccupyAllianceId != 0 ? DB.DBManager.inst.DB_Alliance.Get(OccupyAllianceId) : null;
            info.IsJoinAlliance = alliance != null;
            if (alliance != null)
            {
                info.AllianceName = alliance.allianceName;
                info.Symbol = alliance.allianceSymbolCode;
            }
            return info;
        }
    }
}
