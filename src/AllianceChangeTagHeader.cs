/*
 * Lets a user edit the alliance tag and pay for the change. Typed spaces are rejected. Each edit
 * is checked locally first: the text must be exactly 3 UTF-8 bytes and must differ from the
 * current acronym. After a half-second pause the server is asked whether the tag is free. The
 * answer is stored in m_TagOkay, which enables both change buttons. Update recomputes the buttons
 * every frame, so a new flag value shows on the next frame. The change itself goes through
 * AllianceManager, and a success clears the flag again.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using DB;
using UI;

public class AllianceChangeTagHeader : AllianceCustomizeHeader
{
    [SerializeField] UIInput m_TagInput;
    [SerializeField] UISprite m_TagStatus;
    [SerializeField] SpriteAnimation m_TagBusyIcon;
    [SerializeField] UILabel m_TagTip;
    [SerializeField] UIButton m_TagChangeFree;
    [SerializeField] UIButton m_TagChangeGold;
    [SerializeField] UILabel m_TagChangeGoldPrice;

    /// <summary>
    /// Handle of the pending delayed check, kept so a newer edit can stop it before its request is
    /// sent.
    /// </summary>
    IEnumerator m_TagCoroutine;
    /// <summary>
    /// True only after the server accepted the current text; cleared on every edit, on every
    /// UpdateUI and after a successful change.
    /// </summary>
    bool m_TagOkay;

    protected override void UpdateUI()
    {
        base.UpdateUI();

        // Hooked on every UpdateUI, which SetData calls, so the space filter holds from the first
        // edit.
        m_TagInput.onValidate = TagInputValidator;
        m_TagInput.value = allianceData.allianceAcronym;
        
        ResetTagTip();

        m_TagOkay = false;
        m_TagStatus.spriteName = string.Empty;
        UpdateButtons();
    }
    /// <summary>
    /// Returning '\0' rejects the typed character, so spaces never enter the tag; every other
    /// character passes unchanged.
    /// </summary>
    char TagInputValidator(string text, int charIndex, char addedChar)
    {
        if (addedChar == ' ')
        {
            return '\0';
        }
        else
        {
            return addedChar;
        }
    }
    public void OnChangeName()
    {
        // A true result aborts before any request is sent.
        if (IllegalWordsUtils.WarningIllegalWords(m_TagInput.value))
        {
            return;
        }
        
        AllianceManager.Instance.ChangeAllianceTag(m_TagInput.value, SetupAllianceCallback);

    }
    /// <summary>
    /// Only success is handled; on failure m_TagOkay and the status icon keep their current state.
    /// </summary>
    void SetupAllianceCallback(bool ret, object data)
    {
        if (ret)
        {
            m_TagOkay = false;
            UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_tag_changed"));
        }
    }
    public void OnTagInputChanged()
    {
        m_TagBusyIcon.gameObject.SetActive(false);
        m_TagStatus.spriteName = string.Empty;
        m_TagOkay = false;
        // Stops a still-waiting check so only the newest text can reach the server.
        if (m_TagCoroutine != null)
        {
            StopCoroutine(m_TagCoroutine);
            m_TagCoroutine = null;
        }
        AllianceData allianceData = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        // Length is counted in UTF-8 bytes, not characters: "ABC" is 3 bytes and passes, "AB" (2)
        // and "ABCD" (4) fail, and one character that encodes to 3 bytes also passes.
        var utf8 =  Encoding.UTF8.GetBytes(m_TagInput.value);
        if (utf8.Length != 3)
        {
            m_TagStatus.spriteName = "red_cross";
            SetTagError(Utils.XLAT("alliance_settings_change_tag_3_characters_condition"));
        }
        else if (m_TagInput.value == allianceData.allianceAcronym)
        {
            m_TagStatus.spriteName = "red_cross";
            SetTagError(Utils.XLAT("alliance_settings_change_tag_must_be_different_condition"));
        }
        else
        {
            // The handle is assigned inside the call so a later edit can stop this coroutine.
            StartCoroutine(m_TagCoroutine = WaitAndCheckTag(m_TagInput.value));
        }
    }
    IEnumerator WaitAndCheckTag(string newName)
    {
        m_TagBusyIcon.gameObject.SetActive(true);
        m_TagBusyIcon.RebuildSpriteList();
        // Debounce: an edit within this half second stops the coroutine, so no request is sent for
        // text still being typed.
        yield return new WaitForSeconds(0.5f);
        Hashtable htRequest = new Hashtable();
        htRequest.Add("name", newName);
        // The reply is applied only if the input still equals the text that was sent, so answers
        // for older text are dropped.
        MessageHub.inst.GetPortByAction("Alliance:checkAllianceAcronymAvailable").SendLoader(
            htRequest,
            (ret, data) => { if (newName == m_TagInput.value) CheckTAGCallback(ret, data); },
            true, false);
        // Once the request is out the handle is cleared; stopping is no longer useful, and the
        // text comparison in the callback guards late replies.
        m_TagCoroutine = null;
    }
    void CheckTAGCallback(bool ret, object data)
    {
        // Exceptions raised while applying the result are swallowed by the empty catch.
        try
        {
            m_TagBusyIcon.gameObject.SetActive(false);
            if (ret)
            {
                m_TagOkay = true;
                m_TagStatus.spriteName = "green_tick";
                ResetTagTip();
            }
            else
            {
                m_TagOkay = false;
                m_TagStatus.spriteName = "red_cross";
                Hashtable retHash = data as Hashtable;
                // On refusal the reply's "errmsg" string becomes the red tip text.
                SetTagError(retHash["errmsg"] as string);
            }
        }
        catch
        {

        }
    }
    void ResetTagTip()
    {
        m_TagTip.text = Utils.XLAT("alliance_settings_change_nickname_conditions");
        // Grey colour restores the normal look of the condition hint after an error.
        m_TagTip.color = new Color(0.6941177f, 0.6941177f, 0.6941177f, 1f);
    }
    void SetTagError(string errmsg)
    {
        m_TagTip.text = errmsg;
        m_TagTip.color = Color.red;
    }
    void UpdateButtons()
    {
        var aInfo = DBManager.inst.DB_AllianceStats.Get(PlayerData.inst.allianceId, "edit_alliance_acronym");
        // A missing stat record counts as zero renames.
        int renameCount = aInfo == null ? 0 : (int)aInfo.value;
        // The first rename is free; the free and gold buttons are exclusive, and both follow
        // m_TagOkay.
        bool isFree = (renameCount == 0);
        m_TagChangeFree.gameObject.SetActive(isFree);
        m_TagChangeGold.gameObject.SetActive(!isFree);
        m_TagChangeFree.isEnabled = m_TagOkay;
        m_TagChangeGold.isEnabled = m_TagOkay;


        var configBase = ConfigManager.inst.DB_GameConfig.GetData("alliance_tag_rename_price_base");
        var configAddition = ConfigManager.inst.DB_GameConfig.GetData("alliance_tag_rename_price_addition");
        var configMax = ConfigManager.inst.DB_GameConfig.GetData("alliance_tag_rename_price_max");
        var priceBase = configBase.ValueInt;
        var priceAddition = configAddition.ValueInt;
        var priceMax = configMax.ValueInt;

        // Each earlier rename adds one step: base 100, addition 50, max 300 gives 100 for
        // renameCount 1, 150 for renameCount 2, and the max of 300 from renameCount 5 on.
        int price = priceBase + (renameCount - 1) * priceAddition;
        // Caps the growing price at the configured maximum.
        price = Math.Min(price, priceMax);

        m_TagChangeGoldPrice.text = Utils.FormatThousands(price.ToString());
    }
    /// <summary>
    /// Polled every frame so the buttons track m_TagOkay and the rename count without explicit
    /// refresh calls.
    /// </summary>
    void Update()
    {
        UpdateButtons();
    }
}
