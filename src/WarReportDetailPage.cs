/*
 * Hosts the troops and round-summary sub-pages of a battle report and switches between them.
 * SetData chooses the victory or defeat header and passes the same battle table to both sub-pages.
 * SetView hides the current page, activates the requested one and records it in _currentPage. Show
 * and Hide fade the whole panel through alpha. Start must run first because it caches the UIPanel
 * they use.
 */
using System.Collections;
using UnityEngine;

public class WarReportDetailPage : MonoBehaviour
{
	public enum WarReportSubPage
	{
		None,
		Details,
		Troops,
		Bonus
	}

	public interface IReportSubPage
	{
		void SetData(Hashtable data);
		void Show();
		void Hide();
	}

	public PageTabsMonitor tabMonitor;
	public WarReportTroopsPage troopsPage;
	public WarReportRoundSummaryPage roundSummaryPage;
	public GameObject defeatHeader;
	public GameObject victoryHeader;

	private Hashtable _data;
	private IReportSubPage _currentPage;
	private UIPanel _panel;

	public void Start()
	{
		_panel = gameObject.GetComponent<UIPanel>();
	}

	public void SetData(Hashtable battleData, bool winner)
	{
		victoryHeader.SetActive(winner);
		defeatHeader.SetActive(!winner);
		_data = battleData;
		troopsPage.SetData(_data);
		roundSummaryPage.SetData(_data);

	}

	public void PreShow() {
		troopsPage.gameObject.SetActive(true);
		roundSummaryPage.gameObject.SetActive(true);
		troopsPage.Hide();
		roundSummaryPage.Hide();
	}

	public void Show()
	{
		// Defaults to the troops page on the first show.
		_panel.alpha = 1f;
		if (_currentPage == null)
		{
			_currentPage = troopsPage;
		}
		troopsPage.gameObject.SetActive(false);
		roundSummaryPage.gameObject.SetActive(false);
		_currentPage.Show();
	}

	public void Hide()
	{
		// The panel is faded to 0.01 rather than 0, so it stays nearly invisible without being
		// fully transparent.
		_panel.alpha = 0.01f;
		troopsPage.Show();
		roundSummaryPage.Hide();
	}

	public void SetView(WarReportSubPage subPage)
	{
		if (_currentPage != null)
		{
			_currentPage.Hide();
		}

		// None and Bonus have no case. They leave _currentPage unchanged, so the page hidden above
		// is shown again.
		switch (subPage)
		{
			case WarReportSubPage.Details:
				troopsPage.gameObject.SetActive(false);
				_currentPage = roundSummaryPage;
				roundSummaryPage.gameObject.SetActive(true);
				break;
			case WarReportSubPage.Troops:
				roundSummaryPage.gameObject.SetActive(false);
				_currentPage = troopsPage;
				troopsPage.gameObject.SetActive(true);
				break;
			default:
				break;
		}

		if (_currentPage != null)
		{
			_currentPage.Show();			
		}
	}

	public void ShowDetails()
	{
		SetView(WarReportSubPage.Details);
	}

	public void ShowTroops()
	{
		SetView(WarReportSubPage.Troops);
	}

	public void ShowBonus()
	{
		SetView(WarReportSubPage.Bonus);
	}
}
