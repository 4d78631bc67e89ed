/*
 * One row of the suit-benefit toast; SetData writes its ready-formatted text into the label.
 */
using UnityEngine;

public class EquipmentSuitBenefitTipSubItem : MonoBehaviour
{
    [SerializeField]
    private UILabel _labelDesc;

    public void SetData(string desc)
    {
        this._labelDesc.text = desc;
    }
}
