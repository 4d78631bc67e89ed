/*
 * Lets the player edit the alliance announcement: OnShow fills the input from the parameter and
 * installs a validator, confirm sends the filtered text to the server, and success closes the
 * popup. OnHide runs the caller's callback on every hide, including a plain close.
 */
using UI;
using UnityEngine;
using System.Collections;
using System;
using System.Text;


public class AllianceChangePublicMessagePopup : Popup
{
    public class Parameter : PopupParameter
    {
        public Action publicMessageChangeCallBack;
        public string originalAnnouncement = string.Empty;
    }

    public UILabel title;
    public UILabel tip1;
    public UILabel tip2;
    public UILabel mottonLabel;
    public UIInput inputLabel;
    public UIButton confirmBtn;

    private Action publicMessageChangeCallBack;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter p = orgParam as Parameter;
        // The parameter is cast without a null check, so a Parameter must be passed.
        publicMessageChangeCallBack = p.publicMessageChangeCallBack;
        inputLabel.value = p.originalAnnouncement;
        inputLabel.onValidate = InputValidator;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        if (publicMessageChangeCallBack != null)
        {
            publicMessageChangeCallBack();
        }
    }

    public void OnConfirmBtnClick()
    {
        Hashtable post = new Hashtable();
        post.Add("uid", PlayerData.inst.uid);
        // The text is taken from mottonLabel and passed through IllegalWordsUtils.Filter before
        // sending.
        post.Add("content", IllegalWordsUtils.Filter(mottonLabel.text));
        MessageHub.inst.GetPortByAction("Alliance:updateAnnouncement").SendRequest(post, UpdageAnnouncementCallback);
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(this.ID);
    }

    void UpdageAnnouncementCallback(bool ret, object data)
    {
        // On failure nothing happens and the popup stays open.
        if (ret)
        {
            OnCloseBtnClick();
        }
        else
        {
        }
    }

    char InputValidator(string text, int charIndex, char addedChar)
    {
        byte[] textBytes = UTF8Encoding.UTF8.GetBytes(text);
        // Blocks input once the current text reaches 150 UTF-8 bytes, e.g. 50 three-byte
        // characters; returning '\0' makes NGUI drop the typed character.
        if (textBytes.Length >= 150)
        {
            return '\0';
        }

        // Newlines are refused; any other character is accepted while under the limit.
        if (addedChar != '\n')
        {
            return addedChar;
        }
        else
        {
            return '\0';
        }
    }
}
