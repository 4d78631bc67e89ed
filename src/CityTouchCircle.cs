/*
 * Pops up a ring of action buttons over the selected city building. A single instance is built
 * lazily from a prefab and keeps a pool of seven buttons. Callers fill TypeList and then call
 * Open, which lays out the first TypeList.Count buttons around the template position, titles the
 * ring after the selected building and tweens everything in. Close destroys the guide pointer,
 * clears the guide flag and resets the buttons and TypeList. The gold speed-up path finds the
 * building's timer bar and job, prices the remaining time and sends the request when the player
 * confirms.
 */
using UnityEngine;
using System.Collections;
using DB;
using System;
using System.Collections.Generic;
using I2.Loc;

public class CityTouchCircle : SceneUI
{
    /// <summary>
    /// Set by Instance on first use and cleared by Dispose.
    /// </summary>
    private static CityTouchCircle _instance;

    public UILabel lblTitle;
    public CityTouchCircleBtn btnTemplate;
    public GameObject titleGroup;
    public GameObject bg;
    public Transform btnGroup;

    /// <summary>
    /// Spacing passed to Utils.ArrangePosition when laying out the buttons.
    /// </summary>
    public float gapX = 100;
    public float gapY = 40;

    public float openTime = 1f;
    public float gapTime = 0.5f;
    public float tarScale = 0.5f;
    /// <summary>
    /// Vertical offset added to the buttons and background when the parent also shows a
    /// CityTimerbar.
    /// </summary>
    public float dropDistance = -50;

    /// <summary>
    /// Pool size; TypeList entries map one to one onto btnList, so at most this many buttons can
    /// show.
    /// </summary>
    private int maxBtn = 7;
    private List<CityTouchCircleBtn> btnList;
    private List<Vector3> btnTarPos;
    private string title;
    private List<CityCircleBtnPara> typeList = new List<CityCircleBtnPara>();
    private Vector3 recordBgPos = Vector3.zero;

    /// <summary>
    /// On first access, loads and instantiates the prefab, throws ArgumentException if it has no
    /// CityTouchCircle, and runs Init; later calls return the same instance until Dispose.
    /// </summary>
    public static CityTouchCircle Instance
    {
        get
        {
            if(_instance == null)
            {
                UnityEngine.Object source = AssetManager.Instance.HandyLoad("Prefab/City/CityTouchCircle");
		        GameObject go = GameObject.Instantiate(source) as GameObject;
                _instance = go.GetComponent<CityTouchCircle>();
                if(null == _instance)
		        {
			        throw new ArgumentException("lost of CityTouchCircle");	
		        }
                _instance.Init();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Zero unless HasAction finds a timer bar under the same parent, in which case everything
    /// shifts by dropDistance on y.
    /// </summary>
    private Vector3 Distance
    {
        get
        {
            bool needAdjustPos = HasAction();
            if (needAdjustPos)
            {
                return new Vector3(0f, dropDistance, 0f);
            }
            return Vector3.zero;
        }
    }

    public static bool IsAvailable
    {
        get
        {
            return _instance != null;
        }
    }

    public List<CityCircleBtnPara> TypeList
    {
        get 
        {
            return typeList;
        }
        set
        {
            typeList = value;
        }
    }

    public string Title
    {
        get 
        {
            return title;
        }
        set
        {
            title = value;
            lblTitle.text = title;
        }
    }

    public void Init()
    {
        // Clones the template maxBtn times under the template's own parent; the template itself is
        // hidden afterwards.
        btnList = new List<CityTouchCircleBtn>(maxBtn);
        for (int i = 0; i < maxBtn; i++)
        {
            CityTouchCircleBtn newBtn = Instantiate<CityTouchCircleBtn>(btnTemplate);
            newBtn.transform.parent = btnTemplate.transform.parent;
            btnList.Add(newBtn);
        }
        // The background's prefab position is the tween target; Reset then moves the background to
        // zero.
        recordBgPos = bg.transform.localPosition;

        Reset();
        btnTemplate.gameObject.SetActive(false);
        CityCircleBtnCollection.Instance.Create();
    }

    private void UpdateData()
    {
        // With an empty TypeList, the buttons, positions and title keep their previous values.
        if (TypeList.Count == 0) 
        {
            return;
        }

        // A new position list is built on each open and filled by ArrangePosition for
        // TypeList.Count buttons.
        btnTarPos = new List<Vector3>(TypeList.Count);
        for (int i = 0; i < TypeList.Count; i++)
        {
            btnList[i].GetComponent<CityTouchCircleBtn>().Init(TypeList[i]);
        }

        Utils.ArrangePosition(btnTemplate.transform.localPosition, TypeList.Count, gapX, gapY, ref btnTarPos);
        // The title changes only when a building is selected; otherwise the previous text stays.
        BuildingInfo buildingInfo = CitadelSystem.inst.GetCurSelectedBuildingInfo();
        if (buildingInfo != null)
        {
            Title = ScriptLocalization.Get(buildingInfo.Building_LOC_ID);
        }
    }

	private void PlayBtnAnimation()
    {
        if (TypeList == null || TypeList.Count == 0) return;

        // Tweens a value from 0 to 1 over openTime with easeOutBack, which overshoots past 1
        // before settling; each step calls CircleAnimation and the end calls OnAnimationComplete.
        Hashtable args = iTween.Hash("from", 0, "to", 1, "time", openTime, "easetype", iTween.EaseType.easeOutBack,
            "onupdate", "CircleAnimation", "oncomplete", "OnAnimationComplete");
        iTween.ValueTo(this.gameObject, args);
    }

    private void CircleAnimation(float value)
    {
        for (int i = TypeList.Count - 1; i >= 0 ; i--)
        {
            GameObject go = btnList[i].gameObject;
            // Positions and scales are the targets multiplied by the tween value, so the buttons
            // grow out of the ring's origin. E.g. a target of (100, 40, 0) with a drop of -50 at
            // value 0.5 gives (50, -5, 0) and half of tarScale.
            go.transform.localPosition = (btnTarPos[i] + Distance) * value;
            go.transform.localScale = new Vector3(tarScale, tarScale, 1) * value;
        }
        titleGroup.transform.localScale = new Vector3(value, 1, 1);
        bg.transform.localPosition = (recordBgPos + Distance) * value;
    }

    private void OnAnimationComplete()
    {
        // Snaps to the exact final layout, then focuses the city camera on the button group in
        // Edge mode.
        CircleAnimation(1);
        UI.UIManager.inst.cityCamera.FocusTarget(btnGroup, CityCamera.FocusMode.Edge);
    }

    public void CloseSelf()
    {
        // Delegates closing to CitadelSystem's city map click handler.
        CitadelSystem.inst.OnCityMapClicked();
    }

    private void Reset()
    {
        for (int i = 0; i < btnList.Count; i++)
        {
            btnList[i].transform.localPosition = Vector3.zero;
            btnList[i].transform.localScale = Vector3.zero;
            btnList[i].Reset();
        }

        titleGroup.transform.localScale = new Vector3(0, 1, 1);
        bg.transform.localPosition = Vector3.zero;

        if (btnTarPos != null)
        {
            btnTarPos.Clear();
        }

        // Clears needEffect on each parameter before emptying the list, so a reused parameter does
        // not carry the effect into the next open.
        foreach (CityCircleBtnPara child in TypeList)
        {
            child.Reset();
        }
        TypeList.Clear();
    }

    #region hasAction

    private bool HasAction()
    {
        // True when any CityTimerbar exists under the same parent as the circle.
        CityTimerbar timerBar = transform.parent.GetComponentInChildren<CityTimerbar>();
        if (null == timerBar)
        {
            return false;
        }
        return true;
    }

    #endregion

    #region PackageBtnClick

    private void OnSpeedUpBtnClicked()
    {
        CityTimerbar timerBar = GetCityTimerbar();

        if (timerBar != null)
        {
            timerBar.OnSpeedUpBtnPressed();
        }
    }

    private CityTimerbar GetCityTimerbar()
    {
        // Returns the first timer bar under the parent that is not hatching a dragon, or null.
        CityTimerbar[] timerBars = transform.parent.GetComponentsInChildren<CityTimerbar>();
        foreach (var item in timerBars)
        {
            if (!item.IsDragonHatching)
            {
                return item;
            }
        }
        return null;
    }

    private void OnUseGoldSpeedUpBtnClicked()
    {
        CityTimerbar timerBar = GetCityTimerbar();
        BuildingInfo c = CitadelSystem.inst.GetCurSelectedBuildingInfo();
        // Looks for an unfinished building job on the selected item, then its training job;
        // hospitals fall back to the single healing job and universities to the single research
        // job.
        JobHandle job = JobManager.Instance.GetUnfinishedJob(BuildingController.mSelectedBuildingItem.mBuildingJobID);
        if (null == job)
        {
            job = JobManager.Instance.GetUnfinishedJob(BuildingController.mSelectedBuildingItem.mTrainingJobID);
            if (BuildingController.mSelectedBuildingItem.mType == "hospital" && null == job)
            {
                job = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_HEALING_TROOPS);
            }
            if (BuildingController.mSelectedBuildingItem.mType == "university" && null == job)
            {
                job = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_RESEARCH);
            }
        }

        if (null != timerBar && null != job)
        {
            // Free speed-up time is dropped for heal, train, research, forge, dragon knight forge
            // and trap build timers, so those pay for all the time left.
            int ft = CityManager.inst.GetFreeSpeedUpTime();
            if (timerBar.timerType == TimerType.TIMER_HEAL
                || timerBar.timerType == TimerType.TIMER_TRAIN
                || timerBar.timerType == TimerType.TIMER_RESEARCH 
                || timerBar.timerType == TimerType.TIMER_FORGE
                || timerBar.timerType == TimerType.TIMER_DK_FORGE
                || timerBar.timerType == TimerType.TIMER_TRAP_BUILD)
            {
                ft = 0;
            }

            int lt = job.LeftTime();
            int l = lt - ft;

            GoldConsumePopup.Parameter goldPara = new GoldConsumePopup.Parameter();
            // Gold covers only the time beyond the free part; e.g. 600 seconds left with 300 free
            // prices 300 seconds.
            int gold = ItemBag.CalculateCost(l, 0);

            // Confirming runs ConFirmCallBack, which repeats the lookup and the price at that
            // moment.
            goldPara.confirmButtonClickEvent = new Action(ConFirmCallBack);
            goldPara.lefttime = lt;
            goldPara.goldNum = gold;
            goldPara.freetime = ft;

            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("num", gold.ToString());
            goldPara.description = ScriptLocalization.GetWithPara("confirm_gold_spend_upgrade_instant_desc", para);
            UI.UIManager.inst.OpenPopup("GoldConsumePopup", goldPara);
        }
    }

    private void ConFirmCallBack()
    {
        CityTimerbar timerBar = GetCityTimerbar();
        BuildingController bc = timerBar != null ? timerBar.transform.parent.GetComponent<BuildingController>() : null;
        JobHandle job = JobManager.Instance.GetUnfinishedJob(BuildingController.mSelectedBuildingItem.mBuildingJobID);
        if (null == job)
        {
            job = JobManager.Instance.GetUnfinishedJob(BuildingController.mSelectedBuildingItem.mTrainingJobID);
            if (BuildingController.mSelectedBuildingItem.mType == "hospital" && null == job)
            {
                job = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_HEALING_TROOPS);
            }
            if (BuildingController.mSelectedBuildingItem.mType == "university" && null == job)
            {
                job = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_RESEARCH);
            }
        }

        if (timerBar != null && job != null)
        {
            int lt = job.LeftTime();
            // The server job id is sent when it is positive, else the local id.
            long jobId = job.ServerJobID;
            if (jobId <= 0)
            {
                jobId = job.GetJobID();
            }
            int ft = CityManager.inst.GetFreeSpeedUpTime();
            if (timerBar.timerType == TimerType.TIMER_HEAL
                || timerBar.timerType == TimerType.TIMER_TRAIN
                || timerBar.timerType == TimerType.TIMER_RESEARCH
                || timerBar.timerType == TimerType.TIMER_FORGE
                || timerBar.timerType == TimerType.TIMER_DK_FORGE
                || timerBar.timerType == TimerType.TIMER_TRAP_BUILD)
            {
                ft = 0;
            }
            
            // If free time covers everything left, e.g. 200 left with 300 free, the bar's free
            // path is used instead of gold.
            if (lt - ft > 0)
            {
                int gold = ItemBag.CalculateCost(lt - ft, 0);

                Hashtable postData = new Hashtable();

                postData.Add("job_id", jobId);
                postData.Add("gold", gold);

                RequestManager.inst.SendRequest("City:speedUpByGold", postData, (arg1, arg2) =>
                {
                    // The building controller is told the upgrade is finished only when the
                    // request succeeds.
                    if (arg1 && bc != null) bc.UpgradeFinished(true);
                }, true);
            }
            else
            {
                timerBar.OnFreeBtnPressed();
            }
        }
    }
	#endregion

    public override void Open(Transform parent)
    {
        base.Open(parent);
        Vector3 p = base.transform.localPosition;
        // The circle sits ten units along z from where base.Open placed it, further than the timer
        // bar's one unit.
        p.z += -10;
        base.transform.localPosition = p;

        // Content and layout must be ready before the tween starts, because CircleAnimation reads
        // btnTarPos.
        UpdateData();
        PlayBtnAnimation();

        // Paired with ChangeParentBCSts(true) in Close.
        ChangeParentBCSts(false);
    }

    public override void Close()
    {
        base.Close();
        // 清除小手手
        if (null != CitadelSystem.inst.TwinklerInst )
        {
            // Destroys the guide pointer object if one exists and clears the reference.
            Destroy(CitadelSystem.inst.TwinklerInst);
            CitadelSystem.inst.TwinklerInst = null;
        }
        // 清除引导标志
        LinkerHub.Instance.NeedGuide = false;
        // 城墙可以点击
        ChangeParentBCSts(true);
        
        // Reset comes after base.Close, so the buttons and TypeList are empty for the next Open.
        Reset();
    }

    public void Dispose()
    {
        Close();
        // Clearing the static reference makes the next Instance access build a fresh circle from
        // the prefab.
        _instance = null;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Applies the SceneUI city scaling every frame.
        ScaleInCity();
	}
}

/// <summary>
/// Describes one ring button: atlas and sprite, title key, click delegate, whether it is active,
/// the warning key for a greyed button, an optional attachment with its data, and an optional
/// delayed replacement.
/// </summary>
public class CityCircleBtnPara
{
    public AtlasType at;
    public string spritename;
    public string titleid;
    public EventDelegate ed;
    public bool isActive;
    public string warnTextId;
    public GameObject attachment;//技能树的条
    public CityTouchCircleBtnAttachment.AttachmentData attachmentpara;
    /// <summary>
    /// When this is non-zero and refreshPara is set, the button re-initializes with refreshPara
    /// after this many seconds.
    /// </summary>
    public float refreshTime;
    public CityCircleBtnPara refreshPara;
    /// <summary>
    /// Turns on the button's effect object and makes a click set LinkerHub's NeedGuide; Reset
    /// clears it.
    /// </summary>
    public bool needEffect;
    public bool showRedPoint;
    public bool closeAfterClick = true;

    /// <summary>
    /// click event parameter for every button
    /// </summary>
    /// <param name="psname">texture name for every button</param>
    /// <param name="ptid">title the button</param>
    /// <param name="ped">the event after clicked</param>
    /// <param name="active">grey or not</param>
    /// <param name="pta">type of sprite atlas</param>
    /// <param name="textId">null mean cannot click; not null means text hint to the button if button is grey</param>
	public CityCircleBtnPara(AtlasType pta, string psname, string ptid, EventDelegate ped = null, bool active = true, string textId = null, GameObject attachRes = null, CityTouchCircleBtnAttachment.AttachmentData attachResData = null, bool forceEnable = false)
    {
        this.at = pta;
        this.spritename = psname;
        this.titleid = ptid;
        this.ed = ped;
        this.isActive = active;
        warnTextId = textId;
        this.attachment = attachRes;
        this.attachmentpara = attachResData;
        // forceEnable only sets showRedPoint, which controls the badge on the button.
        this.showRedPoint = forceEnable;
    }

    internal void Reset()
    {
        needEffect = false;
    }
}
