using System;
using System.Collections;
using System.Collections.Generic;
using Funplus;
using UnityEngine;

/// <summary>
/// The player's account: the device's own account id, the platform sign-in (the FunPlus SDK,
/// answered through FunplusAccountAgent), the social accounts bound to it (as the server lists
/// them, "account_name_N"/"account_type_N"/"account_mtime_N"), binding, unbinding and switching
/// them, and the prompts that go with the account: bind it, rate the game, certify the player.
/// </summary>
public class AccountManager
{
    public const string ACCOUNT_ID_KEY = "account_id";
    public const string VERIFICATION_KEY = "account_verification_";
    public const string BIND_POPUP = "Account/BindAccountPopup";
    public const string RECOMMEND_POPUP = "RecommendPopUp";
    public const string RECOMMEND_KEY = "recommend_";
    public const string GIFT_ACTION = "Player:addGift";

    /// <summary>
    /// The stronghold levels at which the player is asked once to rate the game.
    /// </summary>
    public static readonly int[] RECOMMEND_LEVELS = { 5, 10, 15 };

    private static AccountManager _instance;

    public static AccountManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new AccountManager();
            return _instance;
        }
    }

    private FunplusAccountAgent _agent;
    private readonly Dictionary<FunplusAccountType, AccountInfo> _accounts = new Dictionary<FunplusAccountType, AccountInfo>();
    private readonly Hashtable _pendingGifts = new Hashtable();
    private bool _replaceLocked;
    private bool _certifyingRequired;
    private bool _certifyingShown;

    /// <summary>
    /// While set (a store is open) the bind prompt waits; the store asks again when it closes.
    /// </summary>
    public bool DelayShowBind { get; set; }

    public event Action OnBindAccountSuccess;
    public event Action OnUnBindAccountSuccess;
    public event Action OnGetFacebookDataSuccess;

    /// <summary>
    /// The id of this device's account, made once and kept.
    /// </summary>
    public string AccountId
    {
        get
        {
            string id = PlayerPrefs.GetString(ACCOUNT_ID_KEY, string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(ACCOUNT_ID_KEY, id);
                PlayerPrefs.Save();
            }
            return id;
        }
    }

    /// <summary>
    /// The signed-in platform account's id; empty until the SDK reports a login.
    /// </summary>
    public string FunplusID
    {
        get { return _agent != null ? _agent.FunplusID : string.Empty; }
    }

    public string SessionKey
    {
        get { return _agent != null ? _agent.SessionKey : string.Empty; }
    }

    /// <summary>
    /// The id the publisher's services know the player by: the platform account, else the
    /// device's account.
    /// </summary>
    public string IxnelixID
    {
        get { return string.IsNullOrEmpty(FunplusID) ? AccountId : FunplusID; }
    }

    /// <summary>
    /// The realm this package sends its players to at login; 0 lets the server choose.
    /// </summary>
    public int KingdomID
    {
        get { return 0; }
    }

    /// <summary>
    /// No social account is bound: switching away would lose the progress.
    /// </summary>
    public bool IsNotBindAccount
    {
        get { return _accounts.Count == 0; }
    }

    public void Initialize(Action<bool> onInit)
    {
        _agent = new FunplusAccountAgent();
        _agent.OnInitCompleteCallBack = onInit;
        _agent.OnBindAccountCallBack += OnBindAccountResult;
        _agent.OnUnbindAccountSuccessDelegate += OnUnbindAccountResult;
        _agent.OnBindAccountFail += ShowError;
        _agent.OnUnbindAccountFail += ShowError;
        _agent.OnSwitchAccountSuccess += Restart;
        FunplusAccount.Instance.SetDelegate(_agent);
        FunplusAccount.Instance.OpenSession();
    }

    public void Login()
    {
        FunplusAccount.Instance.Login();
    }

    /// <summary>
    /// Signs out of the platform and starts the game again at the sign-in.
    /// </summary>
    public void LogoutNow()
    {
        FunplusAccount.Instance.Logout();
        Restart();
    }

    /// <summary>
    /// Starts a new game on a new device account.
    /// </summary>
    public void Signup()
    {
        PlayerPrefs.SetString(ACCOUNT_ID_KEY, Guid.NewGuid().ToString("N"));
        PlayerPrefs.Save();
        LogoutNow();
    }

    /// <summary>
    /// Plays on as the given device account (a developers' tool).
    /// </summary>
    public void ChangeAccount(string accountId)
    {
        if (string.IsNullOrEmpty(accountId))
            return;
        PlayerPrefs.SetString(ACCOUNT_ID_KEY, accountId);
        PlayerPrefs.Save();
        LogoutNow();
    }

    public void SwitchAccount(FunplusAccountType type)
    {
        FunplusAccount.Instance.SwitchAccount(type);
    }

    public void BindAccount(FunplusAccountType type)
    {
        FunplusAccount.Instance.BindAccount(type);
    }

    public void UnBindAccount(FunplusAccountType type)
    {
        FunplusAccount.Instance.UnbindAccount(type);
    }

    public void ClearAccounts()
    {
        _accounts.Clear();
    }

    /// <summary>
    /// Records a bound account as the server lists it; its type comes as the type's number or
    /// name (e.g. "facebook").
    /// </summary>
    public void AddAccount(string name, string type, int mtime)
    {
        FunplusAccountType accountType = ParseType(type);
        if (accountType == FunplusAccountType.FPAccountTypeUnknown || accountType == FunplusAccountType.FPAccountTypeExpress)
            return;
        AccountInfo info = new AccountInfo();
        info.AccountType = accountType;
        info.AccountName = name;
        info.Type = type;
        info.CTime = mtime;
        info.IsSyn = true;
        _accounts[accountType] = info;
    }

    /// <summary>
    /// After login: the social account the platform signed in with counts as bound, and what
    /// waited for the login is sent.
    /// </summary>
    public void CheckAccountType()
    {
        if (_agent != null && _agent.AccountType != FunplusAccountType.FPAccountTypeUnknown
            && _agent.AccountType != FunplusAccountType.FPAccountTypeExpress && !_accounts.ContainsKey(_agent.AccountType))
        {
            AccountInfo info = new AccountInfo();
            info.AccountType = _agent.AccountType;
            info.AccountName = string.IsNullOrEmpty(_agent.SNSName) ? _agent.Email : _agent.SNSName;
            info.AccountEmail = _agent.Email;
            info.AccountID = _agent.SNS;
            _accounts[_agent.AccountType] = info;
        }
        SendGifts();
    }

    public bool IsBind(FunplusAccountType type)
    {
        return _accounts.ContainsKey(type);
    }

    public bool HadBindInfo()
    {
        return _accounts.Count > 0;
    }

    /// <summary>
    /// The only account bound, which cannot be unbound.
    /// </summary>
    public bool IsLastBind(FunplusAccountType type)
    {
        return _accounts.Count == 1 && _accounts.ContainsKey(type);
    }

    public string GetAccountName(FunplusAccountType type)
    {
        AccountInfo info;
        return _accounts.TryGetValue(type, out info) ? info.AccountName : string.Empty;
    }

    public string GetIcon(FunplusAccountType type)
    {
        switch (type)
        {
            case FunplusAccountType.FPAccountTypeFacebook:
                return "icon_account_facebook";
            case FunplusAccountType.FPAccountTypeVK:
                return "icon_account_vk";
            case FunplusAccountType.FPAccountTypeWechat:
                return "icon_account_wechat";
            case FunplusAccountType.FPAccountTypeGooglePlus:
                return "icon_account_googleplay";
            case FunplusAccountType.FPAccountTypeGameCenter:
                return "icon_account_gamecenter";
        }
        return "icon_account_express";
    }

    public bool CanShowFacebook()
    {
        return !CustomDefine.IsTorlaZoPackage() && !CustomDefine.IsiOSCNDefine();
    }

    public bool CanShowGoolgePlay()
    {
        return CustomDefine.Channel == CustomDefine.ChannelEnum.GooglePlay;
    }

    public bool CanShowVK()
    {
        return CustomDefine.IsRUUCDefine();
    }

    public bool CanShowWechat()
    {
        return CustomDefine.IsWechatDefine();
    }

    /// <summary>
    /// Whether bound accounts may be replaced: the login reply or the package may forbid it.
    /// </summary>
    public bool ReplaceLock()
    {
        return _replaceLocked || CustomDefine.IsAccountUnbindUnLock();
    }

    public void LockReplaceAccount()
    {
        _replaceLocked = true;
    }

    /// <summary>
    /// Asks a player with no bound account to bind one.
    /// </summary>
    public void ShowBindPop()
    {
        if (DelayShowBind || !IsNotBindAccount)
            return;
        UI.UIManager.inst.OpenPopup(BIND_POPUP, null);
    }

    public void ShowFASQs()
    {
        TorlaZoSdkManager.Instance.ShowFAQs();
    }

    /// <summary>
    /// Asks the player once to rate the game, when the stronghold reaches one of the levels.
    /// </summary>
    public void ShowRecommendReview()
    {
        if (CityManager.inst == null || CityManager.inst.mStronghold == null)
            return;
        int level = CityManager.inst.mStronghold.mLevel;
        if (Array.IndexOf(RECOMMEND_LEVELS, level) < 0 || PlayerPrefsEx.GetIntByUid(RECOMMEND_KEY + level) != 0)
            return;
        UI.UIManager.inst.OpenPopup(RECOMMEND_POPUP, new RecommendPopUp.Parameter() { level = level });
    }

    /// <summary>
    /// The login reply tells whether the player must certify ("1" or "true").
    /// </summary>
    public void SetCertifyingRequired(string required)
    {
        string value = required == null ? string.Empty : required.Trim().ToLower();
        _certifyingRequired = value == "1" || value == "true";
    }

    public bool NeedToShowCertifying()
    {
        return _certifyingRequired && !_certifyingShown;
    }

    public void LockShowCertifyingFlag()
    {
        _certifyingShown = true;
    }

    public bool IsVerification()
    {
        return PlayerPrefs.GetInt(VERIFICATION_KEY + IxnelixID, 0) == 1;
    }

    public void SetVerification()
    {
        PlayerPrefs.SetInt(VERIFICATION_KEY + IxnelixID, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A gift the player came with (an install campaign's label), given to the account once the
    /// player is logged in.
    /// </summary>
    public void AddGift(string key, string value)
    {
        _pendingGifts[key] = value;
        if (!string.IsNullOrEmpty(NetApi.inst.Token))
            SendGifts();
    }

    public void Dispose()
    {
        _accounts.Clear();
        DelayShowBind = false;
        _certifyingShown = false;
        OnBindAccountSuccess = null;
        OnUnBindAccountSuccess = null;
        OnGetFacebookDataSuccess = null;
    }

    private void SendGifts()
    {
        if (_pendingGifts.Count == 0)
            return;
        Hashtable gifts = new Hashtable(_pendingGifts);
        _pendingGifts.Clear();
        MessageHub.inst.GetPortByAction(GIFT_ACTION).SendLoader(gifts, null, true, false);
    }

    private void OnBindAccountResult(bool success)
    {
        if (!success)
            return;
        FunplusAccountType type = _agent.AccountType;
        AccountInfo info = new AccountInfo();
        info.AccountType = type;
        info.AccountName = string.IsNullOrEmpty(_agent.SNSName) ? _agent.Email : _agent.SNSName;
        info.AccountEmail = _agent.Email;
        info.AccountID = _agent.SNS;
        _accounts[type] = info;
        if (OnBindAccountSuccess != null)
            OnBindAccountSuccess();
        if (type == FunplusAccountType.FPAccountTypeFacebook && OnGetFacebookDataSuccess != null)
            OnGetFacebookDataSuccess();
    }

    private void OnUnbindAccountResult()
    {
        // The platform reports the account it falls back to; the one bound before goes.
        List<FunplusAccountType> types = new List<FunplusAccountType>(_accounts.Keys);
        foreach (FunplusAccountType type in types)
        {
            if (type != _agent.AccountType)
                _accounts.Remove(type);
        }
        if (OnUnBindAccountSuccess != null)
            OnUnBindAccountSuccess();
    }

    private void ShowError(string message)
    {
        UI.UIManager.inst.ShowConfirmationBox(I2.Loc.ScriptLocalization.Get("id_uppercase_notice"), message, I2.Loc.ScriptLocalization.Get("id_uppercase_confirm"), I2.Loc.ScriptLocalization.Get("id_uppercase_cancel"), ChooseConfirmationBox.ButtonState.OK_CENTER, null, null, null);
    }

    private void Restart()
    {
        GameEngine.Instance.RestartGame();
    }

    private static FunplusAccountType ParseType(string type)
    {
        if (string.IsNullOrEmpty(type))
            return FunplusAccountType.FPAccountTypeUnknown;
        int number;
        if (int.TryParse(type, out number))
            return Enum.IsDefined(typeof(FunplusAccountType), number) ? (FunplusAccountType)number : FunplusAccountType.FPAccountTypeUnknown;
        string name = type.Trim().ToLower();
        foreach (FunplusAccountType value in Enum.GetValues(typeof(FunplusAccountType)))
        {
            string valueName = value.ToString().Substring("FPAccountType".Length).ToLower();
            if (valueName == name || (name.StartsWith("google") && value == FunplusAccountType.FPAccountTypeGooglePlus))
                return value;
        }
        return FunplusAccountType.FPAccountTypeUnknown;
    }
}
