/*
 * A popup that copies a string to the clipboard and can start one of two report flows: reporting a
 * player's icon to the server, or reporting a bad machine translation. OnShow copies every setting
 * from its Parameter into fields, then UpdateUI decides which report buttons are visible. Each
 * report button opens a confirmation box and closes this popup straight away. The confirmation
 * callbacks then read the fields that OnShow stored, sending either a "Player:reportIcon" request
 * with the target uid or a translation report, and they show a toast on success.
 */
using UI;
using UnityEngine;
using System.Collections;


public class ClipboardPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public bool reportAble;
        public long uid;    //<targetUid>
        public string str;   //<stuff need to copy>
        public string sourceText;
        public string machineTargetText;
        public string targetLanguage;
        public string sourceLanguage;
    }

    private long targetUid;
    private string targetStr;
    private bool reportAble;
    private string sourceText;
    private string machineTargetText;
    private string sourceLanguage;
    private string targetLanguage;

    public GameObject reportRoot;
    public UIGrid buttonContainer;
    public GameObject reportTranslateBtn;

    public override void OnShow(UIControler.UIParameter orgParam)
    {

        base.OnShow(orgParam);
        // With a null parameter the fields keep whatever an earlier OnShow stored.
        if (orgParam != null)
        {
            // orgParam must be a ClipboardPopup.Parameter; with any other type the as-cast yields
            // null and these field reads throw.
            targetStr = (orgParam as Parameter).str;
            targetUid = (orgParam as Parameter).uid;
            reportAble = (orgParam as Parameter).reportAble;
            sourceText = (orgParam as Parameter).sourceText;
            machineTargetText = (orgParam as Parameter).machineTargetText;
            sourceLanguage = (orgParam as Parameter).sourceLanguage;
            targetLanguage = (orgParam as Parameter).targetLanguage;
        }
        UpdateUI();
    }

    protected void UpdateUI()
    {
        // The report group shows only when the caller allows a report; translation reports are
        // offered only when there is a machine translation.
        reportRoot.SetActive(reportAble);
        reportTranslateBtn.SetActive(!string.IsNullOrEmpty(machineTargetText));

        // Toggling children changes the grid's contents, so the grid is laid out again right after
        // the toggles.
        buttonContainer.repositionNow = true;
        buttonContainer.Reposition();
    }

    public void OnCopyBtnClick()
    {
        Utils.SetClipboardText(targetStr);
        UIManager.inst.ClosePopup(this.ID);
    }

    public void OnReportBtnClicked()
    {
        string title = I2.Loc.ScriptLocalization.Get("id_uppercase_report", true);
        string content = I2.Loc.ScriptLocalization.Get("player_profile_avatar_report_confirm_description", true);
        var p = new MessageBoxWith1Button.Parameter();
        p.Title = title;
        p.Content = content;
        p.Okay = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm", true);
        p.OkayCallback = OnConfirmReportIcon;
        // The confirmation box opens before this popup closes, and its OK button calls
        // OnConfirmReportIcon.
        UIManager.inst.OpenPopup("MessageBoxWith1Button", p);
        UIManager.inst.ClosePopup(this.ID);
    }

    public void OnReportTranslateBtnClicked()
    {
        MessageBoxWith2Buttons.Parameter parameter = new MessageBoxWith2Buttons.Parameter();
        parameter.title = I2.Loc.ScriptLocalization.Get("chat_uppercase_translation_correction", true);
        parameter.content = I2.Loc.ScriptLocalization.Get("chat_translation_correction_description", true);
        parameter.yes = I2.Loc.ScriptLocalization.Get("id_uppercase_yes", true);
        parameter.no = I2.Loc.ScriptLocalization.Get("id_uppercase_no", true);
        parameter.yesCallback = OnConfirmReportTranslate;
        parameter.noCallback = null;
        // Only the yes button triggers the report; no has no callback.
        UIManager.inst.OpenPopup("MessageBoxWith2Buttons", parameter);

        UIManager.inst.ClosePopup(this.ID);
    }

    protected void OnConfirmReportIcon()
    {
        // The request carries only the uid that was passed in the parameter.
        var hash = new Hashtable() { { "report_uid", targetUid } };
        RequestManager.inst.SendRequest("Player:reportIcon", hash, OnReportCallback);
    }

    protected void OnConfirmReportTranslate()
    {
       // Sends the machine text, then the source text, then the target language before the source
       // language, plus the local player's uid as a string.
       NLPTrans.NLPUtils.Instance.ReportTranslateAsyc(machineTargetText, sourceText, targetLanguage, sourceLanguage,
            PlayerData.inst.uid.ToString(), OnReportTranslateResout);
    }

    private void OnReportTranslateResout(bool ret)
    {
        // A failed translation report gives no feedback; only success shows a toast.
        if (ret)
        {
            UI.UIManager.inst.toast.Show(Utils.XLAT("toast_chat_translation_correction_success"), null, 4, false);
        }
    }

    protected void OnReportCallback(bool result, object data)
    {
        if (result)
            UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.Get("toast_avatar_report_success", true), null, 4, true);
        // The popup closes whether or not the report succeeded.
        OnCloseBtnClick();
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(this.ID);
    }
}
