/*
 * Builds the fortress slot rows in a UITable from the march ids that
 * AllianceBuildUtils.GetSlotData returns. Every SetData destroys the old rows and clones fresh
 * ones from itemPrefab. For a fortress of the player's own alliance it may append one empty row.
 * For another alliance's fortress, rows appear only when the first march belongs to the player's
 * alliance. Joined rows report expand and collapse through OnOpenHandler so the table repositions,
 * and the scroll view is reset a moment after layout.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllianceFortressSlotContainer : MonoBehaviour
{
    public AllianceFortressSlotItem itemPrefab;
    public UIScrollView scroll;
    public UITable tabel;

    List<AllianceFortressSlotItem> items = new List<AllianceFortressSlotItem>();
    Queue<AllianceFortressSlotItem> emptyItems = new Queue<AllianceFortressSlotItem>();

    DB.AllianceFortressData afd;

    public void SetData(DB.AllianceFortressData afd)
    {
        this.afd = afd;
        Clear();

        if (IsMyFortress())
        {
            // 1 自己联盟的炮台建造中&被攻击时
            // 1.1显示一个正在建造中的部队
            List<long> joinersIDs = AllianceBuildUtils.GetSlotData(afd);

            // Row numbers start at 1 because the counter is incremented before each row.
            int startOrder = 0;
            for (int i = 0; i < joinersIDs.Count; i++)
            {
                startOrder++;
                var item = GetItem();
                // Must be assigned before SetData, since the slot item hands the delegate on to
                // its joined view during SetData.
                item.OnOpenCallBackDelegate = OnOpenHandler;
                item.SetData(startOrder, joinersIDs[i], afd.State);
                items.Add(item);
            }

            // 1.2 显示一个没有加入的空部队
            bool addEmptySlot = false;
            // An empty row follows only when there are no marches or the first march is from the
            // player's alliance. For example, three marches from another alliance give three rows
            // and no empty slot.
            if(joinersIDs.Count > 0)
            {
                var ma = DB.DBManager.inst.DB_March.Get(joinersIDs[0]);
                if(ma.ownerAllianceId == PlayerData.inst.allianceId)
                {
                    addEmptySlot = true;
                }
            }
            else
            {
                addEmptySlot = true;
            }
           
            if (addEmptySlot)
            {
                startOrder++;
                var item2 = GetItem();
                // The empty row takes the next number, for example 3 after two marches.
                item2.Empty(startOrder, 0);
                items.Add(item2);
                emptyItems.Enqueue(item2);
            }
        }
        else
        {
            List<long> joinersIDs = AllianceBuildUtils.GetSlotData(afd);
            // 不是自己联盟的炮台
            // 显示部队参加人员列表
            if(joinersIDs.Count == 0)
            {
                return;
            }

            // Only the first march decides whether the list is shown at all.
            DB.MarchData ma = DB.DBManager.inst.DB_March.Get(joinersIDs[0]);

            if (ma.ownerAllianceId == PlayerData.inst.allianceId)
            {
                int startOrder = 0;
                for (int i = 0; i < joinersIDs.Count; i++)
                {
                    startOrder++;
                    var item = GetItem();
                    item.OnOpenCallBackDelegate = OnOpenHandler;
                    item.SetData(startOrder, joinersIDs[i], afd.State);
                    items.Add(item);
                }
            }
        }
        
        tabel.Reposition();

        // The scroll position is reset after a short delay, once the table has placed the new
        // rows.
        Utils.ExecuteInSecs(0.01f, () => { 
            scroll.ResetPosition();
        });
    }

    bool IsMyFortress()
    {
        return (PlayerData.inst.allianceId == afd.allianceId);
    }

    bool IsMyOwnedFortress()
    {
        if(afd.OwnerAllianceID == 0)
        {
            return IsMyFortress();
        }

        return (PlayerData.inst.allianceId == afd.OwnerAllianceID);
    }

 
    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += RefreshUI;
    }

    void OnMarchDataChanged(long rally_id)
    {
    }

    /// <summary>
    /// Ticks every row; joined rows redraw their tip and button, empty rows their empty view.
    /// </summary>
    void RefreshUI(int time)
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].Refresh();
        }
    }

    private void RemoveEventHandler()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= RefreshUI;
        }
    }

    void OnOpenHandler()
    {
        // Sets repositionNow and also calls Reposition so the table lays out again after a row
        // changes height.
        tabel.repositionNow = true;
        tabel.Reposition();
    }

    AllianceFortressSlotItem GetEmptyItem()
    {
        if (emptyItems.Count > 0)
            return emptyItems.Dequeue();
        else
            return null;
    }

    /// <summary>
    /// Clones the prefab under the table and activates it; the caller adds the item to items.
    /// </summary>
    AllianceFortressSlotItem GetItem()
    {
        GameObject g = Utils.DuplicateGOB(itemPrefab.gameObject, tabel.transform);
        AllianceFortressSlotItem item = g.GetComponent<AllianceFortressSlotItem>();
        NGUITools.SetActive(g, true);
        return item;
    }

    /// <summary>
    /// Deactivates each slot, parents it under this container and destroys its GameObject.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].Clear();
            NGUITools.SetActive(items[i].gameObject, false);
            // Destroy only takes effect at frame end, so the row is moved out of the table first,
            // before it is destroyed.
            items[i].transform.parent = transform;
            Destroy(items[i].gameObject);
        }
        items.Clear();
    }
}
