/*
 * Lists the player's gems that fit one equipment socket and embeds the chosen one. OnOpen picks
 * localized texts by slot type. UpdateUI then clones a slot template for each gem of the requested
 * slot type and gem type that is not already inlaid, and sorts the clones by level. Each slot
 * reports taps to OnGemSelected. The embed button sends that gem, the inventory item and the
 * socket index to GemManager. On success the caller's callback runs, the clones are destroyed and
 * the popup closes.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class EquipmentGemInsetPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public GemConstant.SlotType slotType;
        public GemConstant.GemType gemType;
        public int slotIndex;
        public DB.InventoryItemData inventoryData;
        public Action callback;
    }

    public GameObject m_GemItemSlot;
    public GameObject m_NoGemItem;
    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;
    public UILabel title;
    public UILabel tip;
    public UILabel emptyTip;
    public HelpBtnComponent bt;

    private List<GemItemSlot> m_ItemList = new List<GemItemSlot>();

    private Parameter m_Parameter;
    private GemItemSlot m_CurrentSelection;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        m_Parameter = orgParam as Parameter;

        // Regular gem keys are the default; the dragon_knight slot type swaps in runestone texts
        // and its own help id.
        string titleStr = "forge_armory_gemstone_socket_subtitle";
        string tipStr = "toast_forge_gemstone_select_gemstone";
        string emptyStr = "forge_armory_no_suitable_gemstones_description";
        if (m_Parameter.slotType == GemConstant.SlotType.dragon_knight)
        {
            titleStr = "forge_armory_dk_runestone_socket_subtitle"; 
            tipStr = "toast_forge_dk_runestone_select_gemstone"; 
            emptyStr = "forge_armory_dk_no_suitable_runestones_description";
            bt.ID = "help_forge_dk_embed_runestone";
        }
        title.text = Utils.XLAT(titleStr);
        tip.text = Utils.XLAT(tipStr);
        emptyTip.text = Utils.XLAT(emptyStr);
        
        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }

    public void OnClosePressed()
    {
        ClearData();
        UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// Embedding needs a remembered slot that is still marked Selected, because the last reported
    /// slot may have been deselected since. If the request fails, nothing happens and the popup
    /// stays open.
    /// </summary>
    public void OnEmbedGemPressed()
    {
        if (m_CurrentSelection != null && m_CurrentSelection.Selected)
        {
            GemManager.Instance.Embed(
                m_CurrentSelection.GemData,
                m_Parameter.inventoryData,
                m_Parameter.slotIndex,
                (ret, data) =>
                {
                    if (ret)
                    {
                        if (m_Parameter.callback != null)
                        {
                            m_Parameter.callback();
                        }
                        OnClosePressed();
                        AudioManager.Instance.StopAndPlaySound("sfx_city_gemstone_embed");
                    }
                });
        }
        else
        {
            string tipStr = "toast_forge_gemstone_select_gemstone";
            if (m_Parameter.slotType == GemConstant.SlotType.dragon_knight)
            {
                tipStr = "toast_forge_armory_dk_select_gemstone";
            }
            UIManager.inst.toast.Show(Utils.XLAT(tipStr), null, 2f, true);
        }
    }

    /// <summary>
    /// Unity's Destroy takes effect only at the end of the frame, so each clone is first hidden and
    /// detached. That way the grid no longer sees it when UpdateUI repositions in the same frame.
    /// </summary>
    void ClearData()
    {
        foreach (GemItemSlot itemSlot in m_ItemList)
        {
            itemSlot.gameObject.SetActive(false);
            itemSlot.transform.parent = null;
            Destroy(itemSlot.gameObject);
        }
        m_ItemList.Clear();
    }

    void UpdateUI()
    {
        ClearData();
        List<DB.GemData> gemList = DB.DBManager.inst.DB_Gems.GetGemDatasBySlotType(m_Parameter.slotType);
        for (int i = 0; i < gemList.Count; i++)
        {
            DB.GemData gemData = gemList[i];
            // Only gems of the requested gem type that are not already set in an item are listed.
            if (gemData.GemType == m_Parameter.gemType && !gemData.Inlaid)
            {
                GameObject item = UnityEngine.Object.Instantiate(m_GemItemSlot);
                item.SetActive(true);
                // Assigning transform.parent keeps the world placement, so local position,
                // rotation and scale are reset to seat the clone under the grid.
                item.transform.parent = m_Grid.transform;
                item.transform.localPosition = Vector3.zero;
                item.transform.localRotation = Quaternion.identity;
                item.transform.localScale = Vector3.one;
                GemItemSlot slot = item.GetComponent<GemItemSlot>();
                slot.SetData(gemData, OnGemSelected);
                m_ItemList.Add(slot);
            }
        }

        m_NoGemItem.SetActive(m_ItemList.Count == 0);
        m_Grid.sorting = UIGrid.Sorting.Custom;
        m_Grid.onCustomSort = Comparison;
        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    /// <summary>
    /// Orders higher levels first, then lower internalId first. Example: levels 3 and 5 give 5 - 3
    /// = 2, a positive result, so the level 5 slot comes first.
    /// </summary>
    private static int Comparison(Transform x, Transform y)
    {
        GemItemSlot slot1 = x.GetComponent<GemItemSlot>();
        GemItemSlot slot2 = y.GetComponent<GemItemSlot>();
        int speEffLv = slot2.GemConfig.level - slot1.GemConfig.level;
        if (speEffLv != 0)
        {
            return speEffLv;
        }
        return slot1.GemConfig.internalId - slot2.GemConfig.internalId;
    }

    private void OnGemSelected(GemItemSlot gemData)
    {
        m_CurrentSelection = gemData;
    }
}
