// Stand-in for the FunPlus platform SDK (namespace Funplus): sign-in. There is no passport server
// and no social network here, so the only account is a guest account. Its FunPlus id comes from
// the environment variable FUNPLUS_GUEST_FPID (default "1000001"); the session key is new at each
// login. Every answer goes back, on the engine's main loop, through the delegate the game set,
// as the SDK's native side would. Binding, unbinding and switching to a social account fail,
// since no social network can be reached.
using System;

namespace Funplus
{
    public enum FunplusAccountType
    {
        FPAccountTypeUnknown,
        FPAccountTypeExpress,
        FPAccountTypeFacebook,
        FPAccountTypeVK,
        FPAccountTypeWechat,
        FPAccountTypeGooglePlus,
        FPAccountTypeGameCenter,
    }

    public class FunplusSession
    {
        readonly string fpid;
        readonly string sessionKey;
        readonly FunplusAccountType accountType;

        public FunplusSession(string fpid, string sessionKey, FunplusAccountType accountType)
        {
            this.fpid = fpid;
            this.sessionKey = sessionKey;
            this.accountType = accountType;
        }

        public FunplusAccountType AccountType { get { return accountType; } }

        public string GetFpid() { return fpid; }

        public string GetSessionKey() { return sessionKey; }

        public FunplusAccountType GetAccountType() { return accountType; }

        // A guest account has no e-mail and no social network behind it.
        public string GetEmail() { return string.Empty; }

        public string GetSnsId() { return string.Empty; }

        public string GetSnsName() { return string.Empty; }
    }

    public class FunplusAccount
    {
        /// <summary>Environment variable that holds the guest account's FunPlus id.</summary>
        public const string GuestIdSetting = "FUNPLUS_GUEST_FPID";
        public const string DefaultGuestId = "1000001";

        const int ErrorNoSocialNetwork = 1101;
        const int ErrorNotLoggedIn = 1102;

        public interface IDelegate
        {
            void OnOpenSession(bool isLoggedIn);
            void OnLoginSuccess(FunplusSession session);
            void OnLoginError(FunplusError error);
            void OnLogout();
            void OnBindAccountSuccess(FunplusSession session);
            void OnBindAccountError(FunplusError error);
            void OnCloseUserCenter();
            void OnResetPasswordSuccess(string fpid);
            void OnResetPasswordError(FunplusError error);
            void OnSwitchAccountError(FunplusError error);
            void OnUnbindAccountSuccess(FunplusSession session);
            void OnUnbindAccountError(FunplusError error);
        }

        static readonly FunplusAccount instance = new FunplusAccount();
        public static FunplusAccount Instance { get { return instance; } }

        IDelegate accountDelegate;
        FunplusSession session;

        public void SetDelegate(IDelegate accountDelegate)
        {
            this.accountDelegate = accountDelegate;
        }

        /// <summary>
        /// Reports whether a login of this run is still open; an open one is then reported again
        /// as a login, as the SDK does when it resumes a session.
        /// </summary>
        public void OpenSession()
        {
            FunplusSession open = session;
            Answer(d =>
            {
                d.OnOpenSession(open != null);
                if (open != null) d.OnLoginSuccess(open);
            });
        }

        /// <summary>Logs in as the guest account.</summary>
        public void Login()
        {
            session = new FunplusSession(GuestId(), Guid.NewGuid().ToString("N"), FunplusAccountType.FPAccountTypeExpress);
            FunplusSession opened = session;
            Answer(d => d.OnLoginSuccess(opened));
        }

        /// <summary>A guest (express) login succeeds; a social network cannot be reached.</summary>
        public void Login(FunplusAccountType type)
        {
            if (type == FunplusAccountType.FPAccountTypeExpress)
            {
                Login();
                return;
            }
            FunplusError error = NoSocialNetwork(type);
            Answer(d => d.OnLoginError(error));
        }

        public void Logout()
        {
            session = null;
            Answer(d => d.OnLogout());
        }

        /// <summary>There is no user-centre page to show: it closes at once.</summary>
        public void ShowUserCenter()
        {
            Internal.FunplusCallLog.Record("FunplusAccount.ShowUserCenter");
            Answer(d => d.OnCloseUserCenter());
        }

        public void BindAccount(FunplusAccountType type)
        {
            FunplusError error = session == null ? NotLoggedIn() : NoSocialNetwork(type);
            Answer(d => d.OnBindAccountError(error));
        }

        public void UnbindAccount(FunplusAccountType type)
        {
            FunplusError error = session == null ? NotLoggedIn() : NoSocialNetwork(type);
            Answer(d => d.OnUnbindAccountError(error));
        }

        public void SwitchAccount(FunplusAccountType type)
        {
            FunplusError error = NoSocialNetwork(type);
            Answer(d => d.OnSwitchAccountError(error));
        }

        static string GuestId()
        {
            string id = Environment.GetEnvironmentVariable(GuestIdSetting);
            return string.IsNullOrEmpty(id) ? DefaultGuestId : id;
        }

        static FunplusError NoSocialNetwork(FunplusAccountType type)
        {
            return new FunplusError(ErrorNoSocialNetwork, type + " is not available", "This sign-in service is not available.");
        }

        static FunplusError NotLoggedIn()
        {
            return new FunplusError(ErrorNotLoggedIn, "not logged in", "Please log in first.");
        }

        // The delegate is read when the answer is delivered, as the SDK's native side calls
        // whatever delegate is set by then.
        void Answer(Action<IDelegate> answer)
        {
            Internal.FunplusMainLoop.Post(() =>
            {
                if (accountDelegate != null) answer(accountDelegate);
            });
        }
    }
}
