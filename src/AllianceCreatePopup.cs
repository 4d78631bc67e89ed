/*
 * Popup for founding an alliance. Each edit of the name normalizes it and checks its UTF-8 length
 * locally; after a half-second pause it asks the server whether the name is free, and a counter
 * discards replies to earlier edits. Only a confirmed name sets m_NameOkay, which Update copies
 * into both create buttons every frame, while city level decides which of the two is shown.
 * Creating sends the name and the filtered motto, and the reply closes this popup and the dialog
 * beneath it.
 */
using System;
using UI;
using System.Collections;
using DB;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class AllianceCreatePopup : Popup
{
    public UILabel m_NameCount;
    public UILabel m_NameTip;
    public UIInput m_NameInput;
    public UISprite m_NameStatus;
    public SpriteAnimation m_NameBusyIcon;
    public UIInput m_MessageInput;
    public UIButton m_CreateButton;
    public UIButton m_CreateGoldButton;
    public UILabel m_GoldTip;

    private bool m_NameOkay = false;
    private IEnumerator m_NameCoroutine;
    /// <summary>
    /// Increments on every name edit; a server reply is applied only if this still equals the value
    /// captured when its request was sent.
    /// </summary>
    private int m_NameCheckId = 0;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        this.ResetNameTip();
        m_NameStatus.spriteName = string.Empty;
        m_NameBusyIcon.gameObject.SetActive(false);
        m_NameOkay = false;
        // Disabled here, but Update rewrites both buttons from m_NameOkay on every frame.
        m_CreateButton.isEnabled = false;
        m_CreateGoldButton.isEnabled = false;
        m_NameInput.onValidate = Utils.AllianceNameValidator;
        m_NameInput.defaultText = global::I2.Loc.ScriptLocalization.Get("alliance_name_placeholder");
        m_MessageInput.defaultText = global::I2.Loc.ScriptLocalization.Get("alliance_no_motto_description");
        m_MessageInput.onValidate = InputValidator;
        this.UpdateCreateButton();
    }

    public void OnClosePopupClick()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnCreateClick()
    {
        // A true result from WarningIllegalWords stops creation. The name is sent unfiltered,
        // while the motto is filtered.
        if (IllegalWordsUtils.WarningIllegalWords(m_NameInput.value))
            return;
        AllianceManager.Instance.CreateAlliance(m_NameInput.value,
            string.Empty,
            string.IsNullOrEmpty(m_MessageInput.value) ? string.Empty : IllegalWordsUtils.Filter(m_MessageInput.value),
            Language.Instance.GetAllianceLanguage(),
            0, false, "0", CreateAllianceCallback);
    }

    private void CreateAllianceCallback(bool ret, object data)
    {
        // Runs on success and failure alike, closing this popup and the topmost dialog before any
        // toast is shown.
        this.OnClosePopupClick();
        UIManager.inst.CloseDlg();
        if (ret)
        {
            // Reads the alliance stored under the player's current alliance id to put its name in
            // the toast.
            AllianceData data1 = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["Alliance_Name"] = data1.allianceName;
            ToastData toast_data = ConfigManager.inst.DB_Toast.GetData("toast_alliance_create");
            ToastArgs arg = new UI.ToastArgs(toast_data, dict);
            ToastManager.Instance.AddToast("BASIC_TOAST", arg);
        }

    }

    public void OnNameInputChanged()
    {
        m_NameBusyIcon.gameObject.SetActive(false);
        m_NameStatus.spriteName = string.Empty;
        m_NameOkay = false;
        // From here on, any pending check reply from an earlier edit is ignored.
        ++m_NameCheckId;

        if (m_NameCoroutine != null)
        {
            this.StopCoroutine(m_NameCoroutine);
            m_NameCoroutine = null;
        }

        string newName = m_NameInput.value.Trim();
        // Square brackets become 【 and 】 and newlines are removed, and the cleaned text is written
        // back into the input.
        newName = newName.Replace("[", "【");
        newName = newName.Replace("]", "】");
        newName = newName.Replace("\n", string.Empty);
        byte[] utfBytes = Encoding.UTF8.GetBytes(newName);
        m_NameInput.value = newName;
        // Length is counted in UTF-8 bytes, and 3 to 20 bytes pass: "Wolf" is 4 and two CJK
        // characters are 6, both accepted, while "AB" at 2 fails.
        m_NameCount.text = string.Format("{0}/20", utfBytes.Length);

        if (utfBytes.Length < 3 || utfBytes.Length > 20)
        {
            m_NameStatus.spriteName = "red_cross";
            this.SetNameError(Utils.XLAT("alliance_settings_change_name_conditions"));
            return;
        }

        this.StartCoroutine(m_NameCoroutine = WaitAndCheckName(newName));
    }

    private IEnumerator WaitAndCheckName(string newName)
    {
        m_NameBusyIcon.gameObject.SetActive(true);
        m_NameBusyIcon.RebuildSpriteList();
        // Debounce: another edit within 0.5 s stops this coroutine before the request is sent.
        yield return new WaitForSeconds(0.5f);
        System.Collections.Hashtable htRequest = new System.Collections.Hashtable() { { "name", newName } };
        // Captured after the wait, so it still matches the edit that started this coroutine unless
        // a newer edit has replaced it.
        int checkId = m_NameCheckId;
        MessageHub.inst.GetPortByAction("Alliance:checkAllianceNameAvailable").SendLoader(htRequest, (ret, data) =>
        {
            if (checkId == m_NameCheckId)
                CheckNameCallback(ret, data);
        });
        // Cleared once the request is out, so the next edit does not try to stop a coroutine that
        // has already finished.
        m_NameCoroutine = null;
    }

    private void CheckNameCallback(bool ret, object data)
    {
        // Returns early when the inherited state reports invalid, leaving the busy icon and status
        // sprite as they were.
        if (_state.isStatesInvalid)
            return;
        m_NameBusyIcon.gameObject.SetActive(false);
        if (ret)
        {
            m_NameOkay = true;
            m_NameStatus.spriteName = "green_tick";
            this.ResetNameTip();
        }
        else
        {
            m_NameOkay = false;
            m_NameStatus.spriteName = "red_cross";
            this.SetNameError(Utils.XLAT("alliance_create_name_reminder"));
        }
    }

    private void ResetNameTip()
    {
        m_NameTip.text = global::I2.Loc.ScriptLocalization.Get("alliance_name_conditions");
        // Neutral grey (177 on each channel) for the hint, as opposed to red for errors.
        m_NameTip.color = new Color(177.0f / 255.0f, 177.0f / 255.0f, 177.0f / 255.0f);
    }

    private void SetNameError(string errmsg)
    {
        m_NameTip.text = errmsg;
        m_NameTip.color = Color.red;
    }

    void Update()
    {
        m_CreateButton.isEnabled = m_NameOkay;
        m_CreateGoldButton.isEnabled = m_NameOkay;
    }
    void UpdateCreateButton()
    {
        CityData updata = PlayerData.inst.playerCityData;
        // City level 6 or above shows the normal button; below that, the gold button and its tip
        // are shown instead.
        bool CanCreate = updata.level >= 6;
        m_CreateButton.gameObject.SetActive(CanCreate);
        m_CreateGoldButton.gameObject.SetActive(!CanCreate);
        m_GoldTip.gameObject.SetActive(!CanCreate);
    }

    char InputValidator(string text, int charIndex, char addedChar)
    {
        byte[] utfBytes = Encoding.UTF8.GetBytes(text);
        // Measures the text before the new character is added, so once it exceeds 300 UTF-8 bytes
        // every further character is dropped; newlines are always dropped.
        if (utfBytes.Length > 300)
        {
            return '\0';
        }
        if (addedChar == '\n')
        {
            return '\0';
        }
        else
        {
            return addedChar;
        }
    }
}
