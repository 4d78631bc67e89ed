/// <summary>
/// Singleton controller behind the alliance tech speed-up popup, turning alliance fund into
/// research time. The unit fund cost and unit time are read from game config once, when the static
/// instance is created. Init binds a popup and research id and subscribes to the per-second tick
/// and to alliance data changes; Release undoes both. Each tick closes the popup if the research
/// job is gone; otherwise it updates the slider and caps the bar at the recommended count, and
/// after an alliance data change it resets the bar. SelectedCount comes from the popup's bar and
/// drives FundSelected, SpeedUpTime and the speed-up request.
/// </summary>
public class AllianceTechSpeedUpLogic
{
    private AllianceTechSpeedUpLogic() 
    {
        InitDatas();
    }

    /// <summary>
    /// Created at type initialization, so the config must already be loaded when the type is first
    /// used.
    /// </summary>
    public static AllianceTechSpeedUpLogic _Instance = new AllianceTechSpeedUpLogic();
    public static AllianceTechSpeedUpLogic Instance { get { return _Instance; } }

    private AllianceTechSpeedUpPopup mPopup;

    private long mFundTotal;
    /// <summary>
    /// Example: a unit cost of 50 with 3 selected costs 150.
    /// </summary>
    public long FundSelected { get { return mFundUnit * mSelectedCount; } }
    public long FundTotal
    {
        get
        {
            if (PlayerData.inst.allianceData != null)
            {
                mFundTotal = PlayerData.inst.allianceData.allianceFund;
            }
            else
            {
                mFundTotal = 0;
            }
            return mFundTotal;
        }
    }
    private int mSelectedCount;
    public int SelectedCount
    {
        get
        {
            return mSelectedCount;
        }
        set
        {
            // The setter redraws through mPopup, so it may only be set between Init and Release.
            mSelectedCount = value;
            mPopup.UpdateViews();
        }
    }

    public long FundUnit { get { return mFundUnit; } }
    public int SpeedUpUnitTime { get { return mSpeedUpUnitTime; } }

    private int mResearchId;

    private long mFundUnit;
    private int mSpeedUpUnitTime;


    public void Init(AllianceTechSpeedUpPopup popup, int researchId)
    {
        mPopup = popup;
        mResearchId = researchId;
        RegisterEvents();
    }

    public void Release()
    {
        UnRegisterEvents();
        mPopup = null;
    }

    private void RegisterEvents()
    {
        Oscillator.Instance.secondEvent += OnSecondTrigger;
        DB.DBManager.inst.DB_Alliance.onDataChanged += OnAllianceDataChanged;
    }

    private void UnRegisterEvents()
    {
        Oscillator.Instance.secondEvent -= OnSecondTrigger;
        DB.DBManager.inst.DB_Alliance.onDataChanged -= OnAllianceDataChanged;
    }

    public int SpeedUpTime
    {
        get
        {
            return mSelectedCount * mSpeedUpUnitTime;
        }
    }

    private void InitDatas()
    {
        GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("alliance_research_duration_speedup_credit_cost");
        if (gameConfigInfo != null)
        {
            mFundUnit = gameConfigInfo.ValueInt;
        }

        gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("alliance_research_duration_speedup_time");
        if (gameConfigInfo != null)
        {
            // The config value is multiplied by 60, so it is read as minutes and stored as
            // seconds.
            mSpeedUpUnitTime = gameConfigInfo.ValueInt * 60;
        }

    }

    public int MaxCanUseCount
    {
        get
        {
            // Whole units the fund can pay for; for example, 1000 fund at 300 per unit allows 3.
            // Max(0) covers a negative fund.
            int count = (int)(FundTotal / mFundUnit);
            return UnityEngine.Mathf.Max(0, count);
        }
    }

    public int RecommendCount
    {
        get
        {
            if (JobId == 0)
            {
                return 0;
            }

            // GetJob may return null if the job is gone; nothing is left to speed up then.
            JobHandle job = JobManager.Instance.GetJob(JobId);
            if (job == null)
            {
                return 0;
            }
            // Units needed to finish, capped by what can be afforded. Example: 500 s left at 300 s
            // per unit needs ceil(1.67) = 2, then limited by MaxCanUseCount.
            int needCount = UnityEngine.Mathf.CeilToInt((float)job.LeftTime() / (float)SpeedUpUnitTime);
            needCount = UnityEngine.Mathf.Max(0, needCount);
            return UnityEngine.Mathf.Min(needCount, MaxCanUseCount);
        }
    }

    public void OnSecondTrigger(int serverTime)
    {
        if (mPopup == null)
        {
            return;
        }
        if (JobId == 0 || JobManager.Instance.GetJob(JobId) == null)
        {
            mPopup.ClosePopup();
            return;
        }
        mPopup.UpdateResearchSlider();
        int selectCount = SelectedCount;
        // Keeps the player's pick but never above the current recommendation, which falls as the
        // job runs down.
        selectCount = UnityEngine.Mathf.Min(selectCount, RecommendCount);
        mPopup.FixProgressBar(selectCount);

        if (mNeedReset)
        {
            mNeedReset = false;
            mPopup.ResetProgressBar();
        }
    }

    public void OnAllianceDataChanged(long allianceId)
    {
        if (mPopup == null)
        {
            return;
        }
        mPopup.UpdateViews();
        // The bar reset is deferred to the next tick through mNeedReset.
        mNeedReset = true;
    }

    public long JobId
    {
        get
        {
            long jobId = 0;
            // Read fresh from the DB on every access, so it becomes 0 once the research entry has
            // no job.
            DB.AllianceTechData allianceTechData = DB.DBManager.inst.DB_AllianceTech.Get(mResearchId);
            if (allianceTechData != null)
            {
                jobId = allianceTechData.jobId;
            }
            return jobId;
        }
    }

    public void ReqeustSpeedup()
    {
        MessageHub.inst.GetPortByAction("AllianceTech:speedUp").SendRequest(Utils.Hash(
            "uid", PlayerData.inst.uid,
            "research_id", mResearchId,
            "amount", SelectedCount),
            (bool ret, object args) =>
            {
                if (ret)
                {
                    if (mPopup == null)
                    {
                        return;
                    }

                    // After a successful speed-up, the popup closes when no more units are needed
                    // or affordable. Otherwise the bar resets to the new recommendation.
                    if (RecommendCount == 0)
                    {
                        mPopup.ClosePopup();
                        return;
                    }
                    mPopup.ResetProgressBar();
                }
            }, true);
    }

    private bool mNeedReset = false;
}
