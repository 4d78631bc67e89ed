/*
 * Shows the tournament's final holders. Opening the dialog subscribes UpdateUI to
 * AnniversaryManager.OnDataUpdate before requesting the kings data, so an update raised by the
 * fetch reaches the items; closing unsubscribes.
 */
using UI;
using UnityEngine;

public class AnniversaryKingOverDlg : Dialog {
	public AnniversaryKingItem[] kings;


	private bool _isDesroy = false;
	protected override void _Open (UIControler.UIParameter orgParam)
	{
		base._Open (orgParam);
		AddEventHandler();
		AnniversaryManager.Instance.FetchKingsData();
		
	}

	public override void OnClose (UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);
		RemoveEventHandler();
	}

	private void UpdateUI()
	{
		// Set by OnDestroy, so an update arriving after the object is destroyed does nothing.
		if(_isDesroy)
			return;
		for(int i = 0; i < kings.Length; i ++)
		{
			// Slots are numbered from 1, so kings[0] shows slot 1. An entry whose slot data or
			// config row is missing keeps its previous content.
			AnniversaryManager.AnniversarySlotData slotData = AnniversaryManager.Instance.GetSlotData(i + 1);
			AnniversaryChampionMainInfo info = ConfigManager.inst.DB_AnniversaryChampionMain.GetData((i + 1).ToString());
			if(slotData != null && info != null)
			{
				kings[i].SetData(slotData, info);
			}
		}
	}

	public void OnShowLeaderBorad()
	{
		RankBoardDlg.Parameter parameter = new RankBoardDlg.Parameter();
		parameter.LeaderBoardType = RankBoardDlg.LeaderBoardType.Kingdom;
		UIManager.inst.OpenDlg("LeaderBoard/LeaderRankBoardDlg", parameter, true, true, true);
	}

	void OnDestroy()
	{
		_isDesroy = true;
	}

	private void AddEventHandler()
	{
		AnniversaryManager.Instance.OnDataUpdate += UpdateUI;
	}

	private void RemoveEventHandler()
	{
		AnniversaryManager.Instance.OnDataUpdate -= UpdateUI;
	}
}
