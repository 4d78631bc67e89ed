/*
 * A settings dialog that switches among content tabs by index, mirrors SettingManager flags and
 * one server-side user setting into toggles, and builds language and translator lists from
 * template objects. OnShow reads the optional parameter, syncs the toggles, loads the icons, opens
 * tab 2 (the menu), then builds both lists and checks the entries for the stored locales, falling
 * back to "en". OnOpen subscribes Process to a per-second event that writes the current UTC time
 * into a label, and OnClose releases the icons, destroys the list items and unsubscribes. Changes
 * to game language, environment detail and dalton mode go through a yes/no popup and restart the
 * game on yes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Funplus;
using UI;
using UnityEngine;

public class SettingDlg : Dialog
{
    //////////////////////////////////////////////////////////////////
    public class Parameter : Dialog.DialogParameter
    {
        /// <summary>
        /// Copied into _iOSExchangeSwitch by OnShow, but only when the parameter passed in is of
        /// this type.
        /// </summary>
        public bool iOSExchangeSwitch;
    }

    //////////////////////////////////////////////////////////////////
    public UIToggle musicOff;
    /// <summary>
    /// Like musicOff, sfxOff, environmentOff and daltonOff are checked when the matching
    /// SettingManager flag is false. equipmentOn and prioritySelectionOff are checked when their
    /// flag is true (see UpdateUI).
    /// </summary>
    public UIToggle sfxOff;
    public UIToggle environmentOff;
    public UIToggle equipmentOn;
    public UIToggle daltonOff;
    public UIToggle prioritySelectionOff;
    /// <summary>
    /// ChangeView maps indexes to these objects: 0 shows tabSettingContent, 2 shows
    /// tabSettingMenuContent, 3 shows tabContactUsContent and 4 shows tabLanguageContent.
    /// tabAccountContent is hidden on every index.
    /// </summary>
    public GameObject tabSettingContent;
    public GameObject tabAccountContent;
    public GameObject tabSettingMenuContent;
    public GameObject tabContactUsContent;
    public GameObject tabLanguageContent;
    /// <summary>
    /// Shown on tabs 0, 3 and 4 in place of the shared uiManagerPanel back button.
    /// </summary>
    public UIButton backBt;

    /// <summary>
    /// The icon textures are built by LoadIcon in OnShow and released by RealseIcon in OnClose.
    /// </summary>
    public UITexture settingIcon;
    public UITexture accountIcon;
    public UITexture helpIcon;
    public UITexture strategyIcon;
    public UITexture moreGameIcon;
    public UITexture newsIcon;
    public UITexture notificationIcon;
    public UITexture languageIcon;
    public UITexture giftExchangeIcon;
    public UITexture termsOfServiceIcon;
    public UITexture privacyIcon;
    public UITexture logoutIcon;
    public UITexture verficationIcon;

    public UIScrollView scrollView;
    public UIGrid buttonsGrid;
    /// <summary>
    /// Visible only on tab 2, and only when ChangeView's account and package checks pass.
    /// </summary>
    public GameObject verificationBt;

    /// <summary>
    /// Hidden prototypes: each locale entry gets an active clone of one of them, parented under the
    /// matching grid.
    /// </summary>
    public GameObject languageTemplate;
    public UIGrid languageGrid;
    public GameObject translatorTemplate;
    public UIGrid translatorGrid;

    public UITable languageTable;
    public UIScrollView languageScrollView;

    private bool _iOSExchangeSwitch;

    /// <summary>
    /// Starts at -1 so the first assignment of any index from 0 to 4 differs from it and runs
    /// ChangeView.
    /// </summary>
    private int _selectedIndex = -1;

    /// <summary>
    /// Item i in each list belongs to entry i of Language.Instance.Localization or
    /// Language.Instance.Translator, in the same order.
    /// </summary>
    private List<UIToggle> languageToggles = new List<UIToggle>();
    private List<UIToggle> translatorToggles = new List<UIToggle>();

    /// <summary>
    /// The last confirmed selection, which is not the same as whichever toggle is checked right
    /// now. OnToggleChanged compares against it and its "no" callback re-checks it, and -1 means no
    /// selection yet.
    /// </summary>
    private int _languageIndex = -1;
    private int _translatorIndex = -1;

    public UILabel time;

    /// <summary>
    /// Set in OnDestroy so that a per-second tick still arriving afterwards does not write to the
    /// destroyed label.
    /// </summary>
    private bool isDestroy;

    /// <summary>
    /// The setter ignores the current value and anything 5 or above. Negative values are accepted:
    /// assigning -1 from 2 runs ChangeView, which then hides every tab and matches no case.
    /// </summary>
    public int SelectedIndex
    {
        set
        {
            if (_selectedIndex != value && value < 5)
            {
                _selectedIndex = value;
                ChangeView();
            }
        }
        get { return _selectedIndex; }
    }

    /// <summary>
    /// Every texture comes from Texture/SettingsIcons/. helpIcon and strategyIcon are both built
    /// from icon_game_help.
    /// </summary>
    private void LoadIcon()
    {
        var path = "Texture/SettingsIcons/";
        BuilderFactory.Instance.Build(settingIcon, path + "icon_settings");
        BuilderFactory.Instance.Build(helpIcon, path + "icon_game_help");
        BuilderFactory.Instance.Build(strategyIcon, path + "icon_game_help");
        BuilderFactory.Instance.Build(moreGameIcon, path + "icon_more_games");
        BuilderFactory.Instance.Build(newsIcon, path + "icon_community");
        BuilderFactory.Instance.Build(accountIcon, path + "icon_account");
        BuilderFactory.Instance.Build(notificationIcon, path + "icon_notification");
        BuilderFactory.Instance.Build(languageIcon, path + "icon_language");
        BuilderFactory.Instance.Build(giftExchangeIcon, path + "icon_gift_exchange");
        BuilderFactory.Instance.Build(termsOfServiceIcon, path + "icon_terms_of_service");
        BuilderFactory.Instance.Build(privacyIcon, path + "icon_privacy_policy");
        BuilderFactory.Instance.Build(logoutIcon, path + "icon_quit_account");
        BuilderFactory.Instance.Build(verficationIcon, path + "icon_real_name");
	}

	/// <summary>
	/// Releases the same 13 textures that LoadIcon built.
	/// </summary>
	private void RealseIcon()
	{
		BuilderFactory.Instance.Release (settingIcon);
		BuilderFactory.Instance.Release (helpIcon);
		BuilderFactory.Instance.Release (strategyIcon);
		BuilderFactory.Instance.Release (moreGameIcon);
		BuilderFactory.Instance.Release (newsIcon);
		BuilderFactory.Instance.Release (accountIcon);
		BuilderFactory.Instance.Release (notificationIcon);
		BuilderFactory.Instance.Release (languageIcon);
		BuilderFactory.Instance.Release (giftExchangeIcon);
		BuilderFactory.Instance.Release (termsOfServiceIcon);
		BuilderFactory.Instance.Release (privacyIcon);
		BuilderFactory.Instance.Release (logoutIcon);
		BuilderFactory.Instance.Release (verficationIcon);
	}
    /// <summary>
    /// Everything is hidden first and the shared back button is shown, so that nothing from the
    /// previous tab stays visible. The case for the new index then turns its own parts back on.
    /// </summary>
    private void ChangeView()
    {
        NGUITools.SetActive(tabSettingContent, false);
        NGUITools.SetActive(tabAccountContent, false);
        NGUITools.SetActive(tabSettingMenuContent, false);
        NGUITools.SetActive(tabContactUsContent, false);
        NGUITools.SetActive(backBt.gameObject, false);
        NGUITools.SetActive(tabLanguageContent, false);
        NGUITools.SetActive(verificationBt.gameObject, false);
        NGUITools.SetActive(uiManagerPanel.BT_Back.gameObject, true);
        switch (_selectedIndex)
        {
            case 0:
                NGUITools.SetActive(tabSettingContent, true);
                NGUITools.SetActive(backBt.gameObject, true);
                NGUITools.SetActive(uiManagerPanel.BT_Back.gameObject, false);
                // The scroll view reset is deferred through Utils.ExecuteInSecs instead of being
                // run directly after the content is activated.
                Utils.ExecuteInSecs(0.001f, delegate
                {
                    scrollView.ResetPosition();
                });
                break;
            case 1:
                // Opens the account SDK's user center. Every tab stays hidden because the reset
                // above already ran.
                FunplusAccount.Instance.ShowUserCenter();
                break;
            case 2:
                NGUITools.SetActive(tabSettingMenuContent, true);
                // The verification button shows only when the account is not yet verified and the
                // build is not the TorlaZo package.
                NGUITools.SetActive(verificationBt.gameObject, !AccountManager.Instance.IsVerification() && !CustomDefine.IsTorlaZoPackage());
                break;
            case 3:
                NGUITools.SetActive(tabContactUsContent, true);
                NGUITools.SetActive(backBt.gameObject, true);
                NGUITools.SetActive(uiManagerPanel.BT_Back.gameObject, false);
                break;
            case 4:
                NGUITools.SetActive(tabLanguageContent, true);
                NGUITools.SetActive(backBt.gameObject, true);
                NGUITools.SetActive(uiManagerPanel.BT_Back.gameObject, false);

                languageGrid.Reposition();
                translatorGrid.Reposition();

                Utils.ExecuteInSecs(0.001f, delegate
                {
                    languageScrollView.ResetPosition();
                });
                break;
        }
    }

    /// <summary>
    /// The index lookups below search the toggle lists, so UpdateLanguages and UpdateTranslators
    /// must run before them. If neither the stored locale nor "en" is in a list, the index stays -1
    /// and the indexer throws.
    /// </summary>
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        if(param != null)
            _iOSExchangeSwitch = param.iOSExchangeSwitch;
        UpdateUI();

		LoadIcon ();
		// Every show lands on the menu tab. If _selectedIndex is already 2 from an earlier show,
		// the setter skips ChangeView.
		SelectedIndex = 2;

        UpdateLanguages();
        _languageIndex = GetLanguageIndexByLocale(PlayerData.inst.userData.language);
        _languageIndex = _languageIndex < 0 ? GetLanguageIndexByLocale("en") : _languageIndex;
        // _languageIndex is assigned before the toggle is checked. As a result, OnToggleChanged,
        // which compares the checked index with it, sees no change here.
        languageToggles[_languageIndex].Set(true);

        UpdateTranslators();
        // This key is written by OnTranslatorChanged, so the last local choice is restored here.
        _translatorIndex = GetTranslatorIndexByLocale(PlayerPrefs.GetString("Translator Locale"));
        _translatorIndex = _translatorIndex < 0 ? GetTranslatorIndexByLocale("en") : _translatorIndex;
        translatorToggles[_translatorIndex].Set(true);

        languageTable.Reposition();
        languageScrollView.ResetPosition();

        UpdateGiftExchange();
    }

    /// <summary>
    /// Undoes OnShow and OnOpen. The unsubscribe is skipped when Oscillator is not available.
    /// </summary>
    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
		RealseIcon ();

        ClearLanguages();
        ClearTranslators();

        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= Process;
        }
    }

    private void UpdateGiftExchange()
    {
    }

    /// <summary>
    /// Clears first so that repeated shows do not stack duplicates. The toggles are added in list
    /// order, which keeps toggle index equal to entry index.
    /// </summary>
    private void UpdateLanguages()
    {
        ClearLanguages();
        var localization = Language.Instance.Localization;
        for (int i = 0; i < localization.Count; i++)
        {
            var loc = localization[i];
            var go = GameObject.Instantiate(languageTemplate) as GameObject;
            go.SetActive(true);
            go.transform.parent = languageGrid.transform;
            // Assigning transform.parent keeps the world scale, so the local scale is reset to one
            // to match the template.
            go.transform.localScale = Vector3.one;
            var render = go.GetComponent<AllianceLanguageRenderer>();
            render.Set(loc);
            var toggle = go.GetComponent<UIToggle>();
            languageToggles.Add(toggle);
        }

        languageGrid.Reposition();
    }

    /// <summary>
    /// Each item is deactivated and detached before Destroy, which only takes effect at the end of
    /// the frame. This keeps the dying items out from under the grid when it is repositioned in the
    /// same frame.
    /// </summary>
    private void ClearLanguages()
    {
        foreach (var toggle in languageToggles)
        {
            toggle.gameObject.SetActive(false);
            toggle.transform.parent = null;
            GameObject.Destroy(toggle.gameObject);
        }
        languageToggles.Clear();
    }

    void OnDestroy()
    {
        isDestroy = true;
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Oscillator.Instance.secondEvent += Process;
    }

    /// <summary>
    /// The timestemp argument is not read. The label shows UtcNow as year-month-day
    /// hour:minute:second, from the placeholders {4},{0},{1},{2},{3},{5}. For example, month 3 is
    /// written as "03", and the year keeps all four digits.
    /// </summary>
    private void Process(int timestemp)
    {
        if (isDestroy == true)
        {
            return;
        }
        string msg = I2.Loc.ScriptLocalization.Get("setting_system_time", true);
        string time = string.Format(
            "{4}-{0}-{1} {2}:{3}:{5}",
            DateTime.UtcNow.Month.ToString("00"),
            DateTime.UtcNow.Day.ToString("00"),
            DateTime.UtcNow.Hour.ToString("00"),
            DateTime.UtcNow.Minute.ToString("00"),
            DateTime.UtcNow.Year.ToString("00"),
            DateTime.UtcNow.Second.ToString("00"));
        this.time.text = time + " " + msg;
    }

    /// <summary>
    /// Mirrors UpdateLanguages for the translator list, with the same clear-first and index-order
    /// rules.
    /// </summary>
    private void UpdateTranslators()
    {
        ClearTranslators();
        var translator = Language.Instance.Translator;
        for (int i = 0; i < translator.Count; i++)
        {
            var loc = translator[i];
            var go = GameObject.Instantiate(translatorTemplate) as GameObject;
            go.SetActive(true);
            go.transform.parent = translatorGrid.transform;
            go.transform.localScale = Vector3.one;
            var render = go.GetComponent<AllianceLanguageRenderer>();
            render.Set(loc);
            var toggle = go.GetComponent<UIToggle>();
            translatorToggles.Add(toggle);
        }

        translatorGrid.Reposition();
    }

    /// <summary>
    /// Same deactivate, detach and destroy order as ClearLanguages.
    /// </summary>
    private void ClearTranslators()
    {
        foreach (var toggle in translatorToggles)
        {
            toggle.gameObject.SetActive(false);
            toggle.transform.parent = null;
            GameObject.Destroy(toggle.gameObject);
        }
        translatorToggles.Clear();
    }

    /// <summary>
    /// A linear search comparing each item's m_Locale for exact string equality. The first match
    /// wins if locales repeat, and -1 means not found.
    /// </summary>
    private int GetLanguageIndexByLocale(string locale)
    {
        for(int i = 0; i < languageToggles.Count; i++)
        {
            var item = languageToggles[i].GetComponent<AllianceLanguageRenderer>();
            if(item.m_Locale == locale)
            {
                return i;
            }
        }
        return -1;
    }

    private int GetTranslatorIndexByLocale(string locale)
    {
        for (int i = 0; i < translatorToggles.Count; i++)
        {
            var item = translatorToggles[i].GetComponent<AllianceLanguageRenderer>();
            if (item.m_Locale == locale)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the first checked toggle, or -1 when none is checked.
    /// </summary>
    private int GetSelectedLanguageIndex()
    {
        for (int i = 0; i < languageToggles.Count; i++)
        {
            if(languageToggles[i].value)
            {
                return i;
            }
        }
        return -1;
    }

    private int GetSelectedTranslatorIndex()
    {
        for (int i = 0; i < translatorToggles.Count; i++)
        {
            if (translatorToggles[i].value)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Acts only when a different language is checked. On yes, Player:setLanguage is sent; on
    /// success the new index is committed, the I2 language code is switched and a deep restart is
    /// marked. On no, the previously confirmed toggle is re-checked.
    /// </summary>
    public void OnToggleChanged()
    {
        int index = GetSelectedLanguageIndex();
        if (_languageIndex != index && index != -1)
        {
            MessageBoxWith2Buttons.Parameter param = new MessageBoxWith2Buttons.Parameter();

            param.title = I2.Loc.ScriptLocalization.Get("alliance_confirm_title", true);
            param.content = I2.Loc.ScriptLocalization.Get("settings_changed_restart_game_prompt", true);
            param.yes = I2.Loc.ScriptLocalization.Get("id_uppercase_yes", true);
            param.no = I2.Loc.ScriptLocalization.Get("id_uppercase_no", true);
            param.yesCallback = delegate
            {
                var render = languageToggles[index].GetComponent<AllianceLanguageRenderer>();
                Hashtable postData = new Hashtable();
                postData["lang"] = render.m_Locale;
                MessageHub.inst.GetPortByAction("Player:setLanguage").SendRequest(postData, delegate (bool ret, object data)
                {
                    if (ret)
                    {
                        // Committed only after the server accepts. If the request fails,
                        // _languageIndex keeps the old value.
                        _languageIndex = index;
                        I2.Loc.LocalizationManager.CurrentLanguageCode = render.m_Locale;
                        GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Deep);
                    }
                }, true);
            };
            param.noCallback = delegate
            {
                languageToggles[_languageIndex].Set(true);
            };
            UIManager.inst.OpenPopup("MessageBoxWith2Buttons", param);
        }
    }

    /// <summary>
    /// Unlike the game language, this saves to local PlayerPrefs at once, with no confirmation and
    /// no server request.
    /// </summary>
    public void OnTranslatorChanged()
    {
        int index = GetSelectedTranslatorIndex();
        if (_translatorIndex != index && index != -1)
        {
            _translatorIndex = index;
            var render = translatorToggles[index].GetComponent<AllianceLanguageRenderer>();
            PlayerPrefs.SetString("Translator Locale", render.m_Locale);
        }
    }

    /// <summary>
    /// The handlers below either switch tabs through SelectedIndex or open a separate dialog or
    /// popup.
    /// </summary>
    public void OnViewSettingMenu()
    {
        SelectedIndex = 2;
    }

    public void OnViewSettingHandler()
    {
        SelectedIndex = 0;
    }

    public void OnViewNotificationHandler()
    {
		UIManager.inst.OpenPopup("NotificationSettingPopup", null);
    }

    public void OnViewAccountHandler()
    {
        UIManager.inst.OpenDlg("Account/AccountDialog", null, true, true, true);
    }

    public void OnViewContractUSHandler()
    {
        SelectedIndex = 3;
    }

    public void OnViewLanguageHandler()
    {
        SelectedIndex = 4;
    }

    /// <summary>
    /// Pushes the stored state into the toggles and, for TorlaZo builds only, shows or hides menu
    /// entries by child name.
    /// </summary>
    private void UpdateUI()
    {
        musicOff.Set(!SettingManager.Instance.IsMusicOff);
        sfxOff.Set(!SettingManager.Instance.IsSFXOff);
        environmentOff.Set(!SettingManager.Instance.IsEnvironmentOff);
        // Setting id 1 is the server-side flag that OnShowEquipment writes back.
        equipmentOn.Set(PlayerData.inst.userData.IsSettingOn(1));
        daltonOff.Set(!SettingManager.Instance.IsDaltonOff);
        prioritySelectionOff.Set(SettingManager.Instance.IsPrioritySelectionOff);

        // TorlaZo builds hide several menu entries. Find throws if a named child is missing from
        // buttonsGrid.
        if (CustomDefine.IsTorlaZoPackage())
        {
            NGUITools.SetActive(buttonsGrid.transform.Find("settings").gameObject, true);
            NGUITools.SetActive(buttonsGrid.transform.Find("account").gameObject, false);
            NGUITools.SetActive(buttonsGrid.transform.Find("language").gameObject, false);
            NGUITools.SetActive(buttonsGrid.transform.Find("game_help").gameObject, false);
            NGUITools.SetActive(buttonsGrid.transform.Find("game_strategy").gameObject, true);
            NGUITools.SetActive(buttonsGrid.transform.Find("notification").gameObject, false);
            NGUITools.SetActive(buttonsGrid.transform.Find("more_games").gameObject, false);
            NGUITools.SetActive(buttonsGrid.transform.Find("community").gameObject, false);
            NGUITools.SetActive(buttonsGrid.transform.Find("gift_exchange").gameObject, true);
            NGUITools.SetActive(buttonsGrid.transform.Find("real_name_authentication").gameObject, false);
            NGUITools.SetActive(buttonsGrid.transform.Find("term_of_services").gameObject, true);
            NGUITools.SetActive(buttonsGrid.transform.Find("privacy").gameObject, true);
            NGUITools.SetActive(buttonsGrid.transform.Find("logout").gameObject, true);
        }
    }

    public void OnViewMoreGame()
    {
        Utils.PopUpCommingSoon();
    }

    public void OnViewHelp()
    {
        UIManager.inst.OpenPopup("Mod/ModEntrance", null);
    }

    /// <summary>
    /// Opens the help URL supplied by TorlaZoSdkManager in the external browser.
    /// </summary>
    public void OnGameStrategy()
    {
        Application.OpenURL(TorlaZoSdkManager.Instance.Help37Url);
    }

    public void OnViewNews()
    {
        Utils.PopUpCommingSoon();
    }

    public void OnViewCommunity()
    {
        UIManager.inst.OpenDlg("Community/CommunityDialog", null, true, true, true);
    }

    public void OnMusicOffHandler()
    {
        // A checked toggle means music is on, so the flag is stored negated.
        SettingManager.Instance.IsMusicOff = !musicOff.value;
    }

    public void OnSFXOffHandler()
    {
        SettingManager.Instance.IsSFXOff = !sfxOff.value;
    }

    /// <summary>
    /// Runs only when the toggle disagrees with the stored flag. On no, flipping the toggle back
    /// makes the two agree, so a second call of this handler finds nothing to confirm.
    /// </summary>
    public void OnEnvironmentDetails()
    {
        if (SettingManager.Instance.IsEnvironmentOff != !environmentOff.value)
        {
            MessageBoxWith2Buttons.Parameter param = new MessageBoxWith2Buttons.Parameter();

            param.title = I2.Loc.ScriptLocalization.Get("alliance_confirm_title", true);
            param.content = I2.Loc.ScriptLocalization.Get("settings_changed_restart_game_prompt", true);
            param.yes = I2.Loc.ScriptLocalization.Get("id_uppercase_yes", true);
            param.no = I2.Loc.ScriptLocalization.Get("id_uppercase_no", true);
            param.yesCallback = delegate
            {
                SettingManager.Instance.IsEnvironmentOff = !environmentOff.value;
                GameEngine.Instance.RestartGame();
            };
            param.noCallback = delegate
            {
                environmentOff.value = !environmentOff.value;
            };
            UIManager.inst.OpenPopup("MessageBoxWith2Buttons", param);
        }
    }

    /// <summary>
    /// Checked means IsPrioritySelectionOff is true. Each direction shows its own toast before
    /// storing.
    /// </summary>
    public void OnPrioritySelection()
    {
        if (prioritySelectionOff.value == SettingManager.Instance.IsPrioritySelectionOff)
        {
            return;
        }
        if (prioritySelectionOff.value)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_settings_tap_select_preference_march_success"));
            SettingManager.Instance.IsPrioritySelectionOff = true;
        }
        else
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_settings_tap_select_preference_city_success"));
            SettingManager.Instance.IsPrioritySelectionOff = false;
        }
    }

    /// <summary>
    /// Sends only when the toggle differs from userData. The payload is {"setting": {"1": 1 or 0}},
    /// and no callback is passed, so userData is not updated here.
    /// </summary>
    public void OnShowEquipment()
    {
        if (equipmentOn.value != PlayerData.inst.userData.IsSettingOn(1))
        {
            Hashtable subData = new Hashtable();
            subData[1.ToString()] = equipmentOn.value ? 1 : 0;
            Hashtable post = new Hashtable();
            post["setting"] = subData;
            MessageHub.inst.GetPortByAction("Player:setSetting").SendRequest(post, null, false);
        }
    }

    public void OnGiftExchange()
    {
        UIManager.inst.OpenPopup("GiftExchange/GiftExchangePopup", null);
    }

    /// <summary>
    /// title and description are localization keys, which TermsOfServiceDialog translates with
    /// Utils.XLAT.
    /// </summary>
    public void OnTermsOfService()
    {
        UIManager.inst.OpenDlg("Community/TermsOfServiceDialog", new TermsOfServiceDialog.Parameter()
        {
            title = "settings_uppercase_terms_of_service",
            description = "settings_terms_of_service_description"
        });
    }

    public void OnPrivacy()
    {
        UIManager.inst.OpenDlg("Community/TermsOfServiceDialog", new TermsOfServiceDialog.Parameter()
        {
            title = "settings_uppercase_privacy_policy",
            description = "settings_privacy_policy_description"
        });
    }

    /// <summary>
    /// Only TorlaZo builds act here; any other build does nothing.
    /// </summary>
    public void OnLogout()
    {
        if(CustomDefine.IsTorlaZoPackage())
        {
            TorlaZoSdkManager.Instance.Logout();
        }
    }

    /// <summary>
    /// TorlaZo builds never open verification, matching the button being hidden for them in
    /// ChangeView.
    /// </summary>
    public void OnVerication()
    {
        if (CustomDefine.IsTorlaZoPackage())
        {
            return;
        }
        UIManager.inst.OpenDlg("VerificationDlg");
    }

    /// <summary>
    /// Same confirm-and-restart flow as OnEnvironmentDetails, applied to dalton mode.
    /// </summary>
    public void OnDaltonMode()
    {
        if (SettingManager.Instance.IsDaltonOff != !daltonOff.value)
        {
            MessageBoxWith2Buttons.Parameter param = new MessageBoxWith2Buttons.Parameter();

            param.title = I2.Loc.ScriptLocalization.Get("alliance_confirm_title", true);
            param.content = I2.Loc.ScriptLocalization.Get("settings_changed_restart_game_prompt", true);
            param.yes = I2.Loc.ScriptLocalization.Get("id_uppercase_yes", true);
            param.no = I2.Loc.ScriptLocalization.Get("id_uppercase_no", true);
            param.yesCallback = delegate
            {
                SettingManager.Instance.IsDaltonOff = !daltonOff.value;
                GameEngine.Instance.RestartGame();
            };
            param.noCallback = delegate
            {
                daltonOff.value = !daltonOff.value;
            };
            UIManager.inst.OpenPopup("MessageBoxWith2Buttons", param);
        }
    }
}
