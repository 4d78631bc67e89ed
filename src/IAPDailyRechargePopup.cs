/*
 * Shows the daily recharge packages, lets the player buy one, and plays the reward animation once
 * the payload confirms the purchase. While enabled, it listens to the payload's data-ready and
 * purchased events, to subscription success and to a per-second tick. OnShow and every data-ready
 * event rebuild the whole view: spawned rows are destroyed and recreated from the payload's
 * type-sorted package list. Tables, scroll views, discount labels and price pairs are indexed by
 * list position, and buy buttons by type minus one. A purchase click stores the package in
 * cachedBoughtPackage, which CollectRewards later reads and ClearData resets.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class IAPDailyRechargePopup : Popup {

    private const string PackageGroupName = "daily_package";
    private const int PackageRefreshDelay = 2;
    private const string GOOGLE_CHANEL = "google";
    public GameObject itemGroupPrefab;
    public GameObject extralRewardsPrefab;
    public UIScrollView[] scrollViewArray;
    public UITable[] tableArray;
    public UILabel[] discountArrary;
    public UILabel[] prices;
    public UIButton[] buyButtons;
    public UILabel title;
    public UILabel megaLabel;
    public UILabel superLabel;
    public UILabel royalLabel;
    public UILabel subscribeLabel;
    public UIButton subscribeButton;
    public UILabel subscribeDescription;
    public GameObject subsribePanel;
	/// <summary>
	/// Package whose purchase this popup started. CollectRewards reads it and ClearData resets it,
	/// so closing before confirmation suppresses the reward animation.
	/// </summary>
	private IAPDailyRechargePackage cachedBoughtPackage;
	/// <summary>
	/// Spawned reward group rows, destroyed by ClearData.
	/// </summary>
	private List<IAPDailyRewardItemGroupRender> m_ItemList = new List<IAPDailyRewardItemGroupRender>();
    /// <summary>
    /// Labels of spawned extra-rewards header rows; ClearData destroys each label's parent object.
    /// </summary>
    private List<UILabel> m_LableList = new List<UILabel>();

    private void OnEnable()
    {
        SubscriptionSystem.Instance.subscriptionSuccessEvent += OnSubscriptionSuccess;
        IAPDailyRechargePackagePayload.Instance.onPackageDataReady += OnPackageDataReady;
        IAPDailyRechargePackagePayload.Instance.onPackagePurchased += CollectRewards;
        Oscillator.Instance.secondEvent += OnSecondEvent;
    }

    private void OnDisable()
    {
        SubscriptionSystem.Instance.subscriptionSuccessEvent -= OnSubscriptionSuccess;
        IAPDailyRechargePackagePayload.Instance.onPackageDataReady -= OnPackageDataReady;
        IAPDailyRechargePackagePayload.Instance.onPackagePurchased -= CollectRewards;
        Oscillator.Instance.secondEvent -= OnSecondEvent;
    }

    /// <summary>
    /// On the tick where TodayLeftTimeUTC returns 86398, the local bought list is emptied and the
    /// packages are refetched. Their Decode then raises onPackageDataReady, which rebuilds the UI.
    /// The purchase status itself is not refetched here.
    /// </summary>
    private void OnSecondEvent(int serverTimestamp)
    {
        if (NetServerTime.inst.TodayLeftTimeUTC() == 86398)
        {
            IAPDialyRechargePackageState state = IAPDailyRechargePackagePayload.Instance.PurchasedPackageState;
            if (state != null && state.bought != null)
            {
                state.bought.Clear();
            }
            IAPDailyRechargePackagePayload.Instance.RequestServerData(null, false);
        }
    }

    /// <summary>
    /// Labels and rows are built before the tables and scroll views are laid out. The buttons and
    /// the subscription panel are set last, from the payload's current state.
    /// </summary>
    private void UpdateUI()
    {
        UpdatePanelLabels();
        UpdateData();
        RepositionContainers(tableArray);
        RepositionContainers(scrollViewArray);
        UpdateButtonState();
        UpdateSubscriptionState();
    }

    /// <summary>
    /// Arrays are covariant, so a UITable[] or UIScrollView[] passed as MonoBehaviour[] can be cast
    /// back. Tables get Reposition and scroll views get ResetPosition; an array of any other type
    /// is ignored.
    /// </summary>
    private void RepositionContainers(UnityEngine.MonoBehaviour[] containers)
    {
        UITable[] tables = containers as UITable[];
        if (tables != null)
        {
            for (int i = 0; i < tables.Length; i++)
            {
                tables[i].Reposition();
            }
        }
        else
        {
            UIScrollView[] scrollViews = containers as UIScrollView[];
            if (scrollViews != null)
            {
                for (int i = 0; i < scrollViews.Length; i++)
                {
                    scrollViews[i].ResetPosition();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds every row from scratch after ClearData. Package i fills tableArray[i],
    /// scrollViewArray[i], discountArrary[i], prices[2i] and prices[2i+1], so these arrays need
    /// enough slots for every package. Sub rewards follow a header row only on the platforms that
    /// decode them.
    /// </summary>
    public void UpdateData()
    {
        ClearData();
        List<IAPDailyRechargePackage> packages = IAPDailyRechargePackagePayload.Instance.GetDailyRechargePackages();
        for (int i = 0; i < packages.Count; i++)
        {
            IAPDailyPackageRewardsInfo rewardInfo = packages[i].rewards;
            UpdateData(rewardInfo, tableArray[i], scrollViewArray[i]);
            if (IsCorrectPlatformOrChannel())
            {
                IAPDailyPackageRewardsInfo subRewardInfo = packages[i].sub_rewards;
                UpdateExtralRewardsLabel(tableArray[i], scrollViewArray[i]);
                UpdateData(subRewardInfo, tableArray[i], scrollViewArray[i]);
            }
            discountArrary[i].text = packages[i].discount.ToString() + "%";
            // The store price is scaled by discount as a percentage; for example, 10.00 with
            // discount 50 gives 5.00. That value is formatted with two decimals, given thousands
            // separators and prefixed with the currency code in slot 2i. Slot 2i+1 shows the
            // store's own formatted price.
            double realPrice = PaymentManager.Instance.GetRealPrice(packages[i].productId, packages[i].pay_id);
            realPrice = realPrice * packages[i].discount / 100;
            string currencyCode = PaymentManager.Instance.GetCurrencyCode(packages[i].productId, packages[i].pay_id);
            prices[i * 2].text = currencyCode + Utils.FormatThousands(realPrice.ToString("f2"));
            prices[i * 2 + 1].text = PaymentManager.Instance.GetFormattedPrice(packages[i].productId, packages[i].pay_id);
        }
    }

    /// <summary>
    /// Splits the rewards into rows of three. items counts rewards from one, so a row closes on
    /// every third reward, and instack marks an unfinished row left after the loop. For example, 7
    /// rewards give rows of 3, 3 and 1; 6 give two rows and no leftover; none give no row. itemList
    /// is reused after each row, which works because SeedData only reads it while filling slots.
    /// </summary>
    private void UpdateData(IAPDailyPackageRewardsInfo rewardInfo, UITable table, UIScrollView scrollView)
    {
        List<Reward.RewardsValuePair> rewards = rewardInfo.GetRewards();
        List<Reward.RewardsValuePair> itemList = new List<Reward.RewardsValuePair>();
        int maxItemNum = 3;
        int items = 0;
        bool instack = false;
        for(int i = 0; i < rewards.Count; i++)
        {
            Reward.RewardsValuePair reward = rewards[i];
            if ((++items) % maxItemNum == 0)
            {
                itemList.Add(reward);
                CreateItemGroup(itemList, table, scrollView);
                itemList.Clear();
                instack = false;
            }
            else
            {
                itemList.Add(reward);
                instack = true;
            }
        }
        if (instack)
        {
            CreateItemGroup(itemList, table, scrollView);
        }
    }

    /// <summary>
    /// The row is parented under the table so Reposition lays it out. Its scale is reset because
    /// assigning transform.parent keeps the world scale. The render is tracked so ClearData can
    /// remove it.
    /// </summary>
    private void CreateItemGroup(List<Reward.RewardsValuePair> infoList, UITable table, UIScrollView scrollView)
    {
        GameObject itemGroup = GameObject.Instantiate(itemGroupPrefab);
        itemGroup.SetActive(true);
        itemGroup.transform.parent = table.transform;
        itemGroup.transform.localScale = Vector3.one;
        IAPDailyRewardItemGroupRender render = itemGroup.GetComponent<IAPDailyRewardItemGroupRender>();
        render.SeedData(infoList, scrollView);
        m_ItemList.Add(render);
    }

    /// <summary>
    /// Adds a header row before the sub rewards and links its drag component to the scroll view, so
    /// dragging the header scrolls the list. ClearData destroys the label's parent, so the label
    /// must sit directly under the prefab root.
    /// </summary>
    private void UpdateExtralRewardsLabel(UITable table, UIScrollView scrollView)
    {
        GameObject item = GameObject.Instantiate(extralRewardsPrefab);
        item.SetActive(true);
        item.transform.parent = table.transform;
        item.transform.localScale = Vector3.one;
        UILabel label = item.GetComponentInChildren<UILabel>();
        label.text = Utils.XLAT("iap_daily_gift_pack_rewards_description");

        UIDragScrollView drag = item.GetComponent<UIDragScrollView>();
        drag.scrollView = scrollView;
        m_LableList.Add(label);
    }

	/// <summary>
	/// The first open in a session fetches packages; HasRequested lives on the singleton, so later
	/// opens skip the fetch. When a nonzero Expire has passed by server time, the bought list is
	/// emptied locally and packages are refetched.
	/// </summary>
	public override void OnOpen (UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);
		if(!IAPDailyRechargePackagePayload.Instance.HasRequested)
		{
			IAPDailyRechargePackagePayload.Instance.RequestServerData(null, false);
			IAPDailyRechargePackagePayload.Instance.HasRequested = true;
        }
        if (IAPDailyRechargePackagePayload.Instance.Expire != 0)
        {
            if (NetServerTime.inst.ServerTimestamp >= IAPDailyRechargePackagePayload.Instance.Expire)
            {
                IAPDialyRechargePackageState state = IAPDailyRechargePackagePayload.Instance.PurchasedPackageState;
                if (state != null && state.bought != null)
                {
                    state.bought.Clear();
                }
                IAPDailyRechargePackagePayload.Instance.RequestServerData(null, false);
            }
        }
    }
	public override void OnClose (UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);
        ClearData();
    }
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        UpdateUI();
        Utils.RecordPopupId(ID);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        Utils.SetPopupLevel(ID);
    }

    public void OnPackageDataReady()
	{
        UpdateUI();
    }

	/// <summary>
	/// Renders release their textures first. Each row is then detached before Destroy because Unity
	/// destroys objects only at the end of the frame; without that, a Reposition in the same frame
	/// would still lay them out.
	/// </summary>
	private void ClearData()
	{
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            m_ItemList[i].Release();
            m_ItemList[i].gameObject.SetActive(false);
            m_ItemList[i].transform.parent = null;
            GameObject.Destroy(m_ItemList[i].gameObject);
        }
        m_ItemList.Clear();

        for(int i = 0; i < m_LableList.Count; i++)
        {
            m_LableList[i].gameObject.SetActive(false);
            m_LableList[i].transform.parent.parent = null;
            GameObject.Destroy(m_LableList[i].transform.parent.gameObject);
        }
        m_LableList.Clear();

		if (cachedBoughtPackage != null)
		{
			cachedBoughtPackage = null;
		}
    }

    private void UpdatePanelLabels()
    {
        title.text = Utils.XLAT("iap_daily_gift_pack_name");
        megaLabel.text = Utils.XLAT("iap_daily_gift_pack_mega_name");
        superLabel.text = Utils.XLAT("iap_daily_gift_pack_super_name");
        royalLabel.text = Utils.XLAT("iap_daily_gift_pack_royal_name");
    }

    private void UpdateSubscriptionState()
    {
        if (IsCorrectPlatformOrChannel())
        {
            subsribePanel.SetActive(true);
            if (SubscriptionSystem.Instance.HasStarted() && SubscriptionSystem.Instance.IsActive())
            {
                subscribeDescription.text = Utils.XLAT("iap_daily_gift_pack_subscribe_success_description");
                subscribeButton.gameObject.SetActive(false);
            }
            else
            {
                subscribeDescription.text = Utils.XLAT("iap_daily_gift_pack_description");
                subscribeLabel.text = Utils.XLAT("id_uppercase_subscribe");
                subscribeButton.gameObject.SetActive(true);
            }
        }
        else
        {
            subsribePanel.SetActive(false);
        }
    }

    /// <summary>
    /// Buttons are addressed by package type minus one; for example, type 2 uses buyButtons[1].
    /// With no bought ids, every button is enabled. With no packages, every button is disabled and
    /// its Prices and Complete children are left as they were.
    /// </summary>
    private void UpdateButtonState()
    {
        List<IAPDailyRechargePackage> packages = IAPDailyRechargePackagePayload.Instance.GetDailyRechargePackages();
        IAPDialyRechargePackageState state = IAPDailyRechargePackagePayload.Instance.PurchasedPackageState;
        if (packages != null && packages.Count > 0)
        {
            if (state != null && state.bought != null && state.bought.Count > 0)
            {
                for (int i = 0; i < packages.Count; i++)
                {
                    bool bought = false;
                    for (int j = 0; j < state.bought.Count; j++)
                    {
                        if (packages[i].internalID == int.Parse(state.bought[j].ToString()))
                        {
                            UpdateButtonState(buyButtons[packages[i].type - 1], false);
                            bought = true;
                            break;
                        }
                    }
                    if (!bought)
                    {
                        UpdateButtonState(buyButtons[packages[i].type - 1], true);
                    }
                }
            }
            else
            {
                for (int i = 0; i < buyButtons.Length; i++)
                {
                    UpdateButtonState(buyButtons[i], true);
                }
            }
        }
        else
        {
            for (int i = 0; i < buyButtons.Length; i++)
            {
                buyButtons[i].isEnabled = false;
            }
        }
    }

    /// <summary>
    /// An enabled button shows its Prices child and a disabled one its Complete child. The Complete
    /// label gets the purchased text only once it is active in the hierarchy.
    /// </summary>
    private void UpdateButtonState(UIButton button, bool enabled)
    {
		if (null != button)
		{
            button.isEnabled = enabled;
            button.transform.FindChild("Prices").gameObject.SetActive(enabled);
            button.transform.FindChild("Complete").gameObject.SetActive(!enabled);
            if (button.transform.FindChild("Complete").gameObject.activeInHierarchy)
            {
                var completeLable = button.transform.FindChild("Complete").gameObject.GetComponent<UILabel>();
                completeLable.text = Utils.XLAT("id_purchased");
            }
		}
    }

    /// <summary>
    /// Uses the same platform and channel test as IAPDailyRechargePackage.Decode, so sub rewards
    /// and the subscription panel appear together.
    /// </summary>
    private bool IsCorrectPlatformOrChannel()
    {
        bool isCorrect = false;
        if (CustomDefine.GetChannel() == GOOGLE_CHANEL || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            isCorrect = true;
        }       
        else
        {
            isCorrect = false;
        }
        return isCorrect;
    }

    /// <summary>
    /// Reward keys are item ids as strings and values are counts. Each entry becomes an animator
    /// item with the item's icon.
    /// </summary>
    private void CollectReward(IAPDailyPackageRewardsInfo rewardInfo)
    {
        var items = rewardInfo.Rewards.GetEnumerator();
        while (items.MoveNext())
        {
            int id = int.Parse(items.Current.Key);
            int count = items.Current.Value;
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(id);
            ItemRewardInfo.Data item = new ItemRewardInfo.Data();
            item.count = count;
            item.icon = itemInfo.ImagePath;
            RewardsCollectionAnimator.Instance.items.Add(item);
        }
    }

    /// <summary>
    /// Raised by the payload after a confirmed purchase. Base rewards always go to the animator.
    /// Sub rewards are added only on the supported platforms and while a subscription has started
    /// and is active. Without a cached package, only the sound plays.
    /// </summary>
    private void CollectRewards()
    {
        AudioManager.Instance.StopAndPlaySound("sfx_ui_signin");
        RewardsCollectionAnimator.Instance.Clear();
        if (cachedBoughtPackage != null)
        {
            if (cachedBoughtPackage.rewards != null)
            {
                CollectReward(cachedBoughtPackage.rewards);
            }
            if (IsCorrectPlatformOrChannel())
            {
                if (cachedBoughtPackage.sub_rewards != null)
                {
                    if (SubscriptionSystem.Instance.HasStarted() && SubscriptionSystem.Instance.IsActive())
                    {
                        CollectReward(cachedBoughtPackage.sub_rewards);
                    }
                }
            }
            RewardsCollectionAnimator.Instance.CollectItems(true);
        }
    }

    private void OnSubscriptionSuccess()
    {
        UpdateSubscriptionState();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.CloseTopPopup(null);
    }

    /// <summary>
    /// When exactly two popup ids are recorded, all recorded popups are closed, and the daily popup
    /// is reopened beneath the subscribe popup. Otherwise the subscribe popup simply opens on top.
    /// The loop ends only when each close removes the first id from popupIDs.
    /// </summary>
    public void OnSubscribeBtnPressed()
    {
        List<int> IDs = IAPDailyRechargePackagePayload.Instance.popupIDs;
        bool dailyPackageWillOpen = false;
        if (IDs.Count == 2)
        {
            while(IDs.Count > 0)
            {
                UIManager.inst.ClosePopup(IDs[0], null);
            }
            dailyPackageWillOpen = true;
        }
        if (dailyPackageWillOpen)
        {
            UIManager.inst.OpenPopup("IAP/IAPDailyRechargePopup", null);
            UIManager.inst.OpenPopup("SubscibePopup", null);
        }
        else
        {
            UIManager.inst.OpenPopup("SubscibePopup", null);
        }
        
    }

    /// <summary>
    /// BuyThroughDailyPackage is set before the lookup so that the payment_success push triggers
    /// the status refresh. The clicked button's index selects packages[index]. This matches the
    /// right package only while the type-sorted list has types 1, 2, 3 in step with the buttons.
    /// The finish callback refreshes the buttons from the new status.
    /// </summary>
    public void OnPurchaseBtnClicked(GameObject go)
    {
        List<IAPDailyRechargePackage> packages = IAPDailyRechargePackagePayload.Instance.GetDailyRechargePackages();
        IAPDailyRechargePackagePayload.Instance.BuyThroughDailyPackage = true;
        int purchaseIndex = -1;
        for (int i = 0; i < buyButtons.Length; i++)
        {
            if (buyButtons[i].gameObject == go)
            {
                purchaseIndex = i;
                break;
            }
        }
        if (purchaseIndex != -1)
        {
            cachedBoughtPackage = packages[purchaseIndex];
            IAPDailyRechargePackagePayload.Instance.CachedPurchasedPackage = cachedBoughtPackage;
            IAPDailyRechargePackagePayload.Instance.BuyProduct(packages[purchaseIndex].productId, packages[purchaseIndex].internalID.ToString(), PackageGroupName, () => {
                UpdateButtonState();
            });
        }
    }

}
