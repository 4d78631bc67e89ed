using System.Collections;
using DB;

/// <summary>
/// What a tile remembers of the player's last scout of it: the report and until when it counts.
/// </summary>
public class ScoutCacheData
{
    public static class Params
    {
        public const string REPORT_ID = "report_id";
        public const string EXPIRE_TIME = "expire_time";
    }

    public long reportId;

    public long expireTime;

    /// <summary>
    /// A report exists and has not run out (no expiry time means it does not run out).
    /// </summary>
    public bool HasAvailableScoutReport
    {
        get { return reportId != 0 && (expireTime == 0 || expireTime > NetServerTime.inst.ServerTimestamp); }
    }

    public void Decode(Hashtable data)
    {
        if (data == null)
            return;
        DatabaseTools.UpdateData(data, Params.REPORT_ID, ref reportId);
        DatabaseTools.UpdateData(data, Params.EXPIRE_TIME, ref expireTime);
    }
}
