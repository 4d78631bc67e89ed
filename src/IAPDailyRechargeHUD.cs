/*
 * Shows a daily recharge entry with a countdown to the end of the UTC day, or hides it once the
 * offer is switched off or every package is bought. Start draws the first state, and while enabled
 * the handler redraws on each Oscillator second tick. On the tick where the time left in the day
 * equals a full day, the purchase state in IAPDailyRechargePackagePayload is reset locally before
 * the redraw.
 */
using UnityEngine;
using UI;

public class IAPDailyRechargeHUD : MonoBehaviour
{
    public GameObject m_RootNode;
    public UILabel m_Timer;

    private void Start()
    {
        UpdateUI();
    }

    private void OnEnable()
    {
        Oscillator.Instance.secondEvent += OnSecondEvent;
    }

    private void OnDisable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondEvent;
        }
    }

    private void OnSecondEvent(int serverTimestamp)
    {
        // 24 * 3600 = 86400 seconds left means a new UTC day has just begun. The equality only
        // matches on the one tick landing exactly on that value, and only when purchase state
        // exists.
        if (NetServerTime.inst.TodayLeftTimeUTC() == 24 * 3600 && (IAPDailyRechargePackagePayload.Instance.PurchasedPackageState != null))
        {
            IAPDailyRechargePackagePayload.Instance.PurchasedPackageState.all = false;
            IAPDailyRechargePackagePayload.Instance.PurchasedPackageState.bought.Clear();
        }
        UpdateUI();
    }

    private void UpdateUI()
    {
        if(IsDailyPackageAvailable())
        {
            m_RootNode.SetActive(true);
            m_Timer.text = Utils.FormatTime(NetServerTime.inst.TodayLeftTimeUTC(), true, false);
        }
        else
        {
            m_RootNode.SetActive(false);
        }
    }

    private bool IsDailyPackageAvailable()
    {
        if (IAPDailyRechargePackagePayload.Instance.IsSwitchOff || IAPDailyRechargePackagePayload.Instance.AreAllPackagesPurchased())
        {
            return false;
        }
        return true;
    }

    public void OnIAPDailyRechargeBtnPressed()
    {
        UIManager.inst.OpenPopup("IAP/IAPDailyRechargePopup", null);
    }

}
