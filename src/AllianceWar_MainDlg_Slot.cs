/*
 * Base slot with empty virtual Setup hooks for each slot type to override.
 */
using UnityEngine;
using UI;

public class AllianceWar_MainDlg_Slot : MonoBehaviour
{
    public virtual void Setup(long id){}
    public virtual void Setup(long id, SlotParameter param){}

    public class SlotParameter
    {
    }
}
