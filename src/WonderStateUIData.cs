/// <summary>
/// Adapts a wonder to the StateUIBaseData view. It reports the Avalon type and a fixed localized
/// title, and reads the world, occupying user and alliance from the DB.WonderData held in Data.
/// </summary>
public class WonderStateUIData : StateUIBaseData
{
    private DB.WonderData _wonder;

    public override StateUIBaseData.DataType Type
    {
        get
        {
            return StateUIBaseData.DataType.Avalon;
        }
    }

    /// <summary>
    /// Caches the cast of Data. WorldId and the occupy members require Data to be a WonderData.
    /// </summary>
    private DB.WonderData Wonder
    {
        get
        {
            if (_wonder == null)
            {
                _wonder = Data as DB.WonderData;
            }
            return _wonder;
        }
    }

    public override string Title
    {
        get
        {
            return I2.Loc.ScriptLocalization.Get("throne_wonder_name");
        }
    }

    public override long WorldId
    {
        get
        {
            return Wonder.WORLD_ID;
        }
    }

    protected override long OccupyUserId
    {
        get
        {
            // While the wonder is protected, the king is reported as the occupier; in any other
            // state, the current owner is. OccupyAllianceId follows the same rule.
            if (Wonder.State == "protected")
            {
                return Wonder.KING_UID;
            }
            return Wonder.OWNER_UID;
        }
    }

    protected override long OccupyAllianceId
    {
        get
        {
            if (Wonder.State == "protected")
            {
                return Wonder.KING_ALLIANCE_ID;
            }
            return Wonder.OWNER_ALLIANCE_ID;
        }
    }
}
