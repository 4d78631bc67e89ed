using System.Collections;
using UI;
using UnityEngine;

/// <summary>
/// The settings' gift exchange: the player types a gift code and redeems it; the server's answer
/// brings what the code gives, and the popup closes.
/// </summary>
public class GiftExchangePopup : Popup
{
    public UIInput codeInput;
    public UIButton exchangeBtn;

    public void OnExchangeBtnClick()
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("code", codeInput.value);
        MessageHub.inst.GetPortByAction(PortType.GIFT_PLAYER_EXCHANGE_CODE).SendRequest(postData, ExchangeCodeCallback, true);
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void ExchangeCodeCallback(bool ret, object data)
    {
        if (ret)
        {
            OnCloseBtnClick();
        }
    }
}
