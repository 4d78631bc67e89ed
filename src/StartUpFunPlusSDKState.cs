/*
 * Starts the account SDK and, after a successful login, sets the user id, starts payment, sends
 * the open event and finishes; when no login is reported it calls Login instead. In the editor the
 * state finishes right away without touching the SDK.
 */
using UI;
using UnityEngine;

public class StartUpFunPlusSDKState : LoadBaseState
{
    public StartUpFunPlusSDKState(int step) : base(step)
    {
        NeedLoad = false;
    }

    public override string Key { get { return "StartUpFunPlusSDKState"; } }

    protected override SplashDataConfig.Phase CurrentPhase { get { return SplashDataConfig.Phase.SetupSDK; } }

    protected override void Prepare()
    {
        RefreshProgress();
        if (Application.isEditor)
        {
            Finish();
            return;
        }

        AccountManager.Instance.Initialize(OnInitCallBack);
    }

    void OnInitCallBack(bool isLogin)
    {
        // Returns if IsDestroy is set by the time the callback arrives.
        if (IsDestroy)
            return;

        if (isLogin)
        {
            D.UserId = AccountManager.Instance.FunplusID;
            PaymentManager.Instance.Initialize();
            AdjustProxy.Instance.SendOpenEvent();
            Finish();
        }
        else
        {
            AccountManager.Instance.Login();
        }
    }

    protected override void Finish()
    {
        if (IsDestroy)
            return;

        base.Finish();
        // The GAID is requested only after base.Finish, and the editor path also reaches this.
        NativeManager.inst.GetGaid();
        Preloader.OnStartUpFunPlusSDKFinish();
    }
}
