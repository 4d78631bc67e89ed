/*
 * Renders one gem slot. Init reads the gem wrapper from the fed EquipmentGemComponentData,
 * resolves its gem config and then its item entry, and fills background, icon, level and count.
 * Press and release show and hide the item tip, and a click reports this component through
 * OnSelectedHandler.
 */
using System;
using UnityEngine;

public class EquipmentGemComponent : ComponentRenderBase
{
    public System.Action<EquipmentGemComponent> OnSelectedHandler;
    public UITexture icon;
    public UILabel level;
    public UILabel amount;
    public GameObject selected;
    public bool Select
    {
        set
        {
            NGUITools.SetActive(selected, value);
        }
    }
    public GemDataWrapper gemDataWrapper;
    int _itemId = 0;
    public override void Init()
    {
        // Cleared first so a reused component never keeps an old highlight, even when a lookup
        // below fails and Init returns early.
        Select = false;
        var tmpComData = data as EquipmentGemComponentData;
        if (tmpComData == null) return;

        gemDataWrapper = tmpComData.dataWrapper;
        if (gemDataWrapper == null) return;
        var tmpConfigID = gemDataWrapper.GemData.ConfigId;
        var tmpConfigInfo = ConfigManager.inst.DB_EquipmentGem.GetData(tmpConfigID);
        if (tmpConfigInfo == null) return;
        var itemId = tmpConfigInfo.itemID;
        var tmpItem = ConfigManager.inst.DB_Items.GetItem(itemId);
        // Stored before the item null check, so the press tip still gets the id when no item entry
        // exists.
        _itemId = itemId;
        if (tmpItem == null) return;
        Utils.SetItemBackground(bacgourd, itemId);
        BuilderFactory.Instance.Build(icon, tmpItem.ImagePath);
        // A config level of 3 shows as "+3".
        level.text = string.Format("+{0}", tmpConfigInfo.level);
        // An inlaid gem shows the localized embedded label in place of its count.
        if (gemDataWrapper.GemData.Inlaid)
        {
            amount.text = Utils.XLAT("id_embedded");
        }
        else
        {
            amount.text = gemDataWrapper.GemCount.ToString();
        }
    }

    public void OnPressItem()
    {
        Utils.DelayShowTip(_itemId, transform);
    }

    public void OnReleaseItem()
    {
        Utils.StopShowItemTip();
    }

    public override void Dispose()
    {
        BuilderFactory.Instance.Release(icon);
    }
    public void OnClick()
    {
        if (OnSelectedHandler != null)
        {
            OnSelectedHandler(this);
        }
    }
    public UITexture bacgourd;
}
public class EquipmentGemComponentData : IComponentData
{
    public GemDataWrapper dataWrapper;
    public EquipmentGemComponentData(GemDataWrapper dataWrapper)
    {
        this.dataWrapper = dataWrapper;
    }
}
