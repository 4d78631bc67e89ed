/*
 * Keeps track of the hero bag's displayed items, their pooled slot objects and the highlighted
 * position. Init creates the dictionaries, list and pool that the other methods read, so it must
 * run before them. While enabled, the manager listens for hero-bag removals and returns a removed
 * item's slot to the pool. MarkItem records which item is highlighted, and
 * getDisplayItemAfterDelete uses that position to choose what to show after a removal. Clicks are
 * passed on to OnItemClick.
 */
using UnityEngine;
using DB;
using System.Collections.Generic;

public class ItemInventoryManager : MonoBehaviour
{
    public GameObject itemContainer;
    public GameObject itemSlotOrg;
    public UIScrollView scrollView;
    public UIGrid slotGrid;

	public GameObject gemContainer;
	
    /// <summary>
    /// Item data and their slots, both keyed by itemId.
    /// </summary>
    private Dictionary<long, InventoryItemData> ItemDict;    
    private Dictionary<long, ItemSlot_New> m_ItemSlotDict;
    private bool m_Initialized = false;

    private List<InventoryItemData> displayList;
    /// <summary>
    /// Position in displayList of the item last marked by MarkItem.
    /// </summary>
    private int displayIndex;

    private string SLOT_NAME_FORMAT = "SLOT_{0}_{1}";
    private GameObjectPool m_GameObjectPool = new GameObjectPool();

    public System.Action<long> OnItemClick = null;

    void OnEnable()
    {
        DBManager.inst.GetInventory(BagType.Hero).onDataRemoved += OnItemDataDeleted;
    }

    void OnDisable()
    {
        DBManager.inst.GetInventory(BagType.Hero).onDataRemoved -= OnItemDataDeleted;
    }

    /// <summary>
    /// Only removals for the current player are handled; an itemId not in ItemDict leaves the list
    /// and dictionary untouched.
    /// </summary>
    private void OnItemDataDeleted(long uid, long itemId)
    {
        if (PlayerData.inst.uid != uid) return;

        InventoryItemData itemData;
        if (ItemDict.TryGetValue(itemId, out itemData))
        {
            displayList.Remove(itemData);
            ItemDict.Remove(itemId);
        }

        ItemSlot_New slot = null;
        m_ItemSlotDict.TryGetValue(itemId, out slot);
        if (slot != null)
        {
            slot.gameObject.SetActive(false);
            m_GameObjectPool.Release(slot.gameObject);
            m_ItemSlotDict.Remove(itemId);
            // After the slot returns to the pool, the grid is repositioned to close the gap. The
            // scroll view object is then deactivated and reactivated, which runs its OnDisable and
            // OnEnable.
            slotGrid.Reposition();
            scrollView.gameObject.SetActive(false);
            scrollView.gameObject.SetActive(true);
        }
    }

    public void Init() 
    {
        // Later calls do nothing, so the pool is initialized only once.
        if (!m_Initialized) 
        { 
            ItemDict = new Dictionary<long, InventoryItemData>(); 
            displayList = new List<InventoryItemData>();
            m_ItemSlotDict = new Dictionary<long, ItemSlot_New>();
            m_GameObjectPool.Initialize(itemSlotOrg, this.gameObject);
            m_Initialized = true; 
        }
    }

    /// <summary>
    /// Picks the entry that now sits at the marked position, or the last entry when the marked item
    /// was last. Example: with three items and index 2 marked, removing it leaves Count 2, so
    /// element 1 is returned. With index 0 marked, the former second item is returned. An empty
    /// list gives null.
    /// </summary>
    public InventoryItemData getDisplayItemAfterDelete()
    {
        if (displayList.Count == 0) return null; 

        if (displayIndex == displayList.Count)
        {
            return displayList[displayList.Count - 1];
        }
        else
        {
            return displayList[displayIndex];
        }      
    }


    List<InventoryItemData> sortItemDict(Dictionary<long, InventoryItemData> itemDict)
    {
        List<InventoryItemData> result = new List<InventoryItemData>();
        return result;
    }

    /// <summary>
    /// Returns every slot to the pool and empties all three collections. displayIndex is left as it
    /// was.
    /// </summary>
    public void Clear()
    {
        ItemDict.Clear();
        foreach (ItemSlot_New slot in m_ItemSlotDict.Values)
        {
            slot.gameObject.SetActive(false);
            m_GameObjectPool.Release(slot.gameObject);
        }
        m_ItemSlotDict.Clear();
        displayList.Clear();
    }

    public void ItemClick(long itemId)
    {
        if (OnItemClick != null)
        {
            OnItemClick.Invoke(itemId);
        }
    }

    public void MarkItem(long itemId, bool mark = true)
    {
        MarkItem(itemId, Color.yellow, mark);
    }

    /// <summary>
    /// Nothing happens for an id without a slot. When a slot is found, the item must also be in
    /// ItemDict; IndexOf gives -1 when the item is not in displayList.
    /// </summary>
    public void MarkItem(long itemId, Color color, bool mark = true)
    {
        ItemSlot_New findItem = null;
        m_ItemSlotDict.TryGetValue(itemId, out findItem);
        if (findItem != null)
        { 
            m_ItemSlotDict[itemId].isHighlight = mark;
            m_ItemSlotDict[itemId].highlightColor = color;
            displayIndex = displayList.IndexOf(ItemDict[itemId]);          
        }
    }
}
