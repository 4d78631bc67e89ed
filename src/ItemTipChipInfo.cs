/*
 * Shows the tooltip for an equipment scroll fragment: its description and fragment widget, plus a
 * preview of the scroll it makes when it combines into exactly one scroll, in place of the normal
 * panel. SetData must run first. It sets type and scrollInfo, which GetBenefit, GetEquipSuitID,
 * GetScrollInfo and HadGemSlots read. Those getters return null, 0 or false while no scroll is
 * set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Item tip chip info.
/// </summary>
public class ItemTipChipInfo : MonoBehaviour
{
    #region Public Fields

    public EquipmentScrollChipComponent component;
    public UILabel desc;
    public UITable table;
    public EquipmentScrollComponent scroll;
    public GameObject normal;

    #endregion Public Fields

    #region Public Methods

    public void SetData(int itemId)
    {
        _itemId = itemId;

        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemId);
        if (info != null)
        {
            desc.text = info.LocDescription;
        }
        // GetChipInfo also sets the type field, so it must run before the combine and scroll
        // lookups below that use type.
        ConfigEquipmentScrollChipInfo chipInfo = GetChipInfo();

        ConfigEquipmentScrollCombine scrollChipCombine = ConfigManager.inst.GetEquipmentScrollChipCombine(type);
        // The scroll preview is shown only when the combine table lists exactly one target for
        // this fragment; zero or several targets keep the normal panel.
        bool isCanSynthesize = false;
        if (scrollChipCombine.GetCombineTarget(chipInfo.internalId) != null)
        {
            isCanSynthesize = scrollChipCombine.GetCombineTarget(chipInfo.internalId).Count == 1;
        }

        NGUITools.SetActive(normal, !isCanSynthesize);
        NGUITools.SetActive(scroll.gameObject, isCanSynthesize);

        if (isCanSynthesize == true)
        {
            // With one target, index 0 is its scroll id, looked up in the scroll table for the
            // same bag type.
            int scrollChipId = scrollChipCombine.GetCombineTarget(chipInfo.internalId)[0];
            scrollInfo = ConfigManager.inst.GetEquipmentScroll(type).GetData(scrollChipId);
            int id = scrollInfo.itemID;
            ItemStaticInfo scrollInfo2 = ConfigManager.inst.DB_Items.GetItem(id);

            string hexColor = EquipmentConst.QULITY_HEX_COLOR_MAP[scrollInfo.quality];
            desc.text = I2.Loc.ScriptLocalization.GetWithMultyContents("forge_armory_scroll_fragments_synthesize_description", true, "[u][" + hexColor + "]" + scrollInfo2.LocName + "[/u]");
            desc.text = info.LocDescription;
            scroll.gameObject.SetActive(true);
            scroll.FeedData(new EquipmentScrollComponetData(scrollInfo, type));
        }

        if (chipInfo != null)
        {
            component.FeedData(new EquipmentScrollChipComponetData(chipInfo, type));
        }

        table.Reposition();
    }

    public Benefits GetBenefit()
    {
        if(scrollInfo != null)
        {
            // The property row is the scroll's equipment at enhance level 0, the unenhanced item.
            var benefit = ConfigManager.inst.GetEquipmentProperty(type).GetDataByEquipIDAndEnhanceLevel(scrollInfo.equipmenID, 0).benefits;
            return benefit;
        }
        return null;
    }

    public int GetEquipSuitID()
    {
        if (scrollInfo == null)
        {
            return 0;
        }
        var configEquip = ConfigManager.inst.GetEquipmentMain(type).GetData(scrollInfo.equipmenID);
        // suitGroup 0 is returned as 0, the same as a missing scroll or equipment row.
        if(configEquip != null && configEquip.suitGroup != 0)
        {
            return configEquip.suitGroup;
        }
        return 0;
    }

    public ConfigEquipmentScrollInfo GetScrollInfo()
    {
        return scrollInfo;
    }

    public bool HadGemSlots()
    {
        if (scrollInfo == null)
        {
            return false;
        }
        var configEquip = ConfigManager.inst.GetEquipmentMain(type).GetData(scrollInfo.equipmenID);
        int gemSlotsNumber = 0; 
        // Counts leading conditions with requiredLv <= 0 and stops at the first that needs a
        // level; for example [0, 0, 5, 0] counts 2. Only whether the count is above zero is
        // returned.
        if (configEquip != null)
        {
            List<GemSlotConditions.Condition> conditions = configEquip.GemSlotConditions.ConditionList;
            for (int i = 0; i < conditions.Count; i++)
            {
                if (conditions[i].requiredLv <= 0)
                {
                    gemSlotsNumber++;
                }
                else
                {
                    break;
                }
            }
        }
        return gemSlotsNumber > 0;
    }

    #endregion Public Methods

    #region Private Fields

    private int _itemId;

    private BagType type;

    /// <summary>
    /// Only assigned in SetData's single-target branch.
    /// </summary>
    private ConfigEquipmentScrollInfo scrollInfo;

    private ConfigEquipmentScrollChipInfo GetChipInfo()
    {

        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(_itemId);

        ConfigEquipmentScrollChipInfo chipInfo = null;

        // A missing item or any type other than equipment_scroll_chip uses DragonKnight tables;
        // equipment_scroll_chip uses Hero.
        type = BagType.DragonKnight;
        if(info != null && info.Type == ItemBag.ItemType.equipment_scroll_chip)
        {
            type = BagType.Hero;
        }
        chipInfo = ConfigManager.inst.GetEquipmentScrollChip(type).GetDataByItemID(_itemId);

        return chipInfo;
    }

    #endregion Private Fields
}
