/*
 * Shows a language picker built from the locale strings in Language.Instance.Localization, one
 * toggle row per string, and checks the row for the current I2 language code, or the "en" row if
 * the current code has no row. OnShow wires the buttons and builds the rows; OnClose unwires the
 * buttons and destroys all rows. Checking a different language row asks for confirmation, and only
 * after the server accepts "Player:setLanguage" does the popup switch the I2 language and mark a
 * deep restart. The confirm button hands the checked locale to ModController.OnLanguageSelect.
 * Other public handlers open the news, community, gift, terms and privacy screens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class LanguageSelectPopup : Popup
{
    public UIButton closeBtn;
    public UIButton confirm;

    public GameObject languageTemplate;
    public UIGrid languageGrid;

    public GameObject translatorTemplate;
    public UIGrid translatorGrid;

    public UITable languageTable;
    public UIScrollView languageScrollView;

    bool isDestroy = false;
    /// <summary>
    /// Toggle lists keep the same order as their source string lists, so an index found by locale
    /// and an index found by checked state point at the same row.
    /// </summary>
    List<UIToggle> languageToggles = new List<UIToggle>();
    List<UIToggle> translatorToggles = new List<UIToggle>();

    int _selectedIndex = -1;

    /// <summary>
    /// Row index of the language in effect. It changes only after the server accepts a switch,
    /// which lets the "no" answer restore this row.
    /// </summary>
    int _languageIndex = -1;
    /// <summary>
    /// Row index of the last translator saved to PlayerPrefs. It starts at -1, so the first
    /// translator chosen in this instance is always saved.
    /// </summary>
    int _translatorIndex = -1;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
		base.OnShow(orgParam);
        EventDelegate.Add(closeBtn.onClick, new EventDelegate.Callback(onCloseBtn));
        EventDelegate.Add(confirm.onClick, new EventDelegate.Callback(onConfirmBtn));

        // Rows must exist before the lookup, because GetLanguageIndexByLocale searches the toggle
        // list rather than the raw strings.
        UpdateLanguages();
        _languageIndex = GetLanguageIndexByLocale(I2.Loc.LocalizationManager.CurrentLanguageCode);
        // the language config incorrect maybe (no zh-EN lang)
        _languageIndex = _languageIndex < 0 ? GetLanguageIndexByLocale("en") : _languageIndex;
        languageToggles[_languageIndex].Set(true);
        // The table is laid out again and the scroll view returned to its start once the checked
        // row is set.
        languageTable.Reposition();
        languageScrollView.ResetPosition();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        EventDelegate.Remove(closeBtn.onClick, new EventDelegate.Callback(onCloseBtn));
        EventDelegate.Remove(confirm.onClick, new EventDelegate.Callback(onConfirmBtn));
		base.OnClose(orgParam);
        // Rows are destroyed on close and rebuilt on the next OnShow, so they always match the
        // current Language lists.
        ClearLanguages();
        ClearTranslators();
    }

    void onCloseBtn()
    {
        UIManager.inst.CloseTopPopup();
    }

    void onConfirmBtn()
    {
        int selectedIndex = GetSelectedLanguageIndex();
        AllianceLanguageRenderer ltemp = languageToggles[selectedIndex].GetComponent<AllianceLanguageRenderer>();

        // With no subscriber the locale is not reported, but the popup still closes.
        if(ModController.OnLanguageSelect != null)
            ModController.OnLanguageSelect(ltemp.m_Locale);

        UIManager.inst.CloseTopPopup();
    }

    #region language
    /// <summary>
    /// Clears the old rows, then clones the template once per locale; row i shows values[i]. An
    /// empty list leaves the grid empty.
    /// </summary>
    void UpdateLanguages()
    {
        ClearLanguages();

        List<string> values = Language.Instance.Localization;

        for (int i = 0; i < values.Count; i++)
        {
            GameObject tempGO = Instantiate(languageTemplate) as GameObject;
            tempGO.SetActive(true);
            // Setting transform.parent keeps the world scale, so localScale is reset to one to
            // match the grid.
            tempGO.transform.parent = languageGrid.transform;
            tempGO.transform.localScale = Vector3.one;
            var lang = tempGO.GetComponent<AllianceLanguageRenderer>();
            lang.Set(values[i]);
            var toggle = tempGO.GetComponent<UIToggle>();
            languageToggles.Add(toggle);
        }

        languageGrid.Reposition();
    }

    /// <summary>
    /// Each row is hidden and detached first because Destroy only takes effect after the current
    /// frame, so a later grid layout will not count it.
    /// </summary>
    void ClearLanguages()
    {
        foreach (var item in languageToggles)
        {
            item.gameObject.SetActive(false);
            item.transform.parent = null;
            Destroy(item.gameObject);
        }
        languageToggles.Clear();
    }
    #endregion

    void OnDestroy()
    {
        isDestroy = true;
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
    }

    void UpdateTranslators()
    {
        ClearTranslators();

        List<string> mupperStrings = Language.Instance.Translator;

        for (int i = 0; i < mupperStrings.Count; i++)
        {
            GameObject tempGO = Instantiate(translatorTemplate) as GameObject;
            tempGO.SetActive(true);
            tempGO.transform.parent = translatorGrid.transform;
            tempGO.transform.localScale = Vector3.one;
            AllianceLanguageRenderer a = tempGO.GetComponent<AllianceLanguageRenderer>();
            a.Set(mupperStrings[i]);
            var toggle = tempGO.GetComponent<UIToggle>();
            translatorToggles.Add(toggle);
        }

        translatorGrid.Reposition();
    }

    void ClearTranslators()
    {
        foreach (var item in translatorToggles)
        {
            item.gameObject.SetActive(false);
            item.transform.parent = null;
            Destroy(item.gameObject);
        }
        translatorToggles.Clear();
    }

    /// <summary>
    /// Finds the first row whose m_Locale equals the argument exactly, so "en" does not match
    /// "en-US". Returns -1 when no row matches.
    /// </summary>
    int GetLanguageIndexByLocale(string locale)
    {
        for (int i = 0; i < languageToggles.Count; i++)
        {
            var item = languageToggles[i];
            var a = item.GetComponent<AllianceLanguageRenderer>();
            if (a.m_Locale == locale)
            {
                return i;
            }
        }
        return -1;
    }

    int GetTranslatorIndexByLocale(string locale)
    {
        for (int i = 0; i < translatorToggles.Count; i++)
        {
            var item = translatorToggles[i];
            var a = item.GetComponent<AllianceLanguageRenderer>();
            if (a.m_Locale == locale)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the first checked row, or -1 when no row is checked.
    /// </summary>
    int GetSelectedLanguageIndex()
    {
        for (int i = 0; i < languageToggles.Count; i++)
        {
            if (languageToggles[i].value)
            {
                return i;
            }
        }
        return -1;
    }

    int GetSelectedTranslatorIndex()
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
    /// Runs when a language toggle changes. An unchecked state (-1) or a re-check of the active row
    /// does nothing. Example: with row 2 active, checking row 5 opens the dialog. Yes sends row 5's
    /// locale, and on success sets _languageIndex to 5. No checks row 2 again.
    /// </summary>
    public void OnToggleChanged()
    {
        int selectedIndex = GetSelectedLanguageIndex();

        if (_languageIndex != selectedIndex && selectedIndex != -1)
        {
            MessageBoxWith2Buttons.Parameter param = new MessageBoxWith2Buttons.Parameter();
            param.title = I2.Loc.ScriptLocalization.Get("alliance_confirm_title");
            param.content = I2.Loc.ScriptLocalization.Get("settings_changed_restart_game_prompt");
            param.yes = I2.Loc.ScriptLocalization.Get("id_uppercase_yes");
            param.no = I2.Loc.ScriptLocalization.Get("id_uppercase_no");
            // The closure keeps the selectedIndex read when the toggle changed, so the locale sent
            // is the one from that moment.
            param.yesCallback = delegate()
            {
                AllianceLanguageRenderer ltemp = languageToggles[selectedIndex].GetComponent<AllianceLanguageRenderer>();

                Hashtable postData = new Hashtable();
                postData["lang"] = ltemp.m_Locale;
                MessageHub.inst.GetPortByAction("Player:setLanguage").SendRequest(postData, (bool ret, object data) =>
                {
                    if (ret)
                    {
                        // On a failed request neither the index nor the I2 language code changes.
                        _languageIndex = selectedIndex;

                        I2.Loc.LocalizationManager.CurrentLanguageCode = ltemp.m_Locale;

                        // A deep restart reloads the game so the new language applies everywhere.
                        GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Deep);
                    }
                }, true);
            };
            param.noCallback = delegate()
            {
                languageToggles[_languageIndex].Set(true);
            };
            UIManager.inst.OpenPopup("MessageBoxWith2Buttons", param);
        }
    }

    /// <summary>
    /// Unlike languages, a translator change needs no confirmation and is saved to PlayerPrefs
    /// under "Translator Locale" at once.
    /// </summary>
    public void OnTranslatorChanged()
    {
        int selectedIndex = GetSelectedTranslatorIndex();

        if (_translatorIndex != selectedIndex && selectedIndex != -1)
        {
            _translatorIndex = selectedIndex;
            AllianceLanguageRenderer ltemp = translatorToggles[selectedIndex].GetComponent<AllianceLanguageRenderer>();

            PlayerPrefs.SetString("Translator Locale", ltemp.m_Locale);
        }
    }

    public void OnViewNews()
    {
        Utils.PopUpCommingSoon();
    }

    public void OnViewCommunity()
    {
        UIManager.inst.OpenDlg("Community/CommunityDialog",(UIControler.UIParameter)null);
    }

    public void OnGiftExchange()
    {
        UIManager.inst.OpenPopup("GiftExchange/GiftExchangePopup", null);
    }

    public void OnTermsOfService()
    {
        // Title and description are localization keys, not display text; the privacy handler
        // reuses the same dialog with other keys.
        TermsOfServiceDialog.Parameter param = new TermsOfServiceDialog.Parameter();
        param.title = "settings_uppercase_terms_of_service";
        param.description = "settings_terms_of_service_description";
        UIManager.inst.OpenDlg("Community/TermsOfServiceDialog", param, true, true, true);
    }
    public void OnPrivacy()
    {
        TermsOfServiceDialog.Parameter param = new TermsOfServiceDialog.Parameter();
        param.title = "settings_uppercase_privacy_policy";
        param.description = "settings_privacy_policy_description";
        UIManager.inst.OpenDlg("Community/TermsOfServiceDialog", param, true, true, true);
    }

}
