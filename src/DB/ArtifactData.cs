using System.Collections;

namespace DB
{
    /// <summary>
    /// An artifact of a kingdom as its holder has it (rows {"world_id", "artifact_id", "uid",
    /// "protected_end_time", "cd_end_time"}): which kingdom and artifact, who holds it, until when
    /// it is protected from being taken after it came to its holder, and until when its active
    /// effect cools down after a use (server seconds).
    /// </summary>
    public class ArtifactData : BaseData
    {
        public static class Params
        {
            public const string KEY = "artifact";
            public const string WORLD_ID = "world_id";
            public const string ARTIFACT_ID = "artifact_id";
            public const string UID = "uid";
            public const string PROTECTED_END_TIME = "protected_end_time";
            public const string CD_END_TIME = "cd_end_time";
        }

        public int WorldId;
        public int ArtifactId;
        public long uid;
        public long ProtectedEndTime;
        public long CooldownEndTime;

        /// <summary>
        /// Seconds of protection left; 0 or less once it is over (the artifact dialog hides its
        /// timer on a negative time).
        /// </summary>
        public int ProtectedLeftTime
        {
            get { return LeftTime(ProtectedEndTime); }
        }

        /// <summary>
        /// Seconds of cooldown left; 0 or less when the effect can be used.
        /// </summary>
        public int CooldownLeftTime
        {
            get { return LeftTime(CooldownEndTime); }
        }

        public bool IsCooldown
        {
            get { return CooldownLeftTime > 0; }
        }

        private static int LeftTime(long endTime)
        {
            return (int)(endTime - NetServerTime.inst.ServerTimestamp);
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, Params.WORLD_ID, ref WorldId);
            changed |= DatabaseTools.UpdateData(data, Params.ARTIFACT_ID, ref ArtifactId);
            changed |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
            changed |= DatabaseTools.UpdateData(data, Params.PROTECTED_END_TIME, ref ProtectedEndTime);
            changed |= DatabaseTools.UpdateData(data, Params.CD_END_TIME, ref CooldownEndTime);
            return changed;
        }
    }
}
