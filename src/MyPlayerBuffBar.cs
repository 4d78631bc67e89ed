/*
 * Shows the first MAX_BUFFS battle buffs as icons in list order and shows m_Etc when more buffs
 * exist.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;

public class MyPlayerBuffBar : MonoBehaviour
{
    public const int MAX_BUFFS = 4;

    public MyPlayerBuffSlot[] m_Slots;

    public GameObject m_Etc;

    public void SetBuffs(List<BattleBuff> buffs)
    {
        // Any exception while filling slots is swallowed, leaving whatever slots were already
        // shown.
        try
        {
            HideAll();
            // MAX_BUFFS must stay equal to the slot array length.
            for (int i = 0; i < buffs.Count && i < MAX_BUFFS; i++)
            {
                DragonKnightTalentBuffInfo buffInfo = ConfigManager.inst.DBDragonKnightTalentBuff.GetData(buffs[i].BuffId);
                m_Slots[i].SetData(buffInfo);
                m_Slots[i].SetActive(true);
            }

            // Example: 6 buffs fill slots 0 to 3 and show m_Etc; 4 buffs fill all slots and hide
            // it.
            m_Etc.SetActive(buffs.Count > MAX_BUFFS);
        }
        catch
        {
        }
    }

    public void HideAll()
    {
        // Assumes at least MAX_BUFFS slots are assigned.
        for (int i = 0; i < MAX_BUFFS; i++)
        {
            m_Slots[i].SetActive(false);
        }
        m_Etc.SetActive(false);
    }
}
