/*
 * Confirmation popup with two modes chosen by Parameter.type. Type 0 offers sharing to alliance or
 * kingdom chat through CasinoFunHelper. Type 1 asks whether to give up the chest; OK sends
 * "casino:closeChest", and on success opens the casino dialog and runs the optional confirm
 * callback. The alliance share button is disabled when the player is not a member of their
 * alliance.
 */
using UnityEngine;
using UI;
using System;

public class CasinoConfirmationPopup : Popup 
{
	public class Parameter : UI.Popup.PopupParameter
	{
		public int type;
        public Action onConfirmBtnPressedEvent;
	}

	public UILabel panelTitle;
	public UILabel panelDetails;
	public UILabel okayBtnText;
	public UILabel shareAllianceBtnText;
	public UILabel shareKingdomBtnText;
	public GameObject okayBtn;
	public GameObject shareAllianceBtn;
	public GameObject shareKingdomBtn;

    private Action onConfirmBtnPressedHandler;

	/// <summary>
	/// Stays -1 when no Parameter is given, in which case ShowPanelDetails matches no case and
	/// leaves the texts as they are.
	/// </summary>
	private int type = -1;

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow(null);

		Parameter mData = orgParam as Parameter;
        if (mData != null)
        {
            type = mData.type;
            onConfirmBtnPressedHandler = mData.onConfirmBtnPressedEvent;
        }
		ShowPanelDetails ();
	}

	public void ShowPanelDetails()
	{
		// The alliance share button is disabled for any type, not only type 0.
		if (!isPlayerInAlliance())
		{
			shareAllianceBtn.GetComponent<UIButton>().isEnabled = false;
			shareAllianceBtn.GetComponent<UIButton>().UpdateColor(true);
		}

		switch (type) 
		{
		case 0:
			{
				panelTitle.text = Utils.XLAT ("tavern_uppercase_share");
				panelDetails.text = Utils.XLAT ("tavern_rewards_share_description");
				shareAllianceBtnText.text = Utils.XLAT ("chat_alliance_chat_title");
				shareKingdomBtnText.text = Utils.XLAT ("chat_kingdom_chat_title");
				okayBtn.SetActive (false);
				shareAllianceBtn.SetActive (true);
				shareKingdomBtn.SetActive (true);
			}
			break;
		case 1:
			{
				panelTitle.text = Utils.XLAT ("tavern_cards_rewards_give_up_title");
				panelDetails.text = Utils.XLAT ("tavern_cards_rewards_give_up_description");
				okayBtnText.text = Utils.XLAT ("id_uppercase_okay");
			}
			break;
		}
	}

	public void OnOkayBtnPressed()
	{
		switch (type) 
		{
		case 1:
			// The popup closes right after sending, without waiting for the reply;
			// OnGiveupChestCallback handles the result.
			MessageHub.inst.GetPortByAction("casino:closeChest").SendRequest(null, OnGiveupChestCallback, true);
			break;
		}

		UIManager.inst.ClosePopup (ID);
	}

	public void OnShareAllianceBtnPressed()
	{
		// false shares to alliance chat, true to kingdom chat, matching the button names.
		CasinoFunHelper.Instance.ShareCasinoCardDetails(false);
		UIManager.inst.ClosePopup (ID);
	}

	public void OnShareKingdomBtnPressed()
	{
		CasinoFunHelper.Instance.ShareCasinoCardDetails(true);
		UIManager.inst.ClosePopup (ID);
	}

	public void OnCloseBtnPressed()
	{
		UIManager.inst.ClosePopup (ID);
	}

	private bool isPlayerInAlliance()
	{
		// Membership means the player's own uid is found in the loaded alliance member list.
		if (PlayerData.inst.allianceData != null && PlayerData.inst.allianceData.members != null && PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid) != null)
		{
			return true;
		}
		return false;
	}

	private void OnGiveupChestCallback(bool ret, object data)
	{
		if (ret)
		{
			UIManager.inst.OpenDlg("Casino/CasinoDlg", (UIControler.UIParameter)null, true, true, true);

            // Runs only after a successful give-up, after the casino dialog is opened.
            if(onConfirmBtnPressedHandler !=null )
            {
                onConfirmBtnPressedHandler();
            }
		}
	}
}
