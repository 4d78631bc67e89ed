/*
 * Shows one talent-tree node from the player talent config. Setting talentTreeId looks up the
 * talent's highest and current level rows. It then fills the name and level text, and greys the
 * icon and dims the level colour unless the tree's requirements are complete. The icon texture is
 * rebuilt only when the id changes, so setting the same id again just refreshes the text and
 * colours.
 */
using UnityEngine;

/// <summary>
/// A node of the lord's talent tree: the talent's icon, name and learned level out of its
/// highest, greyed while the node's requirements are not met.
/// </summary>
public class TalentSlot : MonoBehaviour
{
    [System.Serializable]
    public class Panel
    {
        public Color CL_enable, CL_disable;
        public UITexture icon;
        public UILabel talentName;
        public UILabel talentLevel;
    }

    public Panel panel;

    private int _talentTreeId;

    public bool hideTitle
    {
        set { panel.talentName.gameObject.SetActive(!value); }
    }

    /// <summary>
    /// The tree node shown; 0 is ignored.
    /// </summary>
    public int talentTreeId
    {
        get { return _talentTreeId; }
        set
        {
            if (value == 0)
                return;
            PlayerTalentInfo maxInfo = ConfigManager.inst.DB_PlayerTalent.GetMaxLevelTalentByTalentTreeId(value);
            PlayerTalentInfo curInfo = ConfigManager.inst.DB_PlayerTalent.GetCurrentLevelTalentByTalentTreeId(value);
            // With no max-level row, the id is not stored and the slot keeps what it showed
            // before.
            if (maxInfo == null)
                return;
            if (_talentTreeId != value)
                BuilderFactory.Instance.HandyBuild(panel.icon, maxInfo.imagePath, null, true, false);
            _talentTreeId = value;
            panel.talentName.text = maxInfo.Loc_name;
            // No current-level row means the talent is unlearned, so it shows level 0, e.g. "0/5"
            // when maxLevel is 5.
            panel.talentLevel.text = string.Format("{0}/{1}", curInfo == null ? 0 : curInfo.level, maxInfo.maxLevel);
            if (ConfigManager.inst.DB_PlayerTalent.IsTalentTreeRequirementsComplete(value))
            {
                GreyUtility.Normal(panel.icon.gameObject);
                panel.talentLevel.color = panel.CL_enable;
            }
            else
            {
                GreyUtility.Grey(panel.icon.gameObject);
                panel.talentLevel.color = panel.CL_disable;
            }
            // Each successful set shows the name again, undoing an earlier hideTitle = true.
            hideTitle = false;
        }
    }

    public void ToggleBoxcollider(bool enable)
    {
        panel.icon.GetComponent<BoxCollider>().enabled = enable;
    }
}
