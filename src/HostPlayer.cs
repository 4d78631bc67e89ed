/// <summary>
/// The player's account as the game sees it: the uid of the login token, the gold held, the VIP
/// state and the daily login bonus.
/// </summary>
public class HostPlayer
{
    public long uid;
    public long LoginBonus;
    public long NextLoginBonus;
    public int ConsecutiveLoginDays;

    public void SetUid(long uid)
    {
        this.uid = uid;
    }

    private DB.UserData User
    {
        get { return DB.DBManager.inst != null ? DB.DBManager.inst.DB_User.Get(uid) : null; }
    }

    /// <summary>
    /// The gold the player holds.
    /// </summary>
    public long Currency
    {
        get
        {
            DB.UserData user = User;
            return user != null ? user.currency.gold : 0;
        }
    }

    public long VIPPoints
    {
        get
        {
            DB.UserData user = User;
            return user != null ? user.vipPoint : 0;
        }
    }

    public VIP_Level_Info VIPLevelInfo
    {
        get { return ConfigManager.inst.DB_VIP_Level.VIPInfoForPoints((int)VIPPoints); }
    }

    public int VIPLevel
    {
        get
        {
            VIP_Level_Info info = VIPLevelInfo;
            return info != null ? info.Level : 0;
        }
    }

    /// <summary>
    /// The player's running VIP activation job, as the jobs table holds it (0 when none).
    /// </summary>
    public long VipJobId
    {
        get
        {
            JobHandle job = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_VIP);
            return job != null ? job.GetJobID() : 0;
        }
    }

    /// <summary>
    /// True while the VIP activation job runs.
    /// </summary>
    public bool VIPActive
    {
        get
        {
            if (VipJobId == 0)
                return false;
            JobHandle job = JobManager.Instance.GetJob(VipJobId);
            return job != null && job.EndTime() > NetServerTime.inst.ServerTimestamp;
        }
    }
}
