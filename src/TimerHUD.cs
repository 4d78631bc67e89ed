/*
 * Keeps a panel of timer rows in step with the job manager, one row per job that passes
 * CanDisplay. InitTimerHud creates rows for the jobs that already exist, then subscribes to job
 * creation and removal, alliance leave and a per-tick update. Dispose undoes those subscriptions
 * and destroys every row. Each add or remove calls UpdateUI, which shows or hides rows and buttons
 * and then asks the table to lay out again; when that finishes, OnReposition sizes the background
 * to the rows.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using DB;
using UI;
using UnityEngine;

public class TimerHUD : Hud
{
    [SerializeField]
    private GameObject m_ItemPrefab;
    [SerializeField]
    private GameObject m_TimerRoot;
    [SerializeField]
    private GameObject m_ButtonRoot;
    [SerializeField]
    private UISprite   m_Background;
    [SerializeField]
    private UIButton   m_ExpandButton;
    [SerializeField]
    private UIButton   m_CollapseButton;
    [SerializeField]
    private UILabel m_MoreLabel;
    [SerializeField]
    private UITable m_Table;

    /// <summary>
    /// Gives lookup and duplicate checks by job id; m_TimerList must hold the same renderers in the
    /// order they were added, since UpdateUI hides rows by index.
    /// </summary>
    private Dictionary<long, TimerRenderer> m_TimerDict = new Dictionary<long, TimerRenderer>();
    private List<TimerRenderer> m_TimerList = new List<TimerRenderer>();
    /// <summary>
    /// Filled from localization in Start and formatted with the number of rows beyond the first
    /// two.
    /// </summary>
    private String MORE_FORMAT = string.Empty;

    public bool Display
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

	private void Start()
    {
        MORE_FORMAT = ScriptLocalization.Get("march_tab_view_more", true);
        UpdateUI();
    }

    private void OnJobCreated(long jobId)
    {
        AddTimer(jobId);
    }

    private void OnJobRemove(long jobId)
    {
        RemoveTimer(jobId);
    }

    /// <summary>
    /// Collects the ids first, because RemoveTimer takes entries out of m_TimerList and would shift
    /// the indices of the loop walking it.
    /// </summary>
    private void OnLeave()
    {
        var list = new List<long>();
        for (int i = 0, cnt = m_TimerList.Count; i < cnt; i++)
        {
            var timer = m_TimerList[i];
            if (CanRemove(timer.Job))
            {
                list.Add(timer.Job.GetJobID());
            }
        }

        for (int i = 0, cnt = list.Count; i < cnt; i++)
        {
            RemoveTimer(list[i]);
        }
    }


    /// <summary>
    /// Seeds rows from the jobs that exist now and subscribes to the events that keep them current;
    /// Dispose removes the same subscriptions.
    /// </summary>
    public void InitTimerHud()
    {
        JobManager jobManager = JobManager.Instance;
        Dictionary<long, JobHandle> dict = jobManager.GetJobDict();
        Dictionary<long, JobHandle>.Enumerator et = dict.GetEnumerator();
        while(et.MoveNext())
        {
            AddTimer(et.Current.Key);
        }

        Oscillator.Instance.updateEvent += OnUpdate;
        jobManager.OnJobCreated += OnJobCreated;
        jobManager.OnJobRemove += OnJobRemove;
        AllianceManager.Instance.onLeave += OnLeave;
    }

    public void Dispose()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.updateEvent -= OnUpdate;
        }
        JobManager.Instance.OnJobCreated -= OnJobCreated;
        JobManager.Instance.OnJobRemove -= OnJobRemove;
        AllianceManager.Instance.onLeave -= OnLeave;

        foreach (TimerRenderer timer in m_TimerList)
        {
            timer.gameObject.SetActive(false);
            // Detaches the row before Destroy, which Unity defers to the end of the frame, so the
            // table stops counting it at once.
            timer.transform.parent = null;
            UnityEngine.Object.Destroy(timer.gameObject);
        }
        m_TimerDict.Clear();
        m_TimerList.Clear();
    }

    public void AddTimer(long jobId)
    {
        // A job id already shown is ignored, so repeated create events or seeding never give
        // duplicate rows.
        if (m_TimerDict.ContainsKey(jobId))
        {
            return;
        }

        JobHandle job = JobManager.Instance.GetJob(jobId);
        if(CanDisplay(job))
        {
            GameObject go = UnityEngine.Object.Instantiate(m_ItemPrefab) as GameObject;
            go.SetActive(true);
            // After reparenting, the local transform is reset so the row sits at the table's
            // origin at unit scale; the table then places it.
            go.transform.parent = m_Table.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            var timer = go.GetComponent<TimerRenderer>();
            timer.SetData(job);
            m_TimerDict.Add(jobId, timer);
            m_TimerList.Add(timer);
            UpdateUI();
        }
    }

    public void RemoveTimer(long jobId)
    {
        TimerRenderer timer;
        if (m_TimerDict.TryGetValue(jobId, out timer))
        {
            // The row leaves both collections together, keeping them the same.
            m_TimerList.Remove(timer);
            m_TimerDict.Remove(jobId);
            timer.gameObject.SetActive(false);
            timer.transform.parent = null;
            UnityEngine.Object.Destroy(timer.gameObject);
            UpdateUI();
        }
    }

    private void UpdateUI()
    {
        // With two rows or fewer, the buttons are hidden and no row is ever hidden. With five
        // rows, collapsed, the label is formatted with 3 and rows 2 to 4 are hidden.
        int cnt = m_TimerList.Count;
        m_TimerRoot.SetActive(cnt != 0);
        var collapsed = m_Collapsed;
        if (cnt <= 2)
        {
            m_ButtonRoot.SetActive(false);
            collapsed = true;
        }
        else
        {
            m_ButtonRoot.SetActive(true);
            m_MoreLabel.text = string.Format(MORE_FORMAT, cnt - 2);
        }

        // Every row is turned on first, so expanding brings back the rows an earlier collapse hid.
        for (int i = 0; i < cnt; ++i)
        {
            m_TimerList[i].gameObject.SetActive(true);
        }

        if (collapsed)
        {
            for (int i = 2; i < cnt; ++i)
            {
                m_TimerList[i].gameObject.SetActive(false);
            }
        }

        // These read the shared m_Collapsed, not the local value forced for short lists.
        m_ExpandButton.gameObject.SetActive(m_Collapsed);
        m_CollapseButton.gameObject.SetActive(!m_Collapsed);
        Reposition();
    }

    private void Reposition()
    {
        // The callback is set before the reposition is requested, so OnReposition runs after the
        // new layout.
        m_Table.onReposition = OnReposition;
        m_Table.repositionNow = true;
    }

    private void OnReposition()
    {
        var bound = NGUIMath.CalculateRelativeWidgetBounds(m_Table.transform);
        m_Background.width = (int)bound.size.x;
        m_Background.height = (int)bound.size.y;
        m_Background.ResizeCollider();
        // Switching the button root off and back on keeps its active state while running its
        // disable and enable callbacks again.
        bool activeness = m_ButtonRoot.activeSelf;
        m_ButtonRoot.SetActive(false);
        m_ButtonRoot.SetActive(activeness);
    }

    /// <summary>
    /// Static, so the expanded or collapsed choice is shared by every TimerHUD and outlives any one
    /// of them.
    /// </summary>
    private static bool m_Collapsed = true;
    public void OnExpand()
    {
        m_Collapsed = false;
        UpdateUI();
    }

    public void OnCollapse()
    {
        m_Collapsed = true;
        UpdateUI();
    }

    void OnUpdate(double dt)
    {
        for (int idx = 0, cnt = m_TimerList.Count; idx < cnt; idx++)
        {
            TimerRenderer timer = m_TimerList[idx];
            timer.OnUpdate(NetServerTime.inst.ServerTimestamp);
        }
    }

    /// <summary>
    /// A rally wait is shown only if it has a rally id and no row already has that rally id, so
    /// there is at most one row per rally. The listed PVP states always show; anything else does
    /// not.
    /// </summary>
    private bool CanDisplay(JobHandle job)
    {
        if (job)
        {
            switch (job.GetJobEvent())
            {
                case JobEvent.JOB_PVP_WAIT_RALLY:
                    return job.RallyID != -1L && !ContainsRally(job.RallyID);
                case JobEvent.JOB_PVP_MARCHING:
                case JobEvent.JOB_PVP_RETURNING:
                case JobEvent.JOB_PVP_GATHERING:
                case JobEvent.JOB_PVP_ENCAMPING:
                case JobEvent.JOB_PVP_HODING_WONDER:
                case JobEvent.JOB_PVP_REINFORCING:
                case JobEvent.JOB_PVP_DEFENDING_FORTRESS:
                case JobEvent.JOB_PVP_DEMOLISHING_FORTRESS:
                case JobEvent.JOB_PVP_BUILDING:
                case JobEvent.JOB_PVP_DIGGING:
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only rally-wait rows are removed when the player leaves the alliance.
    /// </summary>
    private static bool CanRemove(JobHandle job)
    {
        if (job)
        {
            var type = job.GetJobEvent();
            if (type == JobEvent.JOB_PVP_WAIT_RALLY)
            {
                return true;
            }
        }
        return false;
    }

    private bool ContainsRally(long rallyId)
    {
        for (int i = 0; i < m_TimerList.Count; i++)
        {
            if (m_TimerList[i].Job.RallyID == rallyId)
            {
                return true;
            }
        }

        return false;
    }
}
