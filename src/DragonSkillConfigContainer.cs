/*
 * Builds a scrollable grid with one DragonSkillConfigSlot per skill group for a given usability.
 * It passes each slot the shared OnEquip callback and refreshes every slot when the local player's
 * dragon data changes. UpdateUI always clears the previous slots before instantiating new ones
 * from the prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;

public class DragonSkillConfigContainer : MonoBehaviour
{
    public OnDragonSkillEquipCallback OnEquip;

    public UIGrid m_Grid;
    public UIScrollView m_ScrollView;
    public GameObject m_ItemPrefab;
    
    private List<DragonSkillConfigSlot> m_SkillConfigList = new List<DragonSkillConfigSlot>();

    private void OnEnable()
    {
        DBManager.inst.DB_Dragon.onDataChanged += OnDragonDataChanged;
    }

    private void OnDisable()
    {
        if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown)
        {
            DBManager.inst.DB_Dragon.onDataChanged -= OnDragonDataChanged;
        }
    }

    private void OnDragonDataChanged(long generalID)
    {
        if (generalID == PlayerData.inst.uid)
        {
            for (int i = 0; i < m_SkillConfigList.Count; i++)
            {
                m_SkillConfigList[i].UpdateUI();
            }
        }
    }

    public void UpdateUI(string usability, List<ConfigDragonSkillGroupInfo> dragonSkillGroupList)
    {
        Clear();

        for (int i = 0; i < dragonSkillGroupList.Count; i++)
        {
            ConfigDragonSkillGroupInfo skillGrouInfo = dragonSkillGroupList[i];
            // The prefab may be stored inactive, so each copy is activated explicitly.
            GameObject itemGo = Instantiate(m_ItemPrefab) as GameObject;
            itemGo.SetActive(true);
            itemGo.transform.parent = m_Grid.transform;
			// Setting transform.parent keeps the world scale, so the local scale is reset to one
			// to match the grid.
			itemGo.transform.localScale = Vector3.one;
            DragonSkillConfigSlot skillConfigSlot = itemGo.GetComponent<DragonSkillConfigSlot>();
            skillConfigSlot.SetData(usability, skillGrouInfo, OnEquip);
            m_SkillConfigList.Add(skillConfigSlot);
        }
        // Runs after all slots are added, and the scroll view is reset so the list starts at its
        // top.
        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    public void Clear()
    {
        for (int i = 0; i < m_SkillConfigList.Count; i++)
        {
            DragonSkillConfigSlot skillConfigSlot = m_SkillConfigList[i];
            // Destroy is deferred to the end of the frame, so the slot is detached first; this
            // keeps it out of the grid when Reposition runs in the same frame.
            skillConfigSlot.transform.parent = null;
            Destroy(skillConfigSlot.gameObject);
        }
        m_SkillConfigList.Clear();
    }
}
