/*
 * Lists every tendency skill as a toggleable item and shows details for the selected one. UpdateUI
 * builds the items and switches on the starting item's toggle. On a real change of selection,
 * OnToggleChanged calls UpdateDetail, which fills the labels and rebuilds the level table.
 * m_SelectedIndex is reset on each open so the first selection always draws, and both lists are
 * destroyed on close.
 */
using System.Collections.Generic;
using NGUITools = NGUITools;
using UI;
using UnityEngine;
using DB;

public class DragonTendencySkillsPopup : Popup 
{
    public class Parameter : PopupParameter
    {
        public DragonData dragonData;
        /// <summary>
        /// -1 means start at the dragon's current tendency skill; any other value must be a valid
        /// item index.
        /// </summary>
        public int startIndex = -1;
    }

    public GameObject m_ItemPrefab;
    public UIGrid m_Grid;
    public UILabel m_SkillName1;
    public UILabel m_SkillName2;
    public UILabel m_SkillLevel;
    public UILabel m_SkillBonus;
    public UILabel m_SkillDescription;
    public GameObject m_ActivePanel;
    public GameObject m_NotActivePanel;
    public UIScrollView m_LevelScrollView;
    public UIGrid m_LevelGrid;
    public GameObject m_OddPrefab;
    public GameObject m_EvenPrefab;
    public GameObject m_CurrentPrefab;
    private Parameter m_Parameter;

    /// <summary>
    /// Last index drawn by UpdateDetail; -1 makes the next toggle change draw.
    /// </summary>
    private int m_SelectedIndex = -1;
    private List<DragonTendencySkillItemRenderer> m_ItemList = new List<DragonTendencySkillItemRenderer>();
    private List<DragonTendencySkillLevelRenderer> m_LevelList = new List<DragonTendencySkillLevelRenderer>();

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        m_Parameter = orgParam as Parameter;
        m_SelectedIndex = -1;

        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        ClearData();
        ClearLevelList();
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void ClearData()
    {
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            DragonTendencySkillItemRenderer renderer = m_ItemList[i];
            renderer.gameObject.SetActive(false);
            GameObject.Destroy(renderer.gameObject);
        }
        m_ItemList.Clear();
    }

    private void UpdateUI()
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
            renderer.SetData(tendencyBoost, m_Parameter.dragonData);
            m_ItemList.Add(renderer);
        }

        m_Grid.Reposition();

        // The resulting index must be valid in m_ItemList. Only that item's first UIToggle is
        // switched on; UpdateUI never calls UpdateDetail itself.
        int selectedIndex = DragonUtils.GetDragonTendencySkillIDIndex(m_Parameter.dragonData);
        if (m_Parameter.startIndex != -1) selectedIndex = m_Parameter.startIndex;

        UIToggle[] allToggles = m_ItemList[selectedIndex].GetComponentsInChildren<UIToggle>(true);
        if (allToggles.Length > 0) allToggles[0].Set(true);
    }

    private void UpdateDetail(ConfigDragonTendencyBoostInfo boostInfo)
    {
        m_SkillName1.text = Utils.XLAT(boostInfo.localization);
        m_SkillName2.text = Utils.XLAT(boostInfo.localization);
        m_SkillDescription.text = Utils.XLAT(boostInfo.skill_description);

        DragonInfo dragonLevelInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(m_Parameter.dragonData.Level);

        m_SkillLevel.text = string.Format("Lv.{0}", dragonLevelInfo.tendency_skill_level);
        float bonus = boostInfo.display_value;
        // The percentage is tendency_skill_rate times display_value times 100: rate 0.5 and
        // display 0.2 give 10%.
        m_SkillBonus.text = dragonLevelInfo.tendency_skill_rate * bonus * 100 + "%";

        string tendencySkillID = DragonUtils.GetDragonTendencySkillID(m_Parameter.dragonData);
        bool isActive = tendencySkillID == boostInfo.ID;

        m_ActivePanel.SetActive(isActive);
        m_NotActivePanel.SetActive(!isActive);

        // Old rows are removed first so that switching skills does not stack tables.
        ClearLevelList();
        int skillLevel = dragonLevelInfo.tendency_skill_level;
        int levelCount = ConfigManager.inst.DB_ConfigDragon.GetDragonTendencySkillLevelCount();

        for (int i = 0; i < levelCount; i++)
        {
            int level = i + 1;
            GameObject levelObj = null;
            // The row for the dragon's current skill level uses the highlight prefab. Other rows
            // alternate by zero-based index: level 1 uses the even prefab, level 2 the odd one.
            if (skillLevel == level)
            {
                levelObj = MonoBehaviour.Instantiate(m_CurrentPrefab) as GameObject;
            }
            else if ((i & 1) == 0)
            {
                levelObj = MonoBehaviour.Instantiate(m_EvenPrefab) as GameObject;
            }
            else
            {
                levelObj = MonoBehaviour.Instantiate(m_OddPrefab) as GameObject;
            }

            if (levelObj)
            {
                levelObj.transform.parent = m_LevelGrid.transform;
                levelObj.transform.localScale = Vector3.one;
                levelObj.SetActive(true);

                DragonInfo pointInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonTendencySkillUnlockLevel(level);

                DragonTendencySkillLevelRenderer renderer = levelObj.GetComponent<DragonTendencySkillLevelRenderer>();
                // Each row shows the dragon level that unlocks this skill level and the fraction
                // rate times bonus, which the row renderer turns into a percentage.
                renderer.SetData(level, pointInfo.level, pointInfo.tendency_skill_rate * bonus);
                m_LevelList.Add(renderer);
            }
        }

        m_LevelGrid.Reposition();
        // Moves the scroll view back to its start after the new rows are laid out.
        m_LevelScrollView.ResetPosition();
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame. Detaching first removes rows from m_LevelGrid
    /// at once, so the Reposition in UpdateDetail lays out only the new rows.
    /// </summary>
    private void ClearLevelList()
    {
        for (int i = 0; i < m_LevelList.Count; i++)
        {
            DragonTendencySkillLevelRenderer renderer = m_LevelList[i];
            renderer.gameObject.SetActive(false);
            renderer.transform.parent = null;
            GameObject.Destroy(renderer.gameObject);
        }
        m_LevelList.Clear();
    }

    /// <summary>
    /// Ignores -1, when no toggle is on, and repeats of the drawn index, so details rebuild only
    /// when the selection actually changes.
    /// </summary>
    public void OnToggleChanged()
    {
        int selectedIndex = GetSelectedIndex();
        if (selectedIndex != -1 && selectedIndex != m_SelectedIndex)
        {
            m_SelectedIndex = selectedIndex;
            UpdateDetail(m_ItemList[m_SelectedIndex].tendencyBoost);
        }
    }

    /// <summary>
    /// Returns the lowest item index whose first UIToggle, counting inactive children, is on, or -1
    /// when none is.
    /// </summary>
    private int GetSelectedIndex()
    {
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            UIToggle[] allToggles = m_ItemList[i].GetComponentsInChildren<UIToggle>(true);
            if (allToggles.Length > 0)
            {
                if (allToggles[0].value) return i;
            }
        }
        return -1;
    }
}
