/*
 * Hosts three tabbed chest pages (alliance chests, personal chests and the chest library) and
 * keeps two red-dot counters. OnShow subscribes to request results, a count push, the treasury
 * count manager, the personal chest table and the per-second tick, then picks the starting tab and
 * refreshes. OnHide removes the same subscriptions. Request results and count changes refresh the
 * red dots, while data changes and pushes tell the matching page to update. Toggle changes go to
 * UpdateUI, which shows the page of each toggle that is on.
 */
using UnityEngine;
using UI;
using DB;

public class AllianceChestDialog : Dialog
{
    public enum Page
    {
        AllianceChest,
        PersonalChest,
        ChestLibrary,
    }
    public class Parameter : DialogParameter
    {
        public Page page;
    }

    [SerializeField]
    AllianceChestPage _AllianceChestPage;

    [SerializeField]
    PersonalChestPage _PersonalChestPage;

    [SerializeField]
    ChestLibraryPage _ChestLibraryPage;

    [SerializeField]
    RedDotTipItem _UnsendPsersonalChestTipITem;

    [SerializeField]
    RedDotTipItem _UnopenedChestTipITem;

    [SerializeField]
    UIToggle _ToggleAllianceChest;

    [SerializeField]
    UIToggle _TogglePersonalChest;

    [SerializeField]
    UIToggle _ToggleChestLibrary;

    [SerializeField]
    HelpBtnComponent _helpBtnComponent;

    /// <summary>
    /// Queried from the user chest table on every read, not cached.
    /// </summary>
    int UnsendPersonalChestCount
    {
        get
        {
            return DBManager.inst.DB_UserTreasureChest.GetAllCanSendUserChest(PlayerData.inst.uid);
        }
    }

    /// <summary>
    /// Read from the treasury count manager on every access.
    /// </summary>
    int UnopenedChestCount
    {
        get { return AllianceTreasuryCountManager.Instance.UnOpenedChestCount; }
    }

    //----------------------------------
    // Event Handler
    //----------------------------------
    #region Override Functions
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // The tick is attached only when the oscillator is available at show time; OnHide detaches
        // it under the same check.
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent += OnSecondTick;

        RequestManager.inst.AddObserver("TreasuryVault:sendAllianceTreasury", OnRequestCallback);
        RequestManager.inst.AddObserver("TreasuryVault:sendUserTreasury", OnRequestCallback);
        RequestManager.inst.AddObserver("TreasuryVault:claimTreasury", OnRequestCallback);
        RequestManager.inst.AddObserver("TreasuryVault:getTreasuryVaultList", OnRequestCallback);
        // sendUserTreasury has two observers: the one above refreshes the red dots and this one
        // refreshes the personal page.
        RequestManager.inst.AddObserver("TreasuryVault:sendUserTreasury", OnSendUserTreasuryCallback);

        AllianceTreasuryCountManager.Instance.OnTreasuryCountChanged += OnTreasuryVaultCountChanged;
        MessageHub.inst.GetPortByAction("alliance_treasury_vault_count").AddEvent(OnReceivedCountPush);

        DBManager.inst.DB_UserTreasureChest.onDataChanged += OnUserTreasureChestDataChanged;

        Parameter param = orgParam as Parameter;

        // All toggles are cleared first so only the selected one is on; with no parameter the
        // alliance chest tab is the default.
        _ToggleAllianceChest.value = false;
        _ToggleChestLibrary.value = false;
        _TogglePersonalChest.value = false;

        if (param != null)
        {
            switch (param.page)
            {
                case Page.AllianceChest:
                    _ToggleAllianceChest.value = true;
                    break;
                case Page.PersonalChest:
                    _TogglePersonalChest.value = true;
                    break;
                case Page.ChestLibrary:
                    _ToggleChestLibrary.value = true;
                    break;
            }
        }
        else
        {
            _ToggleAllianceChest.value = true;
        }

        // Runs after the toggles are set, since UpdateUI reads them to choose the page.
        UpdateUI();
    }

    protected void OnUserTreasureChestDataChanged(UserTreasureChestData data)
    {
        _PersonalChestPage.NotifyUpdate();
    }

    protected void OnTreasuryVaultCountChanged(int chestLibraryCount)
    {
        UpdateRedDotTip();
    }

    protected void OnReceivedCountPush(object data)
    {
        _ChestLibraryPage.NotifyUpdate();
    }

    public void OnRequestCallback(string action, bool result)
    {
        // Action name and result are ignored; any observed request just recounts both red dots.
        UpdateRedDotTip();
    }


    public void OnSendUserTreasuryCallback(string action, bool result)
    {
        _PersonalChestPage.NotifyUpdate();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= OnSecondTick;

        RequestManager.inst.RemoveObserver("TreasuryVault:sendAllianceTreasury", OnRequestCallback);
        RequestManager.inst.RemoveObserver("TreasuryVault:sendUserTreasury", OnRequestCallback);
        RequestManager.inst.RemoveObserver("TreasuryVault:claimTreasury", OnRequestCallback);
        RequestManager.inst.RemoveObserver("TreasuryVault:getTreasuryVaultList", OnRequestCallback);
        MessageHub.inst.GetPortByAction("alliance_treasury_vault_count").RemoveEvent(OnReceivedCountPush);
        RequestManager.inst.RemoveObserver("TreasuryVault:sendUserTreasury", OnSendUserTreasuryCallback);

        AllianceTreasuryCountManager.Instance.OnTreasuryCountChanged -= OnTreasuryVaultCountChanged;

        DBManager.inst.DB_UserTreasureChest.onDataChanged -= OnUserTreasureChestDataChanged;
    }

    protected void OnSecondTick(int delta)
    {
        // Only the library page receives ticks, and only while it is active in the hierarchy.
        if (_ChestLibraryPage.gameObject.activeInHierarchy)
            _ChestLibraryPage.OnSecondTick(delta);
    }

    #endregion
    //----------------------------------
    // Private Helper
    //----------------------------------
    private void UpdateRedDotTip()
    {
        // Both counts are read fresh from their sources each time.
        _UnsendPsersonalChestTipITem.SetTipCount(UnsendPersonalChestCount);
        _UnopenedChestTipITem.SetTipCount(UnopenedChestCount);
    }

    private void UpdateUI()
    {
        UpdateRedDotTip();

        // Every page is hidden first, then each page whose toggle is on is shown and told to
        // update; if more than one toggle were on, the last one checked sets the help button id.
        _AllianceChestPage.gameObject.SetActive(false);
        _PersonalChestPage.gameObject.SetActive(false);
        _ChestLibraryPage.gameObject.SetActive(false);

        if (_ToggleAllianceChest.value == true)
        {
            _helpBtnComponent.ID = "help_alliance_giftbox";
            _AllianceChestPage.gameObject.SetActive(true);
            _AllianceChestPage.NotifyUpdate();
        }

        if (_TogglePersonalChest.value == true)
        {
            _helpBtnComponent.ID = "help_alliance_giftbox_personal";
            _PersonalChestPage.gameObject.SetActive(true);
            _PersonalChestPage.NotifyUpdate();
        }

        if (_ToggleChestLibrary.value == true)
        {
            _helpBtnComponent.ID = "help_alliance_giftbox_storage";
            _ChestLibraryPage.gameObject.SetActive(true);
            _ChestLibraryPage.NotifyUpdate();
        }
    }

    //----------------------------------
    // Interactive Method(I2)
    //----------------------------------

    public void OnToggleValueChanged()
    {
        // Rebuilds the red dots and the visible page from the current toggle values.
        UpdateUI();
    }
}
