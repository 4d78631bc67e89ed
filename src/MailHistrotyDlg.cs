/*
 * Shows one mail conversation as a chat-style list and lets the user reply, star the mail or step
 * to the neighbouring mail. OnOpen stores the dialog parameter, mail and category, and OnShow
 * reads that stored parameter, so OnOpen must come first. OnShow resets the input, draws the
 * entries and subscribes to the buttons, the input and the mail's update event. OnHide
 * unsubscribes and marks the mail read. DrawContent rebuilds every row from the mail's entries,
 * adding a time header where entries are far apart, and a one-shot reposition handler then scrolls
 * to the edge. Sending, switching mail and mail updates all end in a redraw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UI;
using I2.Loc;

public class MailHistrotyDlg : Dialog
{
	public class Parameter : Dialog.DialogParameter
	{
		public PlayerMessage mail = null;
		public long focusMailID = 0;
		public MailCategory mailCategory = MailCategory.System;
	}

	#region const
	private const float TIME_STAMP = 300f;	// 5min
	#endregion

	#region Inspector
	public UITable contentTable;
	public UIScrollView scrollView;
	public UILabel titleLabel;
	public ExtendUIInput inputLabel;
	public UILabel contentLabel;
	public UIButton sendBtn;
	public UIButton nextBtn;
	public UIButton preBtn;
	public UIButton starBtn;
	public UISprite starSprite;
	public UISprite modWarning;

	public MailEntryView myEntry;
	public MailEntryView otherEntry;
	public TimeEntryView timeEntry;
	public BlockEntryView blockEntry;

	public Transform keyboardRelated;
	public Transform keyboardBaseLine;
	
	#endregion

	private AbstractMailEntry mail;
	private MailController controller;
	private MailCategory curCategory;
	private Parameter parameter;
	private long focusMailID;

	private Vector3 originalKeyboardRelatedPosition;

	/// <summary>
	/// Entries of the current mail, refilled by InitMailHistoryEntry before each draw.
	/// </summary>
	List<PlayerMessageEntry> sortedgroupMails = new List<PlayerMessageEntry>(10);

	/// <summary>
	/// Every row GameObject that DrawContent created, kept so the next draw can destroy them first.
	/// </summary>
	List<GameObject> contents = new List<GameObject>(10);

	#region interaction
	private void UpdateUI()
	{
		InitMailHistoryEntry();
		DrawContent();
	}

	private void InitMailHistoryEntry()
	{
		// mail must be a PlayerMessage; for any other entry type this cast gives null.
		PlayerMessage pm = mail as PlayerMessage;
		sortedgroupMails.Clear();
		sortedgroupMails.AddRange(pm.GetPlayerMessageEntries());
	}

	void FocusOnMailID()
	{
		GameObject temp = null;
		int index = 0;

		if (temp != null)
		{
			float drag = ((float)index + 0.7f) / sortedgroupMails.Count;
			scrollView.SetDragAmount(0f, drag, false);
		}
	}

	private void DrawContent()
	{
		for(int i = 0; i < contents.Count; i++)
		{
			UnityEngine.Object.Destroy(contents[i]);
		}
		contents.Clear();
		// A time header goes before an entry whose time is more than TIME_STAMP after the previous
		// entry's time, not after the last header's. With times 1000, 1200 and 1600: 1000 - (-1) =
		// 1001 gets a header, 1200 - 1000 = 200 does not, and 1600 - 1200 = 400 does.
		long groupTimeStamp = -1;

		for (int i = 0; i < sortedgroupMails.Count; ++i)
		{
			PlayerMessageEntry data = sortedgroupMails[i];
			if ( data.time - groupTimeStamp > TIME_STAMP)
			{
				GameObject contentGO = NGUITools.AddChild(contentTable.gameObject,timeEntry.gameObject);
				TimeEntryView entry = contentGO.GetComponent<TimeEntryView>();
				entry.UpdateUI(data.time.FormatTimeForMail());
				contents.Add(contentGO);
				contentGO.SetActive(true);
			}
			bool isMod = PlayerData.inst.moderatorInfo.IsModerator;

			// Own entries use myEntry, or blockEntry with the localized blocked text when the
			// entry is blocked; entries from others use otherEntry.
			if (data.fromUID == PlayerData.inst.uid)
			{
				if (data.blocked)
				{
					GameObject contentGO = NGUITools.AddChild(contentTable.gameObject,blockEntry.gameObject);
					BlockEntryView entry = contentGO.GetComponent<BlockEntryView>();
					entry.UpdateUI(data.blockedKey.XLAT());
					contents.Add(contentGO);
					contentGO.SetActive(true);
				}
				else
				{
					GameObject contentGO = NGUITools.AddChild(contentTable.gameObject,myEntry.gameObject);
					contents.Add(contentGO);
					MailEntryView entry = contentGO.GetComponent<MailEntryView>();
					// In the Mod category the moderator's side gets the mod portrait: own rows
					// when the player is a moderator, and the other side's rows when the player is
					// not.
					if (curCategory == MailCategory.Mod)
					{
						if (isMod)
						{
							entry.UseModPortrait = true;
						}
	
					}
					entry.UpdateUI(data);
					entry.onUIChanged += OnUIChanged;
					contentGO.SetActive(true);
				}
			}
			else
			{
				GameObject contentGO = NGUITools.AddChild(contentTable.gameObject,otherEntry.gameObject);
				contents.Add(contentGO);
				MailEntryView entry = contentGO.GetComponent<MailEntryView>();
				if (curCategory == MailCategory.Mod)
				{
					if (!isMod)
					{
						entry.UseModPortrait = true;
					}

				}
				entry.UpdateUI(data);
				entry.onUIChanged += OnUIChanged;
				contentGO.SetActive(true);
			}
			groupTimeStamp = data.time;
		}
		titleLabel.text = mail.sender;
		starSprite.gameObject.SetActive(mail.isFavorite);
		// Prev and next are enabled only when the controller's current list has a neighbouring
		// mail.
		nextBtn.isEnabled = controller.CurrentList.GetNextMail(mail) == null ? false : true;
		preBtn.isEnabled = controller.CurrentList.GetPreMail(mail) == null ? false : true;
		sendBtn.isEnabled = string.IsNullOrEmpty(contentLabel.text) ? false : true;

		contentTable.repositionNow = true;
		// OnTableReposition removes itself, so the scroll runs once after each draw's reposition.
		contentTable.onReposition += this.OnTableReposition;
	}
	#endregion

	#region IUIBehavior implementation
	private void OnUIChanged()
	{
		// Row views report size changes here so the table lays out again at once.
		contentTable.Reposition();
	}
	private void AddEvtsListener()
	{
		sendBtn.onClick.Add(new EventDelegate(OnSendBtnClicked));
		preBtn.onClick.Add(new EventDelegate(OnPreBtnClicked));
		nextBtn.onClick.Add(new EventDelegate(OnNextBtnClicked));
		starBtn.onClick.Add(new EventDelegate(OnStarBtnClicked));
		inputLabel.OnKeayboardAreaChange += HandleOnKeayboardAreaChange;
		inputLabel.onChange.Add(new EventDelegate(OnInputChange));

		inputLabel.onValidate = InputLabelValidate;

		mail.mailUpdated += OnMailUpdated;
	}

	private char InputLabelValidate(string text, int charIndex, char addedChar)
	{
		if (isValidateCharacter(addedChar))
		{
			return addedChar;
		}

		// Returning '\0' makes the input drop the typed character; surrogate code units, which
		// characters outside the basic multilingual plane use, are refused, and all other
		// characters pass.
		return '\0';
	}

	//判断是否为合法字符。输入框限制为可显示字符
	private bool isValidateCharacter(char codePoint)
	{
		return System.Char.GetUnicodeCategory(codePoint) != System.Globalization.UnicodeCategory.Surrogate;
	}

	private void OnInputChange()
	{
		sendBtn.isEnabled = string.IsNullOrEmpty(contentLabel.text)? false : true;
	}

	void HandleOnKeayboardAreaChange (Rect area)
	{
		if (area.height > 0)
		{
			Vector3 selfScreenPosition = UIManager.inst.ui2DCamera.WorldToScreenPoint(keyboardRelated.position);
			Vector3 baseScreenPosition = UIManager.inst.ui2DCamera.WorldToScreenPoint(keyboardBaseLine.position);
			
			// Moves the block up so the baseline sits at the keyboard's top edge. With a 600-pixel
			// keyboard and the baseline at screen y 100, the block rises 500 pixels.
			Vector3 newScreenPosition = selfScreenPosition + Vector3.up * (area.height - baseScreenPosition.y);
			Vector3 newPosition = UIManager.inst.ui2DCamera.ScreenToWorldPoint(newScreenPosition);
			keyboardRelated.position = newPosition;
		}
		else
		{
			// When the keyboard closes, this restores the position saved in OnCreate. After 0.01 s
			// it then pushes the view far up and clamps it back within bounds.
			keyboardRelated.localPosition = originalKeyboardRelatedPosition;
			Utils.ExecuteInSecs(0.01f, () =>
			{
				scrollView.MoveRelative(Vector3.up * 100000f);
				scrollView.RestrictWithinBounds(true);
			});
		}

	}

	private void RemoveEvtListener()
	{
		preBtn.onClick.Clear();
		nextBtn.onClick.Clear();
		sendBtn.onClick.Clear();
		mail.mailUpdated -= OnMailUpdated;
		inputLabel.OnKeayboardAreaChange -= HandleOnKeayboardAreaChange;
		starBtn.onClick.Clear();
		inputLabel.onChange.Clear();
		sortedgroupMails.Clear();
	}
	void OnTableReposition()
	{
		contentTable.onReposition -= this.OnTableReposition;
		// Moving far beyond the content and then restricting within bounds clamps the view to that
		// edge.
		scrollView.MoveRelative(Vector3.up * 100000f);
		scrollView.RestrictWithinBounds(true);
	}
	#endregion
	#region buttons click events
	private void OnMailUpdated()
	{
		UpdateUI();
	}


	private void OnPreBtnClicked()
	{
		var data = controller.CurrentList.GetPreMail(mail);
		if (data != null)
		{
			OnMailGet(data);
		}
	}

	private void OnNextBtnClicked()
	{
		var data = controller.CurrentList.GetNextMail(mail);
		if (data != null)
		{
			OnMailGet(data);
		}
	}

	void OnMailGet (AbstractMailEntry entry)
	{
		// Moves the update subscription to the new mail so only the shown mail triggers redraws.
		mail.mailUpdated -= OnMailUpdated;
		mail = entry;
		mail.mailUpdated += OnMailUpdated;
		UpdateUI();
	}
	
	private void OnStarBtnClicked()
	{
		controller.TagFavToMail(mail.mailID, !mail.isFavorite, (int)mail.category);
		UpdateUI();
	}

	private void OnSendBtnClicked()
	{
		ChatAndMailConstraint constraint = ChatAndMailConstraint.Instance;
		var levelLimit = constraint.LevelLimit;
		var state = constraint.SwitchState;
		var isBind = constraint.HasBindAccount();
		// Sending is blocked only when the constraint switch is on, no account is bound and the
		// stronghold level is below the limit. The toast shows the limit as parameter "0".
		if (state && !isBind && CityManager.inst.mStronghold.mLevel < levelLimit)
		{
			Dictionary<string, string> contentPara = new Dictionary<string, string>();
			contentPara.Add("0", levelLimit.ToString());
			string content = ScriptLocalization.GetWithPara("toast_mail_use_forbidden", contentPara);

			UIManager.inst.toast.Show(content);
			return;
		}
		
		// A silenced player gets a message box with the remaining silence time, and nothing is
		// sent.
		if (PlayerData.inst.userData.IsShutUp)
		{
			MessageBoxWith1Button.Parameter parma = new MessageBoxWith1Button.Parameter
			{
				Title = "chat_silenced_title".XLAT(),
				Content = ScriptLocalization.GetWithMultyContents("chat_silenced_description", true, new string[] { Utils.FormatTime(PlayerData.inst.userData.ShutUpLeftTime) }),
				Okay = "id_uppercase_okay".XLAT(),
				OkayCallback = null			
			};
			UIManager.inst.OpenPopup("MessageBoxWith1Button", parma);
			return;
		}
		if (curCategory == MailCategory.Mod)
		{
			ArrayList uidList = new ArrayList();
			uidList.Add(mail.fromUID);
			// The text is cut by GetLimitStr with a limit of 400 and written back to the label;
			// only the filtered copy is passed to the controller. Mod-category mail goes through
			// SendModMails.
			contentLabel.text = Utils.GetLimitStr(contentLabel.text, 400);
			this.controller.SendModMails(uidList, IllegalWordsUtils.Filter(contentLabel.text), OnMailSend);
		}
		else
		{
			ArrayList uidList = new ArrayList();
			uidList.Add(mail.fromUID);
			contentLabel.text = Utils.GetLimitStr(contentLabel.text, 400);
			this.controller.SendMail(uidList, IllegalWordsUtils.Filter(contentLabel.text), OnMailSend);
		}
	}

	void OnMailSend()
	{

		// Takes the controller's entry for this mail ID, then clears both input fields and
		// redraws.
		mail = controller.mailsById[mail.mailID];
		inputLabel.value = string.Empty;
		contentLabel.text = string.Empty;
		UpdateUI();
	}


	private void OnBackBtnClicked()
	{
		UIManager.inst.BackToPreDlg ();
	}

	private void OnCloseBtnClicked()
	{
		UIManager.inst.CloseDlg ();
	}
	#endregion

	#region Emoji
	public void OnEmojiInputClick()
	{
		EmojiManager.Instance.ShowEmojiInput((obj) => {
			inputLabel.value += obj;
		});
	}

	#endregion

	#region override
	public override void OnCreate (UIControler.UIParameter orgParam)
	{
		base.OnCreate (orgParam);

		// Saved once here; the keyboard handler restores it when the keyboard closes.
		originalKeyboardRelatedPosition = keyboardRelated.localPosition;
	}

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);
		parameter = orgParam as Parameter;
		this.mail = parameter.mail;
		this.curCategory = parameter.mailCategory;
	}

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		// parameter was stored by OnOpen.
		this.focusMailID = parameter.focusMailID;
		controller = PlayerData.inst.mail;
		inputLabel.value = string.Empty;
		contentLabel.text = string.Empty;
		UpdateUI();
		AddEvtsListener();
		this.modWarning.gameObject.SetActive(false);
		// The warning shows only in the Mod category and only for a player who is not a moderator.
		if (curCategory == MailCategory.Mod &&
			!PlayerData.inst.moderatorInfo.IsModerator)
		{
			this.modWarning.gameObject.SetActive(true);
		}
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		RemoveEvtListener();

		if (GameEngine.IsReady())
		{
			// The mail is marked read only while GameEngine.IsReady() returns true.
			controller.MarkMailAsRead ((int)mail.category,new List<AbstractMailEntry>(){mail}, true, true);
		}
	}
	#endregion

}
