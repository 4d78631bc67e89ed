/*
 * Asks to confirm a promotion. On Yes it closes and sends the new title for the uid. On success it
 * posts a chat notice with the old and new ranks and then runs the caller's onsuccess callback.
 */
using UnityEngine;
using UI;

using I2.Loc;

public class AlliancePromotePopup : Popup {
	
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
		// The popup is closed before the request, so the result reaches the caller only through
		// onsuccess.
		AllianceManager.Instance.PromoteOrDemote(m_Parameter.uid, m_Parameter.title, delegate(bool ret, object data) {
			if (ret) {
				ChatMessageManager.SendAllianceMessage(ChatMessageManager.AllianceMessageType.promote, m_Parameter.name, DB.AllianceTitle.TitleToRank(m_Parameter.oldTitle), DB.AllianceTitle.TitleToRank(m_Parameter.title));
				if (m_Parameter.onsuccess != null) {
					m_Parameter.onsuccess();
				}
			}
		});
	}

	public class Parameter : PopupParameter {
		public long uid;
		public int title;
		public int oldTitle;
		public string name;
		public System.Action onsuccess;
	}
}
