/*
 * Two-button message box for usurping. When it opens, it fills the gold label with a fixed cost
 * text and closes by its ID.
 */
using UnityEngine;
using I2.Loc;
using UI;

public class AllianceUsurpPopup : MessageBoxWith2Buttons {
    public UILabel goldLabel;

    #region Overrides

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        goldLabel.text = "1000";
    }

    #endregion

    #region Events

    public void OnCloseBtnClick() {
		UIManager.inst.ClosePopup(ID);
	}


	#endregion
}
