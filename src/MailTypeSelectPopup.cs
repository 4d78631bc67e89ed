/*
 * Popup for choosing between ordinary mail and mod mail. OnShow attaches the three button handlers
 * and OnHide removes them, so each show and hide pair leaves the same handlers in place. The
 * inited flag makes _OnceInit run only on the first show. Both send buttons close this popup
 * before they open the compose dialog.
 */
using UnityEngine;
using UI;
using UnityEngine.UI;

public class MailTypeSelectPopup : Popup
{
    public UIButton sendMail;
    public UIButton sendModMail;
    public UIButton close;
    [Header("Localize")]
    public UILabel titleTxt;
    public UILabel helpTxt;
    public UILabel modTxt;

    private bool inited;
    
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        EventDelegate.Add(close.onClick, OnClosePopup);
        EventDelegate.Add(sendMail.onClick, OnSendMail);
        EventDelegate.Add(sendModMail.onClick, OnSendModMail);
        if(!inited)
        {
            _OnceInit();
            inited = true;
        }
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        EventDelegate.Remove(close.onClick, OnClosePopup);
        EventDelegate.Remove(sendMail.onClick, OnSendMail);
        EventDelegate.Remove(sendModMail.onClick, OnSendModMail);
    }

    void OnSendModMail()
    {
        UIManager.inst.CloseTopPopup(null);
        // Mod mail opens the compose dialog with no recipients, alliance 0 and isModMail set.
        // Ordinary mail passes no parameter.
        UIManager.inst.OpenDlg("Mail/MailComposeDlg", new MailComposeDlg.Parameter { recipents = null,allianceID = 0,isModMail = true},true,true,true);
    }

    void OnSendMail()
    {
        UIManager.inst.CloseTopPopup(null);
        UIManager.inst.OpenDlg("Mail/MailComposeDlg", null, true, true, true);
    }

    void OnClosePopup()
    {
        UIManager.inst.CloseTopPopup(null);
    }

    void _OnceInit()
    {
    }
}
