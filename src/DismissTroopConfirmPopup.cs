/*
 * Builds a yes/no confirmation from localization keys passed in its parameter and reports the
 * answer through callbacks. OnShow translates the four keys and, when a unit is given, shows its
 * name and icon; OnHide releases the icon texture. Each button closes the popup before invoking
 * its callback, and a missing callback is skipped.
 */
using System;
using UI;
using UnityEngine;

/// <summary>
/// Asks whether to dismiss troops (or destroy traps) of a unit: the unit's portrait and name,
/// a title and question, and the yes and no buttons, all named by localization keys.
/// </summary>
public class DismissTroopConfirmPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public string titleKey;
        public string contentKey;
        public string okKey;
        public string noKey;
        public Action okCallback;
        public Action noCallBack;
        public Unit_StatisticsInfo unit;
    }

    public UILabel title;
    public UILabel content;
    public UILabel okLabel;
    public UILabel noLabel;
    public UILabel unitName;
    public UITexture unitIcon;

    private Parameter _param;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        _param = orgParam as Parameter;
        if (_param == null)
            return;
        title.text = Utils.XLAT(_param.titleKey);
        content.text = Utils.XLAT(_param.contentKey);
        okLabel.text = Utils.XLAT(_param.okKey);
        noLabel.text = Utils.XLAT(_param.noKey);
        // Without a unit, the name label and icon keep whatever they showed before.
        if (_param.unit != null)
        {
            unitName.text = Utils.XLAT(_param.unit.Troop_Name_LOC_ID);
            BuilderFactory.Instance.HandyBuild(unitIcon, _param.unit.Troop_ICON);
        }
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Releases the icon built by HandyBuild in OnShow; this runs even when no unit was shown.
        BuilderFactory.Instance.Release(unitIcon);
    }

    public void OnOkButtonPressed()
    {
        UIManager.inst.ClosePopup(ID);
        if (_param != null && _param.okCallback != null)
            _param.okCallback();
    }

    public void OnNoButtonPressed()
    {
        UIManager.inst.ClosePopup(ID);
        if (_param != null && _param.noCallBack != null)
            _param.noCallBack();
    }
}
