using UnityEngine;

/// <summary>
/// One of the hero's saved equipment sets in the profile: its number, marked while it is the set
/// worn.
/// </summary>
public class EquipmentSwitchSlot : MonoBehaviour
{
    public UILabel slotLabel;
    public GameObject selected;

    public void SetData(EquipmentType type, int slot, int activeIndex)
    {
        slotLabel.text = slot.ToString();
        NGUITools.SetActive(selected, slot == activeIndex);
    }
}
