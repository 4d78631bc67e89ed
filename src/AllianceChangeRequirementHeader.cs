/*
 * Edits the minimum city level and power needed to join; OnSave parses both fields and sends them
 * together.
 */
using UnityEngine;
using DB;
using UI;

public class AllianceChangeRequirementHeader : AllianceCustomizeHeader
{
	public UIInput m_CityLevelInput;
	public UIInput m_PowerInput;
	
	protected override void UpdateUI()
	{
		base.UpdateUI();
		m_PowerInput.value = allianceData.powerLimit.ToString();
		m_CityLevelInput.value = allianceData.levelLimit.ToString();
	}
	
	public void OnSave()
	{
		long powerLimit = GetPowerLimit();
		long levelLimit = GetLevelLimit();
		AllianceManager.Instance.ChangeJoinLimits(levelLimit, powerLimit, SetupAllianceCallback);
	}

	/// <summary>
	/// Empty input is left alone so the field can be cleared. Anything else is clamped to 1–30, so
	/// 45 becomes 30 and non-numeric text, parsed as 0, becomes 1.
	/// </summary>
	public void OnLevelLimitChanged()
	{
		if(!string.IsNullOrEmpty(m_CityLevelInput.value)){
			long limit = GetLevelLimit();
			limit = System.Math.Min(System.Math.Max(1,limit),30);
			m_CityLevelInput.value = limit.ToString();
		}
	}
	
	/// <summary>
	/// Text that does not parse as a long gives 0.
	/// </summary>
	long GetPowerLimit()
	{
		long power = 0;
		long.TryParse(this.m_PowerInput.value, out power);
		return power;
	}
	
	long GetLevelLimit()
	{
		long level = 0;
		long.TryParse(this.m_CityLevelInput.value, out level);
		return level;
	}
	
	void SetupAllianceCallback(bool ret, object data)
	{
		if (ret)
		{
			UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_recruitment_requirements_changed"), null, 4f);
		}
	}
}
