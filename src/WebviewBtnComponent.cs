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
            // The format result is written back into the field, so the placeholder is gone after
            // the first click and later clicks reuse the already-filled URL.
            urlChinese = string.Format(urlChinese, accountIdStr);
            WebviewSystem.Instance.Start(urlChinese);
        }
        else {
            urlOther = string.Format(urlOther, accountIdStr);
            WebviewSystem.Instance.Start(urlOther);
        }
    }
}
