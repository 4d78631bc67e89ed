/*
 * Drives a moderator help popup. OnShow wires the button handlers and language listener, and
 * OnHide removes them, so the two must pair. Labels are localized once on the first show. The
 * contact button either warns a player who is already a moderator or asks the server for a
 * moderator in the chosen language and opens a mail to the first usable result. curLanguageCode is
 * set by language-select events and by the contact flow, and the label falls back to the current
 * localization language while it is empty.
 */
using UI;
using UnityEngine;
using I2.Loc;
using DB;
using System.Collections;
using System.Collections.Generic;

//***********************帮助与反馈主界面
public class ModHelpPopup: Popup
{
	public UIButton becomeMod;
    public UIButton modResponsibility;
    public UIButton communicateMod;
    public UIButton languageSel;
    public UIButton closeBtn;
    public UILabel curLanguageName;

    [Header("Localize")]
    public UILabel titleTxt;
    public UILabel becomeModTxt;
    public UILabel modResponTxt;
    public UILabel communicateModTxt;
    public UILabel modHelpTxt;

    /// <summary>
    /// Empty means no language was picked yet; the label and the moderator request then use
    /// LocalizationManager.CurrentLanguageCode.
    /// </summary>
    string curLanguageCode = string.Empty;

    bool inited = false;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        //添加监听
        EventDelegate.Add(becomeMod.onClick, OnBecomeMod);
        EventDelegate.Add(modResponsibility.onClick, OnModResponsibility);
        EventDelegate.Add(communicateMod.onClick, OnCommunicateMod);
        EventDelegate.Add(closeBtn.onClick, OnCloseBtn);
        EventDelegate.Add(languageSel.onClick, OnSelectLanguage);

        // Removing before adding keeps OnLanguageChanged from being subscribed twice if OnShow
        // runs again without an OnHide in between.
        ModController.OnLanguageSelect -= OnLanguageChanged;
        ModController.OnLanguageSelect += OnLanguageChanged;
        
        // Later shows keep the text set on the first show.
        if (!inited)
        {
        	_OnceInit();
            inited = true;
        }

        if(curLanguageCode!= string.Empty)
        {
            string displayLanguage = Language.Instance.GetLanguageName(curLanguageCode);
            curLanguageName.text = displayLanguage;
        }
        else
        {
            string displayLanguage = Language.Instance.GetLanguageName(LocalizationManager.CurrentLanguageCode);
            curLanguageName.text = displayLanguage;
        }

        NGUITools.SetActive(languageSel.gameObject, false);
	}

	public override void OnHide (UIControler.UIParameter orgParam)
    {
        // Unsubscribing here stops a hidden popup from still updating curLanguageName when another
        // screen selects a language.
        ModController.OnLanguageSelect -= OnLanguageChanged;

        //移除事件监听
        EventDelegate.Remove(becomeMod.onClick, OnBecomeMod);
        EventDelegate.Remove(modResponsibility.onClick, OnModResponsibility);
        EventDelegate.Remove(communicateMod.onClick, OnCommunicateMod);
        EventDelegate.Remove(closeBtn.onClick, OnCloseBtn);
        EventDelegate.Remove(languageSel.onClick, OnSelectLanguage);
    }

    void OnLanguageChanged(string languageCode)
    {
        string displayLanguage = Language.Instance.GetLanguageName(languageCode);
        curLanguageCode = languageCode;
        curLanguageName.text = displayLanguage;
    }

    void OnCloseBtn()
    {
        UIManager.inst.CloseTopPopup();
    }
    
    void OnBecomeMod()
    {
        UIManager.inst.CloseTopPopup();
    }

    void OnModResponsibility()
    {
        UIManager.inst.OpenPopup("Mod/ModResponPopup", null);
    }

    void OnSelectLanguage()
    {
    }

    void OnCommunicateMod()
    {
        if (PlayerData.inst.moderatorInfo.IsModerator)
        {
            MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter();
            param.Title = Utils.XLAT("settings_game_help_mod_contact");
            param.Content = Utils.XLAT("toast_settings_mod_not_allowed");
            param.Okay = Utils.XLAT("id_uppercase_okay");
            param.OkayCallback = null;
            UIManager.inst.OpenPopup("MessageBoxWith1Button", param);
            return;
        }
        Hashtable locationData = new Hashtable();
        // Storing the fallback makes the choice stick, so later shows display this language name
        // even if the localization language changes.
        if (curLanguageCode == string.Empty)
        {
            curLanguageCode = LocalizationManager.CurrentLanguageCode;
        }
        
        locationData["lang"] = curLanguageCode;
        MessageHub.inst.GetPortByAction("Player:searchModerator").SendRequest(locationData, (bool ret, object data) =>
        {
            if (ret)
            {
                // uid is declared outside the loop, so after the break it still holds the accepted
                // entry's id for SendModMail.
                long uid = 0;
                List<string> modNames = new List<string>();
                ArrayList mods = data as ArrayList;
                // Only the first entry with a non-empty name and a nonzero uid is accepted; the
                // break leaves modNames with exactly one name.
                for (int i = 0; i < mods.Count; i++)
                {
                    Hashtable mod = mods[i] as Hashtable;
                    string modName = string.Empty;
                    DatabaseTools.UpdateData(mod, "mod_name", ref modName);
                    DatabaseTools.UpdateData(mod, "uid", ref uid);
                    if(modName != null && modName!= string.Empty && uid != 0)
                    {
                        modNames.Add(modName);
                        break;
                    }
                }

                //如果服务器返回了指定的语言MOD名，则可以向该MOD想发送邮件
                if(modNames.Count > 0)
                {
                    // Mail goes to the found uid, then every popup is closed, including this one,
                    // so the mail screen is not covered.
                    PlayerData.inst.mail.SendModMail(uid, modNames);
                    UIManager.inst.CloseAllPopup();
                }else
                {

                }
            }
        }, true);
    }

	/// <summary>
	/// Public, so the labels can be localized before the first show; OnShow calls it only while
	/// inited is false.
	/// </summary>
	public void _OnceInit()
	{
        titleTxt.text = Utils.XLAT("settings_game_help_uppercase_contact_mod");
        becomeModTxt.text = Utils.XLAT("settings_game_help_mod_apply");
        modResponTxt.text =  Utils.XLAT("settings_game_help_mod_responsibilies");
        communicateModTxt.text =  Utils.XLAT("settings_game_help_mod_contact");
        modHelpTxt.text = Utils.XLAT("settings_game_help_contact_mod_description");
    }
}
