using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The object named "TorlaZoHelper" that the publisher's Android SDK (TorlaZoFacade) sends its
/// results to, by method name with one string argument (UnitySendMessage). It keeps the signed-in
/// account on TorlaZoSdkManager and hands the results on to the handlers the login and payment
/// code set.
/// </summary>
public class TorlaZoHelper : MonoBehaviour
{
    public Action LoginSuccessHandler;
    public Action LoginFailureHandler;
    public Action PaymentSuccessHandler;
    public Action PaymentFailureHandler;

    /// <summary>
    /// The SDK is ready; a start that waited for it goes on to the sign-in.
    /// </summary>
    public void OnInitSuccess(string msg)
    {
        TorlaZoSdkManager.Log("OnInitSuccess " + msg);
        TorlaZoSdkManager.Instance.Inited = true;
        Preloader.inst.On37InitSuccess();
    }

    public void OnInitFailure(string msg)
    {
        TorlaZoSdkManager.Log("OnInitFailure " + msg);
        TorlaZoSdkManager.Instance.Inited = false;
    }

    /// <summary>
    /// The account signed in: msg is a JSON object with "token", "gid", "pid" and "refer".
    /// </summary>
    public void OnLoginSuccess(string msg)
    {
        TorlaZoSdkManager.Log("OnLoginSuccess");
        Hashtable account = Utils.Json2Object(msg, true) as Hashtable;
        TorlaZoSdkManager sdk = TorlaZoSdkManager.Instance;
        if (account != null)
        {
            sdk.Token = account["token"] as string;
            sdk.GID = ToText(account["gid"]);
            sdk.PID = ToText(account["pid"]);
            sdk.Refer = ToText(account["refer"]);
        }
        sdk.IsLogout = false;
        sdk.IsLoggedInGame = sdk.Cn37AccountReady();
        if (LoginSuccessHandler != null)
            LoginSuccessHandler();
    }

    public void OnLoginFailure(string msg)
    {
        TorlaZoSdkManager.Log("OnLoginFailure " + msg);
        if (LoginFailureHandler != null)
            LoginFailureHandler();
    }

    /// <summary>
    /// The player switched or left the account in the SDK's own window: the game starts again
    /// from the sign-in.
    /// </summary>
    public void OnLogout(string msg)
    {
        TorlaZoSdkManager.Log("OnLogout " + msg);
        TorlaZoSdkManager.Instance.IsLoggedInGame = false;
        TorlaZoSdkManager.Instance.Reset();
        TorlaZoSdkManager.Instance.Logout();
    }

    public void OnPaySuccess(string msg)
    {
        TorlaZoSdkManager.Log("OnPaySuccess " + msg);
        if (PaymentSuccessHandler != null)
            PaymentSuccessHandler();
    }

    public void OnPayFailure(string msg)
    {
        TorlaZoSdkManager.Log("OnPayFailure " + msg);
        if (PaymentFailureHandler != null)
            PaymentFailureHandler();
    }

    private static string ToText(object value)
    {
        return value != null ? value.ToString() : null;
    }
}
