/*
 * Lets the player edit their motto. On show it loads the stored signature into the input and the
 * label and installs a length and character validator. Confirm sends the filtered label text to
 * the server, and a successful reply closes the popup through the same path as the close button.
 * The caller's close callback comes from the Parameter passed to OnShow and also runs on hide.
 */
using System;
using System.Collections;
using UI;
using I2.Loc;
using UnityEngine;
using System.Text;
using UnicodeCategory = System.Globalization.UnicodeCategory;

public class PlayerProfileChangeMottoPopup : Popup
{
	public UILabel title;
	public UILabel tip1;
	public UILabel tip2;
	public UILabel mottonLabel;
	public UIInput inputLabel;
	public UIButton confirmBtn;

	Action closeCallBack;
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		// The parameter must be a PlayerProfileChangeMottoPopup.Parameter; with any other type the
		// cast yields null and the field access throws.
		closeCallBack = (orgParam as PlayerProfileChangeMottoPopup.Parameter).closeCallBack;
		InitUI();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		if (closeCallBack != null) closeCallBack();
	}

	public void InitUI()
	{
		closeCallBack = closeCallBack;
		string motto = DB.DBManager.inst.DB_User.Get(PlayerData.inst.uid).signature;
		inputLabel.value = mottonLabel.text = motto;		
		inputLabel.onValidate = InputValidator;
	}

	public void OnConfirmBtnClick()
	{
		Hashtable postData = new Hashtable();
		postData.Add("uid", PlayerData.inst.uid);
		postData.Add("signature", IllegalWordsUtils.Filter(mottonLabel.text));
		MessageHub.inst.GetPortByAction("player:updateSignature").SendRequest(postData, UpdageSignatureCallback);
	}

	public void OnCloseBtnClick()
	{
		if (closeCallBack != null)
			closeCallBack();
		UIManager.inst.ClosePopup(ID);
	}

	void UpdageSignatureCallback(bool ret, object data)
	{
		if (ret)
		{
			OnCloseBtnClick();
		}
	}

	char InputValidator(string text, int charIndex, char addedChar)
	{
		var txt = inputLabel.value + addedChar.ToString();
		var txtbyte = Encoding.UTF8.GetBytes(txt);

		// Length is counted in UTF-8 bytes. 25 ASCII letters fit, but 3-byte CJK characters stop
		// at 8, since a ninth would make 27 bytes.
		var lenIsOk = txtbyte.Length <= 25;

		if (isValidateCharacter(addedChar) && lenIsOk) {
			return addedChar;
		}
		// Returning char 0 makes the input drop the keystroke.
		return (char)0;
	}

	bool isValidateCharacter(char codePoint)
	{
		var ret = codePoint.ToString();
		var isEnt = ret == "\n";
		//reject surrogate characters (emoji) & new line("\n")
		return UnicodeCategory.Surrogate != char.GetUnicodeCategory(codePoint) && !isEnt;
	}
	public class Parameter : PopupParameter
	{
		public Action closeCallBack;
	}

}
