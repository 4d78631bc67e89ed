/*
 * Lazily created singleton that sends a request to record an equipment item in the player's
 * inventory.
 */
using DB;

public class ItemInventory
{
    private static ItemInventory m_Instance;

    public static ItemInventory Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = new ItemInventory();
            return m_Instance;
        }
    }

    private ItemInventory()
    {
        
    }
    
    /// <summary>
    /// Posts the player's uid and the item's InternalID to the "Item:setInventoryItem" action. A
    /// null item sends nothing.
    /// </summary>
    public void SendAddInventory(Hero_EquipmentData item)
    {
        if (item != null)
        {
            System.Collections.Hashtable postData = new System.Collections.Hashtable();
            postData.Add("uid", PlayerData.inst.uid);
            postData.Add("item_property_id", item.InternalID);
            MessageHub.inst.GetPortByAction("Item:setInventoryItem").SendRequest(postData, null, true);                  
        }
    }   
}
