/*
 * Two-step leave-alliance dialog. Show resets it to step 1 and stores the alliance and a result
 * callback, so it must run before either of the later handlers that invoke that callback. Pressing
 * leave picks the confirmation text and moves to step 2, and cancel returns to step 1. Yes sends
 * the leave request; its response hides the dialog, shows a toast with the alliance name on
 * success, and reports true or false. Closing reports false.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using DB;

public class LeaveAllianceDlg : MonoBehaviour
{
	public GameObject m_Step1 = null;
	public GameObject m_Step2 = null;

	public UILabel m_confirmLabel;
	
	private System.Action<bool> _onFinished;
	
	private AllianceData _alliance;

	public void Show(AllianceData alliance, System.Action<bool> onClose)
	{
		m_Step1.SetActive(true);
		m_Step2.SetActive(false);

		_alliance = alliance;
		_onFinished = onClose;
	}

	public void OnLeaveAlliancePressed()
	{
		AllianceWareHouseData allianceData = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseData();
		if (allianceData != null)
		{
			AllianceWareHouseResourceData playerData = allianceData.getResourceDataByUserId(PlayerData.inst.uid);
			// A positive TotalWeight means the player still has resources in the alliance
			// storehouse, so the warning text is shown instead of the plain confirmation.
			if (playerData.TotalWeight > 0)
			{
				m_confirmLabel.text = ScriptLocalization.Get("alliance_leave_storehouse_warning", true);
			}
			else
			{
				m_confirmLabel.text = ScriptLocalization.Get("alliance_leave_confirm_description", true);
			}
		}
		else
		{
			m_confirmLabel.text = ScriptLocalization.Get("alliance_leave_confirm_description", true);
		}

		m_Step1.SetActive(false);
		m_Step2.SetActive(true);
	}
	public void ArYouSureCancel()
	{
		m_Step1.SetActive(true);
		m_Step2.SetActive(false);
	}
	public void AreYouSureYes()
	{
		AllianceManager.Instance.LeaveAlliance(PlayerData.inst.allianceId, AllianceGetInfoCallback);
	}

	private void AllianceGetInfoCallback(bool ret, object data)
	{
		// The dialog is hidden before the result is reported, whatever the outcome.
		this.gameObject.SetActive(false);

		if (ret)
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			// The toast's Alliance_Name comes from the alliance stored by Show.
			param["Alliance_Name"] = _alliance.allianceName;
			ToastData toast = ConfigManager.inst.DB_Toast.GetData("toast_alliance_leave");
			ToastArgs args = new ToastArgs(toast, param);
			ToastManager.Instance.AddToast("BASIC_TOAST", args);

			_onFinished(true);
		}
		else
		{
			_onFinished(false);
		}
	}
	
	public void OnClosePressed()
	{
		this.gameObject.SetActive(false);
		_onFinished(false);
	}
}
