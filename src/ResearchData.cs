using System.Collections;
using DB;

/// <summary>
/// A research level the player has started or finished (rows of "user_research":
/// {"uid", "research_id", "job_id"}): job_id is the research job while it runs, 0 once done.
/// </summary>
public class ResearchData : BaseData
{
    public struct Params
    {
        public const string KEY = "user_research";
        public const string UID = "uid";
        public const string RESEARCH_ID = "research_id";
        public const string JOB_ID = "job_id";
    }

    public long uid;
    public long researchId;
    public long jobId;

    public bool Decode(Hashtable data, long updateTime)
    {
        if (data == null || !CheckAndResetUpdateTime(updateTime))
            return false;
        bool changed = false;
        changed |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
        changed |= DatabaseTools.UpdateData(data, Params.RESEARCH_ID, ref researchId);
        changed |= DatabaseTools.UpdateData(data, Params.JOB_ID, ref jobId);
        return changed;
    }
}
