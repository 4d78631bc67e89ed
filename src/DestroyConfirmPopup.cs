/*
 * Shows a confirmation popup for demolishing a building and forwards the player's choice to the
 * caller. OnShow fills the title, a localized description naming the building, and the time of the
 * normal option. Each button first closes the popup and then runs the matching callback from the
 * parameter.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

/// <summary>
/// Offers the two ways of taking a building down: in half its build time, or at once.
/// </summary>
public class DestroyConfirmPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public BuildingInfo info;
        public Action normalConfirm;
        public Action instanceConfirm;
    }

    public UILabel title;
    public UILabel content;
    public UILabel normalTime;

    private Parameter _param;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        _param = orgParam as Parameter;
        // Without a parameter or building info, the labels keep their previous text.
        if (_param == null || _param.info == null)
            return;
        string name = Utils.XLAT(_param.info.Building_LOC_ID);
        title.text = name;
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("building_name", name);
        content.text = ScriptLocalization.GetWithPara("construction_deconstruct_description", para, true);
        // The normal option's time is half the build time, cut to whole seconds: a build time of
        // 3601 shows as 1800.
        normalTime.text = Utils.FormatTime((int)(_param.info.Build_Time / 2), false, false);
    }

    public void OnNormalButtonPressed()
    {
        UIManager.inst.ClosePopup(ID);
        if (_param != null && _param.normalConfirm != null)
            _param.normalConfirm();
    }

    public void OnInstantButtonPressed()
    {
        UIManager.inst.ClosePopup(ID);
        if (_param != null && _param.instanceConfirm != null)
            _param.instanceConfirm();
    }

    public void OnCloseButtonPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
