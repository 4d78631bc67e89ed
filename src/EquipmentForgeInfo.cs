using UnityEngine;

/// <summary>
/// Detail panel of the forge screen for the selected scroll: the equipment it forges (as forged,
/// not yet enhanced), that equipment's benefits, and the bottom bar with the costs and the forge
/// buttons. A scroll id of 0 (no scroll owned) shows the empty state.
/// </summary>
public class EquipmentForgeInfo : MonoBehaviour
{
    public GameObject normal;
    public GameObject empty;
    public EquipmentComponent equipComponent;
    public EquipmentBenefits benefitContent;
    public EquipmentForgeBottom bottom;

    public void Init(BagType bagType, int scrollID)
    {
        ConfigEquipmentScrollInfo scrollInfo = scrollID == 0 ? null : ConfigManager.inst.GetEquipmentScroll(bagType).GetData(scrollID);
        bool hasScroll = scrollInfo != null;
        NGUITools.SetActive(normal, hasScroll);
        NGUITools.SetActive(empty, !hasScroll);
        if (!hasScroll)
            return;

        equipComponent.FeedData(new EquipmentComponentData(scrollInfo.equipmenID, 0, bagType));
        ConfigEquipmentPropertyInfo property = ConfigManager.inst.GetEquipmentProperty(bagType).GetDataByEquipIDAndEnhanceLevel(scrollInfo.equipmenID, 0);
        benefitContent.Init(property == null ? null : property.benefits);
        bottom.Init(bagType, scrollID);
    }

    public void Dispose()
    {
        equipComponent.Dispose();
        benefitContent.Dispose();
        bottom.Dispose();
    }
}
