/*
 * Shows one anniversary purchase package in a popup: its name, gold amounts, bonus, a discounted
 * price next to the store price, and a grid of reward items sorted by item priority. OnShow takes
 * the AnniversaryIapMainInfo from the parameter and builds everything; OnHide destroys the reward
 * items. OnBuy wraps the store purchase with the caller's begin and end callbacks and closes the
 * popup without waiting for the purchase to finish.
 */
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class AnniversaryIapPopup : UI.Popup
{
    public class Parameter : UI.Popup.PopupParameter
    {
        public AnniversaryIapMainInfo annvIapMainInfo;
        /// <summary>
        /// OnPurchaseBegin runs before the purchase starts; OnPurchaseEnd receives the package
        /// internalId when the buy completion runs.
        /// </summary>
        public System.Action OnPurchaseBegin;
        public System.Action<int> OnPurchaseEnd;
    }

    //UI
    public UILabel m_PackageName;
    public UILabel m_GoldCount1;
    public UILabel m_GoldCount2;
    public UILabel m_GoldBonus;
    public UILabel m_Price1;
    public UILabel m_Price2;
    public GameObject m_ItemPrefab;
    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;

    private Parameter _parameter = null;
    private List<IAPStoreContentRenderer> _itemList = new List<IAPStoreContentRenderer>();

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        _parameter = orgParam as Parameter;
        UpdateUI();
    }

    public override void OnHide(UI.UIControler.UIParameter OrgParam)
    {
        base.OnHide(OrgParam);
        ClearData();
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    public void OnBuy()
    {
        if (_parameter.OnPurchaseBegin != null)
        {
            _parameter.OnPurchaseBegin();
        }
        // The completion lambda reads _parameter, which OnHide leaves in place, so it still works
        // after the popup has closed.
        IAPStorePackagePayload.Instance.BuySpecialProduct(_parameter.annvIapMainInfo.internalId, 
            _parameter.annvIapMainInfo.IapPackageInfo.productId, _parameter.annvIapMainInfo.name, 
            _parameter.annvIapMainInfo.IapGroupName, () => 
        {
            if (_parameter.OnPurchaseEnd != null)
            {
                _parameter.OnPurchaseEnd(_parameter.annvIapMainInfo.internalId);
            }
        });
        // The popup closes right after the purchase starts, so OnPurchaseEnd can fire after it is
        // hidden.
        OnClosePressed();
    }

    private void UpdateUI()
    {
        IAPPackageInfo packageInfo = _parameter.annvIapMainInfo.IapPackageInfo;
        // Without package info the labels keep their previous text, but the reward grid is still
        // cleared.
        if (packageInfo != null)
        {
            m_PackageName.text = _parameter.annvIapMainInfo.Name;
            m_GoldCount1.text = m_GoldCount2.text = ScriptLocalization.Get("id_gold", true) + " +" + Utils.FormatThousands(packageInfo.gold.ToString());
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("0", Utils.FormatThousands(packageInfo.bonus_gold.ToString()));
            m_GoldBonus.text = ScriptLocalization.GetWithPara("iap_gold_package_contents_value_description", para, true);
            double price = PaymentManager.Instance.GetRealPrice(packageInfo.productId, packageInfo.pay_id);
            // The discount is a percentage of the real price: a real price of 10 with discount 80
            // gives 8, shown as the currency code followed by "8.00".
            price = price * packageInfo.discount / 100d;
            string currencyCode = PaymentManager.Instance.GetCurrencyCode(packageInfo.productId, packageInfo.pay_id);
            m_Price1.text = currencyCode + Utils.FormatThousands(price.ToString("f2"));
            // The second label shows the store's formatted price, with no discount applied here.
            m_Price2.text = PaymentManager.Instance.GetFormattedPrice(packageInfo.productId, packageInfo.pay_id);
        }
        UpdateData();
    }

    private void ClearData()
    {
        foreach (var item in _itemList)
        {
            item.gameObject.SetActive(false);
            // Destroy takes effect at the end of the frame, so unparenting first keeps
            // m_Grid.Reposition from laying out items that are being removed.
            item.transform.parent = null;
            Destroy(item.gameObject);
        }
        _itemList.Clear();
    }

    private void UpdateData()
    {
        // Clearing first keeps a refresh from stacking a second set of rewards in the grid.
        ClearData();
        if (_parameter.annvIapMainInfo.IapPackageInfo != null)
        {
            var rewardInfo = ConfigManager.inst.DB_IAPRewards.Get(_parameter.annvIapMainInfo.IapPackageInfo.reward_group_id);
            UpdateData(rewardInfo);
        }
        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    private void UpdateData(IAPRewardInfo rewardInfo)
    {
        // With no reward group or no rewards the grid is left empty.
        if (rewardInfo == null || rewardInfo.Rewards == null)
            return;
        List<Reward.RewardsValuePair> rewardsList = rewardInfo.GetRewards();
        rewardsList.Sort(Compare);
        for (int i = 0; i < rewardsList.Count; i++)
        {
            Reward.RewardsValuePair pair = rewardsList[i];
            int internalID = pair.internalID;
            int value = pair.value;
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(internalID);
            GameObject go = GameObject.Instantiate(m_ItemPrefab) as GameObject;
            go.SetActive(true);
            go.transform.parent = m_Grid.transform;
            // Local scale is reset because reparenting keeps the world scale rather than the
            // prefab's scale.
            go.transform.localScale = Vector3.one;
            IAPStoreContentRenderer item = go.GetComponent<IAPStoreContentRenderer>();
            item.SetData(itemInfo, value);
            _itemList.Add(item);
        }
    }

    private static int Compare(Reward.RewardsValuePair x, Reward.RewardsValuePair y)
    {
        ItemStaticInfo x_info = ConfigManager.inst.DB_Items.GetItem(x.internalID);
        ItemStaticInfo y_info = ConfigManager.inst.DB_Items.GetItem(y.internalID);
        // Ascending by Priority: priorities 2 and 5 give -3, so the priority 2 item comes first.
        return x_info.Priority - y_info.Priority;
    }
}
