/// <summary>
/// Adapts a wonder tower to the StateUIBaseData view. It reports the Tower type and reads the
/// title, world, occupying user and alliance, and remaining state time from the DB.WonderTowerData
/// held in Data.
/// </summary>
public class TowerStateUIData : StateUIBaseData
{
    private DB.WonderTowerData _tower;

    public override StateUIBaseData.DataType Type
    {
        get
        {
            return StateUIBaseData.DataType.Tower;
        }
    }

    /// <summary>
    /// Casts Data once and caches the result. If Data is not a WonderTowerData, the result stays
    /// null and the cast repeats on each access. Every member below except Title requires a
    /// WonderTowerData.
    /// </summary>
    private DB.WonderTowerData Tower
    {
        get
        {
            if (_tower == null)
            {
                _tower = Data as DB.WonderTowerData;
            }
            return _tower;
        }
    }

    public override string Title
    {
        get
        {
            // Reads through Tower, so the cache is filled on first access if needed.
            if (Tower != null)
            {
                return Tower.Name;
            }
            return string.Empty;
        }
    }

    public override long WorldId
    {
        get
        {
            return Tower.WORLD_ID;
        }
    }

    protected override long OccupyUserId
    {
        get
        {
            return Tower.OWNER_UID;
        }
    }

    protected override long OccupyAllianceId
    {
        get
        {
            return Tower.OWNER_ALLIANCE_ID;
        }
    }

    public override int RemainTime
    {
        get
        {
            // Returns the seconds until the tower's state changes, floored at 0. With
            // StateChangeTime 1000, a server time of 940 gives 60 and a server time of 1100 gives
            // 0.
            int time = (int)Tower.StateChangeTime - NetServerTime.inst.ServerTimestamp;
            if (time < 0)
            {
                time = 0;
            }
            return time;
        }
    }
}
