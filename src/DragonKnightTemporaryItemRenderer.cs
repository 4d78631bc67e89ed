/*
 * One row of the temporary item popup: shows an item's icon, owned count, name and description,
 * and uses one unit when asked. OnUseItem first syncs the search path to the server and only then
 * sends a request to use a single item. On success it redraws the row and passes the id back to
 * the popup's callback, which can then drop the row if it is empty.
 */
using System;
using System.Collections;
using UnityEngine;

public class DragonKnightTemporaryItemRenderer : MonoBehaviour
{
    public UITexture m_ItemIcon;
    public UILabel m_ItemOwned;
    public UILabel m_ItemName;
    public UILabel m_ItemDesc;

    private int m_ItemId;
    private Action<int> m_Callback;

    public void SetData(DB.DragonKnightDungeonData.BagInfo item, Action<int> callback)
    {
        m_ItemId = item.itemId;
        m_Callback = callback;
        UpdateUI();
    }

    public void OnUseItem()
    {
        // The use request is sent only from the sync's completion callback, so it always follows
        // the path sync.
        DragonKnightSystem.Instance.RoomManager.SyncSearchPathToServer(() =>
        {
            Hashtable postData = new Hashtable();
            postData["item"] = m_ItemId;
            postData["count"] = 1;
            MessageHub.inst.GetPortByAction("dragonKnight:useDkItem").SendRequest(postData, (ret, data) =>
            {
                // On failure the row stays unchanged and the callback is not called.
                if (ret)
                {
                    UpdateUI();
                    if (m_Callback != null)
                    {
                        m_Callback(m_ItemId);
                    }
                }
            }, true);
        }, null);
    }

    private void UpdateUI()
    {
        DragonKnightItemInfo itemInfo = ConfigManager.inst.DB_DragonKnightItem.Get(m_ItemId);

        BuilderFactory.Instance.HandyBuild(m_ItemIcon, itemInfo.ImagePath, null, true, false, string.Empty);
        // The count is read through BagItem on every refresh, so it reflects the latest dungeon
        // data.
        m_ItemOwned.text = "x " + BagItem.count.ToString();
        m_ItemName.text = itemInfo.LocName;
        m_ItemDesc.text = itemInfo.LocDesc;
    }

    public DB.DragonKnightDungeonData.BagInfo BagItem
    {
        get
        {
            // Reads the bag entry for this item from dungeon data key 0 on each access, with
            // nothing cached.
            return DB.DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(0).TemporaryItems[m_ItemId];
        }
    }
}
