/*
 * Shows one troop type in a healing list. SetData stores the unit id, maximum count and hospital
 * type, looks up the unit's stats, fills the icon and the "/max" label, and initialises the
 * progress bar. Changes to the progress bar are passed to the owning list through OnValueChanged
 * with this item as the argument. The dismiss button opens a popup for the item's full maximum
 * count.
 */
using System;
using UnityEngine;
using UI;

public class AllianceHealItem : MonoBehaviour
{
	[SerializeField]
	protected Icon m_icon;

	[SerializeField]
	protected StandardProgressBar m_progressBar;

	[SerializeField]
	protected UILabel m_totalCountLabel;

	[SerializeField]
	protected UIButton m_dismissButton;

	/// <summary>
	/// Invoked without a null check, so it must be assigned before the progress bar reports any
	/// change.
	/// </summary>
	public Action<AllianceHealItem> OnValueChanged;
	protected string m_unitId;
	protected int m_maxCount;
	protected DissmissHealTroopPopup.HospitalType m_hospitalType;
	protected Unit_StatisticsInfo m_unitInfo;

	public Unit_StatisticsInfo UnitInfo
	{
		get
		{
			return m_unitInfo;
		}
	}

	public string GetUnitId()
	{
		return m_unitId;
	}

	public void SetData(string unitId, int currentCount, int maxCount, bool underHealing, 
		DissmissHealTroopPopup.HospitalType hospitalType = DissmissHealTroopPopup.HospitalType.AllianceHospital)
	{
		m_unitId = unitId;
		m_maxCount = maxCount;
		m_hospitalType = hospitalType;

		m_unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(m_unitId);
		if (m_unitId == null)
		{
			return;
		}

		m_progressBar.Init(currentCount, maxCount);
		m_icon.FeedData(new IconData(m_unitInfo.Troop_ICON, new[]{
				Utils.XLAT(m_unitInfo.Troop_Name_LOC_ID),
                Utils.GetRomaNumeralsBelowTen(m_unitInfo.Troop_Tier)
            }));

		// Only "/max" is set here. The current count comes from the progress bar, initialised
		// above.
		m_totalCountLabel.text = "/" + maxCount.ToString();

		// While troops are being healed, the bar is locked and the dismiss button hidden.
		m_progressBar.Enabled(!underHealing);
		m_dismissButton.gameObject.SetActive(!underHealing);

		// The handler is added on every SetData call, so after two calls on one item each bar
		// change raises OnValueChanged twice.
		m_progressBar.onValueChanged += OnProgressBarValueChange;
	}

	public void Dispose()
	{
		m_icon.Dispose();
	}

	public void OnDismissButtonClick()
	{
		DissmissHealTroopPopup popup = UIManager.inst.OpenPopup("DissmissHealTroopPopup",
			null) as DissmissHealTroopPopup;
		// The popup always gets m_maxCount, not the bar's current count.
		HealTroopInfo healTroopInfo = new HealTroopInfo(m_unitId, m_maxCount, 0);
		popup.Init(healTroopInfo, m_hospitalType);
	}

	/// <summary>
	/// Reads and writes go straight to the progress bar. No separate count is stored here.
	/// </summary>
	public int CurrenCount
	{
		get
		{
			return m_progressBar.CurrentCount;
		}

		set
		{
			m_progressBar.CurrentCount = value;
		}
	}

	public int MaxCount
	{
		get
		{
			return m_maxCount;
		}
	}

	protected void OnProgressBarValueChange(int count)
	{
		OnValueChanged(this);
	}
}
