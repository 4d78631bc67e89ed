/*
 * Asks the player to confirm spending gold, with an optional countdown that lowers the price each
 * second. OnShow copies the Parameter and colours the price red when the host player's Currency is
 * below it. For a positive lefttime it also subscribes Instance_secondEvent to Oscillator's
 * secondEvent. Each tick recomputes the price from the seconds remaining beyond freeTime, so
 * OnButtonClick compares Currency against the latest price. OnCloseButtonClick and OnHide both
 * unsubscribe when the lefttime given at show time was positive.
 */
using System;
using I2.Loc;
using UnityEngine;

public class GoldConsumePopup : UI.Popup
{
    /// <summary>
    /// Kept for the close paths, which test param.lefttime (the value at show time, not the ticking
    /// lefttime field) to decide whether to unsubscribe.
    /// </summary>
    private Parameter param;

    /// <summary>
    /// The current price as a float. Ticks overwrite it, and the label shows it truncated to int.
    /// </summary>
    float goldnum;
    int lefttime;
    int unitprice;
    int freeTime;

    private Action onConfirmButtonClick;
    private Action confirmButtonGoldNotEnoughClickEvent;

    private Action onCloseButtonClick;

    [SerializeField]
    private Panel panel;

    #region Open & Close

    public void OnCloseButtonClick()
    {
        if (onCloseButtonClick != null)
        {
            onCloseButtonClick();
        }

        if (param.lefttime > 0 && Oscillator.IsAvailable) {
            Oscillator.Instance.secondEvent -= Instance_secondEvent;
        }

        UI.UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// If Currency is short, the not-enough callback runs first. OnCloseButtonClick then runs the
    /// close callback, unsubscribes and closes, and the gold tip is shown last.
    /// </summary>
    public void OnButtonClick()
    {
        if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= goldnum)
        {
            if (onConfirmButtonClick != null)
            {
                onConfirmButtonClick();
            }
            UI.UIManager.inst.ClosePopup(ID);
        }
        else
        {
            if (confirmButtonGoldNotEnoughClickEvent != null) {
                confirmButtonGoldNotEnoughClickEvent();
            }
            OnCloseButtonClick();
            Utils.ShowNotEnoughGoldTip();
        }
    }

    /// <summary>
    /// The int argument is unused, and each event counts as one second. Example: with lefttime 10
    /// and freeTime 3, the tick leaves 9 and 6 charged seconds, priced by ItemBag.CalculateCost(6,
    /// unitprice). Once lefttime is 3 or less, the price is 0.
    /// </summary>
    void Instance_secondEvent(int obj)
    {
        lefttime--;

        int selled_number = lefttime - freeTime;
        if (selled_number > 0)
            goldnum = ItemBag.CalculateCost(selled_number, unitprice);
        else
            goldnum = 0;
        
        panel.LB_GOLDNUM.text = ((int)goldnum).ToString();
        if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= goldnum) {
            panel.LB_GOLDNUM.color = panel.normalColor;
        }
        else {
            panel.LB_GOLDNUM.color = Color.red;
        }

        // Once the price reaches zero the gold figure is swapped for the free label; the next
        // OnShow switches it back.
        if (goldnum <= 0) {
            ShowFree(true);
        }

        string formate_time = Utils.FormatTime(lefttime);
        // The formatted time is wrapped in an NGUI colour tag, which [-] closes.
        panel.LB_LEFTTIME.text = ScriptLocalization.Get("id_time_remaining") + "[F57F00FF]" + formate_time + "[-]";
    }

    #endregion

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        param = orgParam as Parameter;

        panel.LB_description.text = param.description;
        onConfirmButtonClick = param.confirmButtonClickEvent;
        confirmButtonGoldNotEnoughClickEvent = param.confirmButtonGoldNotEnoughClickEvent;
        goldnum = param.goldNum;
        panel.LB_GOLDNUM.text = param.goldNum.ToString();
        if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= goldnum) {
            panel.LB_GOLDNUM.color = panel.normalColor;
        }
        else {
            panel.LB_GOLDNUM.color = Color.red;
        }

        lefttime = param.lefttime;
        string formate_time = Utils.FormatTime(lefttime);
        panel.LB_LEFTTIME.text = ScriptLocalization.Get("id_time_remaining") + "[F57F00FF]" + formate_time + "[-]";
        onCloseButtonClick = param.closeButtonCallbackEvent;

        freeTime = param.freetime;
        unitprice = param.unitprice;
        // Set on every show, so a reused popup does not keep the free label from an earlier
        // showing. Only a positive time starts the countdown; with no time left, a zero price is
        // shown as free straight away.
        ShowFree(param.lefttime <= 0 && goldnum <= 0);
        // Each show with a positive time adds one subscription, which the close paths remove.
        // Removing a delegate that is not subscribed does nothing.
        if (param.lefttime > 0) {
            Oscillator.Instance.secondEvent += Instance_secondEvent;
            panel.LB_LEFTTIME.gameObject.SetActive(true);
        }
        else {
            panel.LB_LEFTTIME.gameObject.SetActive(false);
        }
    }

    /// <summary>Shows the free label in the gold figure's place, or the gold figure.</summary>
    void ShowFree(bool free)
    {
        panel.freeLabel.gameObject.SetActive(free);
        panel.goldIcon.gameObject.SetActive(!free);
        panel.LB_GOLDNUM.gameObject.SetActive(!free);
    }

    /// <summary>
    /// Also runs the close callback and unsubscribes under the same guard as OnCloseButtonClick.
    /// </summary>
    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        if (onCloseButtonClick != null) {
            onCloseButtonClick();
        }

        if (param.lefttime > 0 && Oscillator.IsAvailable) {
            Oscillator.Instance.secondEvent -= Instance_secondEvent;
        }
    }

    [Serializable]
    protected class Panel
    {
        public UILabel LB_description;
        public UILabel LB_GOLDNUM;
        public UILabel LB_LEFTTIME;
        public UILabel freeLabel;
        public UISprite goldIcon;
        public Color normalColor = Color.white;
    }

    public class Parameter : PopupParameter
    {
        public Action confirmButtonClickEvent;
        public Action confirmButtonGoldNotEnoughClickEvent;
        public string description;
        public int goldNum;
        public int lefttime;
        public int freetime;
        public int unitprice;
        public Action closeButtonCallbackEvent;
    }
}
