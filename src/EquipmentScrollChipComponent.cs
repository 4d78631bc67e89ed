/*
 * Renders one equipment scroll chip with its owned and required counts. Init casts the fed data,
 * shows icon, background and name, colours the count label by whether the player owns enough to
 * combine, and shows the notice tip when they do. The data class resolves the item entry once,
 * when it is constructed.
 */
using UnityEngine;

public class EquipmentScrollChipComponent : ComponentRenderBase
{
    public System.Action<EquipmentScrollChipComponent> OnSelectedHandler;
    public UITexture icon;
    public UILabel amount;
    public UITexture background;
    public GameObject selected;

    public UILabel nameLabel;
    public UILabel lvLabel;

    public GameObject noticeTip;

    public GameObject combineUniqueTip;
    public GameObject combineTip;

    public ConfigEquipmentScrollChipInfo chipInfo;

    public EquipmentScrollChipComponetData scrollChipComponentData;

    public override void Init()
    {
        scrollChipComponentData = data as EquipmentScrollChipComponetData;
        chipInfo = scrollChipComponentData.equipmentScrollChipInfo;
        BuilderFactory.Instance.Build(icon, scrollChipComponentData.ItemInfo.ImagePath);
        Utils.SetItemBackground(background, scrollChipComponentData.ItemInfo.internalId);
        // This count, read by ID, drives the notice tip below; the label uses a second count read
        // by internalId.
        int count = ItemBag.Instance.GetItemCount(scrollChipComponentData.ItemInfo.ID);
        if (amount != null)
        {
            int reqCount = chipInfo.combineReqValue;
            int ownCount = ItemBag.Instance.GetItemCount(scrollChipComponentData.ItemInfo.internalId);
            // NGUI colour tags: need 10 and own 4 give "[FF0000]4[-]/10", a red 4 over 10; owning
            // 12 gives a white 12.
            string colorTag = reqCount > ownCount ? "[FF0000]" : "[FFFFFF]";
            string numberDesc = colorTag + ownCount + "[-]/" + reqCount;
            amount.text = numberDesc;
        }
        if (nameLabel != null)
        {
            Utils.SetItemName(nameLabel, scrollChipComponentData.ItemInfo.internalId);
        }
        Select = false;

        // Shown once the count reaches the combine requirement, e.g. 10 of 10.
        if (noticeTip != null)
        {
            noticeTip.SetActive(count >= chipInfo.combineReqValue);
        }

        // Both combine tips are always hidden on Init and must be assigned, as they are used
        // without a null check.
        combineUniqueTip.SetActive(false);
        combineTip.SetActive(false);

    }
    public override void Dispose()
    {
        BuilderFactory.Instance.Release(icon);
        BuilderFactory.Instance.Release(background);
    }

    public bool Select
    {
        set
        {
            if (selected != null)
            {
                selected.SetActive(value);
            }
        }
    }

    public void OnClick()
    {
        if (OnSelectedHandler != null)
        {
            OnSelectedHandler(this);
        }
    }
    
    public void OnPressItem()
    {
        Utils.DelayShowTip(scrollChipComponentData.ItemInfo.internalId, transform);
    }

    public void OnReleaseItem()
    {
        Utils.StopShowItemTip();
    }

}

public class EquipmentScrollChipComponetData : IComponentData
{
    public ConfigEquipmentScrollChipInfo equipmentScrollChipInfo;
    public ItemStaticInfo ItemInfo;

    public BagType bagType;

    /// <summary>
    /// bagType defaults to DragonKnight when the caller passes none.
    /// </summary>
    public EquipmentScrollChipComponetData(ConfigEquipmentScrollChipInfo equipmentScrollChipInfo,BagType bagType = BagType.DragonKnight)
    {
        this.equipmentScrollChipInfo = equipmentScrollChipInfo;
        this.ItemInfo = ConfigManager.inst.DB_Items.GetItem(equipmentScrollChipInfo.itemID);
        this.bagType = bagType; 
    }
}
