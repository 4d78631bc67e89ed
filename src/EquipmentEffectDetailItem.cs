/*
 * Sets one effect detail line, with encoding turned on so that colour tags inside the text render
 * over the given base colour.
 */
using UnityEngine;

public class EquipmentEffectDetailItem : MonoBehaviour
{
    #region var
    [SerializeField] private UILabel _labelDetail;
    #endregion

    #region public
    public void SetData(string title, Color color)
    {
        _labelDetail.supportEncoding = true;
        _labelDetail.text = title;
        _labelDetail.color = color;
    }
    #endregion
}
