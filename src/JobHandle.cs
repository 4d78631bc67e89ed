/*
 * Indirection over a pooled Job: every member forwards to the referenced job while it is set and
 * otherwise returns a fixed fallback. Code that keeps a handle after its job was removed therefore
 * gets neutral values instead of touching a recycled Job. JobManager creates one handle per job
 * and clears weakPtr when it removes the job, which is what makes stale handles go empty.
 * Fallbacks differ by member: IsFinished and IsHelped report true, RallyID reports -1, GetJobEvent
 * reports JOB_UNKNOWN, and the rest report 0, false or null.
 */
using System;

public class JobHandle
{
    /// <summary>
    /// The live job, or null after removal; JobManager.RemoveJob clears it right after the Job goes
    /// back to the pool.
    /// </summary>
    public Job weakPtr;

    public bool IsNull()
    {
        return weakPtr == null;
    }

    public Action OnFinished
    {
        get
        {
            if (!IsNull())
            {
                return weakPtr.OnFinished;
            }
            return null;
        }
        // On an empty handle the assignment is silently dropped; Data and ServerJobID setters
        // behave the same way.
        set
        {
            if (!IsNull())
            {
                weakPtr.OnFinished = value;
            }
        }
    }

    public override string ToString()
    {
        if (weakPtr == null)
        {
            return "<NULL>";
        }

        return weakPtr.ToString();
    }

    public object Data
    {
        get
        {
            if (!IsNull())
            {
                return weakPtr.Data;
            }
            return null;
        }
        set
        {
            if (!IsNull())
            {
                weakPtr.Data = value;
            }
        }
    }

    /// <summary>
    /// An empty handle counts as finished, so a tick loop that reaches a removed handle neither
    /// updates it nor fires a callback.
    /// </summary>
    public bool IsFinished()
    {
        if (!IsNull())
        {
            return weakPtr.IsFinished();
        }
        return true;
    }

    public JobEvent GetJobEvent()
    {
        if (!IsNull())
        {
            return weakPtr.GetJobEvent();
        }
        return JobEvent.JOB_UNKNOWN;
    }

    public void Reset(int startTime, int endTime)
    {
        if (!IsNull())
        {
            weakPtr.Reset(startTime, endTime);
        }
    }

    public void Reset(JobEvent evt, int startTime, int endTime)
    {
        if (!IsNull())
        {
            weakPtr.Reset(evt, startTime, endTime);
        }
    }

    public bool Speedup(int dt)
    {
        if (!IsNull())
        {
            return weakPtr.Speedup(dt);
        }
        return false;
    }

    public void Update(int timestamp)
    {
        if (!IsNull())
        {
            weakPtr.Update(timestamp);
        }
    }

    public int StartTime()
    {
        if (!IsNull())
        {
            return weakPtr.StartTime();
        }
        return 0;
    }

    public int EndTime()
    {
        if (!IsNull())
        {
            return weakPtr.EndTime();
        }
        return 0;
    }

    public int Duration()
    {
        if (!IsNull())
        {
            return weakPtr.Duration();
        }
        return 0;
    }

    public int LeftTime()
    {
        if (!IsNull())
        {
            return weakPtr.LeftTime();
        }
        return 0;
    }

    public double LeftTimeInMillisecond()
    {
        if (!IsNull())
        {
            return weakPtr.LeftTimeInMillisecond();
        }
        return 0;
    }

    public long GetJobID()
    {
        if (!IsNull())
        {
            return weakPtr.GetId();
        }
        return 0;
    }

    public long ServerJobID
    {
        get
        {
            if (!IsNull())
            {
                return weakPtr.ServerJobID;
            }
            return 0;
        }
        set
        {
            if (!IsNull())
            {
                weakPtr.ServerJobID = value;
            }
        }
    }

    /// <summary>
    /// Exposes the job's ByClient flag, of which IsTrueJob is the negation. Both report false on an
    /// empty handle, so an empty handle is neither a client job nor a true job.
    /// </summary>
    public bool IsClientJob
    {
        get
        {
            if (!IsNull())
            {
                return weakPtr.ByClient;
            }
            return false;
        }
    }

    public bool IsTrueJob
    {
        get
        {
            if (!IsNull())
            {
                return weakPtr.IsTrueJob;
            }
            return false;
        }
    }

    public bool IsFakeJob
    {
        get
        {
            if (!IsNull())
            {
                return weakPtr.IsFakeJob;
            }
            return false;
        }
    }

    public bool IsRealJob
    {
        get
        {
            if (!IsNull())
            {
                return weakPtr.IsRealJob;
            }
            return false;
        }
    }

    /// <summary>
    /// Reports true on an empty handle, unlike most other boolean members here, which fall back to
    /// false.
    /// </summary>
    public bool IsHelped()
    {
        if (!IsNull())
        {
            return weakPtr.IsHelped();
        }
        return true;
    }

    public long MarchID
    {
        get
        {
            if (!IsNull())
            {
                return weakPtr.MarchID;
            }
            return 0;
        }
    }

    public long RallyID
    {
        get
        {
            if (!IsNull())
            {
                return weakPtr.RallyID;
            }
            return -1;
        }
    }

    /// <summary>
    /// Lets callers write if (handle). It is true only for a non-null handle whose job is still
    /// attached, so one check covers both a failed lookup and a removed job.
    /// </summary>
    public static implicit operator bool(JobHandle handle)
    {
        return (handle != null) && !handle.IsNull();
    }
}
