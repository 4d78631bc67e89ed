/*
 * Confirms a leadership transfer. On Yes it closes and passes the caller's callback straight to
 * the transfer request, so the caller receives the result directly.
 */
using UnityEngine;
using UI;

using I2.Loc;

public class AllianceTransferPopup : Popup {

	private Parameter m_Parameter;
	
	public override void OnShow(UIControler.UIParameter orgParam) {
		base.OnShow(orgParam);
		
		m_Parameter = orgParam as Parameter;
	}
	
	public void OnNo() {
		UIManager.inst.ClosePopup(ID);
	}
	
	public void OnYes() {
		OnNo();
		AllianceManager.Instance.TransferLeadership(m_Parameter.targetUid, m_Parameter.callback);
	}
	
	public class Parameter : Popup.PopupParameter {
		public long targetUid;
		public System.Action<bool, object> callback;
	}
}
