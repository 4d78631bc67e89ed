/*
 * Opens a side-by-side comparison of two dragon knights. OnOpen gathers every benefit short key
 * found on either knight, minus three excluded ids, and gives the same key set to both panels so
 * their rows line up. Each panel receives its own knight first and the other second, so the up and
 * down arrows mirror across the two sides. Closing runs the optional callback before the popup
 * closes.
 */
using System;
using System.Collections.Generic;
using UI;

public class DragonKnightPVPComparisonPopup : Popup
{
	public class Parameter : PopupParameter
	{
		public DB.UserData source;

		public DB.AllianceData sourceAlliance;

		public DB.DragonKnightData sourceDK;

		public List<DB.InventoryItemData> sourceEquipments;

		public int sourceTalent1;

		public int sourceTalent2;

		public int sourceTalent3;

		/// <summary>
		/// -1 stays in place when the caller sets no score.
		/// </summary>
		public long sourceScore = -1L;

		public DB.UserData target;

		public DB.AllianceData targetAlliance;

		public DB.DragonKnightData targetDK;

		public List<DB.InventoryItemData> targetEquipments;

		public int targetTalent1;

		public int targetTalent2;

		public int targetTalent3;

		public long targetScore = -1L;

		public Action callback;
	}

	public DragonKnightPVPComparisonPanel m_SourcePanel;

	public DragonKnightPVPComparisonPanel m_TargetPanel;

	public DragonKnightPanel m_SourceDKPanel;

	public DragonKnightPanel m_TargetDKPanel;

	private Parameter m_Parameter;

	private static bool BenefitFilter(string shortId)
	{
		// These three short ids are never listed as rows.
		switch (shortId)
		{
		case "dk86":
		case "dk85":
		case "dk87":
			return false;
		default:
			return true;
		}
	}

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		m_Parameter = orgParam as Parameter;
		if (m_Parameter == null)
		{
			// Without a Parameter nothing is filled.
			return;
		}
		// Used as a set: writing each key to itself merges a key that both knights have into one
		// row.
		Dictionary<string, string> benefitKeys = new Dictionary<string, string>();
		Dictionary<string, float> sourceBenefits = m_Parameter.sourceDK.Benefits;
		Dictionary<string, float> targetBenefits = m_Parameter.targetDK.Benefits;
		foreach (KeyValuePair<string, float> item in sourceBenefits)
		{
			if (BenefitFilter(item.Key))
			{
				benefitKeys[item.Key] = item.Key;
			}
		}
		foreach (KeyValuePair<string, float> item in targetBenefits)
		{
			if (BenefitFilter(item.Key))
			{
				benefitKeys[item.Key] = item.Key;
			}
		}
		m_SourceDKPanel.SetData(m_Parameter.sourceDK, false, m_Parameter.sourceScore);
		m_TargetDKPanel.SetData(m_Parameter.targetDK, false, m_Parameter.targetScore);
		m_SourcePanel.SetData(m_Parameter.source, m_Parameter.sourceDK, m_Parameter.targetDK, benefitKeys, m_Parameter.sourceEquipments, m_Parameter.sourceTalent1, m_Parameter.sourceTalent2, m_Parameter.sourceTalent3);
		m_TargetPanel.SetData(m_Parameter.target, m_Parameter.targetDK, m_Parameter.sourceDK, benefitKeys, m_Parameter.targetEquipments, m_Parameter.targetTalent1, m_Parameter.targetTalent2, m_Parameter.targetTalent3);
	}

	public void OnClosePressed()
	{
		if (m_Parameter.callback != null)
		{
			m_Parameter.callback();
		}
		UIManager.inst.ClosePopup(ID);
	}
}
