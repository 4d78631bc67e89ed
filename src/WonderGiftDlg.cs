/*
 * Lists every wonder package with how many more can be sent. OnShow requests the per-package sent
 * counts for the player's world, and the reply is stored in m_sendCounter. UpdateGiftItemList then
 * rebuilds one WonderGiftItem per configured package from the hidden template. The receiver id
 * from the Parameter, 0 when absent, passes through to each item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;

public class WonderGiftDlg : global::UI.Dialog
{
    [SerializeField]
    protected WonderGiftItem m_template;
    [SerializeField]
    protected UIGrid m_container;
    [SerializeField]
    protected UIScrollView m_scrollView;

    protected List<WonderGiftItem> m_allWonderGiftItem = new List<WonderGiftItem>();

    /// <summary>
    /// Server reply keyed by package internal id as a string, plus a "multiplier" entry. It is null
    /// until the reply arrives, or when the reply is not a Hashtable.
    /// </summary>
    protected Hashtable m_sendCounter;
    protected long m_receiverId;

    protected int getSendGiftCount(int giftInternalId)
    {
        if (m_sendCounter == null)
            return 0;
        // Starts at 0 and is passed by ref, so without a written counter the count is 0.
        int count = 0;
        DatabaseTools.UpdateData(m_sendCounter, giftInternalId.ToString(), ref count);
        return count;
    }

    protected int GetPackageMultiFactor()
    {
        if (m_sendCounter == null)
            return 1;
        // Defaults to 1, so limits stay unscaled when there is no counter or no "multiplier"
        // entry.
        int multiplier = 1;
        DatabaseTools.UpdateData(m_sendCounter, "multiplier", ref multiplier);
        return multiplier;
    }

    public override void OnShow(global::UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter p = orgParam as Parameter;
        m_receiverId = (p == null) ? 0 : p.receiverId;
        // The template stays inactive; copies are activated in AddGiftItem.
        m_template.gameObject.SetActive(false);

        Hashtable postData = new Hashtable();
        postData.Add("world_id", PlayerData.inst.userData.world_id);

        RequestManager.inst.SendRequest("wonder:getKingGiftSentAmount", postData, onRequestCallBack);
    }

    protected void onRequestCallBack(bool result, object data)
    {
        // The result flag is not checked. A reply that is not a Hashtable makes every count 0 and
        // the multiplier 1.
        m_sendCounter = data as Hashtable;
        UpdateUI();
    }

    public override void OnHide(global::UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    protected void UpdateUI()
    {
        UpdateGiftItemList();
    }

    protected void UpdateGiftItemList()
    {
        // Old items are destroyed, so each reply rebuilds the list from scratch.
        DestroyAllHistoryItem();

        List<WonderPackageInfo> packageList = ConfigManager.inst.DB_WonderPackage.GetAllWonderPackageInfo();
        foreach (var item in packageList)
        {
            var giftItem = AddGiftItem();
            giftItem.setData(item, getSendGiftCount(item.internalId), m_receiverId, GetPackageMultiFactor());
        }
        m_container.repositionNow = true;
        m_container.Reposition();
        // Movement is unrestricted only while the position is reset and momentum cleared, then set
        // back to horizontal.
        m_scrollView.movement = UIScrollView.Movement.Unrestricted;
        m_scrollView.ResetPosition();
        m_scrollView.currentMomentum = Vector3.zero;
        m_scrollView.movement = UIScrollView.Movement.Horizontal;
    }

    protected void DestroyAllHistoryItem()
    {
        foreach (var item in m_allWonderGiftItem)
        {
            if (item)
            {
                Destroy(item.gameObject);
            }
        }
        m_allWonderGiftItem.Clear();
    }

    protected WonderGiftItem AddGiftItem()
    {
        // Copies are parented under the grid with unit scale and tracked for later destruction.
        var go = Instantiate(m_template.gameObject) as GameObject;
        go.transform.SetParent(m_container.transform);
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
        var giftItem = go.GetComponent<WonderGiftItem>();
        m_allWonderGiftItem.Add(giftItem);
        return giftItem;
    }

    public void OnButtonGiftLogClicked()
    {
        global::UI.UIManager.inst.OpenPopup("Wonder/WonderGiftHistoryPopup", null);
    }

    public class Parameter : UI.Dialog.DialogParameter
    {
        public long receiverId;
    }

}
