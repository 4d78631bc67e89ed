/*
 * Shows the rebate entry on the HUD while the event window is open, and refreshes it every second
 * from the IapRebatePayload singleton. Start hides the root and runs the first refresh. OnEnable
 * refreshes again only after Start has run, and removes its handler from the Oscillator tick
 * before adding it, so the handler is never added twice. The button fetches fresh data before it
 * opens the popup.
 */
using UnityEngine;
using UI;

public class IapRebateHUD : MonoBehaviour
{
    public GameObject rootNode;
    public GameObject tipInfoNode;
    public UILabel tipInfoCount;
    public UILabel timeText;
    private bool start;
    private bool requestDataFlag = false;

    private void Start()
    {
        start = true;
        rootNode.SetActive(false);
        UpdateUI();
    }

    void OnEnable()
    {
        if (start)
        {
            UpdateUI();
        }

        Oscillator.Instance.secondEvent -= OnSecondEvent;
        Oscillator.Instance.secondEvent += OnSecondEvent;
    }

    void OnDisable()
    {
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= OnSecondEvent;
    }


    private void OnSecondEvent(int time)
    {
        UpdateUI();
    }

    void UpdateUI()
    {
        if(IapRebatePayload.Instance.CanShowIapRebateHUD && Utils.IsIAPStoreEnabled)
        {
            NGUITools.SetActive(rootNode, true);
            requestDataFlag = false;
        }
        else
        {
            if (rootNode.activeInHierarchy)
            {
                NGUITools.SetActive(rootNode, false);
            }

            // Without this flag, every tick outside the window would send a new request. The flag
            // is cleared once the widget is shown, so a later closed window requests again.
            if (requestDataFlag == false)
            {
                IapRebatePayload.Instance.RequestServerData();
                requestDataFlag = true;
            }
        }

        if(IapRebatePayload.Instance.CanCollectTotalCount > 0)
        {
            NGUITools.SetActive(tipInfoNode, true);
            tipInfoCount.text = IapRebatePayload.Instance.CanCollectTotalCount.ToString();
        }
        else
        {
            NGUITools.SetActive(tipInfoNode, false);
            tipInfoCount.text = string.Empty;
        }

        // The remaining time is EndTime minus server time, for example 1000 − 400 = 600 seconds.
        // It goes negative once EndTime is reset to 0.
        timeText.text = Utils.FormatTime(IapRebatePayload.Instance.EndTime - NetServerTime.inst.ServerTimestamp, true, false);
    }

    public void OnIapRebateBtnPressed()
    {
        IapRebatePayload.Instance.RequestServerData((ret, data) =>
        {
            if (ret)
            {
                UIManager.inst.OpenPopup("IAP/LimitedTimeRebatePopup", null);
            }
        });
    }
}
