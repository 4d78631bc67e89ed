/*
 * Completes the SDK login before startup continues past the splash screen. Prepare finishes right
 * away if the game is already logged in. Otherwise it installs SDK login handlers, shows a start
 * button that reopens the login window, refreshes the app config and opens login. A success report
 * finishes the state only when the account is ready. Not-ready reports request the config and
 * login again until MaxRetry is reached, after which the user is asked to restart or quit. Failure
 * reports are only logged.
 */
using UnityEngine;
using UI;
using I2.Loc;

public class PreLoginState : LoadBaseState
{
    /// <summary>
    /// Counting from 0, the fifth not-ready success report leads to the restart-or-quit dialog.
    /// </summary>
    const int MaxRetry = 5;
    int retryTimes = 0;
	public PreLoginState(int step)
		: base(step)
	{
	}

    public override string Key { get { return "PreLoginState"; } }

    protected override SplashDataConfig.Phase CurrentPhase { get { return SplashDataConfig.Phase.Prelogin; } }

    protected override void Prepare()
    {
        base.Prepare();
        if (TorlaZoSdkManager.Instance.IsLoggedInGame)
        {
            Finish();
            return;
        }

        retryTimes = 0;

        TorlaZoSdkManager.Instance.SetLoginSuccessHandler(OnLoginSuccessHandler);
        TorlaZoSdkManager.Instance.SetLoginFailureHandler(OnLoginFailureHandler);

        UIManager.inst.splashScreen.ShowStartGameBtn();
        // The start button lets the user reopen the login window after it was closed or after a
        // failure.
        UIManager.inst.splashScreen.onStartGameClickedCallback = OnStartGameClicked;
        Update37AppConfig();
        ShowLoginWindow();
    }

    private void Update37AppConfig()
    {
        TorlaZoSdkManager.Instance.CallGetAppConfig();
    }

    protected override void Finish()
    {
        base.Finish();
        Preloader.OnPreLoginFinish();
    }

    private void ShowLoginWindow()
    {
        // A logged-out session goes through account change rather than a plain login.
        if (TorlaZoSdkManager.Instance.IsLogout)
        {
            TorlaZoSdkManager.Instance.CallChangeAccount();
        }
        else
        {
            TorlaZoSdkManager.Instance.CallLogin();
        }
    }

    private void OnStartGameClicked()
    {
        ShowLoginWindow();
    }

    private void OnLoginSuccessHandler()
    {
        if (TorlaZoSdkManager.Instance.Cn37AccountReady())
        {
            UIManager.inst.splashScreen.HideStartGameBtn();
            // Handlers are cleared so later SDK reports no longer reach this state.
            TorlaZoSdkManager.Instance.SetLoginSuccessHandler(null);
            TorlaZoSdkManager.Instance.SetLoginFailureHandler(null);

            Finish();
        }
        else
        {
            retryTimes++;
            if (retryTimes >= MaxRetry)
            {
                retryTimes = 0;    // start anew.
                string title = I2.Loc.ScriptLocalization.Get("network_error_title");
                string msg = I2.Loc.ScriptLocalization.Get("network_error_login_fail_description");

                // Login details are sent to RUM only when IsReadyRestart is false.
                if (!NetWorkDetector.Instance.IsReadyRestart())
                {
                    NetWorkDetector.Instance.Send37LoginError2RUM(string.Format("[PreloginState]OnLoginSuccessHandler token:{0}, gid:{1}, pid:{2}, refer{3}", TorlaZoSdkManager.Instance.Token, TorlaZoSdkManager.Instance.GID, TorlaZoSdkManager.Instance.PID, TorlaZoSdkManager.Instance.Refer));
                }

                NetWorkDetector.Instance.RestartOrQuitGame(msg, title, null);
            }
            else
            {
                Update37AppConfig();
                ShowLoginWindow();
            }
        }
    }

    private void OnLoginFailureHandler()
    {
        TorlaZoSdkManager.Log("[PreLoginState] OnLoginFailureHandler");
    }
}
