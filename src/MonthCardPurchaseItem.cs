/*
 * One purchasable month card offer. Init stores the offer id and fills the icon with name,
 * description, prosperity and store price. It shows a bonus badge when the player's month card
 * value is 0. The buy button starts a blocking store purchase for that offer.
 */
using UnityEngine;
using System;
using DB;

public class MonthCardPurchaseItem : MonoBehaviour
{
    private const string iconpath = "Texture/ItemIcons/item_month_card_";
    public Icon purchaseItem;
    public GameObject bonus;
    long pid;
    public Action onPurchaseSuccessed;
    public void OnPurchaseButtonClicked()
    {
        
        IAPMonthCardInfo iapInfo = ConfigManager.inst.DB_IAPMonthCard.GetIAPMonthCardInfo(pid);
        // The success callback fires only when the purchase succeeds and a listener is set; the
        // account manager is then asked to show its bind prompt.
        PaymentManager.Instance.BlockBuyProduct(iapInfo.productId, string.Empty, string.Empty,
            (bRet) => 
            {
                if (onPurchaseSuccessed != null && bRet) 
                {
                    onPurchaseSuccessed();//close purchase popup
                    AccountManager.Instance.ShowBindPop();
                }
            }, null);
    }

    public void Init(long id)
    {
        pid = id;
        IAPMonthCardInfo iapInfo = ConfigManager.inst.DB_IAPMonthCard.GetIAPMonthCardInfo(pid);
        string price = PaymentManager.Instance.GetFormattedPrice(iapInfo.productId, iapInfo.id);
        purchaseItem.SetData(iconpath + iapInfo.days.ToString(), new string[] { Utils.XLAT(iapInfo.name), Utils.XLAT(iapInfo.description), iapInfo.prosperity.ToString(),price });

        //isShowBonus
        if ((int)PlayerData.inst.MonthCardValue == 0)
        {
            bonus.SetActive(true);
        }
        else
        {
            bonus.SetActive(false);
        }
    }
}
