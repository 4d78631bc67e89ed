/*
 * Implements the SDK's account delegate: each callback copies session details into properties and
 * forwards the outcome to events that game code subscribes to. OnInitCompleteCallBack reports the
 * first login outcome. OnOpenSession reports false when no session is logged in, and
 * OnLoginSuccess reports true and then clears the callback. Account switches are detected in the
 * FunplusID setter, which OnLoginSuccess calls.
 */
using System;
using Funplus;

public class FunplusAccountAgent : FunplusAccount.IDelegate {
    
    public Action<bool> OnInitCompleteCallBack;
    public event Action OnSwitchAccountSuccess;
    public event Action<bool> OnBindAccountCallBack;

    public event Action<string> OnLoginAccountFail;
    public event Action<string> OnBindAccountFail;
    public event Action<string> OnUnbindAccountFail;
    public event Action OnUnbindAccountSuccessDelegate;
    public event Action OnLogoutDelegate;


    public void OnOpenSession(bool isLoggedIn) {
        IsLoggedIn = isLoggedIn;
        // The callback is left set here, so a later OnLoginSuccess still invokes it with true.
        if (!IsLoggedIn && OnInitCompleteCallBack != null) {
            OnInitCompleteCallBack(false);
        }
    }

    public bool IsLoggedIn { get; private set; }
    public string SessionKey { get; private set; }
    public string Email { get; private set; }
    public string SNS { get; private set; }
    public string SNSName { get; private set; }

    private string fpid;
    public string FunplusID {
        get {
            return fpid;
        }
        private set {
            // Only a change away from a non-empty ID counts as a switch. For example, null to "A"
            // raises nothing, while "A" to "B" raises OnSwitchAccountSuccess once.
            if (!string.IsNullOrEmpty(fpid) && fpid != value) isSwitchAccount = true;
            fpid = value;
            if (isSwitchAccount) {
                isSwitchAccount = false;
                if (OnSwitchAccountSuccess != null) {
                    OnSwitchAccountSuccess();
                }
            }
        }
    }

    private bool isSwitchAccount;
    public void OnLoginSuccess(FunplusSession session) {
        IsLoggedIn = true;
        SessionKey = session.GetSessionKey();
        // Assigned before the init callback runs, so a switch event fires ahead of
        // OnInitCompleteCallBack.
        FunplusID = session.GetFpid();
        AccountType = session.GetAccountType();
        Email = session.GetEmail();
        SNS = session.GetSnsId();
        SNSName = session.GetSnsName();

        if (OnInitCompleteCallBack != null) {
            OnInitCompleteCallBack(true);
            // Cleared after the first success, so each assigned init callback fires with true at
            // most once.
            OnInitCompleteCallBack = null;
        }
    }

    public void OnLoginError(FunplusError error) {
        IsLoggedIn = false;
        if (OnLoginAccountFail != null) {
            // Passes the plain error message, whereas the bind and unbind failures pass the
            // localized one.
            OnLoginAccountFail(error.GetErrorMsg());
        }
    }

    public void OnLogout() {
        IsLoggedIn = false;
        if (OnLogoutDelegate != null) {
            OnLogoutDelegate();
        }
    }

    public void OnBindAccountSuccess(FunplusSession session) {
        AccountType = session.GetAccountType();
        Email = session.GetEmail();
        SNS = session.GetSnsId();
        SNSName = session.GetSnsName();
        if (OnBindAccountCallBack !=null) {
            OnBindAccountCallBack(true);
        }
    }

    private Funplus.FunplusAccountType type = Funplus.FunplusAccountType.FPAccountTypeUnknown;
    public FunplusAccountType AccountType {
        get {
            return type;
        }
        set {
            if (type != value) {
                 
                    type = value;
              
                
            }
        }
    }

    public void OnBindAccountError(FunplusError error) {
        if (OnBindAccountFail != null) {
            OnBindAccountFail(error.GetErrorLocalizedMsg());
        }

    }

    public void OnCloseUserCenter() {

    }

    public void OnResetPasswordSuccess(string fpid) {

    }

    public void OnResetPasswordError(FunplusError error) {
    }

    public void OnSwitchAccountError(FunplusError error) {
        // Shows a notice containing the error's localized message, with the OK_CENTER button
        // layout and no button callbacks.
        UI.UIManager.inst.ShowConfirmationBox(I2.Loc.ScriptLocalization.Get("id_uppercase_notice"), error.ErrorLocalizedMsg, I2.Loc.ScriptLocalization.Get("id_uppercase_confirm"), I2.Loc.ScriptLocalization.Get("id_uppercase_cancel"), ChooseConfirmationBox.ButtonState.OK_CENTER, null, null, null);

    }

    /// <summary>
    /// Refreshes the account details after unbinding, while FunplusID and SessionKey keep their
    /// current values.
    /// </summary>
    public void OnUnbindAccountSuccess(FunplusSession session) {
        AccountType = session.AccountType;
        Email = session.GetEmail();
        SNS = session.GetSnsId();
        SNSName = session.GetSnsName();
        if (OnUnbindAccountSuccessDelegate != null) {
            OnUnbindAccountSuccessDelegate();
        }
    }

    public void OnUnbindAccountError(FunplusError error) {
        if (OnUnbindAccountFail != null) {
            OnUnbindAccountFail(error.GetErrorLocalizedMsg());
        }
    }
}
