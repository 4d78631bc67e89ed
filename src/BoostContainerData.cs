/*
 * Collects the boosts of one category and tracks which are running. The constructor calls Init,
 * which fills _buffDatas with one entry per boost type and records the running ones in
 * _CurrentStartBoosts. Non-temple categories come from item boost config and follow job created
 * and removed events; the alliance temple category takes four fixed temple skills and follows
 * alliance magic DB events. Each event calls RefreshBoostState, which compares the running state
 * with _CurrentStartBoosts and raises OnUpdateBoostState for each boost that changed. Clear must
 * be called to detach these subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DB;


public class BoostContainerData
{
    public BoostCategory Type;
    private List<BuffUIData> _buffDatas = new List<BuffUIData>();
    private List<BuffUIData> _CurrentStartBoosts = new List<BuffUIData>();
    /// <summary>
    /// Raised with a boost's type whenever that boost starts or stops running.
    /// </summary>
    public event Action<BoostType> OnUpdateBoostState;
    public BoostContainerData(BoostCategory Type)
    {
        this.Type = Type;
        Init();
       
    }

    public bool IsEmpty()
    {
        return _buffDatas.Count == 0;
    }
    public List<BuffUIData> GetSubBoost()
    {
        return _buffDatas;
    }

    void Init()
    {
        // Tracks types already added, so only the first config entry of each boost type becomes an
        // item.
        Dictionary<BoostType, bool> records = new Dictionary<BoostType, bool>();
        _CurrentStartBoosts = new List<BuffUIData>();

        if (this.Type != BoostCategory.alliancetemple)
        {
            foreach (var kp in ConfigManager.inst.DB_Boosts.Item2Boosts)
            {
                if (kp.Value.Category == Type)
                {
                    if (!records.ContainsKey(kp.Value.Type))
                    {
                        BuffFromItemData data = new BuffFromItemData();
                        data.Data = kp.Value;
                        data.Refresh();
                        records.Add(kp.Value.Type, true);
                        if (data.IsRunning())
                        {

                            _CurrentStartBoosts.Add(data);
                        }
                        _buffDatas.Add(data);
                    }

                }

            }

            // Job events may start or end item boosts, so both trigger RefreshBoostState.
            JobManager.Instance.OnJobCreated += OnJobCreate;
            JobManager.Instance.OnJobRemove += OnJobRemove;
        }
        else
        {
            Create("heal_speed");
            Create("research_speed");
            Create("building_speed");
            Create("gather_speed");
            // Temple boosts follow alliance magic creation and removal rather than jobs.
            DBManager.inst.DB_AllianceMagic.onDataCreate+= OnMagiceCreate;
            DBManager.inst.DB_AllianceMagic.onDataRemoved += OnMagiceRemove;
        }
       
    }

    void OnMagiceCreate(DB.AllianceMagicData obj)
    {
        RefreshBoostState();
    }
    
    void OnMagiceRemove(DB.AllianceMagicData obj)
    {
        RefreshBoostState();
    }
    private void Create(string skillType)
    {
        // Looks up the temple skill config by type and wraps its internalId; a boost running now
        // is recorded at once.
        TempleSkillInfo info = ConfigManager.inst.DB_TempleSkill.GetBySkillType(skillType);
        BuffFromAllianceTempleData data = new BuffFromAllianceTempleData();
        data.Data = info.internalId;
        data.Refresh();
        if (data.IsRunning())
        {

            _CurrentStartBoosts.Add(data);
        }
        _buffDatas.Add(data);
    }
    

    public void Clear()
    {
        // Detaches both handler sets whatever the category; removing a handler that was never
        // added leaves a C# delegate unchanged.
        JobManager.Instance.OnJobCreated -= OnJobCreate;
        JobManager.Instance.OnJobRemove -= OnJobRemove;
        DBManager.inst.DB_AllianceMagic.onDataCreate -= OnMagiceCreate;
        DBManager.inst.DB_AllianceMagic.onDataRemoved -= OnMagiceRemove;
        _buffDatas.Clear();
        _CurrentStartBoosts.Clear();
    }


    void OnJobRemove(long jobId)
    {
        RefreshBoostState();
    }



    void RefreshBoostState()
    {

        foreach (var boost in _buffDatas)
        {
            // A boost newly running is added and announced; a boost no longer running is removed
            // and announced; unchanged boosts raise nothing.
            if (boost.IsRunning())
            {
                if (!_CurrentStartBoosts.Contains(boost))
                {
                    _CurrentStartBoosts.Add(boost);
                    if (OnUpdateBoostState != null)
                    {
                        OnUpdateBoostState(boost.Type);
                    }
                }

            }
            else
            {
                if (_CurrentStartBoosts.Contains(boost))
                {
                    _CurrentStartBoosts.Remove(boost);
                    if (OnUpdateBoostState != null)
                    {
                        OnUpdateBoostState(boost.Type);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Returns the share of the job's time that is still left, for example 30 left of 120 gives
    /// 0.25; returns 0 when no job matches the type.
    /// </summary>
    public float GetProgreeValue(BoostType type)
    {
        JobHandle handle = GetJob(type);
        if(handle != null)
        {
            float leftTime = handle.LeftTime();
            var totalTime = handle.Duration();
            float percentage = leftTime/ totalTime;
            return percentage;
        }
        return 0;
    }

    JobHandle GetJob(BoostType type)
    {
        // The boost type is mapped to a job class, and the single job of that class is looked up.
        JobEvent jobEvent = Utils.BoostType2JobEvent(type);
        JobHandle handle = JobManager.Instance.GetSingleJobByClass(jobEvent);
        return handle;
    }

    /// <summary>
    /// Remaining time of the job behind this boost type, or 0 when no such job exists.
    /// </summary>
    public int GetBoostRemainTime(BoostType type)
    {
        JobHandle handle = GetJob(type);
        if (handle != null)
        {
            return handle.LeftTime();
        }
        return 0;
    }
    void OnJobCreate(long jobId)
    {
        RefreshBoostState();
    }
}
