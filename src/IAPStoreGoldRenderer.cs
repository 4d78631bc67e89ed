/*
 * Shows one gold offer row: its tag, icon, gold amount, any extra gold with its limit note, and a
 * price button. SetData stores the config entry and the dialog's purchase callbacks, then draws
 * the row. OnBuy tells the dialog a purchase has started, asks the payment manager to buy the
 * product, redraws the row on success, and reports the offer's internalId when the purchase flow
 * ends.
 */
using DB;
using System;
using UnityEngine;
using I2.Loc;

public class IAPStoreGoldRenderer : IAPStoreRenderer
{
    public GameObject m_TagRoot;
    public UILabel m_TagText;
    public UITexture m_Icon;
    public UILabel m_Quantity;
    public UILabel m_Addition;
    public UILabel m_Tip;
	public UIButton m_GoodButton;
	public UIButton m_NormalButton;
	public UILabel m_GoodPrice;
	public UILabel m_NormalPrice;

    /// <summary>
    /// Set by SetData; UpdateUI and OnBuy read it without a null check, so SetData must run first.
    /// </summary>
    private IAPGoldInfo m_GoldInfo;

    private Action OnPurchaseBegin;
    private Action<int> OnPurchaseEnd;
    
    public void SetData(IAPGoldInfo goldInfo, Action onPurchaseBegin, Action<int> onPurchaseEnd)
    {
        m_GoldInfo = goldInfo;
        OnPurchaseBegin = onPurchaseBegin;
        OnPurchaseEnd = onPurchaseEnd;
        UpdateUI();
    }

    public IAPGoldInfo GoldInfo
    {
        get
        {
            return m_GoldInfo;
        }
    }

	public void OnBuy()
    {
        if (OnPurchaseBegin != null)
        {
            OnPurchaseBegin.Invoke();
        }
        // The two empty strings are passed where the package purchases pass a package id and a
        // group id. The first callback redraws only when it gets true. The second callback reports
        // the internalId, which the dialog uses as the gold row to focus.
        PaymentManager.Instance.BlockBuyProduct(m_GoldInfo.productId, string.Empty, string.Empty, (o) =>
        {
            if(o)
            {
                UpdateUI();
            }
        }, () =>
        {
            if(OnPurchaseEnd != null)
            {
                OnPurchaseEnd.Invoke(m_GoldInfo.internalId);
            }
        });
    }

    //============================================
    // Implementation of IAPStoreRenderer
    //============================================
    public override void UpdateUI()
    {
        // The tag frame is shown only when the tag text is non-empty, and the text is shown in
        // upper case.
        if(!string.IsNullOrEmpty(m_GoldInfo.tag))
        {
            m_TagRoot.SetActive(true);
            m_TagText.text = m_GoldInfo.tag.ToUpper();
        }
        else
        {
            m_TagRoot.SetActive(false);
        }

        BuilderFactory.Instance.HandyBuild(m_Icon, m_GoldInfo.IconPath);

        m_Quantity.text = Utils.FormatThousands(m_GoldInfo.gold.ToString());
        
        bool isOverbalance = m_GoldInfo.IsOverbalance;
        // The extra amount and its limit note appear only for offers marked overbalance. Type 1
        // shows the once-only text, type 2 the daily-limit text and type 0 nothing. Any other type
        // leaves the previous tip text in place.
        if (isOverbalance)
        {
            m_Addition.text = "+" + Utils.FormatThousands(m_GoldInfo.ex_gold.ToString());

            switch (m_GoldInfo.type)
            {
                case 1:
                    m_Tip.text = ScriptLocalization.Get("iap_gold_once");
                    break;
                case 2:
                    m_Tip.text = ScriptLocalization.Get("iap_gold_daily_limit");
                    break;
                case 0:
                    m_Tip.text = string.Empty;
                    break;
            }
        }
        else
        {
            m_Addition.text = string.Empty;
            m_Tip.text = string.Empty;
        }

		// Exactly one of the two buttons is visible. Both price labels get the same text, so
		// either button shows the correct price.
		m_GoodButton.gameObject.SetActive(isOverbalance);
		m_NormalButton.gameObject.SetActive(!isOverbalance);

		m_GoodPrice.text = PaymentManager.Instance.GetFormattedPrice(m_GoldInfo.productId, m_GoldInfo.id);
		m_NormalPrice.text = PaymentManager.Instance.GetFormattedPrice(m_GoldInfo.productId, m_GoldInfo.id);
	}
}
