/*
 * Draws one temple skill with its icon, mana cost, lock overlay and cooldown. SetTempleSkillInfo
 * stores the config and redraws. UpdateUI shows the cost when the skill is off cooldown and the
 * remaining time otherwise. The cost is coloured by lock state and by whether alliance mana covers
 * it. Clicking opens the skill info popup for that skill id.
 */
using DB;
using UnityEngine;

public class AllianceTempleSkillItem : MonoBehaviour
{
    [SerializeField]
    protected Color m_colorEnabled;
    [SerializeField]
    protected Color m_colorDisabled;
    [SerializeField]
    protected Color m_colorCostNotEnough;

    [SerializeField]
    protected GameObject m_lockRoot;
    [SerializeField]
    protected UITexture m_textureIcon;
    [SerializeField]
    protected UILabel m_labelMonaCost;

    [SerializeField]
    protected GameObject m_cdRoot;
    [SerializeField]
    protected GameObject m_costRoot;
    [SerializeField]
    protected UILabel m_labelCdTime;
    [SerializeField]
    protected UISprite m_textureMana;

    protected TempleSkillInfo m_templeSkillInfo;
    /// <summary>
    /// The icon is built once per item, on its first redraw with a skill set.
    /// </summary>
    protected bool m_spriteAlreadySetted = false;

    protected int CurrentManaPoint
    {
        get
        {
            var allianceData = PlayerData.inst.allianceData;
            if (allianceData != null)
            {
                return allianceData.manaPoint;
            }
            return 0;
        }
    }

    public void SetTempleSkillInfo(TempleSkillInfo templeSkillInfo)
    {
        m_templeSkillInfo = templeSkillInfo;
        UpdateUI();
    }

    public void UpdateUI()
    {
        // A null skill hides the item and skips the rest.
        gameObject.SetActive(m_templeSkillInfo != null);
        if (m_templeSkillInfo != null)
        {
            if (!m_spriteAlreadySetted)
            {
                BuilderFactory.Instance.HandyBuild(m_textureIcon, m_templeSkillInfo.IconPath, null, true);
                m_spriteAlreadySetted = true;
            }

            m_labelMonaCost.text = m_templeSkillInfo.spend.ToString();

            // The skill is unlocked once the temple level reaches its UnlockLevel. Locked skills
            // show the lock and have their icon and mana sprite greyed.
            var unlock = Utils.GetPlayerAllianceTempleLevel() >= m_templeSkillInfo.UnlockLevel;
            m_lockRoot.SetActive(!unlock);
            if (unlock)
            {
                GreyUtility.Normal(m_textureIcon.gameObject);
                GreyUtility.Normal(m_textureMana.gameObject);
            }
            else
            {
                GreyUtility.Grey(m_textureIcon.gameObject);
                GreyUtility.Grey(m_textureMana.gameObject);
            }
            var timestamp = DBManager.inst.DB_AllianceMagic.GetSkillCdTime(PlayerData.inst.allianceId,
                m_templeSkillInfo.internalId);
            // A value of 0 or less means no cooldown, so the cost shows. A positive value is
            // formatted into the cooldown label instead.
            if (timestamp <= 0)
            {
                m_cdRoot.SetActive(false);
                m_costRoot.SetActive(true);
                if (unlock)
                {
                    // For example, a spend of 50 with 40 mana uses the not-enough colour. Locked
                    // skills always use the disabled colour.
                    var enough = m_templeSkillInfo.spend <= CurrentManaPoint;
                    m_labelMonaCost.color = enough ? m_colorEnabled : m_colorCostNotEnough;
                }
                else
                {
                    m_labelMonaCost.color = m_colorDisabled;
                }
            }
            else
            {
                m_cdRoot.SetActive(true);
                m_costRoot.SetActive(false);
                m_labelCdTime.text = Utils.FormatTime(timestamp, false, false);
            }
        }

    }

    public void OnClicked()
    {
        UIManager.inst.OpenPopup("Alliance/DragonAltarSkillInfoPopup", new SkillInfoPopup.Parameter
        {
            itemId = m_templeSkillInfo.internalId,
        });
    }
}
