/*
 * Keeps the set of active timed jobs, created either locally for the player or from server job
 * lists, and indexes each job's handle both by id and by event kind. The lazily built singleton
 * subscribes to a per-second oscillator event; on each tick it updates unfinished jobs and fires a
 * finished job's callback once. Server updates match each entry to an existing job by client id,
 * by a server id already mapped to a client job, or by the id itself, and create a job when
 * nothing matches. Removal notifies listeners, detaches the handle and returns the Job to a pool.
 * A history of every id created lets removal ignore jobs that are already gone.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class JobManager
{
    public const long InvalidID = 0;
    public const long FakeJobId = -1;

    private static JobManager m_Instance;

    // The is the archived cache by classification
    private Dictionary<JobEvent, Dictionary<long, JobHandle>> m_JobDictByClass = new Dictionary<JobEvent, Dictionary<long, JobHandle>>();

    // The in main cache by JobID
    private Dictionary<long, JobHandle> m_JobDictByID = new Dictionary<long, JobHandle>(32);
    /// <summary>
    /// Reused scratch list that OnSecond fills with a snapshot of the handles each tick.
    /// </summary>
    private BetterList<JobHandle> m_JobLoop = new BetterList<JobHandle>();


    private ObjectPool<Job> m_JobPool = new ObjectPool<Job>();
    /// <summary>
    /// Every job id ever created, pruned only by Dispose. RemoveServerJobData uses it to stay
    /// silent about jobs that were already removed.
    /// </summary>
    private Dictionary<long, long> m_JobHistoryDict = new Dictionary<long, long>();

    private JobManager()
    {
    }

    public event Action<long> OnJobCreated;
    public event Action<long> OnJobRemove;
    /// <summary> deal with jobs error received from server, the error can only be check when bad things happen.
    /// Only the the error that can influence player play should be recorded</summary>
    public event Action<long, JobError> OnJobError;

    public static JobManager Instance
    {
        get
        {
            // The first access creates the instance and subscribes OnSecond exactly once, so ticks
            // start only after something reads Instance.
            if (m_Instance == null)
            {
                m_Instance = new JobManager();
                Oscillator.Instance.secondEvent += m_Instance.OnSecond;
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Copies the handles into m_JobLoop before iterating, because finish callbacks may create or
    /// remove jobs, and changing the dictionary during its own enumeration would throw. A handle
    /// removed by an earlier callback in the same pass has a null job, so it reports finished with
    /// no callback and is skipped.
    /// </summary>
    private void OnSecond(int timestamp)
    {
        //move to local variable
        m_JobLoop.Clear();
        Dictionary<long, JobHandle>.Enumerator iter = m_JobDictByID.GetEnumerator();
        while (iter.MoveNext())
        {
            JobHandle handle = iter.Current.Value;
            m_JobLoop.Add(handle);
        }        

        int count = m_JobLoop.size;
        for (int i = 0; i < count; ++i)
        {
            JobHandle handle = m_JobLoop[i];
            if (!handle.IsFinished())
            {
                handle.Update(timestamp);
            }
            else if (handle.OnFinished != null)
            {
                handle.OnFinished();
                // The callback is cleared only after it returns. A callback that throws stays set,
                // ends this pass and is called again on the next second.
                handle.OnFinished = null;
            }
        }
    }

    public void UpdateServerJobData(object data, long updateTime)
    {
        // Only an ArrayList of Hashtables is processed; other data and non-table entries are
        // ignored. Fields that are missing or not numeric stay 0.
        ArrayList arrData = data as ArrayList;
        if (arrData != null)
        {
            int count = arrData.Count;
            for (int i = 0; i < count; ++i)
            {
                Hashtable jobData = arrData[i] as Hashtable;
                if (jobData != null)
                {
                    long uid = 0, serverJobID = 0, clientJobID = 0;
                    int startTime = 0, endTime = 0, jobType = 0;
                    if (jobData.ContainsKey("job_id"))
                    {
                        long.TryParse(jobData["job_id"].ToString(), out serverJobID);
                    }
                    if (jobData.ContainsKey("uid"))
                    {
                        long.TryParse(jobData["uid"].ToString(), out uid);
                    }
                    if (jobData.ContainsKey("c_job_id"))
                    {
                        long.TryParse(jobData["c_job_id"].ToString(), out clientJobID);
                    }
                    if (jobData.Contains("time_start"))
                    {
                        int.TryParse(jobData["time_start"].ToString(), out startTime);
                    }
                    if (jobData.Contains("time_end"))
                    {
                        int.TryParse(jobData["time_end"].ToString(), out endTime);
                    }
                    if (jobData.ContainsKey("event_type"))
                    {
                        int.TryParse(jobData["event_type"].ToString(), out jobType);
                    }
                    // Hashtable returns null for a missing key, so trace is null when the entry
                    // carries none.
                    object trace = jobData["trace"];

                    // User issues a job request, the Job does not receives the server job
                    // We will get the client job and set the server job
                    // The contained data only have job_id, c_job_id, event_type if it is dismissed
                    if (clientJobID != 0 || GetClientJobIDByServerJobID(serverJobID, out clientJobID))
                    {
                        JobHandle handle = GetJob(clientJobID);
                        if (handle != null)
                        {
                            handle.ServerJobID = serverJobID;
                            // Reset keeps the stored times when these are 0, so a dismissed entry
                            // without times changes only the server id.
                            handle.Reset(startTime, endTime);

                            //Here there might be data is null, using /debug/ command can trigger this 
                            if (trace != null)
                            {
                                handle.Data = trace;
                            }
                        }
                    }
                    else
                    {
                        JobHandle handle = GetJob(serverJobID);
                        if (handle != null)
                        {
                            handle.Reset(startTime, endTime);

                            //Here there might be data is null, using /debug/ command can trigger this 
                            if (trace != null)
                            {
                                handle.Data = trace;
                            }
                        }
                        else
                        {
                            // The new job is keyed by the server job id, so later entries for it
                            // take the branch above. It has no finish callback, and its event kind
                            // is cast from the parsed integer.
                            handle = InternalCreateJob((JobEvent)jobType, uid, serverJobID, startTime, endTime, trace, null);
                        }
                    }
                }
            }
        }
    }

    public void RemoveServerJobData(object data)
    {
        ArrayList arrData = data as ArrayList;
        if (arrData != null)
        {
            int count = arrData.Count;
            for (int i = 0; i < count; ++i)
            {
                Hashtable jobData = arrData[i] as Hashtable;
                if (jobData != null)
                {
                    long serverJobID = 0, clientJobID = 0;
                    long uid = 0;
                    // Values are read with as string, so a job_id that is not a string parses to 0
                    // and the entry is skipped.
                    long.TryParse(jobData["job_id"] as string, out serverJobID);
                    long.TryParse(jobData["uid"] as string, out uid);

                    if (serverJobID != 0)
                    {
                        // Usually the id should match with the server data uid
                        // There is a special case which the client and server job id is different
                        // Because we put o the flying request and the job data will be received async later
                        if (m_JobDictByID.ContainsKey(serverJobID))
                        {
                            RemoveJob(serverJobID);
                        }
                        else if (GetClientJobIDByServerJobID(serverJobID, out clientJobID))
                        {
                            RemoveJob(clientJobID);
                        }
                        else if (!m_JobHistoryDict.ContainsKey(serverJobID) && uid == PlayerData.inst.uid)
                        {
                            FireError(serverJobID, JobError.RemoveNonExistJob);
                        }
                    }
                }
            }
        }
    }

    private void FireError(long serverJobId, JobError error)
    {
        if (OnJobError != null)
        {
            OnJobError(serverJobId, error);
        }
    }

    /// <summary>
    /// Draws new ids until none collides with a live job, so InternalCreateJob's Add cannot throw
    /// on a duplicate. OnJobCreated handlers run inside InternalCreateJob, before ByClient is set
    /// here. The id, not the handle, is returned; GetJob turns it into the handle.
    /// </summary>
    public long CreateClientJob(JobEvent evt, int startTime, int endTime, object data, Action finish)
    {
        long id;
        // Generate the non-repeat id
        do
        {
            id = ClientIdCreater.CreateLongId(ClientIdCreater.IdType.EVENT);
        } while (m_JobDictByID.ContainsKey(id));
        JobHandle handle = InternalCreateJob(evt, PlayerData.inst.uid, id, startTime, endTime, data, finish);
        handle.weakPtr.ByClient = true;
        return id;
    }

    public long CreateClientJob(JobEvent evt, int duration, object data, Action finish)
    {
        // The job starts at the current server time; with server time 1000 and duration 30 it runs
        // from 1000 to 1030.
        int start = NetServerTime.inst.ServerTimestamp;
        return CreateClientJob(evt, start, start + duration, data, finish);
    }

    /// <summary>
    /// Dictionary.Add throws on an id that is already present, so callers must pass an unused id.
    /// The server path reaches here only after GetJob returned null for that id.
    /// </summary>
    private JobHandle InternalCreateJob(JobEvent evt, long userId, long jobId, int startTime, int endTime, object data, Action finish)
    {
        Job job = m_JobPool.Allocate();
        job.uid = userId;
        job.Reset(evt, startTime, endTime, finish, jobId);
        JobHandle handle = new JobHandle();
        handle.weakPtr = job;
        handle.Data = data;


        m_JobDictByID.Add(jobId, handle);
        AddToClassDict(jobId, handle);


        if (OnJobCreated != null)
        {
            OnJobCreated(jobId);
        }

        if (!m_JobHistoryDict.ContainsKey(jobId))
        {
            m_JobHistoryDict.Add(jobId, jobId);
        }

        return handle;
    }

    /// <summary>
    /// Creates the bucket on the first job of an event kind; an id already in the bucket is left
    /// untouched.
    /// </summary>
    private void AddToClassDict(long jobId, JobHandle jobHandle)
    {
        Dictionary<long, JobHandle> subDict = null;
        m_JobDictByClass.TryGetValue(jobHandle.GetJobEvent(), out subDict);
        if (subDict == null)
        {
            subDict = new Dictionary<long, JobHandle>();
            m_JobDictByClass.Add(jobHandle.GetJobEvent(), subDict);
        }
        if (!subDict.ContainsKey(jobId))
        {
            subDict.Add(jobId, jobHandle);
        }
    }

    private void RemoveFromClassDict(JobEvent jobEvent, long jobId)
    {
        Dictionary<long, JobHandle> subDict = null;
        if (m_JobDictByClass.TryGetValue(jobEvent, out subDict))
        {
            subDict.Remove(jobId);
        }
    }

    /// <summary>
    /// Linear scan over all live jobs that returns the first one whose server id matches, in
    /// dictionary order. It runs for every incoming entry that lacks a c_job_id.
    /// </summary>
    private bool GetClientJobIDByServerJobID(long serverJobId, out long clientJobId)
    {
        foreach (KeyValuePair<long, JobHandle> iter in m_JobDictByID)
        {
            if (iter.Value.ServerJobID == serverJobId)
            {
                clientJobId = iter.Key;
                return true;
            }
        }

        clientJobId = 0;
        return false;
    }

    /// <summary>
    /// Unknown ids are ignored. Listeners are notified while the job is still intact. The class
    /// lookup after Dispose still works because Dispose leaves the event kind unchanged. weakPtr is
    /// cleared last, so every other holder of this handle sees it go empty.
    /// </summary>
    public void RemoveJob(long jobId)
    {
        if (m_JobDictByID.ContainsKey(jobId))
        {
            if (OnJobRemove != null)
            {
                OnJobRemove(jobId);
            }

            JobHandle handle = m_JobDictByID[jobId];
            handle.weakPtr.Dispose();
            m_JobDictByID.Remove(jobId);
            RemoveFromClassDict(handle.GetJobEvent(), jobId);
            m_JobPool.Release(handle.weakPtr);
            handle.weakPtr = null;
        }
    }

    /// <summary>
    /// Clears all indexes, the pool, the history and the creation and removal events. Handles given
    /// out earlier keep their job references.
    /// </summary>
    public void Dispose()
    {
        OnJobCreated = null;
        OnJobRemove = null;
        m_JobDictByClass.Clear();
        m_JobDictByID.Clear();
        m_JobPool.Clear();
        m_JobLoop.Clear();
        m_JobHistoryDict.Clear();
    }

    public JobHandle GetJob(long jobId)
    {
        JobHandle handle = null;
        m_JobDictByID.TryGetValue(jobId, out handle);
        return handle;
    }

    /// <summary>
    /// True when any job not created by the client has reached its end time.
    /// </summary>
    public bool HasServerFinishedJob
    {
        get
        {
            Dictionary<long, JobHandle>.Enumerator iter = m_JobDictByID.GetEnumerator();
            while (iter.MoveNext())
            {
                if (!iter.Current.Value.IsClientJob)
                {
                    if (iter.Current.Value.IsFinished())
                    {                       
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Returns null when the event kind has no bucket or the id is not in it.
    /// </summary>
    public JobHandle GetJob(JobEvent jobEvent, long jobId)
    {
        Dictionary<long, JobHandle> subDict = GetJobDictByClass(jobEvent);
        if (subDict != null)
        {
            JobHandle jobHandle = null;
            subDict.TryGetValue(jobId, out jobHandle);
            return jobHandle;
        }

        return null;
    }

    public JobHandle GetUnfinishedJob(long jobId)
    {
        JobHandle handle = GetJob(jobId);
        if (handle != null && !handle.IsFinished())
        {
            return handle;
        }

        return null;
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so changes made through it bypass the event index.
    /// </summary>
    public Dictionary<long, JobHandle> GetJobDict()
    {
        return m_JobDictByID;
    }

    public Dictionary<long, JobHandle> GetJobDictByClass(JobEvent jobEvent)
    {
        Dictionary<long, JobHandle> subDict = null;
        m_JobDictByClass.TryGetValue(jobEvent, out subDict);

        return subDict;
    }

    /// <summary>
    /// Returns the first unfinished job owned by the current player in the bucket. Dictionary order
    /// is not specified, so with several matches which one comes back is not fixed.
    /// </summary>
    public JobHandle GetSingleJobByClass(JobEvent jobEvent)
    {
        Dictionary<long, JobHandle> subDict = GetJobDictByClass(jobEvent);
        if (subDict != null)
        {
            foreach (JobHandle job in subDict.Values)
            {
                // current player's unfinished job
                if (!job.IsFinished() && PlayerData.inst.uid == job.weakPtr.uid)
                {
                    return job;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first handle in the bucket regardless of owner or finished state, or null when
    /// the bucket is missing or empty.
    /// </summary>
    public JobHandle GetAllUsersSingleJobByClass(JobEvent jobEvent)
    {
        Dictionary<long, JobHandle> subDict = GetJobDictByClass(jobEvent);
        if (subDict != null)
        {
            foreach (JobHandle job in subDict.Values)
            {
                // any player's job
                return job;
            }
        }

        return null;
    }
}
