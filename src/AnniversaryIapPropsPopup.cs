/*
 * Shows the player's anniversary token progress: gold topped up, tokens collected and tokens left
 * to claim. A single button either claims pending tokens or sends the player to the purchase
 * dialog. All figures come from AnniversaryIapPayload, and a successful claim refreshes the popup,
 * plays the collect effect and calls the optional freeClaimedHandler.
 */
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class AnniversaryIapPropsPopup : UI.Popup
{
    public class Parameter : UI.Popup.PopupParameter
    {
        public System.Action freeClaimedHandler;
    }

    public UILabel freeRewardHint;
    public UILabel totalTopupGoldAmount;
    public UILabel collectedItemCount;
    public UILabel remainedItemCount;
    public UIButton topupButton;
    public UIButton topupClaimButton;
    public UITexture freeRewardTexture;

    /// <summary>
    /// Holds the last CanReceivePropsNum read by UpdateUI and decides which button is shown.
    /// </summary>
    private long _remainedClaim = 0;
    private System.Action _freeClaimedHandler;

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        var parameter = orgParam as Parameter;
        if (parameter != null)
        {
            _freeClaimedHandler = parameter.freeClaimedHandler;
        }
        UpdateUI();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    public void OnTopupBtnPressed()
    {
        // The popup closes first; the main dialog opens only when it is not already open, so from
        // inside that dialog this button just closes the popup.
        OnCloseBtnPressed();

        if (!UIManager.inst.IsDlgExist("Anniversary/AnniversaryIapMainDlg"))
        {
            // The dialog opens only after fresh server data arrives, with its close button hidden;
            // nothing opens if the request fails.
            AnniversaryIapPayload.Instance.RequestServerData((ret, data) =>
            {
                if (ret)
                {
                    UIManager.inst.OpenDlg("Anniversary/AnniversaryIapMainDlg",
                        new AnniversaryIapMainDlg.Parameter
                        {
                            showCloseButton = false
                        }, true, true, true);
                }
            });
        }
    }

    public void OnTopupClaimBtnPressed()
    {
        CollectReward();
    }

    private void CollectReward()
    {
        // The count is captured before the claim because a successful response is decoded into new
        // data, and the effect should show the number that was claimed.
        long propsCount = AnniversaryIapPayload.Instance.AnnvIapData.CanReceivePropsNum;
        AnniversaryIapPayload.Instance.AnnvClaimProps((ret, data) =>
        {
            if (ret)
            {
                UpdateUI();
                DicePayload.Instance.ShowCollectEffect(AnniversaryIapPayload.Instance.NeedPropsId, (int)propsCount);
                if (_freeClaimedHandler != null)
                {
                    _freeClaimedHandler();
                }
            }
        });
    }

    private void UpdateUI()
    {
        Dictionary<string, string> para = new Dictionary<string, string>();
        // Both hint values come from config and show 0 when their keys are missing.
        int gold = AnniversaryIapPayload.Instance.TopupGoldNumber;
        int goldReturn = AnniversaryIapPayload.Instance.TopupGoldReturnNumber;
        para.Add("0", gold.ToString());
        para.Add("1", goldReturn.ToString());
        freeRewardHint.text = ScriptLocalization.GetWithPara("event_topup_gold_item_tip", para, true);
        para.Clear();
        para.Add("0", Utils.FormatThousands(AnniversaryIapPayload.Instance.AnnvIapData.PayGoldNum.ToString()));
        totalTopupGoldAmount.text = ScriptLocalization.GetWithPara("event_lucky_draw_gold_topup_num", para, true);
        para.Clear();
        para.Add("0", AnniversaryIapPayload.Instance.AnnvIapData.HaveReceivedPropsNum.ToString());
        collectedItemCount.text = ScriptLocalization.GetWithPara("event_lucky_draw_draws_taken", para, true);
        para.Clear();
        _remainedClaim = AnniversaryIapPayload.Instance.AnnvIapData.CanReceivePropsNum;
        // A negative count is shown as 0.
        para.Add("0", (_remainedClaim > 0 ? _remainedClaim : 0).ToString());
        remainedItemCount.text = ScriptLocalization.GetWithPara("event_lucky_draw_draws_remaining", para, true);

        // Exactly one button is active: claim while tokens are pending, top-up otherwise,
        // including for negative counts.
        if (_remainedClaim > 0)
        {
            NGUITools.SetActive(topupButton.gameObject, false);
            NGUITools.SetActive(topupClaimButton.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(topupButton.gameObject, true);
            NGUITools.SetActive(topupClaimButton.gameObject, false);
        }
        BuilderFactory.Instance.HandyBuild(freeRewardTexture, AnniversaryIapPayload.Instance.PropsImagePath, null, true, false, string.Empty);
    }
}
