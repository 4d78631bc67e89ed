using UnityEngine;

/// <summary>
/// The system blocker shown while requests are on the way. When a request has to be sent again
/// it shows the retry note until the blocker is shown anew.
/// </summary>
public class FullScreenWait : UI.SystemBlocker
{
    public GameObject retryTip;

    public override void OnShow(UI.UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
        NGUITools.SetActive(retryTip, false);
    }

    public void ShowRetry()
    {
        NGUITools.SetActive(retryTip, true);
    }
}
