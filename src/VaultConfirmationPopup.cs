/*
 * Confirmation popup for a vault slot with three modes: unlock, early withdrawal without interest,
 * and earning more gold. The parameter supplies the slot, the mode and a callback. If the
 * parameter is missing, the fields keep their previous values. UpdateUI hides both button groups
 * and then shows the one the mode needs. The okay button draws gold and closes, while the earn
 * button opens the in-app store and closes all popups.
 */
using UnityEngine;
using UI;
using DB;
using System.Collections.Generic;
using I2.Loc;

public class VaultConfirmationPopup : Popup 
{
    public enum ConfirmType
    {
        TO_UNLOCK,
        TO_WITHDRAW_WITHOUT_INTEREST,
        TO_EARN,
    }

    public class Parameter : PopupParameter
    {
        public int slotId;
        public ConfirmType confirmType;
        public System.Action func;
    }

    public UILabel btnText;
    public UILabel titleText;
    public UILabel content;
    public GameObject oneButtonRootNode;
    public GameObject twoButtonRootNode;
  
    int slotId;
    ConfirmType confirmType;
    System.Action func;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        VaultConfirmationPopup.Parameter parameter = orgParam as VaultConfirmationPopup.Parameter;
        // A missing or wrong-type parameter leaves the fields as they were, so the last mode is
        // shown again.
        if(parameter != null)
        {
            slotId = parameter.slotId;
            confirmType = parameter.confirmType;
            func = parameter.func;
        }

        UpdateUI();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnCancelBtnPressed()
	{
        OnCloseBtnPressed();
	}

    public void OnOkayBtnPressed()
    {
        // Passes true to DrawGold before closing.
        VaultFunHelper.Instance.DrawGold(true);
		OnCloseBtnPressed();
    }

    public void OnEarnBtnPressed()
    {
		Utils.ShowIAPStore(null);
        UIManager.inst.CloseAllPopup();
    }

    private void UpdateUI()
    {
        // Both groups start hidden, so a mode with no case shows no buttons.
        NGUITools.SetActive(oneButtonRootNode, false);
        NGUITools.SetActive(twoButtonRootNode, false);

        switch(confirmType)
        {
            case ConfirmType.TO_UNLOCK :
                {
                    btnText.text = ScriptLocalization.Get("vault_go_to_unlock_button");
                    TreasuryInfo info = ConfigManager.inst.DB_Treasury.Get( slotId );
                    Dictionary<string, string> para = new Dictionary<string, string>();
                    // If the slot has no treasury info, the content text is left as it was, but
                    // the button is still shown.
                    if(info != null)
                    {
                        para.Add("1", info.duration.ToString());
                        // The duration picks the text: a duration of 1 uses the singular
                        // description, and 3 uses the plural one.
                        if(info.duration > 1)
                        {
                            content.text = ScriptLocalization.GetWithPara( "vault_unlock_plural_description", para, true);
                        }
                        else
                        {
                            content.text = ScriptLocalization.GetWithPara( "vault_unlock_description", para, true);
                        }
                    }
                    NGUITools.SetActive(oneButtonRootNode, true);
                }
                    break;
            case ConfirmType.TO_EARN:
                {
                    btnText.text = Utils.XLAT("vault_gold_topup_button");
                    content.text = Utils.XLAT("vault_gold_not_enough_description");

                    NGUITools.SetActive(oneButtonRootNode, true);
                }    
                break;
            case ConfirmType.TO_WITHDRAW_WITHOUT_INTEREST:
            {
                // btnText is not set in this mode; the two-button group is shown instead.
                content.text = Utils.XLAT("vault_withdrawal_early_warning");
                NGUITools.SetActive(twoButtonRootNode, true);
            }
            break;
            default:
                break;
        }
    }
}
