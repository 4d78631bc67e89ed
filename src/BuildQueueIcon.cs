/*
 * Shows one build-queue slot on the HUD for a single construction job. StartJob waits for the end
 * of the frame, marks the slot BUSY, stores the job and shows its building's prefab. It then
 * subscribes to job removal and to the per-second tick. Each tick, UpdateUI recomputes the
 * progress fill and remaining time, and marks the slot FREE once the job is within the free
 * speed-up window. Finish unsubscribes and returns the slot to IDLE, and OnClick acts on whichever
 * state is current.
 */
using System.Collections;
using UnityEngine;

public class BuildQueueIcon : MonoBehaviour
{
    public enum BuildQueueIconType
    {
        NORMAL,
        ADDITION,
    }
    /// <summary>
    /// The Animator receives these values as integers in declaration order (NONE 0, IDLE 1, BUSY 2,
    /// FREE 3), so reordering them changes which value its "State" parameter gets.
    /// </summary>
    public enum State
    {
        NONE,
        IDLE,
        BUSY,
        FREE
    }
    
    protected State state = State.IDLE;
    public UI2DSprite progress;
    public UILabel content;
    public UILabel time;
    public GameObject buildingIconParent;
    public BuildQueueIconType type;
    /// <summary>
    /// The job this slot displays; StartJob sets it, and ticks, clicks and the removal check read
    /// it.
    /// </summary>
    protected JobHandle jobHandle;

    protected Animator anim;
    protected QuestTipDlg questTipDlg;
    
    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        // Awake runs before OnEnable, so anim is already assigned when the stored state is pushed
        // to the Animator again.
        ChangeState(state);
    }

    public virtual void Init()
    {
        time.text = content.text = string.Empty;
        progress.gameObject.SetActive(false);
        ChangeState(State.IDLE);
    }

    /// <summary>
    /// Keeps the state field and the Animator's "State" parameter in step.
    /// </summary>
    protected void ChangeState(State target)
    {
        state = target;
        anim.SetInteger("State", (int)state);
    }

    private void LaterCall()
    {
        if (enabled)
        {
            anim.SetInteger("State", (int) state);
        }
    }

    /// <summary>
    /// Removes only the per-second handler, and only if the Oscillator instance is available.
    /// </summary>
    public void Dispose()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }

    /// <summary>
    /// Must be run with StartCoroutine, which BuildQueueUI does. The steps run one frame-end later
    /// and in order: the state, the stored handle, the UI, the icon, then the subscriptions that
    /// Finish removes.
    /// </summary>
    public IEnumerator StartJob(JobHandle jobHandle)
    {
        yield return new WaitForEndOfFrame();
        ChangeState(State.BUSY);
        this.jobHandle = jobHandle;
        UpdateUI(jobHandle);
        AddBuildIcon();
        JobManager.Instance.OnJobRemove += OnJobRemove;
        Oscillator.Instance.secondEvent += OnSecond;
    }

    private void AddBuildIcon()
    {
        if (jobHandle != null && jobHandle.Data != null)
        {
            // Data must be a Hashtable carrying "building_id". The prefab path comes from the
            // building's config for its type and level, as "ui_" plus its image path plus "_l1".
            Hashtable ht = jobHandle.Data as Hashtable;

            if (ht != null && ht.ContainsKey("building_id"))
            {
                string id = ht["building_id"].ToString();
                CityManager.BuildingItem bi = CityManager.inst.GetBuildingFromID(long.Parse(id));
                if (bi != null)
                {
                    BuildingInfo info = ConfigManager.inst.DB_Building.GetData(bi.mType, bi.mLevel);
                    string path = "Prefab/UI/BuildingPrefab/ui_" + info.Building_ImagePath + "_l1";

                    var loadObj = AssetManager.Instance.HandyLoad(path, null) as GameObject;
                    if (loadObj != null)
                    {
                        // Destroy is deferred until the end of the frame, so childCount does not
                        // shrink during this loop and every index stays valid.
                        for (int i = 0; i < buildingIconParent.transform.childCount; i++)
                        {
                            GameObject.Destroy(buildingIconParent.transform.GetChild(i).gameObject);
                        }
                        var go = NGUITools.AddChild(buildingIconParent, loadObj);
                        go.transform.localScale = Vector3.one * 0.5f;
                    }
                }
            }
            else
            {
                // Reached when Data is not a Hashtable or lacks "building_id".
                D.error("jobHander's data should have building_id");
            }
        }
    }
    
    
    private void OnJobRemove(long jobID)
    {
        // Removal events for other jobs are ignored; only the tracked job ends this slot.
        if (jobHandle != null && jobID == jobHandle.GetJobID())
        {
            Finish();
        }
    }

    private void OnSecond(int timestamp)
    {
        UpdateUI(jobHandle);
    }
     
    public virtual void UpdateUI(JobHandle jobHandle)
    {
        progress.gameObject.SetActive(true);
        // For example, a Duration of 100 with a LeftTime of 25 gives a fill of 1 - 0.25 = 0.75.
        progress.fillAmount = 1f - (float)jobHandle.LeftTime() / (float)jobHandle.Duration();
        // For example, 240 seconds left with a free speed-up time of 300 makes the slot FREE. A
        // finished job never counts as free.
        if (!jobHandle.IsFinished() && jobHandle.LeftTime() <= CityManager.inst.GetFreeSpeedUpTime())
        {
            //free
            state = State.FREE;
            content.text = Utils.XLAT("id_uppercase_free");
            progress.color = new Color(116f / 255, 94f / 255, 1f);
        }
        else
        {
            content.text = string.Empty;
            progress.color = new Color(0, (float) 90 / 255, (float) 118 / 255);
        }

        // A negative LeftTime leaves the previous time text unchanged.
        if (jobHandle.LeftTime() >= 0)
        {
            time.text = Utils.FormatTime(jobHandle.LeftTime(), false, false);
        }
    }

    /// <summary>
    /// Clears the labels, hides the progress bar and drops both subscriptions, but leaves jobHandle
    /// assigned.
    /// </summary>
    public virtual void Finish()
    {
        time.text = content.text = string.Empty;
        progress.gameObject.SetActive(false);
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }

        JobManager.Instance.OnJobRemove -= OnJobRemove;
        ChangeState(State.IDLE);
    }

    /// <summary>
    /// press icon
    /// </summary>
    public virtual void OnClick()
    {
        if (state == State.IDLE)
        {
            //open quest list
            if (questTipDlg == null)
            {
                // The dialog is looked up once and then cached; if none exists, the click does
                // nothing.
                questTipDlg = FindObjectOfType<QuestTipDlg>();
            }
            
            if (questTipDlg != null)
            {
                questTipDlg.OnClickHandler();
            }
        }
        else if (state == State.FREE)
        {
            // Starts from the job's ID. If the focused building has a CityTimerbar, the ID
            // returned by its FreeEndBuild replaces it.
            long id = jobHandle.GetJobID();
            BuildingController bc = FocusBuilding();
            if (null != bc)
            {
                CityTimerbar ctb = bc.GetComponentInChildren<CityTimerbar>();
                if (null != ctb)
                {
                    id = ctb.FreeEndBuild();
                }
            }

            // An ID of zero means there is nothing to speed up, so no free speed-up is used.
            if(0 == id)
            {
                return;
            }
            ItemBag.Instance.UseFreeSpeedup(id, null);
        }
        else if (state == State.BUSY)
        {
            FocusBuilding();
        }
    }

    /// <summary>
    /// Centers the city camera on the job's building and returns its controller. It returns null,
    /// logging an error, when the handle, its data or "building_id" is missing.
    /// </summary>
    protected BuildingController FocusBuilding()
    {
        if (jobHandle != null && jobHandle.Data != null)
        {
            Hashtable ht = jobHandle.Data as Hashtable;

            if (ht != null)
            {
                if (ht.ContainsKey("building_id"))
                {
                    string id = ht["building_id"].ToString();
                    CityManager.BuildingItem bi = CityManager.inst.GetBuildingFromID(long.Parse(id));
                    if (bi != null)
                    {
                        BuildingController bc =
                            CitadelSystem.inst.GetBuildControllerFromBuildingItem(bi);
                        if (bc != null)
                        {
                            UI.UIManager.inst.cityCamera.FocusTarget(bc.transform, CityCamera.FocusMode.Center);
                            return bc;
                        }
                    }
                }
                else
                {
                    D.error("jobhanle doesn't have building_id in data");
                }
            }
        }
        else
        {
            D.error("jobhandle or jobhandle's data is null");
        }
        return null;
    }
}
