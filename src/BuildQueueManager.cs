/*
 * A lazily created singleton that connects JobManager job events to the two HUD build-queue slots.
 * Init needs UIManager's publicHUD to exist already. It caches the job that grants the extra
 * queue, resets the UI and subscribes to job creation and removal. It then fills slots for
 * existing construction and deconstruction jobs, and OnJobCreate routes any jobs created later.
 * The capacity checks combine CityManager's building counts with how long the extra-queue job has
 * left.
 */
using System.Collections;
using System.Collections.Generic;
using UI;

public class BuildQueueManager
{
    private static BuildQueueManager instance;
    /// <summary>
    /// Each queue holds one building at a time.
    /// </summary>
    private const int MAX_NORMAL_FLUX_QUEUE = 1;
    private const int MAX_ADDITION_FLUX_QUEUE = 1;

    private BuildQueueUI buildQueueUI;
    private JobHandle additonQueueHandle;
    /// <summary>
    /// Event class of the job that grants the extra queue; OnJobCreate compares new jobs against
    /// it.
    /// </summary>
    private JobEvent jobEvent = JobEvent.JOB_ONE_MORE_BUILD_QUEUE;
    
    public static BuildQueueManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new BuildQueueManager();
            }
            return instance;
        }
    }

    public void Init()
    {
        additonQueueHandle = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_ONE_MORE_BUILD_QUEUE);

        buildQueueUI = UIManager.inst.publicHUD.buildQueueUI;
        buildQueueUI.Init();
        JobManager.Instance.OnJobCreated += OnJobCreate;
        JobManager.Instance.OnJobRemove += OnJobRemove;
        var constructionJobs = JobManager.Instance.GetJobDictByClass(JobEvent.JOB_BUILDING_CONSTRUCTION);
        var deconstructionJobs = JobManager.Instance.GetJobDictByClass(JobEvent.JOB_BUILDING_DECONSTRUCTION);
        if (constructionJobs != null)
        {
            foreach (KeyValuePair<long, JobHandle> de in constructionJobs)
            {
                StartJob(de.Value);
            }
        }

        if (deconstructionJobs != null)
        {
            foreach (KeyValuePair<long, JobHandle> de in deconstructionJobs)
            {
                StartJob(de.Value);
            }
        }
        
    }

    public void Dispose()
    {
        JobManager.Instance.OnJobCreated -= OnJobCreate;
        JobManager.Instance.OnJobRemove -= OnJobRemove;                   
    }

    /// <summary>
    /// current max queue
    /// </summary>
    public int PossibleMaxQueue
    {
        get
        {
            // Always 2, whether or not the extra queue is currently active.
            return MAX_NORMAL_FLUX_QUEUE + MAX_ADDITION_FLUX_QUEUE;
        }
    }
    
    /// <summary>
    /// is build queue full (normal queue and addition queue full)
    /// </summary>
    /// <param name="buildTime"></param>
    /// <returns></returns>
    public bool IsBuildQueueFull(double buildTime)
    {
        // Reports full only when both the normal queue and the extra queue are full.
        return IsNormalQueueFull() && IsAdditionQueueFull(buildTime);
    }

    /// <summary>
    /// normal queue user can have
    /// </summary>
    /// <returns></returns>
    public bool IsNormalQueueFull()
    {
        int normalFluxCount = CityManager.inst.GetBuildingsInNormalFlux();
        return normalFluxCount >= MAX_NORMAL_FLUX_QUEUE;
    }

    /// <summary>
    /// addition queue game give user
    /// </summary>
    /// <param name="buildTime"></param>
    /// <returns></returns>
    public bool IsAdditionQueueFull(double buildTime)
    {
        int additionFluxCount = CityManager.inst.GetBuildingsInAdditionlFlux();
        // Counts as full when there is no extra-queue job, when one building already uses it, or
        // when the job ends before the build would; for example, 3600 seconds left and a buildTime
        // of 7200 means full.
        return additonQueueHandle == null || additionFluxCount >= MAX_ADDITION_FLUX_QUEUE || (additonQueueHandle != null && additonQueueHandle.LeftTime() < buildTime);
    }
    
    public int AllowedBuildQueue(double buildTime = 0)
    {
        int count = MAX_NORMAL_FLUX_QUEUE;
        // Adds the extra slot only when the extra-queue job strictly outlasts buildTime; for
        // example, 3600 seconds left and a buildTime of 3600 gives 1.
        int additionCount = additonQueueHandle != null && additonQueueHandle.LeftTime() > buildTime ? MAX_ADDITION_FLUX_QUEUE : 0;
        return count + additionCount;
    }
    
    public bool HasAdditionQueue()
    {
        // Unlike the capacity checks, this also excludes an extra-queue job that has finished.
        return additonQueueHandle != null && !additonQueueHandle.IsFinished();
    }

    public void GuideJob()
    {

    }
    
    public void FinishJob()
    {
        
    }
    
    public void FocusJob()
    {
        
    }

    public void GetMoreQueueTime(BuildQueuePopup.Parameter param = null)
    {
        UIManager.inst.OpenPopup("BuildQueue/BuilderRecruitPopup", param);
    }

    public int GetRemainQueueTime()
    {
        // Returns 0 when there is no extra-queue job.
        return additonQueueHandle != null ? additonQueueHandle.LeftTime() : 0;
    }

    #region jobhandle
        private void OnJobCreate(long jobId)
        {
            JobHandle jobHandle = JobManager.Instance.GetJob(jobId);
            // Construction and deconstruction jobs fill a slot. A job granting the extra queue
            // replaces the cached handle.
            if (jobHandle.GetJobEvent() == JobEvent.JOB_BUILDING_CONSTRUCTION || jobHandle.GetJobEvent() == JobEvent.JOB_BUILDING_DECONSTRUCTION)
            {
                StartJob(jobHandle);
            }
            else if (jobHandle.GetJobEvent() == jobEvent)
            {
                additonQueueHandle = jobHandle;
            }
        }

        private void StartJob(JobHandle handle)
        {
            Hashtable ht = handle.Data as Hashtable;
            if (ht != null)
            {
                // Data must carry a "queue" entry. "free" goes to the normal slot, and any other
                // value goes to the extra slot.
                if (ht["queue"].ToString() == "free")
                {
                    buildQueueUI.StartNormalJob(handle);
                }
                else
                {
                    buildQueueUI.StartAdditionJob(handle);
                }
            }
        }

        private void OnJobRemove(long jobId)
        {
            
        }
    #endregion
}
