/*
 * Hosts the march list panel. On show, the dialog connects the panel's detail callback and
 * rebuilds the list; on hide, it destroys the list's rows. Both paths first set the state to
 * MarchList.
 */
using UnityEngine;
using System.Collections;
using UI;

public class WatchtowerMarchesDialog : Dialog
{
	public enum DialogState
	{
		MarchList,
		MarchDetail
	}

	public UIButton m_BackButton;
	public GameObject m_MarchListPanel;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		SetDialogState(DialogState.MarchList);

		WatchtowerMarchListPanel t_MMSC = m_MarchListPanel.GetComponent<WatchtowerMarchListPanel>();
		t_MMSC.onMarchDetail = OnMarchDetail;
		t_MMSC.UpdateData();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		SetDialogState(DialogState.MarchList);

		WatchtowerMarchListPanel t_MMSC = m_MarchListPanel.GetComponent<WatchtowerMarchListPanel>();
		t_MMSC.onMarchDetail = OnMarchDetail;
		// Dispose destroys every row, so each OnShow starts from an empty list.
		t_MMSC.Dispose();
	}

	public void OnBackButtonClick()
	{
		UIManager.inst.BackToPreDlg(null, null);
	}

	public void SetDialogState(DialogState state)
	{
	}

	void OnMarchDetail(Hashtable detail)
	{
	}
}
