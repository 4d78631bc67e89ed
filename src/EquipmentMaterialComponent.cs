/*
 * Renders one crafting material. Init casts the fed data to EquipmentMaterialComponentData, shows
 * its background, icon and owned count from ItemBag, and clears the highlight. Pressing shows the
 * item tip, releasing hides it, and a click reports this component through OnSelectedHandler.
 */
using UnityEngine;

public class EquipmentMaterialComponent : ComponentRenderBase
{
    public System.Action<EquipmentMaterialComponent> OnSelectedHandler;
    public UITexture icon;
    public UILabel amount;
    public UITexture background;
    public GameObject selected;

    public ItemStaticInfo itemInfo;
    public override void Init()
    {
        // No null check: data must be EquipmentMaterialComponentData, or the next line throws.
        var tmpComData = data as EquipmentMaterialComponentData;
        this.itemInfo = tmpComData.itemInfo;
        Utils.SetItemBackground(background, itemInfo.internalId);
        BuilderFactory.Instance.Build(icon, tmpComData.itemInfo.ImagePath);
        int count = ItemBag.Instance.GetItemCount(tmpComData.itemInfo.ID);
        // amount is optional; the count is still read when it is missing.
        if (amount != null)
        {
            amount.text = count.ToString();
        }
        Select = false;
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
            // selected is optional too, so Select can be set on prefabs without a highlight
            // object.
            if (selected != null)
            {
                selected.SetActive(value);
            }
        }
    }

    public void OnPressItem()
    {
        EquipmentMaterialComponentData tmpData = data as EquipmentMaterialComponentData;
        Utils.DelayShowTip(tmpData.itemInfo.internalId, transform);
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
public class EquipmentMaterialComponentData : IComponentData
{
    public ItemStaticInfo itemInfo;

    public EquipmentMaterialComponentData(ItemStaticInfo item)
    {
        this.itemInfo = item;
    }
}
