using System.Collections;

namespace DB
{
    /// <summary>
    /// The key of an alliance member's job (a help request or a trade): alliance, member and the
    /// member's job id. A value type, so a copy kept as a dictionary key does not change with the
    /// instance it came from.
    /// </summary>
    public struct AllianceJobID
    {
        public static class Params
        {
            public const string ALLIANCE_ID = "alliance_id";
            public const string UID = "uid";
            public const string JOB_ID = "job_id";
        }

        public long allianceId;

        public long uid;

        public long jobId;

        public void Set(long allianceId, long uid, long jobId)
        {
            this.allianceId = allianceId;
            this.uid = uid;
            this.jobId = jobId;
        }

        /// <summary>
        /// Reads the three ids of a row; true when any of them changed.
        /// </summary>
        public bool Decode(object orgData)
        {
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
            ret |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
            ret |= DatabaseTools.UpdateData(data, Params.JOB_ID, ref jobId);
            return ret;
        }

        public override string ToString()
        {
            return string.Format("alliance_id:{0} uid:{1} job_id:{2}", allianceId, uid, jobId);
        }
    }
}
