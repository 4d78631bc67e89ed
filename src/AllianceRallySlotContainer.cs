/*
 * Builds the member rows of a rally list from a RallyInfoData and rebuilds them when that rally
 * changes. SetData destroys the existing rows and instantiates fresh ones from itemPrefab under
 * the table. An attack lists each march, then EmptySlot empty rows, then one locked row, all
 * numbered consecutively; a defense lists only its marches, sorted by start time. A
 * once-per-second tick forwards Refresh to every row. A rally change only sets needRefresh, and
 * Update then resets the data and rebuilds on the following frame, while removal of the rally
 * target unsubscribes and returns to the previous dialog.
 */
using System;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;
using I2.Loc;

public class AllianceRallySlotContainer : MonoBehaviour
{
    public AllianceRallySlotItem itemPrefab;
    public UIScrollView scroll;
    public UITable tabel;

    private List<AllianceRallySlotItem> items = new List<AllianceRallySlotItem>();
    /// <summary>
    /// Maps march ID to row and is filled only for attacks; Add throws if a march ID appears twice.
    /// </summary>
    private Dictionary<long, AllianceRallySlotItem> itemsDic = new Dictionary<long, AllianceRallySlotItem>();
    /// <summary>
    /// Holds the attack's empty rows in display order; GetEmptyItem dequeues them and returns null
    /// when none are left.
    /// </summary>
    private Queue<AllianceRallySlotItem> emptyItems = new Queue<AllianceRallySlotItem>();

    private bool isDestroy = false;

    private bool needRefresh = false;

    private void OnDestroy()
    {
        isDestroy = true;
    }
    private RallyInfoData Data { get; set; }
    public void SetData(RallyInfoData data)
    {
        Data = data;
        // Cleared first so Update does not rebuild again for a change this call already handles.
        needRefresh = false;
        // After destruction, only the data is stored and no rows or subscriptions are created.
        if (isDestroy)
        {
            return;
        }
        // Clear also unsubscribes, so the AddEventHandler call at the end leaves exactly one
        // subscription.
        Clear();
        List<MarchData> marches = Data.MarchList;
        if (!Data.IsDefense)
        {
            int count = 0;
            for (int i = 0; i < marches.Count; i++)
            {
                count++;
                AllianceRallySlotItem item = GetItem();
                item.OnOpenCallBackDelegate = OnOpenHandler;
                // Numbering runs on across all three groups: 3 marches and 2 free slots give march
                // rows 1 to 3, empty rows 4 and 5, and the locked row 6.
                item.SetData(count, marches[i].marchId, Data);
                items.Add(item);
                itemsDic.Add(marches[i].marchId, item);
            }
            int emptySlotCount = Data.EmptySlot;
            for (int i = 0; i < emptySlotCount; i++)
            {
                count++;
                AllianceRallySlotItem item = GetItem();
                item.Empty(count, Data);
                items.Add(item);
                emptyItems.Enqueue(item);
            }
            AllianceRallySlotItem lockItem = GetItem();
            count++;
            lockItem.Lock(count, Data);
            items.Add(lockItem);
        }
        else
        {
            // Sorts the list returned by MarchList in place, earliest startTime first.
            marches.Sort(CompareByTime);
            for (int i = 0; i < marches.Count; i++)
            {
                AllianceRallySlotItem item = GetItem();
                items.Add(item);
                item.OnOpenCallBackDelegate = OnOpenHandler;
                item.SetData(i + 1, marches[i].marchId, Data);
            }
        }
        tabel.Reposition();
        // Resetting the scroll is deferred by 0.01 seconds, until after the table reposition
        // above.
        Utils.ExecuteInSecs(0.01f, delegate ()
        {
            scroll.ResetPosition();
        });
        AddEventHandler();
    }

    private int CompareByTime(MarchData a, MarchData b)
    {
        return a.startTime.CompareTo(b.startTime);
    }

    #region EventHandler
    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += RefreshUI;
        // Rally changes are routed to OnMarchDataChanged, which defers the rebuild to Update.
        DBManager.inst.DB_Rally.onRallyDataChanged += OnMarchDataChanged;
        DBManager.inst.DB_Rally.onRallyTargetDataRemove += OnRallyDataRemove;
    }

    private void OnRallyDataRemove(long rallyId)
    {
        if(rallyId == Data.DataID)
        {
            RemoveEventHandler();
            UIManager.inst.BackToPreDlg();
        }
    }

    private void Update()
    {
        if (needRefresh)
        {
            // Rebuilding through SetData clears needRefresh, so this runs once per change.
            Data.Reset();
            SetData(Data);
        }
    }

    private void RallyDataChanged(long rallyId)
    {
        if (rallyId == Data.DataID)
        {
            Data.Refresh();
            SetData(Data);
        }
    }
    private void OnMarchDataChanged(long rally_id)
    {
        if (Data.DataID == rally_id)
        {
            needRefresh = true;
        }
    }

    private void RefreshUI(int time)
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].Refresh();
        }
    }

    private void OnDisable()
    {
        // Disabling the container stops the tick and the change events until SetData runs again.
        RemoveEventHandler();
    }

    private void RemoveEventHandler()
    {
        // Unsubscribing is skipped entirely while the engine is not ready.
        if (GameEngine.IsReady())
        {
            if(Oscillator.IsAvailable)
            {
                Oscillator.Instance.secondEvent -= RefreshUI;
            }
            DBManager.inst.DB_Rally.onRallyDataChanged -= OnMarchDataChanged;
            DBManager.inst.DB_Rally.onRallyTargetDataRemove -= OnRallyDataRemove;
        }
    }
    #endregion

    private void OnOpenHandler()
    {
        // Called by any row after it expands or collapses, so the table re-stacks rows of the new
        // height.
        tabel.repositionNow = true;
        tabel.Reposition();
    }
    private AllianceRallySlotItem GetEmptyItem()
    {
        if (emptyItems.Count > 0)
        {
            return emptyItems.Dequeue();
        }
        return null;
    }
    private AllianceRallySlotItem GetItem()
    {
        GameObject itemObject = Utils.DuplicateGOB(itemPrefab.gameObject, tabel.transform);
        AllianceRallySlotItem item = itemObject.GetComponent<AllianceRallySlotItem>();
        NGUITools.SetActive(itemObject, true);
        return item;
    }

    /// <summary>
    /// Item GameObjects are deactivated, moved under this transform and destroyed.
    /// </summary>
    public void Clear()
    {
        itemsDic.Clear();
        RemoveEventHandler();
        for (int i = 0; i < items.Count; i++)
        {
            items[i].Clear();
            NGUITools.SetActive(items[i].gameObject, false);
            // Destroy takes effect at the end of the frame. Moving the rows out of the table first
            // keeps the Reposition later in SetData from laying out rows that are about to
            // disappear.
            items[i].transform.parent = this.transform;
            UnityEngine.Object.Destroy(items[i].gameObject);
        }
        items.Clear();
    }
}
