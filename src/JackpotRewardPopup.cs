/*
 * Shows the jackpot result popup and picks a layout from the win type in its Parameter. OnShow
 * copies the close callback, extra item id and win type into fields and calls UpdateUI. UpdateUI
 * hides every variable element, enables the set for the win type and fills the description from
 * JackpotPayload's base reward. OnCloseClicked closes the popup and then runs the callback.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using I2.Loc;

public class JackpotRewardPopup : Popup
{
	/// <summary>
	/// Defaults of zero for extraItemId and winType give the no-reward layout.
	/// </summary>
	public class Parameter : Popup.PopupParameter
	{				
		public Action onPopupClosed;
		public int extraItemId = 0;
		public int winType = 0;
	}
	[SerializeField] ItemIconRenderer _itemIconExtra;
	[SerializeField] UILabel _itemNameExtra;
	[SerializeField] UILabel _itemCountExtra;

	[SerializeField] UILabel _labelTitle;
	[SerializeField] UILabel _labelNoWinTitle;
	[SerializeField] UILabel _labelDescription;
	[SerializeField] UILabel _labelNoWinDescription;

	[SerializeField] GameObject _objWinRewardFrame;
	[SerializeField] GameObject _objNoRewardFrame;
	[SerializeField] UIButton _buttonCollect;
	[SerializeField] UIButton _buttonOkay;

	[SerializeField] GameObject _root;

	Action _onPopupClosed;
	int _extraItemId;
	int _winType;
	#region Popup
	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		var param = orgParam as Parameter;
		// A parameter of another type keeps the field values from the previous showing.
		if (param != null)
		{				
			_onPopupClosed = param.onPopupClosed;
			_extraItemId = param.extraItemId;
			_winType = param.winType;
		}

		UpdateUI ();
	}

	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);
	}
	#endregion

	public void OnCloseClicked()
	{
		UIManager.inst.ClosePopup (ID);
		if (_onPopupClosed!=null)
		{
			_onPopupClosed ();
		}
	}

	void UpdateUI()
	{		
		// Hiding everything first lets each branch switch on only its own elements.
		NGUITools.SetActive (_itemIconExtra.transform.parent.gameObject, false);
		NGUITools.SetActive (_objWinRewardFrame, false);
		NGUITools.SetActive (_objNoRewardFrame, false);
		NGUITools.SetActive (_buttonCollect.gameObject, false);
		NGUITools.SetActive (_buttonOkay.gameObject, false);

		string mainDescriptionTerm = string.Empty;
		Vector3 localPos = _root.transform.localPosition;

		if(_winType == 1 || _winType == 2)
		{
			NGUITools.SetActive (_itemIconExtra.transform.parent.gameObject, true);
			NGUITools.SetActive (_buttonCollect.gameObject, true);
			NGUITools.SetActive (_objWinRewardFrame, true);

			mainDescriptionTerm = "event_jackpot_with_reward";
			_itemIconExtra.SetData (_extraItemId);
			ItemStaticInfo itemExtraInfo = ConfigManager.inst.DB_Items.GetItem (_extraItemId);
			if (itemExtraInfo != null)
				_itemNameExtra.text = itemExtraInfo.LocName;
			int count = 0;


			// Win type 1 shows a count of one and win type 2 a count of five; the item itself
			// comes from _extraItemId.
			switch(_winType)
			{
			case 1:
				count = 1;
				break;
			case 2:
				count = 5; 
				break;
			}
			_itemCountExtra.text = string.Format("x{0}",count);
		}
		else if(_winType == 3) // Jackpot win
		{
			NGUITools.SetActive (_buttonCollect.gameObject, true);
			NGUITools.SetActive (_objWinRewardFrame, true);
			mainDescriptionTerm = "Jackpot win blablabla";
		}
		else // Unlucky win
		{
			NGUITools.SetActive (_buttonOkay.gameObject, true);
			NGUITools.SetActive (_objNoRewardFrame, true);
			mainDescriptionTerm = "event_jackpot_with_no_reward";
			// Only the no-reward layout moves the root, to y = -150; the other branches write back
			// the root's current position unchanged.
			localPos.y = -150;
		}
		_root.transform.localPosition = localPos;

		Dictionary<string,string> para = new Dictionary<string, string> ();

		var baseReward = JackpotPayload.Instance.BaseRewardInfo;
		// The description needs both a base reward record and a positive count; otherwise both
		// description labels are blanked, whatever the win type.
		if (baseReward != null && JackpotPayload.Instance.BaseRewardCount > 0)
		{
			// The term's placeholders "0" and "1" take the reward name and the count.
			para.Add ("0",baseReward.LocName);
			para.Add ("1",JackpotPayload.Instance.BaseRewardCount.ToString ());

			string result = ScriptLocalization.GetWithPara (mainDescriptionTerm,para);
			_labelDescription.text = _labelNoWinDescription.text = result;
		}
		else
		{
			_labelDescription.text = _labelNoWinDescription.text = string.Empty;
		}

		_labelTitle.text = _labelNoWinTitle.text = Utils.XLAT ("event_jackpot_title");
	}
}
