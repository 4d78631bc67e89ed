/*
 * Dialog that presents one recommended IAP package. It fills the package panel, rebuilds reward
 * tiles from the package's own and alliance reward groups, sets the title from the group name, and
 * shows the "more" button only when the payload state is "1". UpdateUI runs on both open and show
 * and clears old tiles first, so repeated refreshes do not stack tiles. Buying closes the dialog
 * before starting the purchase; the completion callback shows the next recommended package popup
 * by policy.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class IAPRecommendedPackageDialog : Dialog
{
    public class Parameter : DialogParameter
    {
        public IAPStorePackage package;
    }

    public GameObject m_ItemPrefab;
    public IAPStorePackagePanel m_Panel;

    public UIGrid m_Grid;
    public UIScrollView m_ScrollView;
    public UILabel title;
    public GameObject m_morebtn;

    //相关数据
    IAPStorePackage m_StorePackage;
    static Action s_BuyCallback;

    private List<IAPStoreContentRenderer> m_ItemList = new List<IAPStoreContentRenderer>();

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter param = orgParam as Parameter;
        // The parameter must be a Parameter; a failed cast leaves param null and this line throws.
        m_StorePackage = param.package;
        UpdateUI();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // OnShow reads the parameter only when no package was stored in OnOpen; otherwise it keeps
        // the existing one and refreshes.
        if (m_StorePackage == null)
        {
            Parameter param = orgParam as Parameter;
            m_StorePackage = param.package;

        }
        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        ClearData();
    }

    public void OnCheckOtherPackage()
    {
        UIManager.inst.OpenDlg(UIManager.DialogType.IAPStoreDialog);
    }

    public void OnBuy()
    {
        // The dialog closes before BuyProduct is called; the lambda passed to BuyProduct opens the
        // next recommended package popup.
        UIManager.inst.CloseDlg();
        IAPStorePackagePayload.Instance.BuyProduct(m_StorePackage.package.productId, m_StorePackage.id,m_StorePackage.group_id ,()=> {
            Utils.ShowRecommendIAPPackagePopupByPolicy();
        });
    }



    private void UpdateUI()
    {
        m_Panel.SetData(m_StorePackage);

        var package = m_StorePackage.package;
        var rewardInfo = ConfigManager.inst.DB_IAPRewards.Get(package.reward_group_id);
        var allianceRewardInfo = ConfigManager.inst.DB_IAPRewards.Get(package.alliance_reward_group);
        // Old tiles are cleared just before the new ones are created, after the reward lookups.
        ClearData();
        UpdateData(rewardInfo);
        UpdateData(allianceRewardInfo);
        m_Grid.Reposition();
        m_ScrollView.ResetPosition();

        title.text = ScriptLocalization.Get(m_StorePackage.group.name, true);

        // Only the exact string "1" shows the button; any other value, including null, hides it.
        string state =  IAPStorePackagePayload.Instance.GetShowBtnState();
        //先判断礼包信息是否可购买，再判断是否显示查看更多按钮
        if ("1" == state)
        {
            m_morebtn.SetActive(true);
        }
        else
        {
            m_morebtn.SetActive(false);
        }
    }

    private void UpdateData(IAPRewardInfo rewardInfo)
    {
        // Groups that are missing or have no Rewards add no tiles.
        if (rewardInfo == null || rewardInfo.Rewards == null) return;

        var rewardValuePairs = rewardInfo.GetRewards();
        // Tiles are ordered by item Priority within each group, and alliance rewards follow the
        // player's own rewards.
        rewardValuePairs.Sort(Compare);

        for (var i = 0; i < rewardValuePairs.Count; ++i)
        {
            var pair = rewardValuePairs[i];
            var itemId = pair.internalID;
            var itemCount = pair.value;
            var itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
            var item = UnityEngine.Object.Instantiate(m_ItemPrefab) as GameObject;
            item.SetActive(true);
            item.transform.parent = m_Grid.transform;
            item.transform.localScale = Vector3.one;
            var content = item.GetComponent<IAPStoreContentRenderer>();
            content.SetData(itemInfo, itemCount);
            m_ItemList.Add(content);
        }
    }

    private void ClearData()
    {
        foreach (var item in m_ItemList)
        {
            // Hidden and detached first because Destroy is deferred to the end of the frame and
            // the grid is repositioned right after.
            item.gameObject.SetActive(false);
            item.transform.parent = null;
            UnityEngine.Object.Destroy(item.gameObject);
        }
        m_ItemList.Clear();
    }

    private static int Compare(Reward.RewardsValuePair x, Reward.RewardsValuePair y)
    {
        var xItem = ConfigManager.inst.DB_Items.GetItem(x.internalID);
        var yItem = ConfigManager.inst.DB_Items.GetItem(y.internalID);
        // Ascending Priority comparator.
        return xItem.Priority - yItem.Priority; 
    }
}
