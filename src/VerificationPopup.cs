/*
 * Identity verification dialog that collects a name, ID card number, phone number and SMS code,
 * and checks each field as it changes. Sending a code starts a 60-second cooldown that is counted
 * down by Oscillator's per-second event. Saving posts the fields to the server, and on success
 * plays the reward animation, marks the account verified and closes. Closing disposes the reward
 * icons, drops the countdown handler and may continue to the sign-in popup.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using System.Text.RegularExpressions;
using I2.Loc;

public class VerificationPopup: Dialog
{
    public UILabel title;
    public UIGrid grid;
    public Icon itemRewardPrefab;
    public UIInput userName;
    public UILabel userNameError;
    public UIInput userCard;
    public UILabel userCardError;
    public UIInput userTel;
    public UILabel userTelError;
    public UIInput validateCode;
    public UILabel validateCodeError;
    public UIButton sendButton;
    public UIButton saveButton;
    public UILabel msgCd;
    
    /// <summary>
    /// Seconds left before another code can be requested; 0 means sending is allowed.
    /// </summary>
    int remainTime = 0;
    
    delegate bool Validate(string data);
    /// <summary>
    /// Every icon made by GetIcon, kept so OnClose can unhook and dispose them.
    /// </summary>
    private List<Icon> totals = new List<Icon>() { };
    /// <summary>
    /// Two-character prefixes that IsCardNumber accepts at the start of a card number.
    /// </summary>
    private string[] _city = { "11", "12", "13", "14", "15", "21", "22",
        "23", "31", "32", "33", "34", "35", "36", "37", "41", "42", "43", "44", "45", "46",
            "50", "51", "52", "53", "54", "61", "62", "63", "64", "65", "71", "81", "82", "91" };
	
    /// <summary>
    /// UpdateUI draws the rewards and runs Verification so labels and buttons match the current
    /// field contents on open.
    /// </summary>
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        title.text = ScriptLocalization.Get("verification_user_title",true);
        UpdateUI();
    }
    
    public void OnBackHandler()
    {
        UIManager.inst.BackToPreDlg();
    }
    
    public void OnUserNameChange()
    {
        // An empty field counts as valid here only to keep its error label hidden. The save and
        // send buttons still require a real match through ChangeButtonState.
        bool valid = IsChinaName(userName.value);
        if (string.IsNullOrEmpty(userName.value))
        {
            valid = true;
        }
        VerificationItem(userName,userNameError,valid);
        ChangeButtonState();
    }
    
    public void OnUserCardChange()
    {
        bool valid = IsCardNumber(userCard.value);
        if (string.IsNullOrEmpty(userCard.value))
        {
            valid = true;
        }
        VerificationItem(userCard,userCardError,valid);
        ChangeButtonState();
    }
    
    public void OnUserTelChange()
    {
        bool valid = IsPhoneNo(userTel.value);
        if (string.IsNullOrEmpty(userTel.value))
        {
            valid = true;
        }
        VerificationItem(userTel,userTelError,valid);
        ChangeButtonState();
    }
    
    /// <summary>
    /// Icon delegates are cleared before Dispose so no callback reaches this dialog afterwards.
    /// Removing OnProcess is harmless even if it was never added.
    /// </summary>
    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        for (int i = 0; i < totals.Count; i++)
        {
            totals[i].OnIconClickDelegate = null;
            totals[i].OnIconPressDelegate = null;
            totals[i].OnIconRelaseDelegate = null;
            totals[i].Dispose();
        }
        totals.Clear();
        
        Oscillator.Instance.secondEvent -= OnProcess;
        // The flag is locked before the tutorial check and sign-in popup run.
        if(AccountManager.Instance.NeedToShowCertifying())
        {
            AccountManager.Instance.LockShowCertifyingFlag();
            CitadelSystem.inst.CheckTutorial();
            CitadelSystem.inst.OpenSignInPopUp();
        }
    }
    
    private void UpdateUI()
    {        
        DrawRewardItems();
        Verification();
    }
    
    public void SendValidCode()
    {
        // Guards the public entry point, so a call made during the cooldown sends nothing.
        if(remainTime <= 0)
        {
            RequestManager.inst.SendRequest("UserIdentity:sentCertCode", Utils.Hash(
                   "uid", PlayerData.inst.uid,
                   "tel", userTel.value),
                OnGetValidateCode, true);
        }
    }
    
    /// <summary>
    /// Re-runs Verification to refresh the labels, then checks name, card and phone in that order.
    /// It shows a warning for the first failure and stops there. The six-digit code is not checked
    /// here and is sent as entered.
    /// </summary>
    public void OnSaveData()
    {
        Verification();
        
        if(!IsChinaName(userName.value))
        {
            Warning("validate_user_name_error");
            return;
        }
        
        if(!IsCardNumber(userCard.value))
        {
            Warning("validate_user_card_error");
            return;
        }
        
        if(!IsPhoneNo(userTel.value))
        {
            Warning("validate_user_tel_error");
            return;
        }
        
        RequestManager.inst.SendRequest("UserIdentity:identify", Utils.Hash(
                   "uid", PlayerData.inst.uid,
                   "name", userName.value,
                     "identity",userCard.value,
                     "tel",userTel.value,
                     "code",validateCode.value),
            OnSaveValidateCode, true);
    }
    
    /// <summary>
    /// Shows a one-button box with a centred OK; the cancel text is passed but only the OK button
    /// is requested.
    /// </summary>
    private void Warning(string contentKey)
    {
        string title = ScriptLocalization.Get("validate_warning_title",true);
        string description = ScriptLocalization.Get(contentKey,true);
        string ok = ScriptLocalization.Get("id_uppercase_confirm",true);
        string cancel = ScriptLocalization.Get("id_uppercase_cancel",true);
        UIManager.inst.ShowConfirmationBox(title, description, ok, cancel, ChooseConfirmationBox.ButtonState.OK_CENTER);
    }
    
    /// <summary>
    /// A failed request does nothing. totalRewards maps item id to count, and the animation and
    /// sound run only when it is non-empty.
    /// </summary>
    private void OnSaveValidateCode(bool success, object payload)
    {
        if(success)
        {
            var totalRewards = ConfigManager.inst.DB_VerificationReward.GetTotalRewards();
            
            // Cleared first so only this request's rewards are queued for collection.
            RewardsCollectionAnimator.Instance.Clear();
            
            if(totalRewards.Count > 0)
            {
                var iter = totalRewards.Keys.GetEnumerator();
                
                while(iter.MoveNext())
                {
                
                    var itemInfo = ConfigManager.inst.DB_Items.GetItem(iter.Current);
                    ItemRewardInfo.Data itemData = new ItemRewardInfo.Data();
                    itemData.icon = itemInfo.ImagePath;
                    itemData.count = totalRewards[iter.Current];
                    RewardsCollectionAnimator.Instance.items.Add(itemData);
                    
                }
                
                AudioManager.Instance.PlaySound("sfx_ui_signin", false);
                RewardsCollectionAnimator.Instance.CollectItems();
            }
            
            //save
            AccountManager.Instance.SetVerification();
            
            OnCloseHandler();
        }
        
    }
    
    /// <summary>
    /// Items are drawn in GetTotalItems order, with counts looked up in totalRewards. Each listed
    /// id must be a key there, or the indexer throws.
    /// </summary>
    private void DrawRewardItems()
    {
        var totalRewards = ConfigManager.inst.DB_VerificationReward.GetTotalRewards();
        var items = ConfigManager.inst.DB_VerificationReward.GetTotalItems();
        
        RewardsCollectionAnimator.Instance.Clear();
        
        if(totalRewards.Count > 0)
        {
            for(int i = 0 ; i < items.Count ; i++)
            {
                var itemInfo = ConfigManager.inst.DB_Items.GetItem(items[i]);
                int itemValue = totalRewards[items[i]];
                IconData data = new IconData(itemInfo.ImagePath, new string[]{itemValue.ToString()});
                // The item id is stored boxed as Data; the click and press handlers unbox it with
                // an int cast.
                data.Data = items[i];
				Icon icon = GetIcon();
				icon.StopAutoFillName();
                icon.OnIconClickDelegate = OnIconClick;
                icon.OnIconPressDelegate = OnIconPress;
                icon.OnIconRelaseDelegate = OnIconRelease;
                icon.FeedData(data);
            }
        }
    }
    
    private void OnIconClick(Icon icon)
    {
        IconData iconData = icon.data as IconData;
        if (iconData != null && iconData.Data  != null)
        {
            int itemID = (int)iconData.Data;
            Utils.ShowItemTip(itemID, icon.mBorder);
        }
    }

    private void OnIconPress(Icon icon)
    {
        IconData iconData = icon.data as IconData;
        if (iconData != null && iconData.Data != null)
        {
            int itemID = (int)iconData.Data;
            Utils.DelayShowTip(itemID, icon.mBorder);
        }
    }

    private void OnIconRelease(Icon icon)
    {
        Utils.StopShowItemTip();
    }
    
    /// <summary>
    /// Instantiates a copy of the prefab under grid, activates it and records it in totals for
    /// disposal.
    /// </summary>
    private Icon GetIcon()
    {
        GameObject reward = NGUITools.AddChild(grid.gameObject, itemRewardPrefab.gameObject);
        NGUITools.SetActive(reward, true);

        Icon rewardIcon = reward.GetComponent<Icon>();

        totals.Add(rewardIcon);

        return rewardIcon;
    }
    
    public void OnCloseHandler()
    {
        UIManager.inst.CloseDlg();
    }
    
    /// <summary>
    /// On success the label shows the send text followed by 60, and OnProcess ticks it down once
    /// per second.
    /// </summary>
    private void OnGetValidateCode(bool success, object payload)
    {
        if(success)
        {
            remainTime = 60;
            sendButton.isEnabled = false;
            msgCd.text = ScriptLocalization.Get("account_verify_identity_phone_code_send",true)+" "+remainTime.ToString();
            AddEventHandler();
        }
    }
    
    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += OnProcess;
    }
    
    /// <summary>
    /// Each tick lowers remainTime by one. At zero the count is clamped, the plain label is
    /// restored and the handler is removed. Send is re-enabled from the phone check alone; the next
    /// ChangeButtonState call applies the full rule again.
    /// </summary>
    private void OnProcess(int time)
    {
        remainTime--;
        msgCd.text = ScriptLocalization.Get("account_verify_identity_phone_code_send",true)+" "+remainTime.ToString();
        if(remainTime <= 0)
        {
            remainTime = 0;
            sendButton.isEnabled = IsPhoneNo(userTel.value);
            msgCd.text = ScriptLocalization.Get("account_verify_identity_phone_code_send",true);
            Oscillator.Instance.secondEvent -= OnProcess;
        }
    }
    
    /// <summary>
    /// Save needs all four fields valid. Send needs phone, card and name valid and no running
    /// cooldown. Empty strings match none of the patterns, so both buttons stay disabled until
    /// every required field is filled.
    /// </summary>
    private void ChangeButtonState()
    {
        saveButton.isEnabled = 
            IsChinaName(userName.value) &&
                IsCardNumber(userCard.value) &&
                IsPhoneNo(userTel.value) &&
                IsCodeNumber(validateCode.value);
        sendButton.isEnabled = 
            IsPhoneNo(userTel.value) &&
                remainTime <= 0 &&
                IsCardNumber(userCard.value) &&
                IsChinaName(userName.value);
    }
    
    /// <summary>
    /// Same checks as the three change handlers combined; the code field's label is not refreshed
    /// here.
    /// </summary>
    private void Verification()
    {
        bool valid = IsChinaName(userName.value);
        if (string.IsNullOrEmpty(userName.value))
        {
            valid = true;
        }
        VerificationItem(userName,userNameError,valid);
        valid = IsCardNumber(userCard.value);
        if (string.IsNullOrEmpty(userCard.value))
        {
            valid = true;
        }
        VerificationItem(userCard,userCardError,valid);
        valid = IsPhoneNo(userTel.value);
        if (string.IsNullOrEmpty(userTel.value))
        {
            valid = true;
        }
        VerificationItem(userTel,userTelError,valid);
        ChangeButtonState();
    }
    
    public void OnVarificationCodeChange()
    {
        bool valid = IsCodeNumber(validateCode.value);
        if (string.IsNullOrEmpty(validateCode.value))
        {
            valid = true;
        }
        VerificationItem(validateCode,validateCodeError,valid);
        ChangeButtonState();
    }
    
    /// <summary>
    /// The label is always hidden first, then shown again only for invalid input.
    /// </summary>
    private void VerificationItem(UIInput input, UILabel error, bool isValidate)
    {
        NGUITools.SetActive(error.gameObject, false);
        if(!isValidate)
        {
            NGUITools.SetActive(error.gameObject, true);
        }
    }
    
    private bool IsChinaName(string name)
    {
        string Pattern = @"^[\u4e00-\u9fa5]{1,8}$"; //汉字  
        Regex re = new Regex(Pattern);            
        return re.IsMatch(name);
    }
    
    private bool IsPhoneNo(string no)
    {
        // Eleven digits starting with 1 whose second digit is 3, 4, 5, 7 or 8, e.g. 13812345678
        // passes and 12812345678 fails.
        string Pattern = @"^1[34578]\d{9}$"; //手机号码
        Regex re = new Regex(Pattern);            
        return re.IsMatch(no);
    }
    
    private bool IsCodeNumber(string no)
    {
        // Exactly six digits, no more and no fewer.
        string Pattern = @"^\d{6}$"; //数字
        Regex re = new Regex(Pattern);            
        return re.IsMatch(no);
    }
    
    /// <summary>
    /// Checks run in order from cheapest to most costly: prefix, shape, birthday, then check
    /// character. An input shorter than two characters skips the prefix test but then fails the
    /// pattern.
    /// </summary>
    private bool IsCardNumber(string card)
    {
        if(card.Length>1)
        {
            string provinceNo = card.Substring(0,2);
            if(Array.IndexOf( _city, provinceNo ) < 0)
            {
                return false;
            }
        }
        // Accepts either 15 digits, or 17 characters followed by a digit or X or x in the last
        // place.
        string Pattern = @"(^\d{15}$)|(^\d{6}[1|2]\d{10}(\d|X|x)$)"; //数字
        Regex re = new Regex(Pattern);
        if(!re.IsMatch(card))
        {
            return false;
        }
        
        if(!CheckCardBirthday(card))
        {
            return false;
        }
        
        return GetIDVerifyNumber(card);
    }
    
    /// <summary>
    /// Inserts "19" after the sixth character to make 17 digits, then appends the check character.
    /// For example, a weighted sum of 100 gives 100 % 11 = 1, which selects "0".
    /// </summary>
    private string Change15To18(string idCard)
    {
        if(idCard.Length ==15)
        {
            // Weights for the 17 leading digits; the check character is checkCharacters[sum % 11],
            // e.g. a remainder of 2 gives "X".
            int[] weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
            string[] checkCharacters = { "1", "0", "X", "9", "8", "7","6", "5", "4", "3", "2"};
            int sum = 0;
            idCard = idCard.Substring(0, 6) + "19" + idCard.Substring(6, idCard.Length - 6);
            for (int i = 0; i < 17; i++)
            {
                string digitText = idCard.Substring(i, 1);
                int digit = 0;
                // Non-digit characters add nothing to the sum; the earlier pattern match already
                // limits the first 17 positions to digits.
                if(int.TryParse(digitText,out digit))
                {
                    sum += digit * weights[i];
                }
            }
            idCard += checkCharacters[sum % 11];
            return idCard;
        }
        return idCard;
    }
    
    /// <summary>
    /// A 15-digit number gets its check character computed from the same digits and weights used
    /// below, so it always passes this step. Only 18-character input is really tested.
    /// </summary>
    private bool GetIDVerifyNumber(string idCard)
    {
        if(idCard.Length == 15)
        {
            idCard = Change15To18(idCard);
        }
        if(idCard.Length != 18)
        {
            return false;
        }
        // Compared as a string, upper-cased first so a lowercase x that passed the pattern
        // matches "X".
        string checkCharacter = idCard.Substring(17, 1).ToUpperInvariant();
        
        int[] weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
        string[] checkCharacters = { "1", "0", "X", "9", "8", "7","6", "5", "4", "3", "2"};

        int sum = 0;
        for (int i = 0; i < 17; i++)
        {
            string digitText = idCard.Substring(i, 1);
            int digit = 0;
            if(int.TryParse(digitText,out digit))
            {
                sum += digit * weights[i];
            }
        }

        // For example, a sum of 100 selects index 1, "0", and the card's last character must equal
        // it.
        string expectedCheckCharacter = checkCharacters[sum % 11];
        return (expectedCheckCharacter == checkCharacter);
    }
    
    /// <summary>
    /// Only called after the pattern match, so the length is 15 or 18. An 18-character card gives
    /// yyyyMMdd from positions 6 to 13, and a 15-digit card gives yyMMdd from positions 6 to 11.
    /// </summary>
    private bool CheckCardBirthday(string card)
    {
        string birth = string.Empty;
        if (card.Length == 18)
        {
            birth = card.Substring(6, 8);
        }
        else
        {
            birth = card.Substring(6, 6);
        }
        
        return VerifyBirthday(birth);
    }
    
    /// <summary>
    /// Six-character dates get "19" prepended before an exact yyyyMMdd parse, so 491231 becomes
    /// 19491231. A date that fails to parse is rejected. Only the years are compared: with current
    /// year Y, birth years from Y-100 to Y pass, whatever the month and day.
    /// </summary>
    private bool VerifyBirthday(string date)
    {
        DateTime current = DateTime.Now;
        if(date.Length<8)
        {
            date = "19"+date;
        }
        DateTime birthDay;
        bool success = DateTime.TryParseExact(date, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out birthDay);
        if(!success)
        {
            return false;
        }
        var currentYear = current.Year;
        var birthDayYear = birthDay.Year;    
        int result = currentYear - birthDayYear;
        if(result >= 0 && result <= 100)
        {
            return true;
        }
        
        return false;
    }
}
