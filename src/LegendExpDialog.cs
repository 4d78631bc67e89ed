/*
 * Lets the player pick experience potions for one legend and send them to the server in one
 * request. Show stores the legend data, rebuilds the panel and subscribes to item changes, and
 * Hide unsubscribes, so the two calls are meant to be paired. Tapping a potion slot calls
 * OnAddPotion, which raises a count in the row of use slots or opens a purchase popup when none
 * are owned. Tapping a use slot calls OnRemovePotion, which lowers a count or shifts later slots
 * left. Each change recomputes the pending gain through GetGain and refreshes the window text and
 * the add button.
 */
using UnityEngine;
using UI;
using System.Collections;
using I2.Loc;


/// <summary>
/// Single legend's exp dialog
/// </summary>
public class LegendExpDialog : MonoBehaviour
{
    public LegendExpWindow m_ExpWindow;
    /// <summary>
    /// Chosen potions, packed from the front: each filled slot holds one item type and a count, and
    /// empty slots have null item info and sit after the filled ones.
    /// </summary>
    public LegendExpUseSlot[] m_UseSlots;
    /// <summary>
    /// Slot i shows LegendPotion.ITEMS[i], so this array must not be longer than that list.
    /// </summary>
    public LegendExpSlot[] m_Slots;
    public UIButton m_AddExpButton;

    /// <summary>
    /// Its Xp is read again by each gain check and each exp refresh.
    /// </summary>
    DB.LegendData m_LegendData;

    public void Show(DB.LegendData legendData)
    {
        gameObject.SetActive(true);

        m_LegendData = legendData;

        ResetUI();

        // Keeps the owned counts in m_Slots current while the dialog is open; Hide removes this
        // handler.
        DB.DBManager.inst.DB_Item.onDataChanged += OnItemDataChanged;
    }

    /// <summary>
    /// Update UI if item data changed
    /// </summary>
    /// <param name="id">DB item data id</param>
    void OnItemDataChanged(int id)
    {
        // Ignores which item changed and reloads every potion slot, which rereads its owned count
        // from the bag.
        for (int i = 0; i < m_Slots.Length; i++)
        {
            var item = m_Slots[i];
            item.SetData(ConfigManager.inst.DB_Items.GetItem(LegendPotion.ITEMS[i]), OnAddPotion);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);

        DB.DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
    }

    void ResetUI()
    {
        m_ExpWindow.SetData(m_LegendData);

        // Reset slots
        for (int i = 0; i < m_Slots.Length; i++)
        {
            var item = m_Slots[i];
            item.SetData(ConfigManager.inst.DB_Items.GetItem(LegendPotion.ITEMS[i]), OnAddPotion);
        }

        // Reset use slots
        for (int i = 0; i < m_UseSlots.Length; i++)
        {
            var item = m_UseSlots[i];
            // Empties every use slot, so any earlier selection is dropped, and the add button
            // stays off until a potion is picked.
            item.SetData(null, 0, OnRemovePotion);
        }

        m_AddExpButton.isEnabled = false;
    }

    /// <summary>
    /// Called when add potion to use slots
    /// </summary>
    /// <param name="itemInfo"></param>
    void OnAddPotion(ItemStaticInfo itemInfo)
    {
        int gain = GetGain();
        int remainPoint = ConfigManager.inst.DB_LegendPoint.GetLegenMaxPoint() - (int)m_LegendData.Xp;
        // Stops adding once the gain already queued reaches the points left to the max. For
        // example, with a max of 1000 and Xp 900, a queued gain of 100 gives remainPoint 100 and
        // the tap is ignored. The potion being tapped is not counted in this check.
        if (remainPoint <= gain)
        {
            return;
        }
        // The owned count caps how many of this potion can be queued.
        int count = ItemBag.Instance.GetItemCount(itemInfo.internalId);
        if (count > 0)
        {
            bool found = false;
            // Looks first for a use slot that already holds this potion and raises its count,
            // unless the count already equals the owned count.
            for (int i = 0; i < m_UseSlots.Length; i++)
            {
                var useSlot = m_UseSlots[i];
                var useItemInfo = useSlot.GetItemStaticInfo();
                if (useItemInfo != null && useItemInfo.internalId == itemInfo.internalId)
                {
                    // Found!
                    int useCount = useSlot.GetUseCount();
                    if (useCount < count)
                    {
                        useCount++;
                        useSlot.SetUseCount(useCount);
                    }
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                // A new potion type goes into the first empty use slot with count 1. If every slot
                // is taken, the tap only triggers the refresh below.
                for (int i = 0; i < m_UseSlots.Length; i++)
                {
                    var useSlot = m_UseSlots[i];
                    var useItemInfo = useSlot.GetItemStaticInfo();
                    if (useItemInfo == null)
                    {
                        useSlot.SetData(itemInfo, 1, OnRemovePotion);
                        break;
                    }
                }
            }
            UpdateExpWidgets();
        }
        else
        {
            StoreBuyAndUseDialog.StoreBuyAndUseDialogParamer paramer = new StoreBuyAndUseDialog.StoreBuyAndUseDialogParamer();
            // With none owned, opens the buy-and-use popup for the shop entry whose key is "shop"
            // plus the item ID.
            ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopData("shop" + itemInfo.ID);
            paramer.shopStaticInfo = shopInfo;
            UIManager.inst.OpenPopup("GetMoreItems2", paramer);
        }
    }

    /// <summary>
    /// Sums Value times use count over the filled use slots; for example, slots of 500 x 3 and 1000
    /// x 1 give 2500.
    /// </summary>
    int GetGain()
    {
        int gain = 0;
        for (int i = 0; i < m_UseSlots.Length; i++)
        {
            var useSlot = m_UseSlots[i];
            var useItemInfo = useSlot.GetItemStaticInfo();
            int useCount = useSlot.GetUseCount();

            if (useItemInfo != null)
            {
                gain += (int)useItemInfo.Value * useCount;
            }
        }

        return gain;
    }

    void UpdateExpWidgets()
    {
        int nextXp;
        int level = ConfigManager.inst.DB_LegendPoint.GetLegendLevelByXP(m_LegendData.Xp, out nextXp);
        int gain = GetGain();

        m_ExpWindow.SetExpText((int)m_LegendData.Xp, nextXp, gain);

        // The button works only when the legend is below max level and something is queued.
        m_AddExpButton.isEnabled = level != ConfigManager.inst.DB_LegendPoint.GetLegendMaxLevel() && gain > 0;
    }

    void OnRemovePotion(ItemStaticInfo itemInfo)
    {
        if (itemInfo != null)
        {
            for (int i = 0; i < m_UseSlots.Length; i++)
            {
                var useSlot = m_UseSlots[i];
                var useItemInfo = useSlot.GetItemStaticInfo();

                if (useItemInfo.internalId == itemInfo.internalId)
                {
                    // Found!

                    int useCount = useSlot.GetUseCount();
                    useCount--;

                    // When the count drops to zero, each later slot is copied one place left and
                    // the last slot is cleared, so filled slots stay packed at the front. For
                    // example, A,B,C with A removed becomes B,C,empty.
                    if (useCount <= 0)
                    {
                        int length = m_UseSlots.Length - 1;
                        for (int j = i; j < length; j++)
                        {
                            var nextSlot = m_UseSlots[j + 1];
                            var nextItemInfo = nextSlot.GetItemStaticInfo();
                            int nextCount = nextSlot.GetUseCount();

                            m_UseSlots[j].SetData(nextItemInfo, nextCount, OnRemovePotion);
                        }

                        m_UseSlots[length].SetData(null, 0, OnRemovePotion);
                    }
                    else
                    {
                        useSlot.SetUseCount(useCount);
                    }

                    break;
                }
            }

            UpdateExpWidgets();
        }
    }

    /// <summary>
    /// On ADD EXP! button pressed
    /// </summary>
    public void OnAddExpPressed()
    {
        // The request carries the player uid, the legend id, and a table that maps internal item
        // id strings to use counts.
        var req = new Hashtable();

        req["uid"] = PlayerData.inst.uid;
        req["legend_id"] = m_LegendData.LegendID;

        var items = new Hashtable();

        req["items"] = items;

        for (int i = 0; i < m_UseSlots.Length; i++)
        {
            var useSlot = m_UseSlots[i];
            var useItemInfo = useSlot.GetItemStaticInfo();
            int useCount = useSlot.GetUseCount();

            if (useItemInfo != null)
            {
                items[useItemInfo.internalId.ToString()] = useCount;
            }
        }
        // On reply the panel is reset, which clears the selected potions, and a success toast is
        // shown.
        MessageHub.inst.GetPortByAction("Item:useMultiConsumableItem").SendRequest(req, (bool ret, object data) =>
       {
           ResetUI();

           UIManager.inst.toast.Show(Utils.XLAT("toast_xp_elixir_added_success"));
           return;
       }, true);
    }
}
