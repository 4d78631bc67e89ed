/*
 * Shows the full details of the selected package: name, poster and background, gold amount, bonus
 * gold, discount, prices, description, countdown and remaining-purchase note. SetData stores the
 * package and draws it. Update refreshes the countdown and remaining count every frame, and asks
 * the package payload to push a data change once the end time has passed. OnBuy buys directly, and
 * OnMore opens the detail popup with the same purchase callbacks, so both paths report the group's
 * internalId to the owner.
 */
using DB;
using System;
using System.Collections.Generic;
using UI;
using I2.Loc;

public class IAPStorePackagePanel : UnityEngine.MonoBehaviour
{
	
    public UILabel m_PackageName;
    public UITexture m_Post;
	public UITexture m_PostBG;

    public UILabel m_GoldCount1;
	public UILabel m_GoldCount2;

    public UILabel m_GoldBonus;
    public UILabel m_AskBuy;
    public UILabel m_Discount;
    public UILabel m_Duration;
	public UILabel m_Tip;
    public UILabel m_Price1;
    public UILabel m_Price2;
    
    /// <summary>
    /// Set by the owner and passed on unchanged to the detail popup in OnMore.
    /// </summary>
    public Action OnPurchaseBegin;
    public Action<int> OnPurchaseEnd;
    
    private IAPStorePackage m_StorePackage;

    public void SetData(IAPStorePackage package)
    {
        m_StorePackage = package;
        UpdateUI();
    }

    public void OnMore()
    {
        IAPStorePackageMorePopup.Parameter param = new IAPStorePackageMorePopup.Parameter();
        param.package = m_StorePackage;
        param.OnPurchaseBegin = OnPurchaseBegin;
        param.OnPurchaseEnd = OnPurchaseEnd;
		UIManager.inst.OpenPopup("IAP/IAPStoreMoreInfoPopup", param);
    }

    public void OnBuy()
    {
        if (OnPurchaseBegin != null)
        {
            OnPurchaseBegin.Invoke();
        }

		IAPStorePackagePayload.Instance.BuyProduct(m_StorePackage.package.productId, m_StorePackage.id, m_StorePackage.group_id, () =>
        {
            if (OnPurchaseEnd != null)
            {
                OnPurchaseEnd.Invoke(m_StorePackage.group.internalId);
            }
        });
    }

    private void UpdateUI()
    {
        IAPPackageInfo info = m_StorePackage.package;

        if(m_PackageName != null)
        {
            // The name label is optional and is filled only when one is assigned.
            m_PackageName.text = ScriptLocalization.Get(m_StorePackage.group.name);
        }

        BuilderFactory.Instance.HandyBuild(m_Post, m_StorePackage.group.GraphPath);
		BuilderFactory.Instance.HandyBuild(m_PostBG, m_StorePackage.group.GraphBackGroudPath, null, false, true);

        // Both gold labels get the same "gold +amount" text.
        UILabel label = m_GoldCount2;
        string textContent = ScriptLocalization.Get("id_gold") + " +" + Utils.FormatThousands(info.gold.ToString());
        m_GoldCount1.text = textContent;
		label.text = textContent;

        //原价
        double realPrice = PaymentManager.Instance.GetRealPrice (m_StorePackage.package.productId, m_StorePackage.package.pay_id) ;
        // Same price scaling as in the detail popup. For example, 4.99 with discount 200 gives
        // 9.98 in m_Price1, while m_Price2 shows the store's formatted price.
        double price2 = realPrice * info.discount / 100 ;
        //货币类型
        string currency = PaymentManager.Instance.GetCurrencyCode (m_StorePackage.package.productId, m_StorePackage.package.pay_id);
        Dictionary<string, string> bonusPara = new Dictionary<string, string>();
        // The bonus amount fills placeholder "0" of the localized description.
        bonusPara.Add("0", Utils.FormatThousands(info.bonus_gold.ToString()));
        m_GoldBonus.text = ScriptLocalization.GetWithPara("iap_gold_package_contents_value_description", bonusPara, true);
        m_Discount.text = info.discount.ToString() + "%";

		UpdateDuration();
		UpdateTimes();

		m_Price1.text = currency + Utils.FormatThousands( price2.ToString("f2") );
		m_Price2.text = PaymentManager.Instance.GetFormattedPrice( m_StorePackage.package.productId, m_StorePackage.package.pay_id );

        m_AskBuy.text = ScriptLocalization.Get(info.description);
    }

    private void UpdateDuration()
    {
        if (m_StorePackage == null)
            return;

        int duration = (int)m_StorePackage.endTime - NetServerTime.inst.ServerTimestamp;

        if (duration > 0)
        {
            m_Duration.text = Utils.FormatTime(duration);
        }
        else
        {
            m_Duration.text = Utils.FormatTime(0);
        }

        // Once the end time is more than one second in the past, the payload is asked to push a
        // package change. This repeats every frame until the package is replaced.
        if( duration < -1 )
        {
            IAPStorePackagePayload.Instance.PushPackageDataChanged();
        }
    }

	private void UpdateTimes()
	{
		if( m_StorePackage == null )
			return;

		// A package that allows one purchase and has never been bought shows the once-only note.
		// Otherwise the remaining count is shown, for example max 3 with 1 bought shows 2.
		if( m_StorePackage.PurchaseCount== 0 && m_StorePackage.package.times == 1 )
		{
			m_Tip.text = ScriptLocalization.Get ("iap_gold_once");
		}
		else
		{
			m_Tip.text = string.Format(ScriptLocalization.Get("iap_gold_num_remaining"), m_StorePackage.LeftPurchaseCount);
		}
	}

	/// <summary>
	/// Runs every frame, so the countdown and remaining count stay current without any event.
	/// </summary>
	void Update()
	{
		UpdateDuration();
		UpdateTimes();
	}
}
