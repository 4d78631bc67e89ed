/*
 * Lists the player's past trial battles in a scrolling table. Each time the popup is shown, the
 * pool is bound to the item prefab and the table, old rows are released, and the war log list is
 * requested. The reply builds one slot per log entry, in reply order. Hiding the popup releases
 * every row and clears the pool, so no row survives from one showing to the next.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public class MerlinTrialsHistoryPopup : Popup
{
    [SerializeField]
    private GameObject _objNoHistory;
    [SerializeField]
    private UIScrollView _scrollView;
    [SerializeField]
    private UITable _table;
    [SerializeField]
    private GameObject _itemPrefab;

    /// <summary>
    /// Rows are keyed by their index in the reply's "logs" list. The count of this dictionary
    /// decides whether the empty-history object is shown.
    /// </summary>
    private Dictionary<int, MerlinTrialsHistorySlot> _itemDict = new Dictionary<int, MerlinTrialsHistorySlot>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        _itemPool.Initialize(_itemPrefab, _table.gameObject);
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        ClearData();
    }

    public void OnClosePress()
    {
        UIManager.inst.ClosePopup(this.ID);
    }

    /// <summary>
    /// Runs before every fill and on hide. Each row is deactivated and handed back to the pool
    /// before the dictionary is emptied, so a new fill starts with no rows.
    /// </summary>
    private void ClearData()
    {
        foreach (KeyValuePair<int, MerlinTrialsHistorySlot> kvp in _itemDict)
        {
            GameObject itemGo = kvp.Value.gameObject;
            itemGo.SetActive(false);
            _itemPool.Release(itemGo);
        }
        _itemDict.Clear();
        _itemPool.Clear();
    }

    /// <summary>
    /// Forces the table to lay out the new rows at once, then snaps the scroll view back to its
    /// start, so a refilled list opens at its beginning.
    /// </summary>
    private void Reposition()
    {
        _table.repositionNow = true;
        _table.Reposition();
        _scrollView.ResetPosition();
    }

    private MerlinTrialsHistorySlot GenerateSlot(MerlinTrialsPayload.HistoryData historyData)
    {
        GameObject itemGo = _itemPool.AddChild(_table.gameObject);
        itemGo.SetActive(true);
        MerlinTrialsHistorySlot itemSlot = itemGo.GetComponent<MerlinTrialsHistorySlot>();
        itemSlot.SetData(historyData);
        return itemSlot;
    }

    private void UpdateUI()
    {
        ClearData();
        // The empty-history object stays visible until a successful reply arrives, so it is never
        // hidden if the request fails.
        NGUITools.SetActive (_objNoHistory, true);
        MerlinTrialsPayload.Instance.GetWarLogs((ret, data) => 
        {
            if (ret)
            {
                Hashtable hashData = data as Hashtable;
                if (hashData != null && hashData.ContainsKey("logs"))
                {
                    ArrayList arrayList = hashData["logs"] as ArrayList;
                    if (arrayList != null)
                    {
                        for (int i = 0; i < arrayList.Count; ++i)
                        {
                            // An entry that is not a Hashtable is passed to HistoryData as null.
                            var historySlot = GenerateSlot(new MerlinTrialsPayload.HistoryData(arrayList[i] as Hashtable));
                            _itemDict.Add(i, historySlot);
                        }
                    }
                }
                // A successful reply without a "logs" list leaves zero rows, so the empty-history
                // object stays shown.
                NGUITools.SetActive (_objNoHistory, _itemDict.Count <= 0);
                Reposition();
            }
        });
    }
}
