using UnityEngine;
using I2.Loc;

public class WebviewBtnComponent : MonoBehaviour
{
    public string urlChinese = string.Empty;
    public string urlOther = string.Empty;

    public void OnClick()
    {
        // The IxnelixID is preferred, with AccountId as the fallback when it is empty.
        string accountIdStr = AccountManager.Instance.IxnelixID;
        if (string.IsNullOrEmpty(accountIdStr))
        {
            accountIdStr = AccountManager.Instance.AccountId;
        }

        if (LocalizationManager.CurrentLanguageCode == "zh-TW" || LocalizationManager.CurrentLanguageCode == "zh-CN")
        {
            // The format result is kept in a local, so the placeholder stays in the field and
            // later clicks format the URL again with the current account.
            string url = string.Format(urlChinese, accountIdStr);
            WebviewSystem.Instance.Start(url);
        }
        else {
            string url = string.Format(urlOther, accountIdStr);
            WebviewSystem.Instance.Start(url);
        }
    }
}
