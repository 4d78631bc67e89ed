/*
 * Mail compose dialog. OnShow reads a Parameter, and Reset clears the dialog's state, picks one of
 * three modes (alliance, mod or normal), wires the input and button events, and redraws
 * everything. Recipient names live in the recipients list, and DrawRecipient rebuilds one
 * RecipientEntry per name, in the same order, into recipientEntries. Typing in inputLabel shows
 * suggestions, and a submit, a ';' or a suggestion click adds a name. OnSendBtnClick checks player
 * restrictions, validates names through the controller where the mode needs it, and sends. OnHide
 * unhooks what InitEvts hooked.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UI;
using I2.Loc;
using DB;

public class MailComposeDlg : UI.Dialog
{
	private const int recipentCellHeight = 85;
	private const int recipentBgHeight = 85;
	public UITable contentTable;
	public RecipientEntry recipientEntry;
	public GameObject recipientParent;
	public UIDiv recipientDiv;
	public UIGrid suggestionRecipientGrid;
	public SuggestionRecipientEntry suggestionRecipientEntry;
	public MailController controller;
	public UISprite recipientBg;
	public UIScrollView recipientScrollView;
	public UILabel contentLabel;
	public UIButton sendBtn;
	public UIInput mailContentInputLabel;
	public UIInput inputLabel;
	public UIButton outLine;
	public UIButton selectContactButton;
	public UIButton selectItemButton;
	public UITexture selectItemTexture;
	public UILabel selectItemCount;
	public UILabel selectItemHint;
	public GameObject blockTip;

	public GameObject attachment;
	public GameObject receiveEdit;
	public GameObject addButton;
	public UILabel disPlayLabel;

	/// <summary>
	/// Recipient names as typed or chosen. ValidRecipients and the normal send path rewrite this
	/// list so it keeps only the names the server resolved.
	/// </summary>
	List<string> recipients = new List<string>(20);
	List<long> recipientsIDs = new List<long>(20);
	List<RecipientEntry> recipientEntries = new List<RecipientEntry>();
	List<SuggestionRecipientEntry> suggestionRecipientEntries = new List<SuggestionRecipientEntry>();

	Parameter param;
	bool isAlliacneMail;
	bool isModMail;
	long allianceID;
	/// <summary>
	/// Internal id of the item attached through the item popup. The send path treats 0 as no item,
	/// and Reset restores it to 0.
	/// </summary>
	int _sendItemId = 0;
	int _sendItemCount = 1;

	public AbstractMailEntry mail { get; protected set; }

	/// <summary>
	/// Runs on every show. It clears the recipients and the attached item, then copies the preset
	/// recipients from param. Alliance mode disables the recipient input and greys its background,
	/// because that mail goes to allianceID rather than to typed names.
	/// </summary>
	void Reset()
	{
		recipients.Clear();
		recipientsIDs.Clear();
		_sendItemId = 0;
		_sendItemCount = 1;

		if (param != null)
		{
			if (param.recipents != null)
			{
				recipients.AddRange(param.recipents);
			}

			if (param.isAllianceMail)
			{
				inputLabel.enabled = false;
                GreyUtility.Grey(recipientBg.gameObject);

				isAlliacneMail = true;
				allianceID = param.allianceID;
			}
			else if (param.isModMail)
			{
				inputLabel.enabled = true;
                GreyUtility.Normal(recipientBg.gameObject);

				isAlliacneMail = false;
                isModMail = true;
                allianceID = param.allianceID;
			}
			else
			{
				inputLabel.enabled = true;
                GreyUtility.Normal(recipientBg.gameObject);

				isAlliacneMail = false;
				isModMail = false;
			}
		}

		InitEvts();

		// Clears both inputs and the label that UpdateSendBtn reads, so the send button starts
		// disabled.
		mailContentInputLabel.value = inputLabel.value = contentLabel.text = string.Empty;

		if (UIInput.current != null)
		{
			UIInput.current.value = null;
		}

		DrawRecipient();
		DrawSuggestionRecipient(new List<string>());

		UpdateSendBtn();
		UpdateItemTips();
		UpdateItemStatus();

        blockTip.SetActive(isAlliacneMail);

        UpdateModeratorMode();
	}

    /// <summary>
    /// Shows the normal compose layout first. In mod mode it then hides the attachment. When mod
    /// mode also carries a nonzero allianceID, the editable recipient row and the add button give
    /// way to a fixed label showing recipents[0], so that list must hold at least one name in that
    /// case.
    /// </summary>
    void UpdateModeratorMode()
    {
        attachment.SetActive(true);

        disPlayLabel.gameObject.SetActive(false);

        receiveEdit.SetActive(true);

        addButton.gameObject.SetActive(true);
        if (attachment && (param !=null && param.isModMail))
        {
            attachment.SetActive(false);

            if(param.allianceID != 0)
            {
                disPlayLabel.gameObject.SetActive(true);

                receiveEdit.SetActive(false);

                addButton.gameObject.SetActive(false);

                disPlayLabel.text = param.recipents[0];
            }
        }
    }

	void OnContentInputLabelChange()
	{
		UpdateSendBtn();
		UpdateItemStatus();
	}

	/// <summary>
	/// Asks the controller to resolve names to uids. The response Hashtable maps each name to a
	/// uid, and "0" or a missing key means the name is unknown. The player's own uid stays in
	/// recipients but is not sent. Example: recipients [a, b] with response {a: 123, b: 0} gives
	/// recipients [a], uids [123], text "b," and validate false.
	/// </summary>
	private void ValidRecipients(System.Action<bool,string,ArrayList> callback)
	{
		ArrayList arrayList = new ArrayList(this.recipients);
		ArrayList recipentUids = new ArrayList();
		bool validate = true;
		this.controller.ValidateRecipient(arrayList, delegate(bool succeeded, object response)
		{
			Hashtable hashtable = response as Hashtable;
			string text = string.Empty;
			string name = string.Empty;
			List<string> list = new List<string>();
			for (int i = 0; i < this.recipients.Count; i++)
			{
				if (hashtable.ContainsKey(this.recipients[i]) && hashtable[this.recipients[i]].ToString() != "0")
				{
					list.Add(this.recipients[i]);
					if (hashtable[this.recipients[i]].ToString() != PlayerData.inst.uid.ToString())
					{
						recipentUids.Add(hashtable[this.recipients[i]]);
						name = this.recipients[i];
					}
					this.controller.MailStorage.AddInteractedUsername(this.recipients[i]);
				}
				else
				{
					text += this.recipients[i].ToString() + ",";
					validate = false;
				}
			}
			// The list is replaced only after the loop, because the loop indexes recipients.
			this.recipients.Clear();
			this.recipients.AddRange(list);
			if(callback != null)
			{
				callback.Invoke(validate,text,recipentUids);	
			}
			
		});
	}

	/// <summary>
	/// The checks run in order: the level lock for unbound accounts, then chat silence, then empty
	/// recipients or body. Each failing check stops the send before the body is touched.
	/// </summary>
	void OnSendBtnClick()
	{
		int levelLimit = ChatAndMailConstraint.Instance.LevelLimit;
		bool switchState = ChatAndMailConstraint.Instance.SwitchState;
		bool hasBindAccount = ChatAndMailConstraint.Instance.HasBindAccount();
		// The send is blocked only when all three hold: the restriction switch is on, no account
		// is bound, and the stronghold level is below LevelLimit.
		if (switchState && !hasBindAccount && CityManager.inst.mStronghold.mLevel < levelLimit)
		{
			Dictionary<string, string> limitPara = new Dictionary<string, string>();
			limitPara.Add("0", levelLimit.ToString());
			string tip = ScriptLocalization.GetWithPara("toast_mail_use_forbidden", limitPara, true);
			UIManager.inst.toast.Show(tip, null, 4f, false);
			return;
		}

		if (PlayerData.inst.userData.IsShutUp)
		{
			MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter();
			param.Title = Utils.XLAT ("chat_silenced_title");
			param.Content = ScriptLocalization.GetWithMultyContents ("chat_silenced_description", true, Utils.FormatTime (PlayerData.inst.userData.ShutUpLeftTime, false, false));
			param.Okay = Utils.XLAT ("id_uppercase_okay");
			param.OkayCallback = null;
			UIManager.inst.OpenPopup ("MessageBoxWith1Button", param);
			return;
		}
			
		if (recipients.Count < 1 || string.IsNullOrEmpty(mailContentInputLabel.value))
		{
			return;
		}
		// The body is cut to 400 with Utils.GetLimitStr before any send path, and the result is
		// written back to the input.
		mailContentInputLabel.value = Utils.GetLimitStr(mailContentInputLabel.value, 400);
        // Alliance mail goes straight to allianceID, with no name validation.
        if (isAlliacneMail)
        {
            controller.SendAllianceMail(allianceID, IllegalWordsUtils.Filter(mailContentInputLabel.value), () =>
            {
                UIManager.inst.BackToPreDlg();
            });
        }
        else if (isModMail)
        {
            // A nonzero allianceID sends moderator mail to the alliance. Otherwise the names are
            // validated first, and only the resolved uids receive it.
            if (allianceID !=0)
            {
                controller.SendModMail(allianceID, IllegalWordsUtils.Filter(mailContentInputLabel.value), () =>
                {
                    UIManager.inst.BackToPreDlg();
                });
            }
            else if (recipients.Count>0)
            {
                ValidRecipients((bool validate, string errMsg, ArrayList recipentUids) =>
                {
                    DrawRecipient();
                    UpdateSendBtn();

                    if (validate)
                    {
                        controller.SendModMails(recipentUids, IllegalWordsUtils.Filter(mailContentInputLabel.value), () =>
                        {
                            UIManager.inst.BackToPreDlg();
                        });
                    }else
                    {
                        MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter();
                        param.Title = Utils.XLAT ("mail_failure_pop_up_title");
                        param.Content = errMsg + " " + Utils.XLAT("mail_failure_name_error_description");
                        param.Okay = "OKAY";
                        param.OkayCallback = null;
                        UIManager.inst.OpenPopup ("MessageBoxWith1Button", param);
                    }
                });
            }
        }
		else
		{
			// Normal mail validates names by the same rules as ValidRecipients, then redraws,
			// because unknown names have been dropped.
			ArrayList arrayList = new ArrayList(this.recipients);
			ArrayList recipentUids = new ArrayList();
			bool validate = true;
			this.controller.ValidateRecipient(arrayList, delegate(bool succeeded, object response)
			{
				Hashtable hashtable = response as Hashtable;
				string text = string.Empty;
				string name = string.Empty;
				List<string> list = new List<string>();
				for (int i = 0; i < this.recipients.Count; i++)
				{
					if (hashtable.ContainsKey(this.recipients[i]) && hashtable[this.recipients[i]].ToString() != "0")
					{
						list.Add(this.recipients[i]);
						if (hashtable[this.recipients[i]].ToString() != PlayerData.inst.uid.ToString())
						{
							recipentUids.Add(hashtable[this.recipients[i]]);
							name = this.recipients[i];
						}
						this.controller.MailStorage.AddInteractedUsername(this.recipients[i]);
					}
					else
					{
						text += this.recipients[i].ToString() + ",";
						validate = false;
					}
				}
				this.recipients.Clear();
				this.recipients.AddRange(list);
				DrawRecipient();
				UpdateSendBtn();
				UpdateItemStatus();
				if (validate)
				{
					// An attached item is sent only when exactly one uid resolved, and the player
					// must first confirm the postman cost. In that case name holds that single
					// recipient.
					if (_sendItemId > 0 && recipentUids.Count == 1)
					{
						// Placeholders: "0" is the attached item, "1" the recipient and "2" the
						// postman item. A missing config entry leaves its key out.
						Dictionary<string, string> para = new Dictionary<string, string>();
						ItemStaticInfo itemItem = ConfigManager.inst.DB_Items.GetItem (_sendItemId);
						if (itemItem != null)
						{
							para.Add ("0", itemItem.LocName);
						}
						itemItem = ConfigManager.inst.DB_Items.GetItem ("item_postman");
						if (itemItem != null)
						{
							para.Add ("2", itemItem.LocName);
						}
						para.Add ("1", name);

						MessageBoxWith2Buttons.Parameter param = new MessageBoxWith2Buttons.Parameter ();
						param.title = Utils.XLAT ("id_uppercase_confirmation");
						param.content = ScriptLocalization.GetWithPara ("mail_postman_confirm_description", para, true);
						param.yes = Utils.XLAT ("id_uppercase_yes");
						param.no = Utils.XLAT ("id_uppercase_cancel");
						param.yesCallback = () => {
							controller.SendMail (recipentUids, IllegalWordsUtils.Filter (contentLabel.text), _sendItemId, _sendItemCount, () => {
								UIManager.inst.BackToPreDlg ();
							});
						};
						param.noCallback = null;
						UIManager.inst.OpenPopup ("MessageBoxWith2Buttons", param);
					}
					else
					{
						controller.SendMail(recipentUids, IllegalWordsUtils.Filter(mailContentInputLabel.value), () =>
						{
							UIManager.inst.BackToPreDlg();
						});
					}
				}
				else
				{
					MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter();
					param.Title = Utils.XLAT ("mail_failure_pop_up_title");
					param.Content = text + " " + Utils.XLAT("mail_failure_name_error_description");
					param.Okay = "OKAY";
					param.OkayCallback = null;
					UIManager.inst.OpenPopup ("MessageBoxWith1Button", param);
					return;
				}
			});
		}
	}

	/// <summary>
	/// Orders recipient entries by their numeric names, which DrawRecipient sets to list indexes.
	/// int.Parse throws if any child of recipientDiv has a name that is not a number.
	/// </summary>
	int RecipientTableSort(Transform a, Transform b)
	{
		return int.Parse(a.name) - int.Parse(b.name);
	}

	/// <summary>
	/// A ';' anywhere in the text commits the typed name. Otherwise the suggestions list the raw
	/// text first, then the contacts matching it. Example: typing "bo" shows "bo" followed by each
	/// matching contact.
	/// </summary>
	void OnInputLabelChange()
	{
		string content = inputLabel.value;

		if(content.Length > 0 && content.Contains(";"))
		{
			OnInputLabelSubmit();
		}
		else if (!string.IsNullOrEmpty(inputLabel.value))
		{
			List<string> matchContacts = this.controller.GetMatchingContactsForSubstring(inputLabel.value);
			matchContacts.Insert(0, inputLabel.value);
			DrawSuggestionRecipient(matchContacts);
		}
		else
		{
			DrawSuggestionRecipient(new List<string>());
		}
	}

	/// <summary>
	/// Refreshes the suggestions the same way typing does, but without the ';' commit.
	/// </summary>
	void OnExtendUIInputDeselect()
	{
		string content = inputLabel.value;

		if (!string.IsNullOrEmpty(inputLabel.value))
		{
			List<string> matchContacts = this.controller.GetMatchingContactsForSubstring(inputLabel.value);
			matchContacts.Insert(0, inputLabel.value);
			DrawSuggestionRecipient(matchContacts);
		}
		else
		{
			DrawSuggestionRecipient(new List<string>());
		}
	}

	/// <summary>
	/// Every ';' is removed before the name is added, so "bob;" becomes "bob" and "a;b" becomes
	/// "ab". Duplicates and the player's own name are ignored, but the input is cleared and the
	/// views are redrawn either way.
	/// </summary>
	void OnInputLabelSubmit()
	{
		string content = inputLabel.value;
		if (content.Length > 0)
		{
			string finalName = content.Replace(";", string.Empty);
			if (!recipients.Contains(finalName) && finalName != PlayerData.inst.userData.userName)
			{
				recipients.Add(finalName);
			}
		}
		inputLabel.value = string.Empty;
		// Clearing savedAs stops NGUI from storing the field's text under a PlayerPrefs key.
		inputLabel.savedAs = string.Empty;
		this.DrawRecipient();
		DrawSuggestionRecipient(new List<string>());
		UpdateSendBtn();
		UpdateItemStatus();
	}

	/// <summary>
	/// Enabled only when there is at least one recipient and contentLabel holds non-empty text.
	/// </summary>
	void UpdateSendBtn()
	{
		sendBtn.isEnabled = recipients.Count > 0 && !string.IsNullOrEmpty(contentLabel.text);
	}

	/// <summary>
	/// Shows the postman item's name and how many the player holds, with "0" when there is no
	/// inventory record. The hint stays empty if the postman config is missing.
	/// </summary>
	void UpdateItemTips()
	{
		selectItemHint.text = string.Empty;
		ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem ("item_postman");
		if (itemInfo != null)
		{
			DB.ConsumableItemData itemData = DBManager.inst.DB_Item.Get (itemInfo.internalId);
			Dictionary<string, string> para = new Dictionary<string, string>();
			para.Add ("0", itemInfo.LocName);
			para.Add ("1", itemData != null ? itemData.quantity.ToString() : "0");
			selectItemHint.text = ScriptLocalization.GetWithPara ("mail_postman_item_description", para, true);
		}
	}

	/// <summary>
	/// Hides the item preview, then shows it only when there is at most one recipient and the item
	/// id resolves in config. The texture is rebuilt only when its name differs from the item's
	/// Image.
	/// </summary>
	void UpdateItemStatus()
	{
		NGUITools.SetActive (selectItemTexture.transform.parent.gameObject, false);
		if (recipients.Count <= 1)
		{
			ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem (_sendItemId);
			if (itemInfo != null)
			{
				if (selectItemTexture.mainTexture == null || selectItemTexture.mainTexture.name != itemInfo.Image)
				{
					BuilderFactory.Instance.HandyBuild (selectItemTexture, itemInfo.ImagePath, null);
				}
				selectItemCount.text = _sendItemCount.ToString ();
				NGUITools.SetActive (selectItemTexture.transform.parent.gameObject, true);
			}
		}

		// Picking an item needs exactly one recipient and at least one postman item held. With no
		// postman config, only the recipient rule applies.
		selectItemButton.isEnabled = (recipients.Count == 1);
		ItemStaticInfo itemInfo1 = ConfigManager.inst.DB_Items.GetItem ("item_postman");
		if (itemInfo1 != null)
		{
			DB.ConsumableItemData itemData = DBManager.inst.DB_Item.Get (itemInfo1.internalId);
			selectItemButton.isEnabled &= (itemData == null ? false : itemData.quantity > 0);
		}
	}

	/// <summary>
	/// Fires when either grid repositions. Under two recipient rows, custom movement with a zero
	/// vector stops the list from scrolling. From two rows on, it scrolls vertically.
	/// </summary>
	void OnContentReposition()
	{
		recipientBg.height = 170;
		if (recipientDiv.rows < 2)
		{
			recipientScrollView.movement = UIScrollView.Movement.Custom;
			recipientScrollView.customMovement = new Vector2(0.0f,0.0f);
		}
		else
		{
			recipientScrollView.movement = UIScrollView.Movement.Vertical;
		}

		contentTable.repositionNow = true;
		// Resets the scroll view, pushes the content 1000 units up, then clamps it inside the
		// bounds, so the view settles at that clamped edge.
		recipientScrollView.ResetPosition();
		recipientScrollView.MoveRelative(Vector3.up * 1000);
		recipientScrollView.RestrictWithinBounds(true);
	}

	void OnSubjectInputChange()
	{
		UpdateSendBtn();
		UpdateItemStatus();
	}

	void OnOutlineClick()
	{
		inputLabel.isSelected = true;
	}

	void OnSelectContactClick()
	{
		UIManager.inst.OpenPopup ("Mail/MailSelectContactPopup", new MailSelectionPopup.Parameter
			{
				callback = SelectContactCallback,
				targets = new List<string> (recipients.ToArray ())
			});
	}

	void OnSelectItemClick()
	{
		UIManager.inst.OpenPopup ("Mail/MailItemListPopup", new MailItemListPopup.Parameter
		{
			callback = SelectItemCallback
		});
	}

	void SelectItemCallback(DB.ConsumableItemData itemData)
	{
		// A null pick keeps the current item. A new pick resets the count to 1.
		if (itemData != null)
		{
			_sendItemId = itemData.internalId;
			_sendItemCount = 1;
		}
		UpdateItemStatus ();
	}

	/// <summary>
	/// Replaces all recipients with the popup's choice and drops duplicates. A null or empty choice
	/// leaves no recipients.
	/// </summary>
	void SelectContactCallback(List<string> contacts)
	{
		this.recipients.Clear();
		if (contacts != null && contacts.Count > 0)
		{
			for (int i = 0; i < contacts.Count; ++i)
			{
				if (!this.recipients.Contains (contacts [i]))
				{
					this.recipients.Add (contacts [i]);
				}
			}
		}
		inputLabel.value = string.Empty;
		inputLabel.savedAs = string.Empty;
		this.DrawRecipient ();
		UpdateSendBtn ();
		UpdateItemStatus ();
	}

	/// <summary>
	/// Runs from Reset on every show. onValidate and onCustomSort are assigned, so a repeat
	/// replaces them. The other handlers are added to lists and depend on RemoveBtnEvts to be taken
	/// off again.
	/// </summary>
	private void InitEvts()
	{
		suggestionRecipientGrid.onReposition += OnContentReposition;
		recipientDiv.onReposition += OnContentReposition;
		recipientDiv.onCustomSort = RecipientTableSort;
		inputLabel.onChange.Add(new EventDelegate(OnInputLabelChange));
		inputLabel.onSubmit.Add(new EventDelegate(OnInputLabelSubmit));
		inputLabel.onValidate = InputLabelValidate;

		mailContentInputLabel.onChange.Add(new EventDelegate(OnContentInputLabelChange));
		mailContentInputLabel.onValidate = InputLabelValidate;

		sendBtn.onClick.Add(new EventDelegate(OnSendBtnClick));
		outLine.onClick.Add(new EventDelegate(OnOutlineClick));

		selectContactButton.onClick.Add(new EventDelegate(this.OnSelectContactClick));
		selectItemButton.onClick.Add(new EventDelegate(this.OnSelectItemClick));
	}

	/// <summary>
	/// Returning '\0' drops the typed character. Surrogate halves are refused, so characters
	/// outside the Basic Multilingual Plane, such as many emoji, cannot be typed.
	/// </summary>
	char InputLabelValidate(string text, int charIndex, char addedChar)
	{
		if (isValidateCharacter(addedChar))
		{
			return addedChar;
		}
		return '\0';
	}

	bool isValidateCharacter(char codePoint)
	{
		return char.GetUnicodeCategory(codePoint) != UnicodeCategory.Surrogate;
	}
	/// <summary>
	/// Events that were added are removed here so they do not pile up across repeated OnShow calls.
	/// The select and outline buttons have their added handlers removed as well.
	/// </summary>
	void RemoveBtnEvts()
	{
		EventDelegate.Remove(outLine.onClick, OnOutlineClick);
		EventDelegate.Remove(selectContactButton.onClick, this.OnSelectContactClick);
		EventDelegate.Remove(selectItemButton.onClick, this.OnSelectItemClick);
		suggestionRecipientGrid.onReposition -= OnContentReposition;
		recipientDiv.onReposition -= OnContentReposition;
		recipientDiv.onCustomSort = RecipientTableSort;
		inputLabel.onChange.Clear();
		inputLabel.onSubmit.Clear();

		mailContentInputLabel.onChange.Clear();

		sendBtn.onClick.Clear();
	}

	/// <summary>
	/// Destroys and rebuilds every entry. Naming each entry by its index is what RecipientTableSort
	/// relies on. Entries are read-only in alliance mode.
	/// </summary>
	private void DrawRecipient()
	{
		for (int i = 0; i < recipientEntries.Count; i++)
		{
			GameObject.Destroy(recipientEntries[i].gameObject);
		}
		recipientEntries.Clear();
		for (int i = 0; i < recipients.Count; i++)
		{
			RecipientEntry entry = NGUITools.AddChild(recipientParent, recipientEntry.gameObject).GetComponent<RecipientEntry>();
			entry.recipient.text = recipients[i];
			entry.Show();
			entry.name = i.ToString();

			recipientEntries.Add(entry);

			entry.OnRecipientChange += OnRecipientChange;
			entry.OnRecipientSubmit += OnRecipientSubmit;
			entry.InputEnalbed = !isAlliacneMail;
		}
		recipientDiv.repositionNow = true;
	}

	/// <summary>
	/// Finds the entry's index in recipientEntries, which matches its name's index in recipients,
	/// and edits that name in place without a redraw. A sender that is no longer listed is ignored.
	/// </summary>
	void OnRecipientChange(RecipientEntry sender)
	{
		int index = recipientEntries.IndexOf(sender);
		if (index < 0)
		{
			return;
		}
		recipients[index] = sender.inputLabel.value;
		recipientDiv.repositionNow = true;
	}

	/// <summary>
	/// An emptied entry removes its recipient. The redraw then renumbers the remaining entries, so
	/// the indexes stay aligned.
	/// </summary>
	void OnRecipientSubmit(RecipientEntry sender)
	{
		int index = recipientEntries.IndexOf(sender);
		if (index < 0)
		{
			return;
		}
		if (sender.inputLabel.value == string.Empty)
		{
			recipients.RemoveAt(index);
		}
		DrawRecipient();
		UpdateItemStatus();
	}

	/// <summary>
	/// The parameter hides the recipients field, so this draws only the given suggestions. An empty
	/// list just clears them.
	/// </summary>
	private void DrawSuggestionRecipient(List<string> recipients)
	{
		for (int i = 0; i < suggestionRecipientEntries.Count; i++)
		{
			GameObject.Destroy(suggestionRecipientEntries[i].gameObject);
		}
		suggestionRecipientEntries.Clear();

		for (int i = 0; i < recipients.Count; i++)
		{
			SuggestionRecipientEntry entry = NGUITools.AddChild(suggestionRecipientGrid.gameObject, suggestionRecipientEntry.gameObject).GetComponent<SuggestionRecipientEntry>();
			entry.recipientLabel.text = recipients[i];
			entry.Show();
			entry.OnSuggestionRecipientClicked += HandleOnSuggestionRecipientClicked;
			suggestionRecipientEntries.Add(entry);
		}
		suggestionRecipientGrid.repositionNow = true;
	}

	/// <summary>
	/// Adds the clicked suggestion unless it is already listed, then clears the input and the
	/// suggestions.
	/// </summary>
	void HandleOnSuggestionRecipientClicked(SuggestionRecipientEntry sender){
		if (!this.recipients.Contains(sender.recipientLabel.text)) {
			this.recipients.Add (sender.recipientLabel.text);
		}
		inputLabel.value = string.Empty;
		inputLabel.savedAs = string.Empty;
		this.DrawRecipient();
		this.DrawSuggestionRecipient(new List<string>());
		UpdateSendBtn();
		UpdateItemStatus();
	}

	void OnBackBtnClicked()
	{
		UIManager.inst.BackToPreDlg();
	}

	void OnCloseBtnClicked()
	{
		UIManager.inst.CloseDlg();
	}

	public void OnEmojiInputClick()
	{
		// Appends the chosen emoji to the body input.
		EmojiManager.Instance.ShowEmojiInput(delegate(string obj){
			this.mailContentInputLabel.value += obj;
		});
	}

	public void OnItemTextureClick()
	{
		OnSelectItemClick();
	}
	#region Override

	/// <summary>
	/// The send and validation paths use the controller that is taken here.
	/// </summary>
	public override void OnCreate(UIControler.UIParameter orgParam)
	{
		base.OnCreate(orgParam);

		controller = PlayerData.inst.mail;
	}

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);

		// param is null when orgParam is not a Parameter, and Reset then keeps the current mode
		// flags.
		param = orgParam as Parameter;
		Reset();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		RemoveBtnEvts();
	}
	#endregion

	public class Parameter : Dialog.DialogParameter
	{
		public bool isAllianceMail;
		public long allianceID;
		public bool isModMail;

        /// <summary>
        /// Preset recipient names, which Reset copies in. In mod mode with a nonzero allianceID,
        /// the first name is shown as the fixed recipient.
        /// </summary>
        public List<string> recipents = new List<string>();
	}
}
