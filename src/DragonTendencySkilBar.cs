/*
 * Builds one icon per tendency skill into a grid and replaces the previous set on each rebuild. It
 * rebuilds on Start and on every later enable, so icons reflect the dragon's current tendency.
 */
using System;
using System.Collections.Generic;
using NGUITools = NGUITools;
using UnityEngine;
using DB;

public class DragonTendencySkilBar : MonoBehaviour 
{
    public GameObject m_ItemPrefab;
    public UIGrid m_Grid;

    private bool m_Start = false;
    private List<DragonTendencySkillItemRenderer> m_ItemList = new List<DragonTendencySkillItemRenderer>();

    private void Start()
    {
        m_Start = true;
        
        UpdateUI();
    }

    private void OnEnable()
    {
        // Unity calls OnEnable before Start on first activation; the flag stops that first call
        // from building ahead of Start.
        if (m_Start) UpdateUI();
    }

    private void ClearData()
    {
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            DragonTendencySkillItemRenderer renderer = m_ItemList[i];
            // Destroy takes effect only at the end of the frame, so the object is deactivated to
            // disappear at once.
            renderer.gameObject.SetActive(false);
            GameObject.Destroy(renderer.gameObject);
        }
        m_ItemList.Clear();
    }

    public void UpdateUI()
    {
        ClearData();

        int count = DragonUtils.GetDragonTendencySkillCount();
        for (int i = 0; i < count; i++)
        {
            ConfigDragonTendencyBoostInfo tendencyBoost = ConfigManager.inst.DB_ConfigDragonTendencyBoost.Get(DragonUtils.DRAGON_TENDENCY_SKILL_IDS[i]);

            GameObject itemObj = MonoBehaviour.Instantiate(m_ItemPrefab) as GameObject;
            itemObj.transform.parent = m_Grid.transform;
            itemObj.transform.localScale = Vector3.one;
            itemObj.SetActive(true);

            DragonTendencySkillItemRenderer renderer = itemObj.GetComponent<DragonTendencySkillItemRenderer>();
            // Index lets a click open the skills popup at this slot.
            renderer.Index = i;
            renderer.SetData(tendencyBoost, PlayerData.inst.dragonData);
            m_ItemList.Add(renderer);
        }

        m_Grid.Reposition();
    }
}
