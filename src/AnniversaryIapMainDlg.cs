/*
 * Shows the anniversary purchase screen: a left column of catalog tabs built from the anniversary
 * IAP config, a right column of package slots for whichever tab is clicked, and a header with the
 * player's token count and a free-token marker. OnShow subscribes to payload updates, item changes
 * and the per-second tick, then builds the header and the tabs. OnHide drops those subscriptions
 * and returns every tab and slot to the pool. Tabs and package slots share one GameObjectPool, so
 * each Generate method re-initializes it with its own prefab before taking an object. The dialog
 * closes itself once server time reaches the event end.
 */
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

public class AnniversaryIapMainDlg : UI.Dialog
{
    /// <summary>
    /// Options for OnShow; with showCloseButton false the manager panel's close button is hidden,
    /// which is how the props popup opens this dialog.
    /// </summary>
    public class Parameter : UI.Dialog.DialogParameter
    {
        public bool showCloseButton = true;
    }

    [SerializeField]    private UITexture _textureNoPackage;
    [SerializeField]    private UITexture _textureProps;
    [SerializeField]    private UILabel _labelPropsCount;
    [SerializeField]    private GameObject _objHasFreeProps;

    [SerializeField]    private UIScrollView _catalogScrollView;
    [SerializeField]    private UITable _catalogTable;
    [SerializeField]    private GameObject _catalogItemPrefab;
    [SerializeField]    private GameObject _catalogItemRoot;

    [SerializeField]    private UIScrollView _iapPackageScrollView;
    [SerializeField]    private UITable _iapPackageTable;
    [SerializeField]    private GameObject _iapPackageItemPrefab;
    [SerializeField]    private GameObject _iapPackageItemRoot;

    /// <summary>
    /// Keyed by catalog type number starting at 1, the same index a tab passes back to
    /// OnCatalogClicked.
    /// </summary>
    private Dictionary<int, AnniversaryCatalog> _catalogItemDict = new Dictionary<int, AnniversaryCatalog>();
    /// <summary>
    /// Keyed by position in the sorted package list of the clicked tab; sold-out packages are
    /// skipped but still counted, so keys can have gaps.
    /// </summary>
    private Dictionary<int, AnniversaryIapSlot> _iapPackageItemDict = new Dictionary<int, AnniversaryIapSlot>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        var parameter = orgParam as Parameter;
        // A missing parameter, or one of another type, leaves the close button visible; the button
        // reference is checked too in case the panel has none.
        if (parameter != null && !parameter.showCloseButton && uiManagerPanel.BT_Close)
        {
            NGUITools.SetActive(uiManagerPanel.BT_Close.gameObject, false);
        }

        // Each handler added here is removed in OnHide; leaving one in place would keep the
        // singleton, the item DB or the ticker calling into a hidden dialog.
        AnniversaryIapPayload.Instance.OnAnnvIapDataUpdated += OnAnnvIapDataUpdated;
        DBManager.inst.DB_Item.onDataUpdated += OnItemDataUpdated;
        Oscillator.Instance.secondEvent += OnSecondEvent;
        UpdateUI();
        UpdateCatalog();
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        AnniversaryIapPayload.Instance.OnAnnvIapDataUpdated -= OnAnnvIapDataUpdated;
        DBManager.inst.DB_Item.onDataUpdated -= OnItemDataUpdated;
        Oscillator.Instance.secondEvent -= OnSecondEvent;
        // Hiding this dialog also marks the first announcement popup as closed for
        // AnnouncementPopupController.
        AnnouncementPopupController.Instance.isFirstAnnPopupClosed = true;

        ClearCatalogData();
        ClearRightData();
    }

    public void OnMorePropsClicked()
    {
        // Fresh package info is fetched before the token popup opens; if the request fails nothing
        // opens.
        AnniversaryIapPayload.Instance.RequestServerData((ret, data) =>
        {
            if (ret)
            {
                UIManager.inst.OpenPopup("Anniversary/AnniversaryIapPropsPopup", null);
            }
        });
    }

    private void OnAnnvIapDataUpdated()
    {
        UpdateUI();
    }

    private void OnItemDataUpdated(int itemId)
    {
        // Only changes to the anniversary token item refresh the header; other item updates are
        // ignored.
        if (itemId == AnniversaryIapPayload.Instance.NeedPropsId)
        {
            UpdateUI();
        }
    }

    private void OnSecondEvent(int time)
    {
        // Checked every second: at or after EndTime the dialog closes, provided it is still
        // registered with the UI manager.
        if (NetServerTime.inst.ServerTimestamp >= AnniversaryIapPayload.Instance.EndTime
            && UIManager.inst.IsDlgExist("Anniversary/AnniversaryIapMainDlg"))
        {
            UIManager.inst.CloseDlg(null);
        }
    }

    private void UpdateUI()
    {
        BuilderFactory.Instance.HandyBuild(_textureNoPackage, "Texture/STATIC_TEXTURE/tutorial_npc", null, true, true, string.Empty);
        BuilderFactory.Instance.HandyBuild(_textureProps, AnniversaryIapPayload.Instance.PropsImagePath, null, true, true, string.Empty);
        _labelPropsCount.text = string.Format("{0}{1}",
            Utils.XLAT("iap_package_1_year_celebration_tokens_description"),
            AnniversaryIapPayload.Instance.PropsAmount);

        // The free-token marker shows only while CanReceivePropsNum is positive; zero or negative
        // hides it.
        NGUITools.SetActive(_objHasFreeProps, AnniversaryIapPayload.Instance.AnnvIapData.CanReceivePropsNum > 0);
        RefreshNoPackage();
    }

    private void RefreshNoPackage()
    {
        // The placeholder stays on unless some slot has a LeftCount other than 0, so an empty slot
        // dictionary, as before any tab is clicked, shows it.
        var showNoPackage = true;
        foreach (var item in _iapPackageItemDict)
        {
            if (item.Value.LeftCount != 0)
            {
                showNoPackage = false;
            }
        }
        // The parent is toggled so the placeholder texture and everything grouped with it appear
        // and disappear together.
        NGUITools.SetActive(_textureNoPackage.transform.parent.gameObject, showNoPackage);
    }

    private void UpdateCatalog()
    {
        ClearCatalogData();
        var iapMainInfoList = ConfigManager.inst.DB_AnniversaryIapMain.GetAnniversaryIapMainInfoList();
        if (iapMainInfoList != null && iapMainInfoList.Count > 0)
        {
            // The tab count is the last config entry's type, so the list must be ordered by type:
            // a last type of 4 gives i = 1 to 4, and a type with no entry or no CatalogName
            // produces no tab.
            var catalogCount = iapMainInfoList[iapMainInfoList.Count - 1].type;
            for (int i = 1; i <= catalogCount; i++)
            {
                // Only the first entry of each type names its tab; the other entries of that type
                // appear as packages in OnCatalogClicked.
                var iapMainInfo = iapMainInfoList.Find(x => x.type == i);
                if (iapMainInfo != null && !string.IsNullOrEmpty(iapMainInfo.CatalogName))
                {
                    AnniversaryCatalog catalog = GenerateCatalogSlot(
                        iapMainInfo.CatalogName, AnniversaryCatalog.CatalogType.OTHER, i);
                    _catalogItemDict.Add(i, catalog);
                }
            }
        }
        RepositionCatalog();
    }

    private AnniversaryCatalog GenerateCatalogSlot(string catalogName, AnniversaryCatalog.CatalogType catalogType, int catalogIndex)
    {
        // The pool must be pointed back at the catalog prefab here because GenerateRightSlot
        // points the same pool at the package prefab.
        _itemPool.Initialize(_catalogItemPrefab, _catalogItemRoot);
        GameObject go = _itemPool.AddChild(_catalogTable.gameObject);
        NGUITools.SetActive(go, true);
        AnniversaryCatalog catalog = go.GetComponent<AnniversaryCatalog>();
        catalog.OnCurrentCatalogClicked += OnCatalogClicked;
        // Only tab 1 is passed true for its selected state, so the first tab starts highlighted.
        catalog.SetData(catalogName, catalogType, catalogIndex, catalogIndex == 1, false);
        return catalog;
    }

    private void RepositionCatalog()
    {
        _catalogTable.repositionNow = true;
        _catalogTable.Reposition();
        // After the rebuild the scroll view is reset so the list starts at its top.
        _catalogScrollView.ResetPosition();
    }

    private void ClearCatalogData()
    {
        foreach (var item in _catalogItemDict)
        {
            // Unsubscribing before release keeps a reused tab object from calling OnCatalogClicked
            // twice.
            item.Value.OnCurrentCatalogClicked -= OnCatalogClicked;
            item.Value.ClearData();
            var go = item.Value.gameObject;
            go.SetActive(false);
            _itemPool.Release(go);
        }
        _catalogItemDict.Clear();
        _itemPool.Clear();
    }

    private void OnCatalogClicked(AnniversaryCatalog.CatalogType catalogType, int catalogIndex)
    {
        // The previous tab's slots are released first, so switching tabs replaces the right column
        // rather than appending to it.
        ClearRightData();
        var iapMainInfoList = ConfigManager.inst.DB_AnniversaryIapMain.GetAnniversaryIapMainInfoList();
        // catalogIndex is the catalog type number, so this picks every package of the clicked tab.
        iapMainInfoList = iapMainInfoList.FindAll(x => x.type == catalogIndex);
        if (iapMainInfoList != null && iapMainInfoList.Count > 0)
        {
            // Sorted ascending by order: orders 3, 1, 2 are shown as 1, 2, 3.
            iapMainInfoList.Sort((a, b) => { return a.order.CompareTo(b.order); });
            for (int i = 0; i < iapMainInfoList.Count; i++)
            {
                // Packages with nothing left are skipped; one the server has not reported yet
                // counts its config BuyMax through GetIapPackageRemained.
                if (AnniversaryIapPayload.Instance.GetIapPackageRemained(iapMainInfoList[i].internalId) != 0)
                {
                    var iapSlot = GenerateRightSlot(iapMainInfoList[i]);
                    // If the second of three sorted packages is sold out, the keys are 0 and 2.
                    _iapPackageItemDict.Add(i, iapSlot);
                }
            }
        }
        // The placeholder is re-evaluated against the new slots before the table is laid out.
        RefreshNoPackage();
        RepositionRight();
    }

    private AnniversaryIapSlot GenerateRightSlot(AnniversaryIapMainInfo iapMainInfo)
    {
        _itemPool.Initialize(_iapPackageItemPrefab, _iapPackageItemRoot);
        GameObject go = _itemPool.AddChild(_iapPackageTable.gameObject);
        NGUITools.SetActive(go, true);
        var iapSlot = go.GetComponent<AnniversaryIapSlot>();
        iapSlot.SetData(iapMainInfo);
        return iapSlot;
    }

    private void RepositionRight()
    {
        _iapPackageTable.repositionNow = true;
        _iapPackageTable.Reposition();
        _iapPackageScrollView.ResetPosition();
    }

    private void ClearRightData()
    {
        foreach (var item in _iapPackageItemDict)
        {
            // Each slot is cleared and deactivated before release so a reused object starts blank.
            item.Value.ClearData();
            var go = item.Value.gameObject;
            go.SetActive(false);
            _itemPool.Release(go);
        }
        _iapPackageItemDict.Clear();
        _itemPool.Clear();
    }
}
