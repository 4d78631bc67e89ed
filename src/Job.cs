/*
 * Holds the timing state of one timed job: an event kind, start and end timestamps, an id, an
 * optional server job id and a loosely typed payload. Remaining time is measured against the
 * shared server clock on every call rather than against a stored current time, so a job finishes
 * without needing a tick. Instances come from a pool and are reused. Reset fills fields on a
 * recycled instance, and Dispose clears the times, server id, payload and callback before the job
 * goes back to the pool.
 */
using System;
using System.Collections;

public class Job
{
    /// <summary>
    /// Run once when the job is seen finished; JobManager.OnSecond invokes it on the first tick
    /// after the end time and then sets it to null.
    /// </summary>
    public Action OnFinished = null;

    /// <summary>
    /// When this holds a Hashtable, IsHelped, MarchID and RallyID read their values from it by key;
    /// any other type makes them return their defaults.
    /// </summary>
    public object Data;

    // The flag indicate this job is issued by a Client
    // Then we will cospond this fake job to the server

    // The flag indicate if this job is fired for a user
    //  normally used by the Client to filter the received server event notification which does not belong to the user
    public bool ByClient;
    public long uid;

    private JobEvent m_Event;
    private int m_StartTime;
    private int m_EndTime;
    private int m_CurrentTime;
    private long m_Id;
    private long m_ServerJobId;

    public long ServerJobID
    {
        get { return this.m_ServerJobId; }
        set { this.m_ServerJobId = value; }
    }

    public bool IsTrueJob
    {
        get { return !this.ByClient; }
    }

    public bool IsFakeJob
    {
        // This is a client job still waiting for its server id: ByClient is set and ServerJobID is
        // still 0. IsRealJob below is the same job once a nonzero server id has arrived.
        get { return this.ByClient && this.m_ServerJobId == 0; }
    }

    public bool IsRealJob
    {
        get { return this.ByClient && this.m_ServerJobId != 0; }
    }

    public override string ToString()
    {
        return string.Format("[Job ID={0}] Event={1}, TimeLeft={2}", m_Id, m_Event.ToString(), LeftTime());
    }

    public void Reset(JobEvent evt, int startTime, int endTime, Action callback, long id)
    {
        m_Event = evt;
        m_StartTime = startTime;
        m_EndTime = endTime;
        OnFinished = callback;
        m_Id = id;
    }

    /// <summary>
    /// Only positive values replace the stored ones, so a server update that lacks a time keeps the
    /// old one; for example, Reset(0, 500) keeps the start and moves the end to 500.
    /// </summary>
    public void Reset(int startTime, int endTime)
    {
        m_StartTime = startTime > 0 ? startTime : m_StartTime;
        m_EndTime = endTime > 0 ? endTime : m_EndTime;
    }

    public void Reset(JobEvent evt, int startTime, int endTime)
    {
        m_Event = evt;
        m_StartTime = startTime;
        m_EndTime = endTime;
    }

    public void Update(int timestamp)
    {
        m_CurrentTime = timestamp;
    }

    public long GetId()
    {
        return m_Id;
    }

    public bool IsFinished()
    {
        return LeftTime() <= 0;
    }

    public void Dispose()
    {
        this.m_StartTime = 0;
        this.m_EndTime = 0;
        this.m_ServerJobId = 0;
        this.Data = null;
        this.OnFinished = null;
    }

    public JobEvent GetJobEvent()
    {
        return m_Event;
    }

    /// <summary>
    /// Pulls the end time earlier by dt while the job is unfinished. With end 1060, server time
    /// 1000 and dt 100, the end becomes 960 and the left time -40, so the job now counts as
    /// finished. Once the job has finished, it returns false and changes nothing.
    /// </summary>
    public bool Speedup(int dt)
    {
        if (!IsFinished())
        {
            m_EndTime -= dt;

            return true;
        }

        return false;
    }

    public int StartTime()
    {
        return m_StartTime;
    }

    public int EndTime()
    {
        return m_EndTime;
    }

    public int Duration()
    {
        return m_EndTime - m_StartTime;
    }

    /// <summary>
    /// Counts the units left until the end time on the server clock. With end 1060 and server time
    /// 1000 this gives 60, and IsFinished turns true once the result reaches 0 or less.
    /// </summary>
    public int LeftTime()
    {
        return m_EndTime - NetServerTime.inst.ServerTimestamp;
    }

    public double LeftTimeInMillisecond()
    {
        return m_EndTime - NetServerTime.inst.UpdateTime;
    }

    public bool IsHelped()
    {
        bool isHelped = false;
        Hashtable hash = Data as Hashtable;

        if (hash != null)
        {
            if (hash.Contains("helped"))
            {
                // bool.TryParse accepts only "true" or "false" in any letter case; any other text
                // leaves the result false.
                bool.TryParse(hash["helped"].ToString(), out isHelped);
            }
        }

        return isHelped;
    }

    public long MarchID
    {
        get
        {
            Hashtable hash = Data as Hashtable;
            long id = 0;
            if (hash != null)
            {
                if (hash.Contains("march_id"))
                {
                    long.TryParse(hash["march_id"].ToString(), out id);
                }
            }
            return id;
        }
    }

    public long RallyID
    {
        get
        {
            Hashtable hash = Data as Hashtable;
            // Defaults to -1 when there is no table or no key. long.TryParse writes 0 on a failed
            // parse, so a present but non-numeric value yields 0, not -1.
            long id = -1;
            if (hash != null)
            {
                if (hash.Contains("rally_id"))
                {
                    long.TryParse(hash["rally_id"].ToString(), out id);
                }
            }
            return id;
        }
    }
}
