/*
 * Edits the alliance's rank title names through five row renderers and saves all five together.
 * The rows map top to bottom to titles 6, 4, 3, 2 and 1. Update enables the change button every
 * frame only while every row reports a valid name.
 */
using UnityEngine;
using DB;
using I2.Loc;
using UI;

public class AllianceChangeRankHeader : AllianceCustomizeHeader
{
	public AllianceChangeRankItemRenderer[] m_Items;
	public UIButton m_ChangeButton;

	protected override void UpdateUI()
	{
		base.UpdateUI();
		m_Items[0].SetData(allianceData, 6);
		m_Items[1].SetData(allianceData, 4);
		m_Items[2].SetData(allianceData, 3);
		m_Items[3].SetData(allianceData, 2);
		m_Items[4].SetData(allianceData, 1);
	}

	public void OnChangeRank()
	{
		// A row left empty falls back to the title's current name, so every title is always sent,
		// and each one passes through the word filter.
		string r5name = string.IsNullOrEmpty(m_Items[0].Name) ? allianceData.GetTitleName(6) : m_Items[0].Name;
		string r4name = string.IsNullOrEmpty(m_Items[1].Name) ? allianceData.GetTitleName(4) : m_Items[1].Name;
		string r3name = string.IsNullOrEmpty(m_Items[2].Name) ? allianceData.GetTitleName(3) : m_Items[2].Name;
		string r2name = string.IsNullOrEmpty(m_Items[3].Name) ? allianceData.GetTitleName(2) : m_Items[3].Name;
		string r1name = string.IsNullOrEmpty(m_Items[4].Name) ? allianceData.GetTitleName(1) : m_Items[4].Name;

		AllianceManager.Instance.ChangeRosterNames(IllegalWordsUtils.Filter(r5name), IllegalWordsUtils.Filter(r4name), IllegalWordsUtils.Filter(r3name), IllegalWordsUtils.Filter(r2name), IllegalWordsUtils.Filter(r1name), SetupAllianceCallback);
	}

	void SetupAllianceCallback(bool ret, object data)
	{
		if (ret)
		{
			UpdateUI();
			UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_rank_titles_changed"), null, 4f);
		}
	}

	bool IsOkay
	{
		get
		{
			bool ret = true;
			for (int i = 0; i < m_Items.Length; i++)
			{
				ret &= m_Items[i].isOkay;
			}
			return ret;
		}
	}

	void Update()
	{
		m_ChangeButton.isEnabled = IsOkay;
	}
}
