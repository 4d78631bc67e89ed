/*
 * Manages one usability's row of eight dragon skill slots (such as attack or gather). It fills the
 * slots from the dragon's stored skill bar and changes them locally on equip or unequip. Each
 * change sends the whole unlocked column to the server through "dragon:updateSkillColumn" and
 * shows a toast when the request succeeds. SetData must run first so m_Usability is set, and the
 * bar refreshes itself whenever the local player's dragon data changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;
using I2.Loc;

public class DragonSkillBar : MonoBehaviour
{
    private const int DRAGON_SKILL_BAR_SLOT_COUNT = 8;

    public DragonSkillBarSlot[] m_Slots;
    private string m_Usability;

    private void OnEnable()
    {
        DBManager.inst.DB_Dragon.onDataChanged += OnDragonDataChanged;
    }

    private void OnDisable()
    {
        // The table is touched only while the engine is available and not shutting down.
        if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown)
        {
            DBManager.inst.DB_Dragon.onDataChanged -= OnDragonDataChanged;
        }
    }

    private void OnDragonDataChanged(long generalID)
    {
        if (generalID == PlayerData.inst.uid)
        {
            UpdateUI();
        }
    }

    public void SetData(string usability)
    {
        m_Usability = usability;
        UpdateUI();
    }

    private void UpdateUI()
    {
        // A null list, or one shorter than eight, leaves the remaining slots empty (skill id 0).
        // Each slot is also given its index, usability and the unequip callback that the slot
        // calls back into.
        List<int> skillList = PlayerData.inst.dragonData.Skills.GetSkillBar(m_Usability);
        for (int i = 0; i < DRAGON_SKILL_BAR_SLOT_COUNT; i++)
        {
            m_Slots[i].Usability = m_Usability;
            m_Slots[i].SlotIndex = i;
            m_Slots[i].OnUnEquip = UnEquip;
            if (skillList != null && i < skillList.Count)
            {
                m_Slots[i].SetData(PlayerData.inst.dragonData.Uid, skillList[i]);
            }
            else
            {
                m_Slots[i].SetData(PlayerData.inst.uid, 0);
            }
        }
    }

    /// <summary>
    /// Does nothing if the skill is already on the bar or no unlocked slot is free. The slot is
    /// filled locally before the request, and the callback only reports success.
    /// </summary>
    public void Equip(int skill_id)
    {
        DragonSkillBarSlot equippedSlot = GetEquippedSlot(skill_id);
        if (equippedSlot == null)
        {
            DragonSkillBarSlot freeSlot = GetFreeSlot();
            if (freeSlot != null)
            {
                freeSlot.SetData(PlayerData.inst.uid, skill_id);
                UpdateServerDatabase(
                    (bool ret, object data) => 
                    {
                        if (ret)
                        {
                            ConfigDragonSkillGroupInfo group_info = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupBySkillId(skill_id);
                            Dictionary<string, string> para = new Dictionary<string, string>();
                            para["skill"] = Utils.XLAT(group_info.localization_name);
                            string assignSuccess = ScriptLocalization.GetWithPara("toast_dragon_skill_assign_success", para);
                            UIManager.inst.toast.Show(assignSuccess);

                            AudioManager.Instance.StopAndPlaySound("sfx_city_dragon_skill_assign");
                        }
                    }
                );
            }
        }
    }

    /// <summary>
    /// Compacts the unlocked slots by shifting later skills left. With 4 unlocked slots holding
    /// [A,B,C,D], unequipping B gives [A,C,D,0]; the last unlocked slot is always cleared.
    /// </summary>
    public void UnEquip(int skill_id)
    {
        DragonSkillBarSlot equippedSlot = GetEquippedSlot(skill_id);
        if (equippedSlot != null)
        {
            DragonInfo dragonInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level);
            int unlockSlotCount = dragonInfo.skill_slot;

            for (int i = equippedSlot.SlotIndex; i < unlockSlotCount - 1; i++)
            {
                m_Slots[i].SetData(PlayerData.inst.uid, m_Slots[i + 1].dragonSkillID);
            }
            m_Slots[unlockSlotCount - 1].SetData(PlayerData.inst.uid, 0);

            UpdateServerDatabase(
                (bool ret, object data) =>
                {
                    if (ret)
                    {
                        ConfigDragonSkillGroupInfo group_info = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupBySkillId(skill_id);
                        Dictionary<string, string> para = new Dictionary<string, string>();
                        para["skill"] = Utils.XLAT(group_info.localization_name);
                        string unassignSuccess = ScriptLocalization.GetWithPara("toast_dragon_skill_unassign_success", para);
                        UIManager.inst.toast.Show(unassignSuccess);
                    }
                }
            );
        }
    }

    private void UpdateServerDatabase(System.Action<bool, object> callback)
    {
        // Build skillColumn
        Hashtable skillColumn = new Hashtable();
        // The payload has the shape {"skill_column": {usability: [ids]}}, so only this bar's
        // column is sent.
        skillColumn[m_Usability] = GetUpdateParameters();

        Hashtable postData = new Hashtable();
        postData["skill_column"] = skillColumn;

        MessageHub.inst.GetPortByAction("dragon:updateSkillColumn").SendRequest(postData, callback);
    }

    /// <summary>
    /// The list length equals the unlocked slot count for the current level, with 0 for empty
    /// slots. With 3 unlocked slots holding only skill 12 in slot 0, it yields [12, 0, 0].
    /// </summary>
    private ArrayList GetUpdateParameters()
    {
        ArrayList skill_list = new ArrayList();
        DragonInfo dragonInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level);
        for (int i = 0, count = dragonInfo.skill_slot; i < count; i++)
        {
            if (m_Slots[i].dragonSkill == null)
            {
                skill_list.Add(0);
            }
            else
            {
                skill_list.Add(m_Slots[i].dragonSkill.internalId);
            }
        }
        return skill_list;
    }

    /// <summary>
    /// Only unlocked slots are searched, and the lowest free index wins.
    /// </summary>
    private DragonSkillBarSlot GetFreeSlot()
    {
        DragonInfo dragonInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level);
        for (int i = 0, count = dragonInfo.skill_slot; i < count; i++)
        {
            if (m_Slots[i].dragonSkill == null)
            {
                return m_Slots[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Searches all eight slots, locked ones included.
    /// </summary>
    private DragonSkillBarSlot GetEquippedSlot(int skill_id)
    {
        for (int i = 0; i < DRAGON_SKILL_BAR_SLOT_COUNT; i++)
        {
            if (m_Slots[i].dragonSkill != null && m_Slots[i].dragonSkill.internalId == skill_id)
            {
                return m_Slots[i];
            }
        }
        return null;
    }
}
