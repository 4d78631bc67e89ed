using System.Collections;

namespace DB
{
    /// <summary>
    /// The boss the player's alliance summoned at its portal: which boss (a row of
    /// ConfigManager.DB_AllianceBoss), when it was summoned and the troops it has left of those it
    /// started with.
    /// </summary>
    public class AllianceBossData : BaseData
    {
        public static class Params
        {
            public const string KEY = "alliance_boss";
            public const string ALLIANCE_ID = "alliance_id";
            public const string BOSS_ID = "boss_id";
            public const string CTIME = "ctime";
            public const string TROOPS_COUNT = "troops_count";
            public const string START_TROOPS_COUNT = "start_troops_count";
        }

        public long AllianceId;

        public long BossId;

        public long CTime;

        public long troopsCount;

        public long startTroopsCount;

        public bool Decode(Hashtable data, long updateTime)
        {
            if (!CheckAndResetUpdateTime(updateTime) || data == null)
                return false;
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref AllianceId);
            ret |= DatabaseTools.UpdateData(data, Params.BOSS_ID, ref BossId);
            ret |= DatabaseTools.UpdateData(data, Params.CTIME, ref CTime);
            ret |= DatabaseTools.UpdateData(data, Params.TROOPS_COUNT, ref troopsCount);
            ret |= DatabaseTools.UpdateData(data, Params.START_TROOPS_COUNT, ref startTroopsCount);
            return ret;
        }
    }
}
