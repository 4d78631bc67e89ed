/*
 * Shows a large timed chest reward with a live countdown and claims it from the server. OnShow
 * stores the item, count and end time, draws the item, and subscribes OnSeconde to the
 * once-a-second tick that OnHide removes. Each tick recomputes the time left from server time and
 * rewrites the description. OnButtonClick sends the claim and, only on success, plays the reward
 * animation and sound, closes the popup and raises onChestOpen.
 */
using System;
using I2.Loc;
using UI;
using UnityEngine;

public class BigTimerChestCollectPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public int itemId;
        public int itemCount;
        public int time;
        public int endTime;
    }

    public UITexture TT_Item;
    public UILabel LB_Count;
    public UILabel LB_Name;
    public UILabel LB_Discription;
    public Transform Border;
    public UITexture backgroud;

    private ItemStaticInfo itemInfo;
    private int itemCount;
    private int remainTime;
    private int endTime;

    /// <summary>
    /// Raised after a successful claim, once the close has been requested.
    /// </summary>
    public System.Action onChestOpen;
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Subscribed before the parameter check, so the tick runs even without a parameter;
        // OnHide's unsubscribe balances it.
        Oscillator.Instance.secondEvent += OnSeconde;
        Parameter param = orgParam as Parameter;
        if (param == null)
        {
            return;
        }

        this.itemInfo = ConfigManager.inst.DB_Items.GetItem(param.itemId);
        this.itemCount = param.itemCount;
        this.remainTime = param.time;
        this.endTime = param.endTime;
        if (itemInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(TT_Item, itemInfo.ImagePath, null);
            // Stays blank until the first tick writes the countdown.
            LB_Discription.text = string.Empty;

            Utils.SetItemBackground(backgroud, param.itemId);
            Utils.SetItemName(LB_Name, param.itemId);
        }

        LB_Count.text = string.Format("X {0}", itemCount);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        Oscillator.Instance.secondEvent -= OnSeconde;
    }
    public void OnItemClick()
    {
        Utils.ShowItemTip(itemInfo.internalId, Border);
    }
    public void OnItemPress()
    {
        Utils.DelayShowTip(itemInfo.internalId, Border);
    }
    public void OnItemRelease()
    {
        Utils.StopShowItemTip();
    }
    private void OnSeconde(int time)
    {
        // Replaces the stored param.time, so only endTime drives the display. Example: endTime
        // 5000 and server time 4700 give 300 seconds, under the 600-second threshold, so the label
        // turns red.
        remainTime = endTime - NetServerTime.inst.ServerTimestamp;
        if (remainTime < 10 * 60)
        {
            LB_Discription.color = Color.red;
        }
        LB_Discription.text = ScriptLocalization.Get("timed_gift_disappears_in", true) + Utils.FormatTime(remainTime);
    }
    public void OnButtonClick()
    {
        HubPort port = MessageHub.inst.GetPortByAction("gift:openBigTimerChest");

        // The request has no payload; the reward animated on success is the item and count stored
        // in OnShow.
        port.SendRequest(null, (success, obj) =>
         {
             if (success)
             {

                 ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemInfo.internalId);
                 ItemRewardInfo.Data tmp = new ItemRewardInfo.Data();
                 tmp.count = itemCount;
                 tmp.icon = info.ImagePath;
                 RewardsCollectionAnimator.Instance.Clear();
                 RewardsCollectionAnimator.Instance.items.Add(tmp);
                 RewardsCollectionAnimator.Instance.CollectItems(true);
                 AudioManager.Instance.PlaySound("sfx_harvest_timed_chest", false);
                 UIManager.inst.ClosePopup(ID);
                 if (onChestOpen != null)
                     onChestOpen();
             }
             return;
         }
         );
    }

    public void OnCloseButtonClick()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
