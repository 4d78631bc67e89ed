/*
 * Lets the player pick a payment mode and reports it through the callback in the opening
 * Parameter. The popup closes itself after any button. The Alipay row is shown only while
 * AlipayEnabled is true, and the table is laid out again after that toggle.
 */
using System;
using UI;
using UnityEngine;

/// <summary>
/// Select Payment Mode Panel
/// </summary>
public class IapPaymentModePopup : Popup
{
    /// <summary>
    /// Null when the popup was opened with a parameter of another type; the buttons then just
    /// close.
    /// </summary>
    private Parameter _parameter;

	/// <summary>
	/// Static, so it applies to every opening of the popup and is read each time UpdateUI runs.
	/// </summary>
	public static bool AlipayEnabled = false;
    [SerializeField]
    private UITable _tableContainer;

    [SerializeField]
    private GameObject _rootAlipay;

    /// <summary>
    /// Popup Parameter
    /// </summary>
    public class Parameter : PopupParameter
    {
        public Action<PaymentMode> Callback;
    }

    /// <summary>
    /// Payment Mode
    /// </summary>
    public enum PaymentMode
    {
        None,
        Alipay,
        Wechat,
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        _parameter = orgParam as Parameter;
        UpdateUI();
    }

    protected void UpdateUI()
    {
		_rootAlipay.SetActive(AlipayEnabled);
        _tableContainer.Reposition();
    }



    public void OnButtonAlipayClicked()
    {
        if (_parameter != null && _parameter.Callback != null)
        {
            _parameter.Callback.Invoke(PaymentMode.Alipay);
        }
        
        UIManager.inst.ClosePopup(ID, null);
    }

    public void OnButtonWechatClicked()
    {
        if (_parameter != null && _parameter.Callback != null)
        {
            _parameter.Callback.Invoke(PaymentMode.Wechat);
        }

        UIManager.inst.ClosePopup(ID, null);
    }

    /// <summary>
    /// Closing reports None, so a caller that passed a callback always gets an answer.
    /// </summary>
    public void OnButtonCloseClicked()
    {
        if (_parameter != null && _parameter.Callback != null)
        {
            _parameter.Callback.Invoke(PaymentMode.None);
        }

        UI.UIManager.inst.ClosePopup(ID, null);
    }
}
