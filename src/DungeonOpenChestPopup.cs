/*
 * Shows the item in a room chest and whether the knight's satchel can take it, and opens the chest
 * through a server request. OnShow takes the RoomChest from Parameter. InitUI then checks the
 * chest's weight and a possible new bag slot against the knight's capacity and bag amount. When
 * the request succeeds, the room's chests are cleared and the current room event is marked done
 * before the popup closes. The inventory button swaps this popup for the inventory popup.
 */
using System;
using UnityEngine;
using UI;

public class DungeonOpenChestPopup : Popup
{
    public const string POPUP_TYPE = "DragonKnight/DungeonOpenChestPopup";

    private RoomChest roomChest;

    [SerializeField]
    Panel panel;

    [Serializable]
    protected class Panel
    {
        public UITexture itemImage;  
        public UILabel itemName;
        public UILabel itemValue;
        public UILabel itemDescription;
        public UILabel weight;
        public GameObject capacityStatus;
        public GameObject unCapactyStatus;
        public UILabel warningLabel;
    }

    /// <summary>
    /// Helper class to instance popup with parameter
    /// </summary>
    public class Parameter : Popup.PopupParameter
    {
        public RoomChest roomChest;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        roomChest = (orgParam as Parameter).roomChest;
        InitUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public void OnCloseBtnClick()
    {
        UI.UIManager.inst.ClosePopup(ID);
    }

    public void OnOpenBtnClick()
    {
        // Nothing is sent with the request. Only on success are the chests cleared and the event
        // completed; on failure the popup stays open.
        RequestManager.inst.SendRequest("dragonKnight:openDungeonChest", null, (ret, data) =>
        {
            if(ret)
            {
                DragonKnightSystem.Instance.RoomManager.CurrentRoom.ClearAllChest();
                DragonKnightSystem.Instance.RoomManager.CurrentRoomEventCompelted(false);               
                UI.UIManager.inst.ClosePopup(ID);
            }
        }, true);
    }

    public void OnInventoryBtnClick()
    {
        UI.UIManager.inst.ClosePopup(ID);
        UI.UIManager.inst.OpenPopup("DragonKnight/DragonKnightDungeonInventoryPopup");
    }

    private void InitUI()
    {
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(roomChest.itemId);
        BuilderFactory.Instance.HandyBuild(panel.itemImage, item.ImagePath, null, true, false, string.Empty);
        panel.itemName.text = item.LocName;
        panel.itemValue.text = "X" + roomChest.itemCount;
        panel.itemDescription.text = item.LocDescription;
        panel.weight.text = (item.DungeonWeight * roomChest.itemCount).ToString();

        DB.DragonKnightDungeonData data = DB.DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(0);
        DB.DragonKnightData dragonKnightData = DB.DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
        long hostMaxCapacity = dragonKnightData.Capacity;
        // A new slot is needed only when the bag has no entry for this item yet. In that case one
        // is added to the current count, so 5 used slots are checked as 6.
        bool isNewType = !DB.DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(0).BagData.ContainsKey(item.internalId);
        int currenBagCount = data.CurrentBagCount + (isNewType ? 1 : 0);
        // The chest fits if its weight plus the weight already carried is no more than the
        // capacity. For example, capacity 1000 with 700 carried accepts a chest of 3 × 100
        // exactly.
        bool capacityIsEnough = hostMaxCapacity >= (item.DungeonWeight * roomChest.itemCount) + data.CurrentBagCapacity;
        bool bagCountIsEnough = currenBagCount <= dragonKnightData.BagAmount;
        if (capacityIsEnough && bagCountIsEnough)
        {
            panel.capacityStatus.SetActive(true);
            panel.unCapactyStatus.SetActive(false);
        }
        else
        {
            panel.capacityStatus.SetActive(false);
            panel.unCapactyStatus.SetActive(true);
            // If the weight fits, the shortfall must be slots, so the slots-full text is shown.
            // Otherwise the capacity-full text is shown, even when slots are also short.
            panel.warningLabel.text = capacityIsEnough ? 
                Utils.XLAT("dragon_knight_satchel_slots_full_description") : 
                Utils.XLAT("dragon_knight_satchel_capacity_full_description");
        }
    }
}
