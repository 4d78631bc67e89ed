/*
 * Shows the moderator responsibilities text. The close handler is attached in OnShow and detached
 * in OnHide, and the title and body labels are localized only on the first show.
 */
using UI;
using UnityEngine;
using System.Collections.Generic;


public class ModResponsibilityPopup : Popup
{
    public UIButton closeBtn;

    [Header("Localize")]
    public UILabel titleTxt;
    public UILabel responTxt;

    bool inited = false;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        //添加监听
        EventDelegate.Add(closeBtn.onClick, OnCloseBtn);

        // inited survives hide and show, so the labels keep the text from the first show.
        if (!inited)
        {
            _OnceInit();
            inited = true;
        }      
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        //移除事件监听
        EventDelegate.Remove(closeBtn.onClick, OnCloseBtn);
    }
  
    void OnCloseBtn()
    {
        UIManager.inst.CloseTopPopup();
    }

    void OnBecomeMod()
    {
        UIManager.inst.CloseTopPopup();
    }

    void OnModResponsibility()
    {
        UIManager.inst.CloseTopPopup();
        AccountManager.Instance.ShowFASQs();
    }

    public void _OnceInit()
    {
        titleTxt.text = Utils.XLAT("settings_game_help_mod_responsibilies");
        responTxt.text = Utils.XLAT("settings_game_help_mod_responsibilies_description");
    }
}
