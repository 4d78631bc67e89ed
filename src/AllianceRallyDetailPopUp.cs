/*
 * Shows the details of one rally, chosen by the id passed in when the dialog opens. On open it
 * builds a RallyInfoData, subscribes to its completion and failure events, and asks it to refresh.
 * When it completes, a defense of a target that is not an alliance building first requests the
 * reinforcement list from the server; every other case redraws at once. A redraw pushes the data
 * into the info and slot container views and re-registers listeners for rally or march removal,
 * the war manager's refresh event and, for defended alliance buildings, fortress and temple
 * changes. Every failure path sets a deferred close that Update carries out about 0.1 seconds
 * later.
 */
using UnityEngine;
using System.Collections;
using DB;
using UI;
using UnityEngine.EventSystems;

public class AllianceRallyDetailPopUp : Dialog
{
    /// <summary>
    /// Carries the rally id; opening with any other parameter type schedules a close instead.
    /// </summary>
    public class Parameter : DialogParameter
    {
        public long data_id;
    }

    public AllianceRallyInfo info;
    public AllianceRallySlotContainer container;
    /// <summary>
    /// needClose and closeTime form a delayed close that Update checks each frame, so the failure
    /// paths never close the dialog from inside their own call.
    /// </summary>
    private bool needClose = false;
    private float closeTime;
    private long dataId;

    RallyInfoData Data { get; set; }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        if (param == null)
        {
            needClose = true;
            closeTime = Time.time + 0.1f;
            return;
        }
        dataId = param.data_id;
        ResetData();
    }
    void NeedToGetWarList()
    {
        // The war manager is asked to reload only when the dialog stack count is zero.
        if(UIManager.inst.dialogStackCount == 0)
        {
            PlayerData.inst.allianceWarManager.LoadDatas();
        }
    }
    void ResetData()
    {
        Data = RallyInfoData.Create(dataId);
        if (Data == null)
        {
            needClose = true;
            closeTime = Time.time + 0.1f;
            return;
        }
        NeedToGetWarList();
        // Both handlers are attached before Refresh, so a completion or failure raised from within
        // Refresh still reaches them.
        Data.OnInitCompleteHandler += HandlerDataCallBack;                  //数据准备完毕
        Data.OnPrepareFail += OnParseDataFail;
        Data.Refresh();
    }

    /// <summary>
    /// Set in OnDestroy and checked by RereshUI, so a reinforcement reply or data event that
    /// arrives after destruction touches no views.
    /// </summary>
    bool isDestroy = false;
    void OnDestroy()
    {
        isDestroy = true;
    }
    void OnParseDataFail()
    {
        needClose = true;
        closeTime = Time.time + 0.1f;
    }
    void HandlerDataCallBack()
    {
        // Unsubscribes at once, so this handler runs only once per ResetData until ResetData
        // subscribes again.
        Data.OnInitCompleteHandler -= HandlerDataCallBack;
        Data.OnPrepareFail -= OnParseDataFail;
        //区分城点
        if (Data.IsDefense)
        {
            //防守行军情况，需要获得集结守军信息
            if (!Data.TargetIsAllianceBuild)
            {
                Hashtable ht = new Hashtable();
                ht["uid"] = PlayerData.inst.uid;
                ht["opp_uid"] = Data.TargetID;
                // The reply callback ignores the success flag and redraws in either case.
                MessageHub.inst.GetPortByAction("PVP:getReinforceList").SendRequest(ht, OnReinforceDataFresh, true);
            }
            else
                RereshUI();
        }
        else
            RereshUI();
    }

    void RereshUI()
    {
        if(!isDestroy)
        {
            info.SetData(Data);
            container.SetData(Data);
            // Listeners are removed before they are added, so repeated redraws keep one
            // subscription per event instead of stacking duplicates.
            RemoveEventHandler();
            AddEventHandler();
        }
    }

    //请求守军信息回调
    void OnReinforceDataFresh(bool success, object result)
    {
        RereshUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam) 
	{
        base.OnHide(orgParam);
        Clear();
        RemoveEventHandler();
    }

    public void OnCloseHandler()
    {
        UIManager.inst.CloseDlg();
    }

    void Clear()
    {
        info.Clear();
        container.Clear();
    }

    void AddEventHandler()
    {
        DBManager.inst.DB_Rally.onRallyDataRemove += OnRallyDataRemove;
        DBManager.inst.DB_March.onDataRemove += OnRallyDataRemove;
        PlayerData.inst.allianceWarManager.OnRefreshRallyDetail += OnRereshUI;
        // Fortress and temple listeners are added only for a defended alliance building, and
        // RemoveEventHandler checks the same condition before removing them.
        if (Data.TargetIsAllianceBuild && Data.IsDefense)
        {
            DBManager.inst.DB_AllianceFortress.onDataChanged += OnAllianceBuildChange;
            DBManager.inst.DB_AllianceTemple.onDataChanged += OnAllianceTempleBuildChange;
        }
    }

    void OnAllianceBuildChange(DB.AllianceFortressData data)
    {
        RereshUI();
    }
    void OnAllianceTempleBuildChange(DB.AllianceTempleData data)
    {
        RereshUI();
    }

    /// <summary>
    /// Full reload from the same dataId: clears the views, drops every listener and rebuilds Data
    /// through ResetData.
    /// </summary>
    void OnRereshUI()
    {
        Clear();
        RemoveEventHandler();
        ResetData();
    }

    /// <summary>
    /// Rally removals and march removals both route here; only an id equal to the shown rally sends
    /// the UI back to the previous dialog.
    /// </summary>
    void OnRallyDataRemove(long rally_id)
    {
        if (rally_id != dataId)
        {
            return;
        }
        UIManager.inst.BackToPreDlg();
    }
    void RemoveEventHandler()
    {
        DBManager.inst.DB_Rally.onRallyDataRemove -= OnRallyDataRemove;
        DBManager.inst.DB_March.onDataRemove -= OnRallyDataRemove;
        PlayerData.inst.allianceWarManager.OnRefreshRallyDetail -= OnRereshUI;
        // Data can still be null here when OnClose runs after ResetData failed to create it.
        if (Data != null && Data.TargetIsAllianceBuild && Data.IsDefense)
        {
            DBManager.inst.DB_AllianceFortress.onDataChanged -= OnAllianceBuildChange;
            DBManager.inst.DB_AllianceTemple.onDataChanged -= OnAllianceTempleBuildChange;
        }
        if (Data != null)
        {
            Data.OnInitCompleteHandler -= HandlerDataCallBack;
            Data.OnPrepareFail -= OnParseDataFail;
        }
    }

    public void Update()
    {
        if (needClose && Time.time >= closeTime)
        {
            needClose = false;
            UIManager.inst.CloseDlg();
        }
    }
}
