/*
 * Drives one package slot in the anniversary shop. It can be bought with event tokens or with
 * cash. SetData binds a config entry and subscribes to purchase-success and item-update events,
 * and ClearData unbinds both. Any purchase path ends in OnAnnvIapBuySuccess, either directly or
 * through RefreshUI after a server refresh. It hides the slot and repositions the parent UITable
 * once no packages remain; otherwise it calls UpdateUI to redraw the label, price and token-count
 * colour.
 */
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class AnniversaryIapSlot : MonoBehaviour
{
    [SerializeField] UILabel _labelBtnPropsCount;
    [SerializeField] UILabel _labelBtnCash;
    [SerializeField] UITexture _textureBtnProps;
    [SerializeField] UITexture _textureIapIcon;
    [SerializeField] UILabel _labelIapPackageName;
    [SerializeField] UILabel _labelIapPackageRemained;
    [SerializeField] UILabel _labelIapDiscount;

    AnniversaryIapMainInfo _iapMainInfo;
    Color _propsCountOriginColor;

    public int LeftCount
    {
        get
        {
            if (_iapMainInfo != null)
            {
                // Returns 0 when no package is bound. The remaining count is read live from
                // AnniversaryIapPayload each time.
                return AnniversaryIapPayload.Instance.GetIapPackageRemained(_iapMainInfo.internalId);
            }
            return 0;
        }
    }

    public void SetData(AnniversaryIapMainInfo iapMainInfo)
    {
        _iapMainInfo = iapMainInfo;
        // The label's current colour is saved so UpdateUI can restore it after showing red for too
        // few tokens.
        _propsCountOriginColor = _labelBtnPropsCount.color;
        // Unsubscribing before subscribing keeps a single handler on each event when SetData is
        // called again for the same slot.
        AnniversaryIapPayload.Instance.OnAnnvIapBuySuccess -= OnAnnvIapBuySuccess;
        AnniversaryIapPayload.Instance.OnAnnvIapBuySuccess += OnAnnvIapBuySuccess;
        DBManager.inst.DB_Item.onDataUpdated -= OnItemDataUpdated;
        DBManager.inst.DB_Item.onDataUpdated += OnItemDataUpdated;
        UpdateUI();
    }

    public void ClearData()
    {
        _iapMainInfo = null;
        AnniversaryIapPayload.Instance.OnAnnvIapBuySuccess -= OnAnnvIapBuySuccess;
        DBManager.inst.DB_Item.onDataUpdated -= OnItemDataUpdated;
    }

    public void OnPropsBuyClicked()
    {
        if (_iapMainInfo == null)
        {
            return;
        }
        var dict = new Dictionary<string, string>();
        // With too few tokens, the player is offered a cash purchase instead. If the package has
        // no IAP config entry, no popup opens.
        if (AnniversaryIapPayload.Instance.PropsAmount < _iapMainInfo.needPropsCount)
        {
            //道具不足
            var iapIentry = ConfigManager.inst.DB_IAPPackage.Get(_iapMainInfo.iapPackageId);
            if (iapIentry != null)
            {
                dict.Add("0", PaymentManager.Instance.GetFormattedPrice(iapIentry.productId, iapIentry.pay_id));
                UIManager.inst.OpenPopup("Marksman/CommonConfirmPopup", new CommonConfirmPopup.Parameter()
                {
                    title = Utils.XLAT("id_uppercase_insufficient_items"),
                    content = ScriptLocalization.GetWithPara("iap_package_1_year_celebration_not_enough_tokens_notice", dict, true),
                    confirmButtonText = Utils.XLAT("id_uppercase_okay"),
                    onOkayCallback = () =>
                    {
                        BuyIapByCash();
                    }
                });
            }
        }
        else
        {
            dict.Add("0", _iapMainInfo.needPropsCount.ToString());
            UIManager.inst.OpenPopup("Marksman/CommonConfirmPopup", new CommonConfirmPopup.Parameter()
            {
                title = Utils.XLAT("iap_anniversary_trade_in_button"),
                content = ScriptLocalization.GetWithPara("iap_package_1_year_celebration_spend_tokens_notice", dict, true),
                confirmButtonText = Utils.XLAT("id_uppercase_okay"),
                onOkayCallback = () =>
                {
                    // On a successful exchange, a toast is shown and the slot is refreshed
                    // directly, without asking the server for data again.
                    AnniversaryIapPayload.Instance.AnnvExchangePackage(_iapMainInfo.internalId, (ret, data) =>
                    {
                        if (ret)
                        {
                            UIManager.inst.toast.Show(Utils.XLAT("mail_title_anniversary_iap_exchange"), null, 4f, true);
                            OnAnnvIapBuySuccess(true);
                        }
                    });
                }
            });
        }
    }

    public void OnDetailCashBuyClicked()
    {
        // RefreshUI runs when the detail buy popup reports that a purchase ended.
        UIManager.inst.OpenPopup("Anniversary/AnniversaryIapBuyPopup", new AnniversaryIapPopup.Parameter() { annvIapMainInfo = _iapMainInfo, OnPurchaseEnd = (iapId) => { RefreshUI(); } });
    }

    public void OnCashBuyClicked()
    {
        BuyIapByCash();
    }

    void BuyIapByCash()
    {
        if (_iapMainInfo == null)
        {
            return;
        }
        // After the store purchase completes, RefreshUI reloads the server data before the slot
        // redraws.
        IAPStorePackagePayload.Instance.BuySpecialProduct(_iapMainInfo.internalId,
            _iapMainInfo.IapPackageInfo.productId,
            _iapMainInfo.name,
            _iapMainInfo.IapGroupName,
            () => { RefreshUI(); });
    }

    void RefreshUI()
    {
        // OnAnnvIapBuySuccess is called only when the server request succeeds. On failure, the
        // slot keeps its old state.
        AnniversaryIapPayload.Instance.RequestServerData((ret, data) =>
        {
            if (ret)
            {
                OnAnnvIapBuySuccess(true);
            }
        });
    }

    void OnAnnvIapBuySuccess(bool success)
    {
        if (_iapMainInfo == null)
        {
            return;
        }
        // A remaining count of exactly 0 hides the slot. The parent table is then repositioned so
        // the remaining slots close the gap.
        if (AnniversaryIapPayload.Instance.GetIapPackageRemained(_iapMainInfo.internalId) == 0)
        {
            NGUITools.SetActive(gameObject, false);
            var table = transform.GetComponentInParent<UITable>();
            if (table)
            {
                table.repositionNow = true;
                table.Reposition();
            }
        }
        else
        {
            UpdateUI();
        }
    }

    /// <summary>
    /// Only changes to the token item id trigger a redraw, because that is the only item this slot
    /// displays.
    /// </summary>
    void OnItemDataUpdated(int itemId)
    {
        if (itemId == AnniversaryIapPayload.Instance.NeedPropsId)
        {
            UpdateUI();
        }
    }

    void UpdateUI()
    {
        if (_iapMainInfo == null)
        {
            return;
        }

        BuilderFactory.Instance.HandyBuild(_textureBtnProps, AnniversaryIapPayload.Instance.PropsImagePath, null, true, true, string.Empty);
        BuilderFactory.Instance.HandyBuild(_textureIapIcon, _iapMainInfo.IconPath, null, true, true, string.Empty);

        // The required token count turns red when the player holds fewer tokens than it. Otherwise
        // it goes back to its saved colour.
        _labelBtnPropsCount.color = AnniversaryIapPayload.Instance.PropsAmount < _iapMainInfo.needPropsCount ? Color.red : _propsCountOriginColor;
        _labelBtnPropsCount.text = _iapMainInfo.needPropsCount.ToString();
        _labelIapPackageName.text = _iapMainInfo.Name;
        int leftRemained = AnniversaryIapPayload.Instance.GetIapPackageRemained(_iapMainInfo.internalId);
        // A positive count is shown as a number, and -1 is shown as the infinity symbol. For any
        // other value, the label keeps its previous text.
        if (leftRemained > 0)
        {
            _labelIapPackageRemained.text = Utils.XLAT("iap_package_1_year_celebration_packages_left_name") + leftRemained.ToString(); ;
        }
        else if (leftRemained == -1)
        {
            _labelIapPackageRemained.text = Utils.XLAT("iap_package_1_year_celebration_packages_left_name") + Utils.XLAT("id_infinity_symbol");
        }

        var iapIentry = ConfigManager.inst.DB_IAPPackage.Get(_iapMainInfo.iapPackageId);
        if (iapIentry != null)
        {
            _labelBtnCash.text = PaymentManager.Instance.GetFormattedPrice(iapIentry.productId, iapIentry.pay_id);
        }

        _labelIapDiscount.text = Utils.XLAT("id_uppercase_hot");
        // The parent of the discount label is shown only for packages flagged IsHot.
        NGUITools.SetActive(_labelIapDiscount.transform.parent.gameObject, _iapMainInfo.IsHot);
    }
}
