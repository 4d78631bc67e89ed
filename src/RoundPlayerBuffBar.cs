/*
 * Shows up to four battle buffs of a round participant as icons in list order, with m_Etc shown
 * when there are more.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;

public class RoundPlayerBuffBar : MonoBehaviour
{
    public const int MAX_BUFFS = 4;

    public RoundPlayerBuffSlot[] m_Slots;

    public GameObject m_Etc;

    public void SetBuffs(List<BattleBuff> buffs)
    {
        HideAll();
        // The literal 4 matches MAX_BUFFS; unlike MyPlayerBuffBar, exceptions here are not caught.
        for (int i = 0; i < buffs.Count && i < 4; i++)
        {
            DragonKnightTalentBuffInfo buffInfo = ConfigManager.inst.DBDragonKnightTalentBuff.GetData(buffs[i].BuffId);
            m_Slots[i].SetData(buffInfo);
            m_Slots[i].SetActive(true);
        }

        // Example: 5 buffs fill all four slots and show m_Etc.
        m_Etc.SetActive(buffs.Count > 4);
    }

    public void HideAll()
    {
        for (int i = 0; i < MAX_BUFFS; i++)
        {
            m_Slots[i].SetActive(false);
        }
        m_Etc.SetActive(false);
    }
}
