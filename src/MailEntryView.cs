/*
 * Shows one message of a player-to-player mail thread: text, sender portrait and an
 * original/translated toggle. UpdateUI must run first, because it sets `currentEntry`, which every
 * click handler reads. Tapping the portrait opens a contact popup whose actions all target the
 * message's sender: profile, add contact, block, mute and moderator mail. `onUIChanged` tells the
 * owning list that the label text changed.
 */
using UnityEngine;
using System.Collections;
using UI;
using System;
using System.Collections.Generic;
using DB;
using NLPTrans;

public class MailEntryView : MonoBehaviour
{
	private const string POPUP_PATH = "Mail/MailContactFunctionPopUp";
	public UILabel contentLabel;
    public UIButton portraitBtn;
    public UITexture icon;
    public GameObject frame;

    public GameObject coordinateTemple;

    public UILabel translateTip;

    public System.Action onUIChanged;

    private bool useModPort;
    /// <summary>
    /// Read only inside UpdateUI, so it must be set before that call to take effect.
    /// </summary>
    public bool UseModPortrait
    {
        set
        {
            useModPort = value;
        }
    }
    private PlayerMessageEntry currentEntry;

    private string originContent;

    /// <summary>
    /// Selects the branch OnTranslateClick takes; it becomes false only after a translation
    /// succeeds.
    /// </summary>
    private bool displayOriginalContent = true;

    /// <summary>
    /// Keeps the last successful translation so the clipboard popup can offer it alongside the
    /// source text.
    /// </summary>
    private string machineTargetText = string.Empty;

	public void UpdateUI(PlayerMessageEntry entry)
	{
        currentEntry = entry;

        // Messages sent to everyone get a localized prefix before their text; the same prefix is
        // rebuilt wherever the label is rewritten.
        contentLabel.text = (currentEntry.sendToAll ? Utils.XLAT("mail_message_type_sent_to_all") : string.Empty) + currentEntry.content;
        originContent = currentEntry.content;

        if(portraitBtn != null)
        {
            portraitBtn.onClick.Add(new EventDelegate(OnPortraitClick));
        }

        // Your own messages use your current portrait rather than the one stored on the entry.
        string index = currentEntry.fromUID == PlayerData.inst.uid ? PlayerData.inst.userData.portrait.ToString() : currentEntry.fromPortrait;

        if(useModPort)
        {
            // The moderator portrait replaces the player portrait, and the frame is hidden for it.
            BuilderFactory.Instance.HandyBuild(icon, "Texture/Hero/Portrait_Icon/head_Mod", null, true, false, string.Empty);
            NGUITools.SetActive(frame, false);
        }
        else
        {
            NGUITools.SetActive(frame, true);
            if (currentEntry.fromUID == PlayerData.inst.uid)
            {
                CustomIconLoader.Instance.requestCustomIcon(icon, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + index, PlayerData.inst.userData.Icon, false);
            }
            else
            {
                CustomIconLoader.Instance.requestCustomIcon(icon, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + currentEntry.fromPortrait, currentEntry.fromIcon, false);
            }
        }
        

        if(translateTip != null)
            translateTip.text = Utils.XLAT("language_status_original");

        // Run after each change to the label text so coordinate links and emoji are rebuilt for
        // the new text.
        UILabelPostProcess.ProcessCoordinate(contentLabel, coordinateTemple);
        EmojiManager.Instance.ProcessEmojiLabel( contentLabel);
    }

    public void OnTranslateClick()
    {
        if(displayOriginalContent)
        {
            // The request is asynchronous and asks for text in the player's translation language,
            // with "en" passed as the source language. On failure nothing changes, so the view
            // keeps the original text and the next click tries again.
            NLPUtils.Instance.TranslateAsyc( currentEntry.content, Language.TranslateTarget, "en", currentEntry.fromUID.ToString(), "mail", ( bool success, string translatedText, string sourceLanguage )=>
            {
                if (success)
                {
                    machineTargetText = translatedText;
                    contentLabel.text = (currentEntry.sendToAll ? Utils.XLAT("mail_message_type_sent_to_all") : string.Empty) + I2.Loc.ScriptLocalization.Get( translatedText, true);
                    translateTip.text = I2.Loc.ScriptLocalization.GetWithMultyContents("chat_original_lang_description", true, new[] { Utils.XLAT("translated_lang_" + sourceLanguage) });
                    displayOriginalContent = false;
                    UILabelPostProcess.ProcessCoordinate(contentLabel, coordinateTemple);
                    EmojiManager.Instance.ProcessEmojiLabel(contentLabel);
                    // Raised again here because the label text only changes when the callback
                    // arrives.
                    if (onUIChanged != null)
                        onUIChanged();
                }
            });
        }
        else
        {
            displayOriginalContent = true;
            // Switching back runs the original text through localization lookup, unlike UpdateUI,
            // which shows it as given.
            contentLabel.text = (currentEntry.sendToAll ? Utils.XLAT("mail_message_type_sent_to_all") : string.Empty) + I2.Loc.ScriptLocalization.Get(currentEntry.content, true);
            translateTip.text = Utils.XLAT("language_status_original");
            UILabelPostProcess.ProcessCoordinate(contentLabel, coordinateTemple);
            EmojiManager.Instance.ProcessEmojiLabel(contentLabel);
        }

        // Runs right after the translation request is issued as well, before any translated text
        // arrives.
        if (onUIChanged != null)
            onUIChanged();
        
    }

    public void OnContentLabelClick()
    {
        // Passes the source text, the last translation and the language pair; reporting is turned
        // off for mail text.
        UI.UIManager.inst.OpenPopup("ClipboardPopup", new ClipboardPopup.Parameter() {
            str = currentEntry.content,
            uid = currentEntry.fromUID,
            reportAble = false,
            sourceText = currentEntry.content,
            machineTargetText = machineTargetText,
            sourceLanguage = "en",
            targetLanguage = Language.TranslateTarget

        });
    }

	private void OnPortraitClick()
	{
		// Each button in the popup is wired to a handler below that acts on the current message's
		// sender.
		var popUp = PopupManager.Instance.Open<MailContactFunctionPopUp>(POPUP_PATH);

		popUp.Initailize(new EventDelegate(OnProfileClick),
						 new EventDelegate(OnAddContactClick),
						 new EventDelegate(OnBlockClick));
        popUp.AddBanSpeakListener(new EventDelegate(OnBanClick));
        popUp.AddModMailListener(new EventDelegate(OnModMailClick));
	}

	private void OnProfileClick()
	{
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail",
								new PlayerProfileDlgDetail.Parameter()
								{
									uid = this.currentEntry.fromUID
								}, true, true, true);
	}

	private void OnAddContactClick()
	{
		ContactManager.AddContact (this.currentEntry.fromUID, null);
	}

	private void OnBlockClick()
	{
		ContactManager.BlockUser (this.currentEntry.fromUID, null);
	}

    /// <summary>
    /// Loads the sender's basic info first and opens the mute popup only if that request succeeds.
    /// When fromPortrait is not an integer, TryParse leaves personIcon at 0.
    /// </summary>
    private void OnBanClick()
    {
        HubPort port = MessageHub.inst.GetPortByAction( "Player:loadUserBasicInfo");
        Hashtable postData = new Hashtable();
        postData["target_uid"] = this.currentEntry.fromUID;

        port.SendRequest ( postData, ( bool success, object data ) =>
        {
            if (success)
            {
                ChatMutePopup.Paramer param = new ChatMutePopup.Paramer();
                param.personalName = string.Empty;
                param.personalUid = currentEntry.fromUID;
                param.senderCustomIcon = currentEntry.fromIcon;
                int.TryParse(currentEntry.fromPortrait, out param.personIcon);

                UIManager.inst.OpenPopup("Chat/ChatMutePopup", param);
            }
        }, true);
    }

    /// <summary>
    /// Uses the cached user record when there is one. Otherwise it loads basic info and reads the
    /// cache again, expecting the load to fill it. If the record is still missing, no mail is sent
    /// and nothing is shown.
    /// </summary>
    private void OnModMailClick()
    {
        DB.UserData targetUserData = DBManager.inst.DB_User.Get(currentEntry.fromUID);
        if(targetUserData != null)
        {
            List<string> tos = new List<string>();
            tos.Add(targetUserData.userName);
            PlayerData.inst.mail.SendModMail(currentEntry.fromUID, tos);
        }
        else
        {
            HubPort port = MessageHub.inst.GetPortByAction("Player:loadUserBasicInfo");
            Hashtable postData = new Hashtable();
            postData["target_uid"] = this.currentEntry.fromUID;

            port.SendRequest(postData, (bool success, object data) =>
            {
                if (success)
                {
                    targetUserData = DBManager.inst.DB_User.Get(currentEntry.fromUID);
                    if (targetUserData != null)
                    {
                        List<string> tos = new List<string>();
                        tos.Add(targetUserData.userName);
                        PlayerData.inst.mail.SendModMail(currentEntry.fromUID, tos);
                    }

                }
            }, true);
        }
    }

    /// <summary>
    /// Skips the request when the user is already cached and calls the handler directly with
    /// success.
    /// </summary>
    private void LoadUserBasicInfo(long uid)
    {
        DB.UserData data = DBManager.inst.DB_User.Get(uid);
        if (data == null)
        {
            HubPort port = MessageHub.inst.GetPortByAction("Player:loadUserBasicInfo");
            Hashtable postData = new Hashtable();
            postData["target_uid"] = uid;
            port.SendLoader(postData, OnBasicInfoLoaded, true, false);
        }
        else
        {
            OnBasicInfoLoaded(true, null);
        }
    }

    /// <summary>
    /// Reads the entry's sender rather than any given uid, and expects the record to exist by now.
    /// A negative portrait leaves the icon unchanged.
    /// </summary>
    private void OnBasicInfoLoaded(bool result, object args)
    {
        DB.UserData data = DBManager.inst.DB_User.Get(currentEntry.fromUID);
        if (data.portrait >= 0)
        {
            CustomIconLoader.Instance.requestCustomIcon(icon, data.PortraitIconPath, data.Icon, false);
        }
    }
}
