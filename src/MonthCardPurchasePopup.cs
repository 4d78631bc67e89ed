/*
 * Purchase popup that initialises one offer item per IAP month card config entry and closes itself
 * when any offer reports a successful purchase.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;


public class MonthCardPurchasePopup : UI.Popup
{
    public List<MonthCardPurchaseItem> purchaseItems = new List<MonthCardPurchaseItem>(3);

	private void Init(){
		var item = ConfigManager.inst.DB_IAPMonthCard.GetAllIAPMonthCard();
		int i = 0;
		foreach(var o in item)
		{				
			purchaseItems[i].Init(o.Key);
            // Resetting to null before adding keeps a single close handler when the popup is shown
            // again.
            purchaseItems[i].onPurchaseSuccessed = null;
            purchaseItems[i].onPurchaseSuccessed += OnCloseBtnPressed;
			i++;
		}
	}

    public void OnCloseBtnPressed()
    {
        UIManager.inst.CloseTopPopup(null);
    }
	

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
		Init ();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }
}
