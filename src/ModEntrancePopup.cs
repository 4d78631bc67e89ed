/*
 * Popup with three buttons. Help closes this popup and shows the FAQs. Mod opens Mod/ModHelpPopup
 * on top, and close just closes. Handlers are added on each show and removed on each hide, while
 * the label texts are localized only on the first show.
 */
using UnityEngine;
using UI;

public class ModEntrancePopup : Popup 
{
    public UIButton help;
    public UIButton mod;
    public UIButton close;

    [Header("Localize")]
    public UILabel titleTxt;

    public UILabel helpTxt;
    public UILabel modTxt;

    /// <summary>
    /// Stays true for the object's lifetime after the first show, so the labels are not localized
    /// again.
    /// </summary>
    bool inited = false;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        EventDelegate.Add(close.onClick, new EventDelegate.Callback(OnClosePopup));
        EventDelegate.Add(help.onClick, new EventDelegate.Callback(OnClickHelp));
        EventDelegate.Add(mod.onClick, new EventDelegate.Callback(OnEnterMod));
    
        if (!inited)
        {
            _OnceInit();
            inited = true;
        }
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        EventDelegate.Remove(close.onClick, new EventDelegate.Callback(OnClosePopup));
        EventDelegate.Remove(help.onClick, new EventDelegate.Callback(OnClickHelp));
        EventDelegate.Remove(mod.onClick, new EventDelegate.Callback(OnEnterMod));
    }

    //enter current mod UI
    void OnEnterMod()
    {
        UIManager.inst.OpenPopup("Mod/ModHelpPopup", null);
    }

    void OnClickHelp()
    {
        UIManager.inst.CloseTopPopup();
        AccountManager.Instance.ShowFASQs();
    }

    void OnClosePopup()
    {
        UIManager.inst.CloseTopPopup();
    }

    void _OnceInit()
    {
        titleTxt.text = Utils.XLAT("settings_uppercase_game_help");
        helpTxt.text = Utils.XLAT("settings_game_help_uppercase_contact_official");
        modTxt.text = Utils.XLAT("settings_game_help_uppercase_contact_mod");
    }
}
