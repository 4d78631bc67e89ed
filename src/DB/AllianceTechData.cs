using System.Collections;

namespace DB
{
    /// <summary>
    /// The state of one of the alliance's researches: the research row it is at (researchId, a
    /// config row of ConfigManager.DB_AllianceTech), the donations towards it and its research
    /// job while one runs.
    /// </summary>
    public class AllianceTechData : BaseData
    {
        public static class Params
        {
            public const string KEY = "alliance_tech";
            public const string RESEARCH_ID = "research_id";
            public const string DONATION = "donation";
            public const string JOB_ID = "job_id";
        }

        public int researchId;

        public int donation;

        public long jobId;

        public AllianceTechInfo info
        {
            get { return ConfigManager.inst.DB_AllianceTech.GetItem(researchId); }
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (!CheckAndResetUpdateTime(updateTime) || data == null)
                return false;
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.RESEARCH_ID, ref researchId);
            ret |= DatabaseTools.UpdateData(data, Params.DONATION, ref donation);
            ret |= DatabaseTools.UpdateData(data, Params.JOB_ID, ref jobId);
            return ret;
        }
    }
}
