/*
 * Shows whether the kingdom war is on and the time left, taken from the KingdomWarActivityData
 * passed in. On show the popup subscribes to the Oscillator's per-second event, and on hide it
 * unsubscribes, so UpdateUI rereads the data once a second. The countdown comes from the data's
 * RemainTime; the popup keeps no timer of its own.
 */
using UI;

/// <summary>
/// The kingdom war event's details: whether the war is on, and the time until it starts or ends.
/// </summary>
public class KingdomWarPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public KingdomWarActivityData data;
    }

    public UILabel m_State;
    public UILabel m_RemainTime;

    private KingdomWarActivityData m_Data;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter parameter = orgParam as Parameter;
        m_Data = parameter != null ? parameter.data : null;
        // Every show adds a handler and every hide removes one, so the two must stay paired.
        Oscillator.Instance.secondEvent += OnSecond;
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        // Unsubscribes only while the Oscillator still exists, so its Instance is not touched once
        // it is gone.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
        base.OnHide(orgParam);
    }

    private void OnSecond(int serverTime)
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        // With no data the labels keep their last text on every tick.
        if (m_Data == null)
        {
            return;
        }
        m_State.text = Utils.XLAT(m_Data.IsInWar ? "throne_challenge_status" : "throne_protected_status");
        m_RemainTime.text = Utils.FormatTime(m_Data.RemainTime);
    }

    public void OnCloseButtonClick()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
