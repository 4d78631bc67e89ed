/*
 * Shows a selectable thumbnail for one package, with its poster, tinted background, discount,
 * price and name. Selection goes through a toggle. When the toggle turns on, a pulsing highlight
 * starts and the owner's callback gets the package. When it turns off, the highlight stops. Select
 * lets the owner switch it on from code.
 */
using UnityEngine;
using System;
using I2.Loc;

public class IAPStorePackageBanner : MonoBehaviour
{
    public UITexture m_Post;
	public UISprite m_PostBG;
    public UILabel m_Discount;
    public UILabel m_Price;
    public UILabel m_ItemName;
	public UIToggle m_Toggle;
	public UISprite m_Highlight;
	
	private IAPStorePackage m_StorePackage;
    private Action<IAPStorePackage> m_Callback;
    /// <summary>
    /// The running highlight tween, or null when no pulse is active.
    /// </summary>
    private TweenAlpha m_Tween;
    
    public void SetData(IAPStorePackage package, Action<IAPStorePackage> callback)
    {
        m_StorePackage = package;
        m_Callback = callback;
        UpdateUI();
    }
    
    /// <summary>
    /// The callback fires only when the toggle turns on, never when it turns off.
    /// </summary>
    public void OnToggleChanged()
    {
        if (m_Toggle.value)
        {
            StartHighlight();
            if (m_Callback != null)
            {
                m_Callback.Invoke(m_StorePackage);
            }
        }
        else
        {
            StopHighlight();
        }
    }

    private void StartHighlight()
    {
        // Any earlier tween is removed first, so at most one pulse runs at a time.
        StopHighlight();

        // Pulses the highlight alpha between 0.01 and 1 every half second, back and forth.
        m_Tween = UITweener.Begin<TweenAlpha>(m_Highlight.gameObject, 0.5f);
        m_Tween.style = UITweener.Style.PingPong;
        m_Tween.from = 0.01f;
        m_Tween.to = 1f;
    }

    private void StopHighlight()
    {
        if (m_Tween)
        {
            m_Tween.enabled = false;
            Destroy(m_Tween);
            m_Tween = null;
        }
        // The alpha is reset even when no tween existed, so the highlight is always hidden after a
        // stop.
        m_Highlight.alpha = 0;
    }

    public void Select()
    {
        m_Toggle.Set(true);
    }

    public IAPStorePackage Package
    {
        get
        {
            return m_StorePackage;
        }
    }

    private void UpdateUI()
    {
        IAPPackageInfo info = m_StorePackage.package;        

        BuilderFactory.Instance.HandyBuild(m_Post, m_StorePackage.group.GraphPath);

        Color color = Color.white;
        // The group's thumbnail colour string is parsed as an HTML colour, and the result tints
        // the background.
        ColorUtility.TryParseHtmlString(m_StorePackage.group.thumbnailBGColor, out color);
        m_PostBG.color = color; 
        // The discount value is shown as a percentage, for example 30 becomes "30%".
        m_Discount.text = info.discount.ToString() + "%";
        
        m_Price.text = PaymentManager.Instance.GetFormattedPrice(m_StorePackage.package.productId, m_StorePackage.package.pay_id);
        m_ItemName.text = ScriptLocalization.Get(m_StorePackage.group.name);
    }
}
