/*
 * Benefit-type skill slot that adds nothing to its base skill slot.
 */
using UnityEngine;

public class AllianceWar_MainDlg_Skill_Benefit_Slot : AllianceWar_MainDlg_Skill_Slot
{
 #region Events
 #endregion
}
