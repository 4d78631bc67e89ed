/*
 * Displays one temple level as a column of skills split into attack, defense and development
 * grids. The parent dialog sets the level once, which triggers UpdateUI, and later calls UpdateUI
 * on each tick. Each refresh looks up the level's skills per group, reuses or creates one item per
 * skill id, passes it its config, and repositions the three grids.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllianceTempleSkillGroupItem : MonoBehaviour {

    [SerializeField]
    protected Color m_labelEnabledColor;

    [SerializeField]
    protected Color m_labelDisabledColor;

	[SerializeField]
    private AllianceTempleSkillItem m_skillItemTemplate;

    [SerializeField]
    protected UILabel m_labelLevel;

    [SerializeField]
    protected UIGrid m_attackSkillContainer;

    [SerializeField]
    protected UIGrid m_defendSkillContainer;

    [SerializeField]
    protected UIGrid m_developSkillContainer;

    /// <summary>
    /// Skill items keyed by skill internalId, so repeated refreshes reuse the same instance.
    /// </summary>
    protected Dictionary<int, AllianceTempleSkillItem> m_allTempleSkillItem = new Dictionary<int, AllianceTempleSkillItem>();

    protected int m_allianceTempleLevel;

    public void SetAllianceTempleLevel(int allianceTempleLevel)
    {
        m_allianceTempleLevel = allianceTempleLevel;
        UpdateUI();
    }

    public void UpdateUI()
    {
        var currentLevel = Utils.GetPlayerAllianceTempleLevel();
        // The level label uses the enabled colour once the alliance temple has reached this row's
        // level.
        var enabled = currentLevel >= m_allianceTempleLevel;
        m_labelLevel.color = enabled ? m_labelEnabledColor : m_labelDisabledColor;
        m_labelLevel.text = I2.Loc.ScriptLocalization.Get("id_lv", true) + m_allianceTempleLevel;

        var attackSkillInfos = ConfigManager.inst.DB_TempleSkill.GetByLevelAndGroup(m_allianceTempleLevel,
            "attack");
        foreach (var attackSkillInfo in attackSkillInfos)
        {
            GetAllianceTempleSkillItem(attackSkillInfo).SetTempleSkillInfo(attackSkillInfo);
        }
        var defendSkillInfos = ConfigManager.inst.DB_TempleSkill.GetByLevelAndGroup(m_allianceTempleLevel,
            "defense");
        foreach (var defenseSkillInfo in defendSkillInfos)
        {
            GetAllianceTempleSkillItem(defenseSkillInfo).SetTempleSkillInfo(defenseSkillInfo);
        }
        var developSkillInfos = ConfigManager.inst.DB_TempleSkill.GetByLevelAndGroup(m_allianceTempleLevel,
            "development");
        foreach (var developmentSkillInfo in developSkillInfos)
        {
            GetAllianceTempleSkillItem(developmentSkillInfo).SetTempleSkillInfo(developmentSkillInfo);
        }

        m_attackSkillContainer.repositionNow = true;
        m_attackSkillContainer.Reposition();
        m_defendSkillContainer.repositionNow = true;
        m_defendSkillContainer.Reposition();
        m_developSkillContainer.repositionNow = true;
        m_developSkillContainer.Reposition();
    }

    /// <summary>
    /// Maps the group string to its grid. Any other group returns null.
    /// </summary>
    protected Transform GetTempleSkillContainer(TempleSkillInfo templeSkillInfo)
    {
        if (templeSkillInfo.Group == "attack")
        {
            return m_attackSkillContainer.transform;
        }
        if (templeSkillInfo.Group == "defense")
        {
            return m_defendSkillContainer.transform;
        }
        if (templeSkillInfo.Group == "development")
        {
            return m_developSkillContainer.transform;
        }
        return null;
    }

    /// <summary>
    /// The first request for a skill id clones the template into the grid for its group with unit
    /// scale and stores the clone. Later requests return the stored item.
    /// </summary>
    protected AllianceTempleSkillItem GetAllianceTempleSkillItem(TempleSkillInfo templeSkillInfo)
    {
        if (m_allTempleSkillItem.ContainsKey(templeSkillInfo.internalId))
        {
            return m_allTempleSkillItem[templeSkillInfo.internalId];
        }

        var go = GameObject.Instantiate(m_skillItemTemplate.gameObject) as GameObject;
        go.transform.SetParent(GetTempleSkillContainer(templeSkillInfo));
        go.transform.localScale = Vector3.one;
        var item = go.GetComponent<AllianceTempleSkillItem>();
        m_allTempleSkillItem.Add(templeSkillInfo.internalId, item);
        return item;
    }
}
