/*
 * Draws one unit type of the heal order as an icon and a progress bar bounded by the type's total.
 * Moving the bar writes the count into the shared HealTroopInfo and then raises onValueChanged, so
 * the dialog can reprice the order.
 */
using UnityEngine;
using DB;
using UI;

public class HealUnitRender : MonoBehaviour {

    public System.Action<HealUnitRender> onValueChanged;
    public Icon unitIcon;
    public StandardProgressBar progressBar;
    public UILabel totalCountLabel;
    public UIButton disMissBtn;

    private HealTroopInfo info;
    private Unit_StatisticsInfo unit;

	public void Init (HealTroopInfo info)
    {
        this.info = info;
        unit = ConfigManager.inst.DB_Unit_Statistics.GetData(info.ID);

        this.progressBar.Init(info.healing, info.total);
        this.progressBar.onValueChanged += OnProgressBarValueChange;
        unitIcon.FeedData(new IconData(unit.Troop_ICON,new string[]{Utils.XLAT(unit.Troop_Name_LOC_ID)
            , Utils.GetRomaNumeralsBelowTen(unit.Troop_Tier)}));

        // Shows only the upper bound, for example "/250" for 250 troops.
        totalCountLabel.text = "/" + info.total.ToString ();
    }

    public bool IsEnable
    {
        set
        {
            this.progressBar.Enabled(value);
            disMissBtn.isEnabled = value;
        }
    }

    public void Dispose()
    {
        unitIcon.Dispose();
    }

    public void OnDismissBtnClick()
    {
        DissmissHealTroopPopup popup;
        popup = UIManager.inst.OpenPopup("DissmissHealTroopPopup", null) as DissmissHealTroopPopup;
        popup.Init(this.info, DissmissHealTroopPopup.HospitalType.CityHospital);
    }

    public int CurrenCount
    {
        get
        {
            return this.progressBar.CurrentCount;
        }
    }

    private void OnProgressBarValueChange(int count)
    {
        // Writing into the shared entry is what lets the action panel see the new count when the
        // dialog re-initialises it.
        this.info.healing = count;
        if (this.onValueChanged != null)
        {
            this.onValueChanged(this);
        }
    }
}
