/*
 * Popup shown on a login error; it turns a ban reason, a timestamp and a user name into a
 * localized description. OnOpen keeps the Parameter, and Init renders the text through
 * GetDescription. Its buttons log out through the SDK manager or open the FAQ. A separate confirm
 * path, AgainConfirm followed by ConfirmSignupGame, signs up a new account and closes the popup.
 * RequestUserBindingInfo fetches the player's bound accounts from the server at most once per
 * popup instance and rebuilds AccountManager's account list before running the given action.
 */
using I2.Loc;
using System;
using System.Collections;
using UI;
using UnityEngine;

public class LoginErrDialog : Popup
{
    public UILabel _description;

    private Parameter param;
    private bool isCalledBindingInfo = false; // track status of calling binding info

    /// <summary>
    /// The flag is set before the request goes out. Later calls therefore run the action
    /// immediately, whether or not the first request succeeded, and a failed request never runs the
    /// action it was given.
    /// </summary>
    private void RequestUserBindingInfo(Action action)
    {
        if (isCalledBindingInfo) //do not need call
        {
            action();
            return;
        }

        isCalledBindingInfo = true;

        // The request is keyed by "fpid": AccountId by default, replaced by FunplusID whenever
        // that is non-empty.
        Hashtable postData = new Hashtable();
        postData.Add("fpid", AccountManager.Instance.AccountId);
        if (!string.IsNullOrEmpty(AccountManager.Instance.FunplusID))
            postData["fpid"] = AccountManager.Instance.FunplusID;

        MessageHub.inst.GetPortByAction("call:account").SendLoader(postData, (ret, orgData) =>
        {
            if (ret)
            {
                // The local list is cleared only on success and then refilled, so a failed call
                // leaves the existing accounts untouched.
                AccountManager.Instance.ClearAccounts();
                Hashtable inData = orgData as Hashtable;
                // The reply holds up to five numbered slots, account_name_1 through
                // account_name_5, with matching type and mtime keys. A slot is added only when
                // both its name and its type are present and non-null.
                for (int i = 0; i < 5; i++)
                {
                    string statusName = "account_name_" + (i + 1);
                    string statusType = "account_type_" + (i + 1);
                    string statusUpdateTime = "account_mtime_" + (i + 1);
                    if (inData.ContainsKey(statusName)
                        && inData[statusName] != null
                        && inData.ContainsKey(statusType)
                        && inData[statusType] != null)
                    {
                        string account_name = inData[statusName].ToString();
                        string account_type = inData[statusType].ToString();
                        int account_mtime = 0;
                        // A missing key reads as null from a Hashtable, and unparseable text makes
                        // TryParse yield 0, so mtime falls back to 0 in both cases.
                        if (inData[statusUpdateTime] != null)
                        {
                            string mtime = inData[statusUpdateTime].ToString();
                            int.TryParse(mtime, out account_mtime);
                        }


                        AccountManager.Instance.AddAccount(account_name, account_type, account_mtime);
                    }
                }
                action();
            }
        }, true);
    }

    /// <summary>
    /// Ban reason codes handled by GetDescription; any other code gives an empty description.
    /// </summary>
    private const int BAN_REASON_NORMAL = 1;
    private const int BAN_REASON_ROBOT = 2;
    private const int BAN_REASON_REFUNDS = 3;
    private const int BAN_REASON_BUY_RESOURCES = 4;
    private const int BAN_REASON_OTHER_PAY = 5;
    private const int BAN_REASON_CHAT = 98;
    private const int BAN_REASON_AUTO_BAN = 99;

    public void OnStartNewGamePressed()
    {
        TorlaZoSdkManager.Instance.Logout();
    }

    void AgainConfirm()
    {
        string descStr = ScriptLocalization.Get("account_warning_not_bound_reset_description", true);
        Utils.ShowWarning(descStr, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, ConfirmSignupGame, null);
    }

    void ConfirmSignupGame()
    {
        AccountManager.Instance.Signup();
        CloseSelf();
    }

    public void OnSwitchAccountPressed()
    {
        TorlaZoSdkManager.Instance.Logout();
    }

    public void OnContactServiePressed()
    {
        TorlaZoSdkManager.Instance.ShowFAQs();
    }

    private void CloseSelf()
    {
        UIManager.inst.ClosePopup(base.ID, null);
    }

    public void Init()
    {
        LoginErrLog("Init");

        _description.text = GetDescription(param);
    }

    /// <summary>
    /// Each reason selects a pair of localization keys: the permanent one when the timestamp is
    /// negative, the temporary one otherwise. The text fills 0 with the user name and 1 to 4 with
    /// the year, month, day and HH:mm of the timestamp as converted by ServerTime2DateTime. For
    /// example, 9:05 becomes "09:05". The conversion runs before the switch, even for unknown
    /// reasons.
    /// </summary>
    string GetDescription(Parameter p)
    {
        // Returns empty when OnOpen received no Parameter, since the cast leaves the field null.
        if (param == null)
            return string.Empty;
        string key;
        DateTime dt = Utils.ServerTime2DateTime(p.timestamp);
        switch (p.reason)
        {
            case BAN_REASON_NORMAL:
                {
                    key = p.timestamp < 0 ? "account_banned_permanent_abnormal_description" : "account_banned_temporary_activity_description";
                    return Utils.XLAT(key,
                                   "0", p.username,
                                   "1", dt.Year.ToString(),
                                   "2", dt.Month.ToString(),
                                   "3", dt.Day.ToString(),
                                   "4", string.Format("{0:00}:{1:00}", dt.Hour, dt.Minute));
                }
            case BAN_REASON_ROBOT:
                {
                    key = p.timestamp < 0 ? "account_banned_permanent_software_description" : "account_banned_temporary_software_description";
                    return Utils.XLAT(key,
                                   "0", p.username,
                                   "1", dt.Year.ToString(),
                                   "2", dt.Month.ToString(),
                                   "3", dt.Day.ToString(),
                                   "4", string.Format("{0:00}:{1:00}", dt.Hour, dt.Minute));
                }
            case BAN_REASON_REFUNDS:
                {
                    key = p.timestamp < 0 ? "account_banned_permanent_gains_description" : "account_banned_temporary_gains_description";
                    return Utils.XLAT(key,
                                   "0", p.username,
                                   "1", dt.Year.ToString(),
                                   "2", dt.Month.ToString(),
                                   "3", dt.Day.ToString(),
                                   "4", string.Format("{0:00}:{1:00}", dt.Hour, dt.Minute));
                }
            case BAN_REASON_BUY_RESOURCES:
                {
                    key = p.timestamp < 0 ? "account_banned_permanent_resource_buying_description" : "account_banned_temporary_resource_buying_description";
                    return Utils.XLAT(key,
                                   "0", p.username,
                                   "1", dt.Year.ToString(),
                                   "2", dt.Month.ToString(),
                                   "3", dt.Day.ToString(),
                                   "4", string.Format("{0:00}:{1:00}", dt.Hour, dt.Minute));
                }
            case BAN_REASON_OTHER_PAY:
                {
                    key = p.timestamp < 0 ? "account_banned_permanent_puppet_description" : "account_banned_temporary_puppet_description";
                    return Utils.XLAT(key,
                                   "0", p.username,
                                   "1", dt.Year.ToString(),
                                   "2", dt.Month.ToString(),
                                   "3", dt.Day.ToString(),
                                   "4", string.Format("{0:00}:{1:00}", dt.Hour, dt.Minute));
                }
            case BAN_REASON_CHAT:
                {
                    key = p.timestamp < 0 ? "account_banned_permanent_resource_selling_description" : "account_banned_temporary_resource_selling_description";
                    return Utils.XLAT(key,
                                   "0", p.username,
                                   "1", dt.Year.ToString(),
                                   "2", dt.Month.ToString(),
                                   "3", dt.Day.ToString(),
                                   "4", string.Format("{0:00}:{1:00}", dt.Hour, dt.Minute));
                }
            // Auto bans reuse the same key pair as BAN_REASON_NORMAL.
            case BAN_REASON_AUTO_BAN:
                {
                    key = p.timestamp < 0 ? "account_banned_permanent_abnormal_description" : "account_banned_temporary_activity_description";
                    return Utils.XLAT(key,
                                   "0", p.username,
                                   "1", dt.Year.ToString(),
                                   "2", dt.Month.ToString(),
                                   "3", dt.Day.ToString(),
                                   "4", string.Format("{0:00}:{1:00}", dt.Hour, dt.Minute));
                }
            default:
                return string.Empty;
        }
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // A parameter that is not a Parameter leaves param null, and the description then renders
        // empty.
        param = orgParam as Parameter;
        Init();
    }

    public static void LoginErrLog(string msg)
    {
    }

    public class Parameter : PopupParameter
    {
        public string username;
        public int reason;
        public int timestamp;
    };
}
