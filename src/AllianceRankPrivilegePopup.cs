/*
 * Popup whose only behaviour is closing itself by its ID.
 */
using UnityEngine;
using UI;

using I2.Loc;

public class AllianceRankPrivilegePopup : Popup {

	public void OnClosePressed() {
		UIManager.inst.ClosePopup(ID);
	}
}
