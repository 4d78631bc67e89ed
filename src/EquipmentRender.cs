/*
 * Renders one equipment entry as an EquipmentComponent. Init stores the fed data as componentData,
 * builds the icon from the item and the background from the equipment quality, and shows the
 * equipped mark and freeze time from the inventory record.
 */
using System;
using UnityEngine;

public class EquipmentRender : EquipmentComponent
{
    public System.Action<EquipmentRender> OnSelectedHandler;
    public GameObject equiped;
    public UILabel freezeTime;
    public override void Init()
    {
        base.componentData = data as EquipmentComponentData;
        BuilderFactory.Instance.Build(icon, base.componentData.itemInfo.ImagePath);
        BuilderFactory.Instance.Build(background, base.componentData.equipmentInfo.QualityImagePath);
        var dbData = DB.DBManager.inst.GetInventory(componentData.bagType).GetMyItemByItemID(componentData.itemId);
        // Without an inventory record, the equipped and freeze indicators keep whatever state they
        // had.
        if (dbData != null)
        {
            NGUITools.SetActive(equiped, dbData.isEquipped);
            if (freezeTime != null)
            {
                freezeTime.text = dbData.FreezeTime;
                NGUITools.SetActive(freezeTime.gameObject, dbData.IsFreeze);
            }
        }
    }

    public override void Dispose()
    {
        BuilderFactory.Instance.Release(icon);
        BuilderFactory.Instance.Release(background);
    }

    public void OnPressItem()
    {
        // Passes the inventory itemId as well as the static id.
        Utils.DelayShowTip(componentData.itemInfo.internalId, transform, componentData.itemId);
    }

    public void OnReleaseItem()
    {
        Utils.StopShowItemTip();
    }

    public void OnClick()
    {
        if (OnSelectedHandler != null)
        {
            OnSelectedHandler(this);
        }
    }
}
