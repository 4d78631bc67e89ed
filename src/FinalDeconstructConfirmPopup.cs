/*
 * Fills the confirmation text with the building's localised name; yes closes the popup and hands
 * the bInstant flag given at show time to the caller's callback, while no only closes it.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

/// <summary>
/// The last question before a building is taken down, normally or at once; yes hands the way
/// chosen back.
/// </summary>
public class FinalDeconstructConfirmPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public BuildingInfo pinfo;
        public bool bInstant;
        public Action<bool> instanceConfirm;
    }

    public UILabel content;

    /// <summary>
    /// Kept from OnShow so the yes button can reach the callback and the chosen mode.
    /// </summary>
    private Parameter _param;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        _param = orgParam as Parameter;
        if (_param == null || _param.pinfo == null)
            return;
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("building_name", Utils.XLAT(_param.pinfo.Building_LOC_ID));
        content.text = ScriptLocalization.GetWithPara("construction_deconstruct_confirm_description", para, true);
    }

    public void OnYesButtonPressed()
    {
        // The popup closes before the callback runs; a missing parameter or callback closes it
        // without any call.
        UIManager.inst.ClosePopup(ID);
        if (_param != null && _param.instanceConfirm != null)
            _param.instanceConfirm(_param.bInstant);
    }

    public void OnNoButtonPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
