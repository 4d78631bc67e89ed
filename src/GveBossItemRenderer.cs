/*
 * Renders one boss row in the GVE boss list. SetData stores the boss config, its index and two
 * callbacks, fills the header and applies the current collapsed or expanded state. Toggling flips
 * that state, updates the visible parts and notifies the owner so the outer table can lay itself
 * out again. The reward and troop grids are built only the first time the row expands. The rally
 * button reports the stored index back through the rally callback.
 */
using UnityEngine;
using System;

public class GveBossItemRenderer : MonoBehaviour
{
    public UITexture m_BossIcon;
    public UILabel m_LevelAndName;
    public UILabel m_TroopCount;
    public UIButton m_RallyButton;
    public GameObject m_CollapsedIcon;
    public GameObject m_CollapsedFrame;
    public GameObject m_ExpandIcon;
    public GameObject m_ExpandFrame;
    public GameObject m_ExpandRoot;

    public UITable m_Table;
    public UIGrid m_RewardGrid;
    public GameObject m_RewardPrefab;
    public UIGrid m_TroopGrid;
    public GameObject m_TroopPrefab;
    public UILabel m_RefreshTime;

    private ConfigGveBossData m_BossData;
    private int m_Index;
    private Action m_OnChanged;
    private Action<int> m_OnRally;

    /// <summary>
    /// Set once the detail grids are filled, so later expands don't add their entries a second
    /// time.
    /// </summary>
    private bool m_Initialized;
    /// <summary>
    /// Starts false, so a new row opens collapsed.
    /// </summary>
    private bool m_Expand;

    public void SetData(ConfigGveBossData bossData, int index, Action onchanged, Action<int> onrally)
    {
        // The row's inner table is switched off while data is assigned; InitOnce later asks it to
        // reposition once the details exist.
        m_Table.enabled = false;
        m_Index = index;
        m_BossData = bossData;
        m_OnChanged = onchanged;
        m_OnRally = onrally;
        UpdateInfo();
        UpdateDetails();
    }

    public void OnExpandOrCollapse()
    {
        m_Expand = !m_Expand;
        UpdateDetails();
        // A null callback simply skips the notification; the row still toggles.
        if (m_OnChanged != null)
        {
            m_OnChanged();
        }
    }

    private void UpdateInfo()
    {
        BuilderFactory.Instance.HandyBuild(m_BossIcon, m_BossData.ImagePath, null);
        // Produces text such as "Lv.5 " followed by the localized boss name.
        m_LevelAndName.text = string.Format("Lv.{0} {1}", m_BossData.boss_level, I2.Loc.ScriptLocalization.Get(m_BossData.name, true));
        m_TroopCount.text = Utils.FormatThousands(m_BossData.TroopCount.ToString());
        m_RefreshTime.text = Utils.FormatTime(m_BossData.refresh_time, false, false);
    }

    private void UpdateDetails()
    {
        m_CollapsedIcon.SetActive(!m_Expand);
        m_CollapsedFrame.SetActive(!m_Expand);
        m_ExpandIcon.SetActive(m_Expand);
        m_ExpandFrame.SetActive(m_Expand);
        m_ExpandRoot.SetActive(m_Expand);
        if (m_Expand)
        {
            InitOnce();
        }
    }

    public void OnRally()
    {
        if (m_OnRally != null)
        {
            m_OnRally(m_Index);
        }
    }

    /// <summary>
    /// All three reward lists go into the same grid, in the order base, kill, advance, and each
    /// call repositions the grid. The troop grid is filled after them.
    /// </summary>
    private void InitOnce()
    {
        if (!m_Initialized)
        {
            m_Initialized = true;
            UpdateRewards(m_BossData.BaseRewards);
            UpdateRewards(m_BossData.KillRewards);
            UpdateRewards(m_BossData.AdvanceRewards);
            UpdateTroops();
            m_Table.repositionNow = true;
        }
    } 

    private void UpdateTroops()
    {
        var recordList = m_BossData.Units.GetUnitList();
        for (int i = 0; i < recordList.Count; ++i )
        {
            GameObject item = Utils.DuplicateGOB(m_TroopPrefab, m_TroopGrid.transform);
            item.SetActive(true);
            UnitGroup.UnitRecord unitRecord = recordList[i];
            var itemChanger = item.GetComponent<GveBossTroopRenderer>();
            itemChanger.SetData(unitRecord);
        }
        m_TroopGrid.Reposition();
    }

    private void UpdateRewards(Reward rewards)
    {
        var recordList = rewards.GetRewards();
        for (int i = 0; i < recordList.Count; ++i )
        {
            GameObject item = Utils.DuplicateGOB(m_RewardPrefab, m_RewardGrid.transform);
            item.SetActive(true);
            Reward.RewardsValuePair reward = recordList[i];
            var itemChanger = item.GetComponent<GveBossRewardRenderer>();
            itemChanger.SetData(reward);
        }
        m_RewardGrid.Reposition();
    }
}
