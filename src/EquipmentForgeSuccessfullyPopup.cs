/*
 * Looks the forged piece up by item ID in the inventory of the bag type given in the parameter,
 * then feeds it to the equipment component and colours the name from its quality. A missing
 * parameter or item returns early and leaves the popup as it was; OnHide disposes the component.
 */
using UI;
using UnityEngine;

/// <summary>
/// Shown after an equipment is forged: the new piece (the inventory item the forge made), its
/// name in the colour of its quality.
/// </summary>
public class EquipmentForgeSuccessfullyPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public BagType bagType;
        public int equipmenItemID;
    }

    public EquipmentComponent equipComponent;
    public UILabel equipmentName;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        if (param == null)
            return;
        DB.InventoryItemData item = DB.DBManager.inst.GetInventory(param.bagType).GetMyItemByItemID(param.equipmenItemID);
        if (item == null)
            return;
        // The config entry is keyed by the item's internalId within the bag type's equipment
        // table; with no entry the name label keeps its previous text, yet the component is still
        // fed below.
        ConfigEquipmentMainInfo info = ConfigManager.inst.GetEquipmentMain(param.bagType).GetData(item.internalId);
        if (info != null)
            equipmentName.text = Utils.GetColoredString(info.LocName, EquipmentConst.QULITY_COLOR_MAP[info.quality]);
        equipComponent.FeedData(new EquipmentComponentData(item.internalId, item.enhanced, param.bagType, item.itemId));
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // The component is disposed on every hide, pairing with the FeedData call in OnShow.
        equipComponent.Dispose();
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
