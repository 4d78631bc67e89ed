/*
 * Shows a trading-hall mail report in a popup and fills one item row from one of two shapes of
 * mail data. OnShow calls Init, which reads param.mail.data. If there is no "attachment" table, it
 * looks up an exchange record from the "data" table and shows that item's name, enhancement and
 * count, with the collect button and time label hidden. If there is an attachment, it deserializes
 * a RewardData. For a gold-only reward it shows gold and starts a countdown on Oscillator's
 * secondEvent. UpdateReceiveTime sets the collect button and time label from the mail's attachment
 * status and remaining time, and OnHide removes the handler that Init added.
 */
using UnityEngine;
using UI;

public class TradingHallMailPopup : BaseReportPopup
{
    public RewardItemComponent ric;
    public ItemIconRenderer itemIconRender;
    public UIScrollView reportScrollView;
    public UILabel receiveTimeLabel;
    public UILabel receiveItemName;
    public UILabel receiveItemCount;

    /// <summary>
    /// Cached collect button under btnCollectionBase. UpdateReceiveTime looks it up again while it
    /// is null, and skips every update when none is found.
    /// </summary>
    private UIButton _btnCollect;
    
    private void Init()
    {
        BuilderFactory.Instance.HandyBuild(headerTexture, 
            "Texture/GUI_Textures/mail_report_winner", 
            null,
            true, 
            false);

        _btnCollect = btnCollectionBase.GetComponentInChildren<UIButton>();

        // The Hashtable indexer gives null for a missing key, and `as` gives null for a value of
        // another type. Either case selects the exchange-record branch below.
        var attachmentData = param.mail.data["attachment"] as System.Collections.Hashtable;
        if (attachmentData == null)
        {
            var dataData = param.mail.data["data"] as System.Collections.Hashtable;
            // Both keys must be present. Without them the reward component and item icon are
            // hidden and only the report text remains.
            if (dataData != null && dataData.ContainsKey("exchange_id") && dataData.ContainsKey("count"))
            {
                var exchangeId = 0;
                var itemCount = 0;
                // TryParse leaves 0 for a value it cannot parse. A bad id then finds no exchange
                // record and the row is left untouched, while a bad count shows "X0".
                int.TryParse(dataData["exchange_id"].ToString(), out exchangeId);
                int.TryParse(dataData["count"].ToString(), out itemCount);

                var exchangeInfo = ConfigManager.inst.DB_ExchangeHall.Get(exchangeId);
                if (exchangeInfo != null)
                {
                    var itemInfo = ConfigManager.inst.DB_Items.GetItem(exchangeInfo.itemId);
                    if (itemInfo != null)
                    {
                        receiveItemName.text = itemInfo.LocName;
                        if (exchangeInfo.Enhanced > 0)
                        {
                            // For example, Enhanced 3 turns a name "Sword" into "Sword+3".
                            receiveItemName.text += string.Format("+{0}", exchangeInfo.Enhanced);
                        }
                        receiveItemCount.text = "X" + itemCount;
                        EquipmentManager.Instance.ConfigQualityLabelWithColor(receiveItemName, itemInfo.Quality);
                    }
                    // The icon is set whenever the exchange record exists, even if the item lookup
                    // above failed. This branch hides the collect button and time label and never
                    // subscribes to the tick.
                    itemIconRender.SetData(exchangeInfo.itemId, string.Empty, false);
                    NGUITools.SetActive(btnCollectionBase, false);
                    NGUITools.SetActive(receiveTimeLabel.gameObject, false);
                }
            }
            else
            {
                NGUITools.SetActive(ric.gameObject, false);
                NGUITools.SetActive(itemIconRender.gameObject, false);
            }
        }
        else
        {
            var jsonString = Utils.Object2Json(attachmentData);
            var rewardData = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<RewardData>(jsonString);
           
            // Only an attachment with no item and positive gold is displayed. Any other attachment
            // leaves the row as authored and starts no countdown.
            if (rewardData.item == null && rewardData.gold > 0)
            {
                var itemInfo = ConfigManager.inst.DB_Items.GetItem("item_gold_1");
                if (itemInfo != null)
                {
                    itemIconRender.SetData(itemInfo.internalId, string.Empty, false);
                    receiveItemName.text = Utils.XLAT("id_gold");
                    receiveItemCount.text = rewardData.gold.ToString();
                    EquipmentManager.Instance.ConfigQualityLabelWithColor(receiveItemName, itemInfo.Quality);
                }

                // OnHide removes this subscription. The direct call fills the label now instead of
                // waiting for the first tick.
                Oscillator.Instance.secondEvent += OnSecondEvent;
                UpdateReceiveTime();
            }
        }

        // The labels above can change size, so the scroll view is reset and its bounds
        // recalculated to match the new content.
        reportScrollView.ResetPosition();
        reportScrollView.restrictWithinPanel = true;
        reportScrollView.InvalidateBounds();
    }

    private void UpdateReceiveTime()
    {
        if (_btnCollect == null)
            _btnCollect = btnCollectionBase.GetComponentInChildren<UIButton>();

        if (_btnCollect == null)
            return;

        // Status 2 shows the received text and disables collecting. Otherwise the remaining
        // expiration time decides between the countdown and the expired text.
        if (param.mail.attachment_status == 2)
        {
            receiveTimeLabel.text = Utils.XLAT("mail_notice_reward_received");
            _btnCollect.isEnabled = false;
            CancelInvoke();
        }
        else if (param.mail.AttachmentExpirationLeftTime > 0)
        {
            // The remaining seconds, formatted by ConvertSecsToString, are appended after the
            // localized prefix. The button stays enabled while time remains.
            receiveTimeLabel.text = Utils.XLAT("mail_notice_reward_time_remaining") +
                                    Utils.ConvertSecsToString(param.mail.AttachmentExpirationLeftTime);
            _btnCollect.isEnabled = true;
        }
        else
        {
            receiveTimeLabel.text = Utils.XLAT("mail_notice_reward_expired");
            _btnCollect.isEnabled = false;
            CancelInvoke();
        }
    }

    private void OnSecondEvent(int time)
    {
        UpdateReceiveTime();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        // The base call runs before Init, which reads param.mail.
        base.OnShow(orgParam);
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        Oscillator.Instance.secondEvent -= OnSecondEvent;
    }
}
