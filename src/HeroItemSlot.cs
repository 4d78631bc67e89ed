/*
 * An equipment slot; slots that share a Group act as a single-selection set. Selecting a slot
 * broadcasts to the group, and each slot then shows its highlight only if it was the sender. After
 * that, the click callback receives the slot's item. Pressing shows a delayed item tip and
 * releasing stops it. The check mark shows whether the item is equipped.
 */
using UnityEngine;
using DB;

public class HeroItemSlot : MonoBehaviour
{
    public UITexture m_Icon;
    public UITexture m_Quality;
    public UISprite m_Highlight;
    public GameObject m_Checked;
    public UILabel m_FreezeTime;

    private InventoryItemData m_ItemData;

    private OnHeroItemSlotClicked OnSlotClicked;

    private GroupMember m_GroupMember = new GroupMember();

    public void SetData(InventoryItemData itemData, Group group, OnHeroItemSlotClicked onSlotClicked)
    {
        m_ItemData = itemData;
        // SetGroup moves the slot out of any earlier group, so a reused slot stops receiving that
        // group's broadcasts.
        m_GroupMember.SetGroup(group);
        OnSlotClicked = onSlotClicked;
        m_GroupMember.OnReceived += OnReceived;

        if (itemData != null)
        {
			UpdateUI();
            // The highlight stays off until a selection broadcast from this slot turns it on.
            m_Highlight.gameObject.SetActive(false);
            BuilderFactory.Instance.HandyBuild(m_Icon, itemData.equipment.ImagePath);
            BuilderFactory.Instance.HandyBuild(m_Quality, itemData.equipment.QualityImagePath);
            // The freeze label is optional; when present, it is shown only for frozen items.
            if (m_FreezeTime != null)
            {
                m_FreezeTime.text = itemData.FreezeTime;
                NGUITools.SetActive(m_FreezeTime.gameObject,itemData.IsFreeze);
            }
        }
    }

    public InventoryItemData ItemData
    {
        get { return m_ItemData; }
    }

    /// <summary>
    /// Needs m_ItemData to be non-null; it refreshes the check mark from the item's equipped flag.
    /// </summary>
    public void UpdateUI()
    {
		SetChecked(m_ItemData.isEquipped);
    }
    
    public InventoryItemData GetData()
    {
        return m_ItemData;
    }

    public void OnClicked()
    {
        Selected();
    }

    public void OnItemPress()
    {
        Utils.DelayShowTip(m_ItemData.equipment.itemID, this.transform, m_ItemData.itemId);
    }

    public void OnItemRelease()
    {
        Utils.StopShowItemTip();
    }

    public void Selected()
    {
        // The broadcast runs before the callback, so every highlight already reflects the new
        // selection when the callback fires.
        m_GroupMember.Send(null);
        if (OnSlotClicked != null)
        {
            OnSlotClicked(m_ItemData);
        }
    }

    private void OnReceived(GroupMember sender, object data)
    {
        // Every group member receives the broadcast; only the sender turns its highlight on, and
        // the others turn theirs off.
        bool isSelected = sender == m_GroupMember;

        m_Highlight.gameObject.SetActive(isSelected);
    }

    private void SetChecked(bool check)
    {
		if (m_Checked)
        {
			m_Checked.SetActive(m_ItemData.isEquipped);
        }
    }
}
