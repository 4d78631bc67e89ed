/*
 * Popup that offers to bind the account. An optional callback from its Paramer runs once when the
 * popup is closed through OnCloseHandler. The bind button closes it that way and then opens the
 * account management popup.
 */
using System;
using UI;
using UnityEngine;

public class BindAccountPopup : Popup
{
    public class Paramer : PopupParameter
    {
        public System.Action closeCallBack;
    };

    private System.Action closeCallBack;

    public BindAccountPopup()
    {
    }

    /// <summary>
    /// The callback is cleared after running, so a second close call does not fire it again.
    /// </summary>
    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(base.ID, null);
        if (closeCallBack != null)
        {
            closeCallBack();
            closeCallBack = null;
        }
    }

    public void OnBindHandler()
    {
        OnCloseHandler();
        UIManager.inst.OpenPopup("Account/AccountManagementPopup", null);
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        var param = orgParam as BindAccountPopup.Paramer;
        this.closeCallBack = param != null ? param.closeCallBack : null;
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        var param = orgParam as BindAccountPopup.Paramer;
        if (param != null)
        {
            this.closeCallBack = param.closeCallBack;
        }
    }
}
