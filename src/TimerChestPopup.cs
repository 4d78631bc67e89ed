/*
 * Shows the ready timed chest gift with a promotion picked by TimerChestManager, and lets the
 * player claim the gift or follow the promotion. OnCreate builds two tables keyed by the three
 * promotion codes: texts to show and the method each code's button runs. OnShow draws the gift,
 * applies the grab through refreshGrab and subscribes to month card data and the frame tick;
 * OnClose removes both. On each event the grab is redrawn if the shown promotion no longer
 * applies. Following a store promotion hands the opened dialog to the manager so its back button
 * returns here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class TimerChestPopup : Popup
{
    public new class Parameter : Popup.PopupParameter
    {
        public TimerChestManager manager;
        public int giftId;
        public int giftCount;
        public string grabCode;
        public IAPPackageGroupInfo packageGroup;
    }

    public UITexture giftIcon;
    public UILabel giftCount;
    public UILabel giftName;
    public UILabel giftDescription;
    public UILabel promotionName;
    public UILabel promotionDescription;
    public UITexture promotionIcon;
    public Transform border;
    public UITexture backgroud;

    private const string promotionIconTemplate = "Texture/TimerChest/timer_chest_promotion_{0}";
    private TimerChestManager manager;

    private int giftId;
    private IAPStorePackage iapPackage;

    private ItemStaticInfo givenGiftInfo;
    private int givenGiftCount;

    private Dictionary<string, PromotionInfo> promotionInfoTable;
    private Dictionary<string, System.Action> grabMethodMap;
    private System.Action grabMethod;

    private string grabType;

    public override void OnCreate(UIControler.UIParameter orgParam)
    {
        base.OnCreate(orgParam);
        promotionInfoTable = new Dictionary<string, PromotionInfo>();
        promotionInfoTable.Add(TimerChestManager.MonthCardCode, new PromotionInfo ()
        {
            name = "timed_reward_daily_delivery_title",
            despriction = "timed_reward_daily_delivery_description",
        });
        // Its texts start empty and are filled from the package group each time refreshGrab gets
        // one.
        promotionInfoTable.Add(TimerChestManager.IAPCode, new PromotionInfo()
        {
            name = string.Empty,
            despriction = string.Empty,
        });
        promotionInfoTable.Add(TimerChestManager.ArtifactLimitCode, new PromotionInfo()
        {
            name = "timed_reward_temp_artifact_title",
            despriction = "timed_reward_temp_artifact_description",
        });

        // Every code getNextGrabSelection can return needs an entry here and in
        // promotionInfoTable, since refreshGrab indexes both without a check.
        grabMethodMap = new Dictionary<string, Action>();
        grabMethodMap.Add(TimerChestManager.MonthCardCode, GoToMonthCard);
        grabMethodMap.Add(TimerChestManager.IAPCode, GoToIAPStore);
        grabMethodMap.Add(TimerChestManager.ArtifactLimitCode, GoToArtifactLimit);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        if (param == null)
        {
            return;
        }
        manager = param.manager;

        this.givenGiftInfo = ConfigManager.inst.DB_Items.GetItem(param.giftId);

        this.givenGiftCount = param.giftCount;
        this.giftId = param.giftId;
        if (givenGiftInfo != null)
        {
            giftDescription.text = givenGiftInfo.LocDescription;
            giftCount.text = string.Format("X {0}", givenGiftCount);
            Utils.SetItemName(giftName, param.giftId);
            Utils.SetItemBackground(backgroud, param.giftId);
            BuilderFactory.Instance.HandyBuild(giftIcon, givenGiftInfo.ImagePath, null);
        }

        refreshGrab(param);
        // Each OnUpdate overload matches one event's delegate type, so both feed the same refresh
        // check.
        DBManager.inst.DB_MonthCard.onDataUpdated += OnUpdate;
        Oscillator.Instance.updateEvent += OnUpdate;
    }
    public void OnItemClick()
    {
        Utils.ShowItemTip(giftId, border);
    }
    public void OnItemPress()
    {
        Utils.DelayShowTip(giftId, border);
    }
    public void OnItemRelease()
    {
        Utils.StopShowItemTip();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        DBManager.inst.DB_MonthCard.onDataUpdated -= OnUpdate;
        Oscillator.Instance.updateEvent -= OnUpdate;
    }

    private void OnGrabDataChange()
    {
        Parameter tmp = manager.UpdateGrab();

        refreshGrab(tmp);
    }

    public void OnUpdate(long uid)
    {
        if (shouldRefreshGrab && uid == PlayerData.inst.uid)
        {
            OnGrabDataChange();
        }
    }

    public void OnUpdate(double delta)
    {
        if (shouldRefreshGrab)
        {
            OnGrabDataChange();
        }
    }

    public void OnUpdate()
    {
        if (shouldRefreshGrab)
        {
            OnGrabDataChange();
        }
    }

    private bool shouldRefreshGrab
    {
        get
        {
            MonthCardData monthCardData = DBManager.inst.DB_MonthCard.Get(PlayerData.inst.uid);
            bool result = false;
            // The month card promotion is stale once the card is active (update time at or before
            // expiry), and a store promotion once its package is no longer available.
            result |= grabType == TimerChestManager.MonthCardCode && NetServerTime.inst.UpdateTime <= monthCardData.expiration_date;
            result |= iapPackage != null && GetPackageByGroup(iapPackage.group.id) == null;
            return result;
        }
    }

    private void refreshGrab(Parameter grabData)
    {
        iapPackage = null;
        grabType = grabData.grabCode;
        // The Dictionary indexer throws if the code has no entry.
        grabMethod = grabMethodMap[grabType];
        if (grabData.packageGroup != null)
        {
            // Writes into the shared table entry, so these texts persist until the next grab with
            // a package group overwrites them.
            promotionInfoTable[grabType].name = grabData.packageGroup.name;
            iapPackage = GetPackageByGroup(grabData.packageGroup.id);
            if (iapPackage != null)
            {
                promotionInfoTable[grabType].despriction = iapPackage.package.description;
            }
            else
            {
                promotionInfoTable[grabType].despriction = string.Empty;
            }
        }
        promotionName.text = ScriptLocalization.Get(promotionInfoTable[grabType].name, true);
        promotionDescription.text = ScriptLocalization.Get(promotionInfoTable[grabType].despriction, true);
        BuilderFactory.Instance.HandyBuild(promotionIcon, string.Format(promotionIconTemplate, grabType), null);
    }

    private IAPStorePackage GetPackageByGroup(string groupId)
    {
        IAPStorePackage package = null;
        List<IAPStorePackage> packageList = IAPStorePackagePayload.Instance.GetAvailablePackages();

        foreach (var p in packageList)
        {
            package = p;
            // A miss returns null here, which shouldRefreshGrab relies on to detect a removed
            // package.
            if (string.Compare(package.group.id, groupId) == 0)
            {
                return package;
            }

        }
        return null;
    }

    private void OnOpenTimeChest(bool result, object originParam)
    {
        System.Collections.Hashtable hash = originParam as System.Collections.Hashtable;
        if (result && hash != null)
        {
            IEnumerator idEnumerator = hash.Keys.GetEnumerator();
            if (!idEnumerator.MoveNext())
            {
                return;
            }
            int giftId, giftCount;
            // If either part does not parse, the gift shown in the popup is animated instead.
            if (!(int.TryParse(idEnumerator.Current.ToString(), out giftId) && int.TryParse(hash[idEnumerator.Current].ToString(), out giftCount)))
            {
                giftId = givenGiftInfo.internalId;
                giftCount = givenGiftCount;
            }

            ItemRewardInfo.Data rewardItem = new ItemRewardInfo.Data();
            rewardItem.count = giftCount;
            rewardItem.icon = ConfigManager.inst.DB_Items.GetItem(giftId).ImagePath;
            RewardsCollectionAnimator.Instance.Clear();
            RewardsCollectionAnimator.Instance.items.Add(rewardItem);
            RewardsCollectionAnimator.Instance.CollectItems(true);

            AudioManager.Instance.PlaySound("sfx_harvest_timed_chest", false);

            // Clears the manager's fetched-gift flag and reloads its refresh time for the next
            // chest.
            manager.resetRefreshTime();
        }
    }

    private class GrabButtonClickBICell
    {
        public string key;
        public string value;
    }

    private class GrabButtonClickBIItem
    {
        public GrabButtonClickBICell d_c1;
        public GrabButtonClickBICell d_c2;
    }

    private void PushGrabTypeBI()
    {
        GrabButtonClickBIItem item = new GrabButtonClickBIItem();

        item.d_c1 = new GrabButtonClickBICell();
        item.d_c1.key = "package_id";
        item.d_c1.value = iapPackage != null ? iapPackage.id : string.Empty;
        item.d_c2 = new GrabButtonClickBICell();
        item.d_c2.key = "grab_type";
        item.d_c2.value = grabType;
        string argv = Utils.Object2Json(item);
        if (Application.isEditor)
        {
            return;
        }
        if (Funplus.FunplusSdk.Instance.IsSdkInstalled())
        {
            Funplus.FunplusBi.Instance.TraceEvent("grab_click", argv);
        }
    }

    public void OnRewardCollectButtonClick()
    {
        // The popup closes without waiting; OnOpenTimeChest still reads this instance's gift
        // fields when the reply comes.
        MessageHub.inst.GetPortByAction("Gift:openTimerChest").SendRequest(Utils.Hash("uid", PlayerData.inst.uid), OnOpenTimeChest);
        UIManager.inst.ClosePopup(ID);
    }

    public void OnGrabButtonClick()
    {
        // Runs the action chosen in refreshGrab, then records the click with the analytics SDK
        // outside the editor.
        grabMethod();

        PushGrabTypeBI();
    }

    private void registerDialogToManager(string openingDialog)
    {
        // The name is set before popupHiding so the manager's first poll already looks for this
        // dialog.
        manager.openingDialog = openingDialog;
        manager.popupHiding = true;
    }

    private void GoToMonthCard()
    {
        Utils.ShowMonthCardPopup();
    }

    private void GoToIAPStore()
    {
        Utils.ShowIAPStore(new IAPStoreDialog.Parameter()
        {
            groupId = iapPackage.group.internalId.ToString(),
            enterSource = "TimerChestPopup",
        });
        // Only a store dialog that actually opened is registered; the popup closes either way.
        Dialog dlg = UIManager.inst.GetDlg<Dialog>(UIManager.DialogType.IAPStoreDialog);
        if (dlg != null)
        {
            registerDialogToManager(UIManager.DialogType.IAPStoreDialog);
        }
        UIManager.inst.ClosePopup(ID);
    }

    private void GoToArtifactLimit()
    {
        // The dialog is looked up inside the callback, after the sale store has been shown.
        ArtifactSalePayload.Instance.ShowArtifactSaleStore(
        (bool ret, object data) =>
        {
            ArtifactSaleStoreDlg dlg = UIManager.inst.GetDlg<ArtifactSaleStoreDlg>("Artifact/ArtifactSaleStoreDlg");
            if (null != dlg)
            {
                registerDialogToManager("Artifact/ArtifactSaleStoreDlg");
            }
            UIManager.inst.ClosePopup(ID);
        });
    }
    private class PromotionInfo
    {
        public string name;
        public string despriction;
    }
}
