/*
 * Lets the player switch to another login service. OnOpen shows one button per service according
 * to the platform and AccountManager's permission checks. Each button handler switches at once
 * when the current account is bound. When it is not, the private SwitchAccount stores the chosen
 * type in loginType and shows a first warning. Confirming that warning opens a second one through
 * AgainConfirm, and only confirming the second calls AccountManager.SwitchAccount with the stored
 * type.
 */
using Funplus;
using I2.Loc;
using UI;
using UnityEngine;

public class AccountSwitchPopup : Popup
{
    public UIButton fbButton;
    public UIButton gpButton;
    public UIButton gcButton;
    public UIButton vkButton;
    public UIButton wechatButton;

    /// <summary>
    /// Service chosen in SwitchAccount. It must outlive the first dialog because AgainConfirm's
    /// callback reads it after the second confirmation.
    /// </summary>
    FunplusAccountType loginType;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        // Any non-Android platform hides Google Play and shows Game Center. The Android branch
        // below does the reverse, with Google Play still subject to CanShowGoolgePlay.
        if (Application.platform != RuntimePlatform.Android)
        {
            gpButton.gameObject.SetActive(false);
            //ios
            gcButton.gameObject.SetActive(true);
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            gcButton.gameObject.SetActive(false);
            gpButton.gameObject.SetActive(AccountManager.Instance.CanShowGoolgePlay());
        }
        NGUITools.SetActive(vkButton.gameObject, AccountManager.Instance.CanShowVK());
        NGUITools.SetActive(wechatButton.gameObject, AccountManager.Instance.CanShowWechat());
        NGUITools.SetActive(fbButton.gameObject, AccountManager.Instance.CanShowFacebook());
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(base.ID, null);
    }

    public void OnWechat()
    {
        // A bound account (IsNotBindAccount false) switches with no warning; an unbound one goes
        // through the two-step confirmation in SwitchAccount.
        if (!AccountManager.Instance.IsNotBindAccount)
        {
            AccountManager.Instance.SwitchAccount(FunplusAccountType.FPAccountTypeWechat);
        }
        else
        {
            SwitchAccount(FunplusAccountType.FPAccountTypeWechat);
        }
    }

    public void OnGC()
    {
        if (!AccountManager.Instance.IsNotBindAccount)
        {
            AccountManager.Instance.SwitchAccount(FunplusAccountType.FPAccountTypeGameCenter);
        }
        else
        {
            SwitchAccount(FunplusAccountType.FPAccountTypeGameCenter);
        }
    }

    /// <summary>
    /// Second step of the confirmation chain. Only a confirm here performs the switch, so declining
    /// either dialog leaves the current account in place.
    /// </summary>
    void AgainConfirm()
    {
        string descStr = ScriptLocalization.Get("account_warning_not_bound_reset_description", true);
        Utils.ShowWarning(descStr, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, delegate
        {
            AccountManager.Instance.SwitchAccount(loginType);
        }, null);
    }

    public void OnFB()
    {
        if (!AccountManager.Instance.IsNotBindAccount)
        {
            AccountManager.Instance.SwitchAccount(FunplusAccountType.FPAccountTypeFacebook);
        }
        else
        {
            SwitchAccount(FunplusAccountType.FPAccountTypeFacebook);
        }
    }

    public void OnVK()
    {
        if (!AccountManager.Instance.IsNotBindAccount)
        {
            AccountManager.Instance.SwitchAccount(FunplusAccountType.FPAccountTypeVK);
        }
        else
        {
            SwitchAccount(FunplusAccountType.FPAccountTypeVK);
        }
    }

    public void OnEmail()
    {

    }

    void SwitchAccount(FunplusAccountType type)
    {
        loginType = type;

        string descStr = ScriptLocalization.Get("account_warning_not_bound_switch_description", true);
        Utils.ShowWarning(descStr, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, AgainConfirm, null);
    }



    public void OnGooglePlay()
    {
        if (!AccountManager.Instance.IsNotBindAccount)
        {
            AccountManager.Instance.SwitchAccount(FunplusAccountType.FPAccountTypeGooglePlus);
        }
        else
        {
            SwitchAccount(FunplusAccountType.FPAccountTypeGooglePlus);
        }
    }
}
