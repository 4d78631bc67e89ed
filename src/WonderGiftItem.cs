/*
 * Shows one wonder package with its reward icons, remaining count and a send button. setData
 * stores the package, sent count, receiver and multiplier, and UpdateUI derives the rest from
 * them. Sending posts the receiver and package id to the server. On success it counts the send
 * locally and redraws, without fetching again.
 */
using UnityEngine;
using System.Collections;
using UI;
using I2.Loc;

public class WonderGiftItem : MonoBehaviour
{
    [SerializeField]
    protected Icon[] m_allItemIcons;
    [SerializeField]
    protected UILabel m_labelGiftName;
    [SerializeField]
    protected UILabel m_labelGiftCount;
    [SerializeField]
    protected UIButton m_buttonSend;

    protected WonderPackageInfo m_wonderPackageInfo;
    protected int m_sendCount;
    protected long m_receiverId;
    protected int m_packageMultiFactor;

    public void setData(WonderPackageInfo packageInfo, int sendCount, long recieverId = 0, int packageMultiFactor = 1)
    {
        m_wonderPackageInfo = packageInfo;
        m_sendCount = sendCount;
        m_receiverId = recieverId;
        m_packageMultiFactor = packageMultiFactor;
        UpdateUI();
    }

    protected void UpdateUI()
    {
        // The limit is maxNumber times the multiplier, and the remaining count is floored at 0.
        // For example, maxNumber 3, multiplier 2 and 5 sent give 1 remaining and the label "1/6";
        // 7 sent give "0/6".
        int remainCount = Mathf.Max(0, m_wonderPackageInfo.maxNumber * m_packageMultiFactor - m_sendCount);
        m_labelGiftName.text = ScriptLocalization.Get(m_wonderPackageInfo.name, true);
        m_labelGiftCount.text = ScriptLocalization.Get("throne_royal_package_number", true) + string.Format("{0}/{1}", remainCount, m_wonderPackageInfo.maxNumber * m_packageMultiFactor);

        int itemIndex = 0;
        // A package without rewards logs an error and returns early, leaving the icons and the
        // send button as they were.
        if (m_wonderPackageInfo.reward == null || m_wonderPackageInfo.reward.rewards == null)
        {
            D.error("wonder package reward is null");
            return;
        }

        foreach (var item in m_wonderPackageInfo.reward.rewards)
        {
            // Rewards beyond the available icon slots are logged and skipped.
            if (itemIndex >= m_allItemIcons.Length)
            {
                D.error("reward count greater than design count of ui");
                break;
            }

            m_allItemIcons[itemIndex].gameObject.SetActive(true);
            int itemId = 0;
            // Reward keys are item ids as strings, and a key that does not parse looks up id 0. An
            // unknown item leaves its slot active, showing whatever it showed before.
            int.TryParse(item.Key, out itemId);
            var itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
            if (itemInfo != null)
            {
                IconData iconData = new IconData();
                // The item's internal id is stored in Data and cast back to int by the click and
                // press handlers.
                iconData.Data = itemInfo.internalId;
                
                iconData.image = itemInfo.ImagePath;
                iconData.contents = new[] { item.Value.ToString() };
                m_allItemIcons[itemIndex].StopAutoFillName();
                m_allItemIcons[itemIndex].FeedData(iconData);
                m_allItemIcons[itemIndex].OnIconClickDelegate = OnIconClick;
                m_allItemIcons[itemIndex].OnIconPressDelegate = OnIconPress;
                m_allItemIcons[itemIndex].OnIconRelaseDelegate = OnIconRelease;
            }
            itemIndex++;
        }

        // Slots past the last reward are hidden.
        for (; itemIndex < m_allItemIcons.Length; itemIndex++)
        {
            m_allItemIcons[itemIndex].gameObject.SetActive(false);
        }

        bool isKing = PlayerData.inst.userData.IsKing;
        // Sending needs a receiver (0 means none) who is not the current player, a remaining count
        // above 0, and a king as sender.
        bool needSend = m_receiverId != 0 && m_receiverId != PlayerData.inst.uid;
        m_buttonSend.gameObject.SetActive(remainCount > 0 && isKing && needSend);
    }
    #region ITEM_CLICK
    void OnIconClick(Icon icon)
    {
        IconData data = icon.data as IconData;
        // Icons whose data is not IconData do nothing on click.
        if (data != null)
        {
            int itemId = (int)data.Data;
            Utils.ShowItemTip(itemId, icon.mBorder);
        }
    }
    void OnIconPress(Icon icon)
    {
        IconData data = icon.data as IconData;
        if (data != null)
        {
            int itemId = (int)data.Data;
            Utils.DelayShowTip(itemId, icon.mBorder);
        }
    }

    void OnIconRelease(Icon icon)
    {
        Utils.StopShowItemTip();
    }
    #endregion
    public void onButtonSendClicked()
    {
        onSendConfirmed();
    }
    protected void onSendConfirmed()
    {
        Hashtable postData = new Hashtable();
        postData.Add("target_uid", m_receiverId);
        postData.Add("package_id", m_wonderPackageInfo.internalId);
        RequestManager.inst.SendRequest("wonder:sendKingGiftPackage", postData, onSendRequestCallback);
    }

    protected void onSendRequestCallback(bool result, object data)
    {
        if (result)
        {
            // Counting locally keeps the remaining label and the send button in step with the send
            // just made.
            m_sendCount++;
            UpdateUI();
        }
    }
}
