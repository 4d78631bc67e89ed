/*
 * Stores an amount and a total, and shows the amount as a short thousands-formatted label. Each
 * property setter stores its value and then re-runs SetAmounts with both fields, which refreshes
 * the label. The total is stored but not drawn by this code.
 */
using UnityEngine;
using UI;

public class ResourceHUD : MonoBehaviour
{
    public UISprite mMeter;	// Meter
    public UILabel mLabel;	// Meter's label
    
    private long _amount;
    private long _totalAmount;

    public void SetAmounts(long amount, long totalAmount)
    {
        _amount = amount;
        _totalAmount = totalAmount;
        mLabel.text = Utils.FormatShortThousandsLong(amount);
    }

    public long amount
    {
        get
        {
            return _amount;
        }
        set
        {
            _amount = value;
            SetAmounts(_amount, _totalAmount);
        }
    }

    public long totalAmount
    {
        get
        {
            return _totalAmount;
        }
        set
        {
            _totalAmount = value;
            SetAmounts(_amount, _totalAmount);
        }
    }
}
