/*
 * Shows the alliance portal info with a demolish action. The demolish button is enabled only for
 * members who pass Utils.IsR5Member or Utils.IsR4Member. Pressing it opens a localized
 * confirmation that names the building at the portal's location. Confirming sends a take-back
 * request with the portal's k, x and y, then closes the popup without waiting for the reply.
 */
using System.Collections;
using I2.Loc;
using UI;
using DB;

public class AlliancePortalInfoPopup : UI.Popup
{
    public UIButton demolishBtn;

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        UpdateDemolishBtnState();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    public void OnOkayBtnPressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    public void OnDemolishBtnPressed()
    {
        // With no portal data, there is no building to name or demolish, so nothing opens.
        DB.AlliancePortalData allianceData = DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();
        if (allianceData == null)
        {
            return;
        }

        string allianceBuildName = AllianceBuildUtils.GetAllianceBuildingName(TileType.AlliancePortal, allianceData.Location);
        string translate = ScriptLocalization.Get(allianceBuildName, true);
        // The localized building name fills the placeholder in the confirm description.
        string desc = string.Format(ScriptLocalization.Get("alliance_buildings_confirm_demolish_description", true), translate);

        string title = ScriptLocalization.Get("alliance_buildings_confirm_placement_button", true);
        string okay = ScriptLocalization.Get("id_uppercase_confirm", true);
        string cancel = ScriptLocalization.Get("id_uppercase_cancel", true);

        UIManager.inst.ShowConfirmationBox(
            title, desc, okay, cancel, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, ConfirmDemolish, null, null);
    }

    private void ConfirmDemolish()
    {
        // Portal data is read again at confirm time, since it may be gone while the box was open.
        DB.AlliancePortalData allianceData = DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();
        if (allianceData == null)
        {
            return;
        }

        Hashtable hash = new Hashtable();
        hash["k"] = allianceData.Location.K;
        hash["x"] = allianceData.Location.X;
        hash["y"] = allianceData.Location.Y;
        // No callback is passed, so the result is not handled here, and the popup closes right
        // away.
        MessageHub.inst.GetPortByAction("Map:takeBackAllianceBuilding").SendRequest(hash, null, true);
        OnCloseBtnPressed();
    }

    private void UpdateDemolishBtnState()
    {
        // The button's enabled state is set once, when the popup is shown.
        bool canMove = Utils.IsR5Member() || Utils.IsR4Member();
        demolishBtn.isEnabled = canMove;
    }
}
