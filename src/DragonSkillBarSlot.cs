/*
 * Displays one dragon skill bar slot in one of three states: locked (the level unlock hint), empty
 * (a per-usability placeholder icon) or filled (skill icon, level, bonus level and optional star
 * level). SetData looks up the skill and slot config and redraws. Taps are split with a 0.3-second
 * timer: a single tap opens the skill details or a toast, and a double tap within the window
 * cancels that and asks the owning bar, through OnUnEquip, to remove the skill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;
using I2.Loc;

public class DragonSkillBarSlot : MonoBehaviour
{
    private const string TEXTURE_PATH = "Texture/Dragon/";

    public UITexture m_EmptyIcon;
    public UITexture m_SkillIcon;
    public UILabel m_SkillLevel;
    public UILabel m_SlotUnlockLevel;
    public UILabel m_extraLev;
    public GameObject m_LevelObject;
    public GameObject m_EmptyObject;
    public GameObject m_LockObject;
    public GameObject m_rootStarLevel;
    public UILabel m_labelStarLevel;

    public string Usability;
    public int SlotIndex;
    /// <summary>
    /// Set by the owning bar; invoked on a double tap and also handed to the detail popup.
    /// </summary>
    public OnDragonSkillUnEquipCallback OnUnEquip;

    private ConfigDragonSkillMainInfo m_DragonSkillMainInfo;
    private ConfigDragonSkillGroupInfo m_DragonSkillGroupInfo;
    private int m_UnlockLevel;
    private Coroutine m_DoubleClickRoutine;
    long _uid;

    /// <summary>
    /// An unknown skill id (including 0) leaves both config infos null, which marks the slot as
    /// empty. The unlock level depends only on SlotIndex, so SlotIndex must be set before this
    /// call.
    /// </summary>
    public void SetData(long uid, int skill_id)
    {
        _uid = uid;
        m_DragonSkillMainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(skill_id);
        m_DragonSkillGroupInfo = (m_DragonSkillMainInfo != null) ? ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupInfo(m_DragonSkillMainInfo.group_id) : null;
        m_UnlockLevel = ConfigManager.inst.DB_ConfigDragon.GetSlotUnlockLevel(SlotIndex);
        UpdateUI();
    }

    public ConfigDragonSkillMainInfo dragonSkill
    {
        get { return m_DragonSkillMainInfo; }
    }

    /// <summary>
    /// Returns 0 for an empty slot, the same value the bar uses for an empty entry.
    /// </summary>
    public int dragonSkillID
    {
        get { return (m_DragonSkillMainInfo != null) ? m_DragonSkillMainInfo.internalId : 0; }
    }

    /// <summary>
    /// Each tap restarts the timer, so the single-tap action fires 0.3 seconds after the latest tap
    /// unless OnDoubleClick stops it first.
    /// </summary>
    public void OnSingleClick()
    {
        if (m_DoubleClickRoutine != null)
        {
            StopCoroutine(m_DoubleClickRoutine);
            m_DoubleClickRoutine = null;
        }

        m_DoubleClickRoutine = StartCoroutine(SingleClickTimeout());
    }
    

    IEnumerator SingleClickTimeout()
    {
        yield return new WaitForSeconds(0.3f);
        // Clears the stored handle, so later taps see no pending timer.
        if(m_DoubleClickRoutine != null)
        {
            StopCoroutine(m_DoubleClickRoutine);
            m_DoubleClickRoutine = null;
        }

        if (!IsLocked())
        {
            if (m_DragonSkillMainInfo != null)
            {
                DragonSkillDetailPopup.Parameter parameter = new DragonSkillDetailPopup.Parameter();
                parameter.usability = Usability;
                parameter.skillId = m_DragonSkillMainInfo.internalId;
                // isDistribute false opens the detail popup for an already equipped skill.
                parameter.isDistribute = false;
                parameter.OnUnEquip = this.OnUnEquip;
                UIManager.inst.OpenPopup("Dragon/DragonSkillDetailPopup", parameter);
            }
            else
            {
                string content = ScriptLocalization.Get("dragon_skill_assign_empty_slot_tip");
                UIManager.inst.toast.Show(content);
            }
        }
        else
        {            
            Dictionary<string, string> para = new Dictionary<string, string>();
            para["num"] = m_UnlockLevel.ToString();
            string content = ScriptLocalization.GetWithPara("toast_dragon_skill_slot_locked", para);
            UIManager.inst.toast.Show(content);
        }

    }

    /// <summary>
    /// Checks run in order: a filled slot with a callback unequips before the lock check, then a
    /// locked slot shows its unlock level, and anything else shows the empty-slot tip.
    /// </summary>
    public void OnDoubleClick()
    {
        if(m_DoubleClickRoutine != null)
        {
            StopCoroutine(m_DoubleClickRoutine);
            m_DoubleClickRoutine = null;
        }
        if (m_DragonSkillMainInfo != null && OnUnEquip != null)
        {
            OnUnEquip(m_DragonSkillMainInfo.internalId);
        }
        else if (IsLocked())
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para["num"] = m_UnlockLevel.ToString();
            string content = ScriptLocalization.GetWithPara("toast_dragon_skill_slot_locked", para);
            UIManager.inst.toast.Show(content);
        }
        else
        {
            string content = ScriptLocalization.Get("dragon_skill_assign_empty_slot_tip");
            UIManager.inst.toast.Show(content);
        }
    }

    private void UpdateUI()
    {
        // The star root is hidden on every redraw and reshown only when the star level is above 0.
        m_rootStarLevel.SetActive(false);
        // The placeholder icon is built for every state. An unlisted usability maps to an empty
        // name, so the path is just the folder.
        BuilderFactory.Instance.HandyBuild(m_EmptyIcon, TEXTURE_PATH + GetEmptyIconPath(Usability), null, true, false, string.Empty);
        int extraLevel = 0;
        if (m_DragonSkillMainInfo != null)
        {
            extraLevel = DBManager.inst.DB_Artifact.GetExtarLevel(_uid, m_DragonSkillMainInfo.group_id);
        }
        // Bonus levels appear as "+N" only when above 0; otherwise the label is blank.
        m_extraLev.text = extraLevel > 0 ? "+" +extraLevel:string.Empty;
        if (!IsLocked())
        {
            if (m_DragonSkillMainInfo != null)
            {
                BuilderFactory.Instance.HandyBuild(m_SkillIcon, m_DragonSkillGroupInfo.IconPath, null, true, false, string.Empty);
                m_SkillLevel.text = m_DragonSkillMainInfo.level.ToString();
                if (PlayerData.inst.dragonData != null)
                {
                    int starLevel = PlayerData.inst.dragonData.GetSkillGroupStarLevel(m_DragonSkillMainInfo.group_id);
                    if (starLevel > 0)
                    {
                        m_rootStarLevel.SetActive(true);
                        m_labelStarLevel.text = starLevel.ToString();
                    }
                }

                m_LevelObject.SetActive(true);
                m_EmptyObject.SetActive(false);
                m_LockObject.SetActive(false);
            }
            else
            {
                m_SkillIcon.mainTexture = null;
				
				m_LevelObject.SetActive(false);
                m_EmptyObject.SetActive(true);
                m_LockObject.SetActive(false);
            }

        }
        else
        {
            m_SkillIcon.mainTexture = null;

			m_LevelObject.SetActive(false);
            m_EmptyObject.SetActive(false);
            m_LockObject.SetActive(true);

            m_SlotUnlockLevel.text = "Lv. " + m_UnlockLevel.ToString();
        }

    }

    /// <summary>
    /// A slot is locked when its index reaches the unlocked count for the dragon's level: with
    /// skill_slot 3, indexes 0 to 2 are open and 3 to 7 are locked.
    /// </summary>
    private bool IsLocked()
    {
        DragonInfo dragonInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level);
        int unlockSlotCount = dragonInfo.skill_slot;
        return SlotIndex >= unlockSlotCount;
    }

    static string GetEmptyIconPath(string type)
    {
        switch (type)
        {
            case "attack":
                return "icon_dragon_skill_attack";
            case "defend":
                return "icon_dragon_skill_defense";
            case "gather":
                return "icon_dragon_skill_gather";
            case "attack_monster":
                return "icon_dragon_skill_monster";
            default:
                return string.Empty;
        }
    }
}
