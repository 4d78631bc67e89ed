/*
 * Alliance store window with two tabs selected by toggles: index 0 shows the honor panel and index
 * 1 the fund panel. While the window is shown, ItemBag time sync runs and leaving the alliance
 * closes the window. Hiding the window hides both panels and stops the sync.
 */
using UnityEngine;
using UI;

public class AllianceStore : Dialog {
	public UILabel m_Honor;
	public UIToggle[] m_Toggles;
	public AllianceStoreHonorPanel m_HonorPanel;
	public AllianceStoreFundPanel m_FundPanel;

	/// <summary>
	/// -1 means no tab shown yet; it forces the next toggle change to switch panels.
	/// </summary>
	private int m_SelectedIndex = -1;
	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		ItemBag.Instance.StartSyncTime ();
		// Reset so toggle 0 counts as a new selection even if it was the last tab used.
		m_SelectedIndex = -1;
		m_Toggles[0].Set(true);
		AllianceManager.Instance.onLeave += OnLeave;
	}

	void OnLeave ()
	{
		m_HonorPanel.Hide ();
		m_FundPanel.Hide ();
		UIManager.inst.CloseDlg ();
		UIManager.inst.toast.Show ("You left the alliance.");
	}

	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);
		ClearData ();
		ItemBag.Instance.StopSyncTime ();
		AllianceManager.Instance.onLeave -= OnLeave;
	}

	public void OnToggleValueChanged()
	{
		int newIndex = GetSelectedIndex();
		// Skips repeated notifications for a tab that is already showing. Indices other than 0 and
		// 1 leave the panels as they are.
		if (newIndex != m_SelectedIndex)
		{
			m_SelectedIndex = newIndex;
			if (m_SelectedIndex == 0)
			{
				m_FundPanel.Hide();
				m_HonorPanel.Show();
			}
			else if (m_SelectedIndex == 1)
			{
				m_HonorPanel.Hide();
				m_FundPanel.Show();
			}
		}
	}

	private int GetSelectedIndex()
	{
		for (int i = 0; i < m_Toggles.Length; i++)
		{
			// The first toggle that is on wins; if none is on, -1 is returned.
			if (m_Toggles[i].value) return i;
		}
		return -1;
	}

	private void ClearData ()
	{
		m_HonorPanel.Hide();
		m_FundPanel.Hide();
	}
}
