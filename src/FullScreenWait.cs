using UnityEngine;

/// <summary>
/// The blocker shown while requests are on their way: it takes the touches and shows a spinner,
/// and once a request is being sent again, the retry hint too.
/// </summary>
public class FullScreenWait : UI.SystemBlocker
{
    public GameObject waitIcon;
    public GameObject retryTip;

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        NGUITools.SetActive(waitIcon, true);
        NGUITools.SetActive(retryTip, false);
    }

    public void ShowRetry()
    {
        NGUITools.SetActive(retryTip, true);
    }
}
