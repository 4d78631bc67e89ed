/*
 * Shows one legend in a slot with a checkmark and reports clicks by legend id. Setting legendId to
 * a new value looks up the legend and its config, then refreshes the item and clears the check. A
 * click forwards the current id through onSlotClick.
 */
using UnityEngine;

public class LegendSlot : MonoBehaviour
{
    [System.Serializable]
    protected class Panel
    {
        public LegendItem legend;
        public GameObject Checker;
    }

    public System.Action<long> onSlotClick;

    private long _legendId;
    private bool _isChecked;
    [SerializeField]
    private Panel panel;

    public long legendId
    {
        get
        {
            return _legendId;
        }
        set
        {
            // Assigning the same id skips the reload, so the current check state is kept.
            if (_legendId == value)
            {
                return;
            }
            _legendId = value;
            SetHeroInfo();
        }
    }
    public bool isChecked
    {
        get
        {
            return _isChecked;
        }
        set
        {
            _isChecked = value;
            panel.Checker.SetActive(_isChecked);
        }
    }

    public void SetHeroInfo()
    {
        var legendData = DB.DBManager.inst.DB_Legend.GetLegend(legendId);
        var equitableData = ConfigManager.inst.DB_Legend.GetLegendInfo(legendData.LegendID);
        // With no config entry for this legend, the slot keeps its previous display and check
        // state.
        if (equitableData == null)
        {
            return;
        }
        panel.legend.SetData(legendId);
        // Set through the property so the checker object is hidden as well.
        isChecked = false;
    }

    public void OnSlotClick()
    {
        if (onSlotClick != null)
        {
            onSlotClick(_legendId);
        }
    }
}
