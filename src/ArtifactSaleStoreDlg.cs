/*
 * Shows the artifact sale store: a gold balance label, a table of regular shop items from config
 * sorted by priority, and a special-sale view. OnShow prepares the item pool and subscribes to
 * user-data updates before building anything, and OnHide unsubscribes and tears down both the
 * table rows and the special view. Each row's onBuyFinished is wired back to this dialog, so a
 * purchase refreshes the special-sale view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DB;
using UI;


public class ArtifactSaleStoreDlg : Dialog
{
    public UILabel currency;
    public ArtifactSpecialSaleView specialSaleView;
    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    /// <summary>
    /// Rows keyed by their position after sorting.
    /// </summary>
    private Dictionary<int, ArtifactNormalSaleItemRenderer> _itemDict = new Dictionary<int, ArtifactNormalSaleItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        _itemPool.Initialize(itemPrefab, itemRoot);
        AddEventHandler();
        UpdateTips();
        UpdateUI();
        UpdateSpecialSaleUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        RemoveEventHandler();
        ClearData();
        specialSaleView.ClearData();
    }

    private void UpdateTips()
    {
        currency.text = Utils.FormatThousands(PlayerData.inst.userData.currency.gold.ToString());
    }

    private void UpdateUI()
    {
        // Old rows are pooled first, so repeated calls do not stack duplicate rows.
        ClearData();
        var _shopInfoList = ConfigManager.inst.DB_ArtifactShop.GetArtifactShopInfoList();
        if (_shopInfoList != null)
        {
            // Sorts the returned list in place by ascending priority, so lower values come first;
            // List.Sort is not stable, so items with equal priority can come out in any order.
            _shopInfoList.Sort((ArtifactShopInfo a, ArtifactShopInfo b) =>
            {
                return a.priority.CompareTo(b.priority);
            });

            for (int i = 0; i < _shopInfoList.Count; ++i)
            {
                ArtifactNormalSaleItemRenderer _shopItemRenderer = CreateItemRenderer(_shopInfoList[i]);
                _itemDict.Add(i, _shopItemRenderer);
            }
        }
        Reposition();
    }

    private void UpdateSpecialSaleUI()
    {
        specialSaleView.UpdateUI();
    }

    private void OnArtifactBuyFinished()
    {
        UpdateSpecialSaleUI();
    }

    private void ClearData()
    {
        foreach (var _item in _itemDict)
        {
            // Each row drops its user-data handler and this dialog's buy handler before it is
            // pooled, so a reused row does not fire stale handlers.
            _item.Value.ClearData();
            _item.Value.onBuyFinished -= OnArtifactBuyFinished;
            var go = _item.Value.gameObject;
            go.SetActive(false);
            _itemPool.Release(go);
        }
        _itemDict.Clear();
        _itemPool.Clear();
    }

    private void Reposition()
    {
        // Same layout reset as ArtifactDlg: lay the table out now, reset scrolling, and re-enable
        // the scroll view.
        table.repositionNow = true;
        table.Reposition();

        scrollView.ResetPosition();
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    private ArtifactNormalSaleItemRenderer CreateItemRenderer(ArtifactShopInfo artifactShopInfo)
    {
        var go = _itemPool.AddChild(table.gameObject);
        go.SetActive(true);
        var _normalSaleItemRenderer = go.GetComponent<ArtifactNormalSaleItemRenderer>();
        _normalSaleItemRenderer.SetData(artifactShopInfo);
        _normalSaleItemRenderer.onBuyFinished += OnArtifactBuyFinished;
        return _normalSaleItemRenderer;
    }

    private void OnUserDataUpdated(long uid)
    {
        // Only the local player's updates change the gold label.
        if (uid == PlayerData.inst.uid)
        {
            UpdateTips();
        }
    }

    public void OnBuyGoldBtnPressed()
    {
        Utils.ShowIAPStore(null);
    }

    private void AddEventHandler()
    {
        DBManager.inst.DB_User.onDataUpdate += OnUserDataUpdated;
    }
    private void RemoveEventHandler()
    {
        DBManager.inst.DB_User.onDataUpdate -= OnUserDataUpdated;
    }
}
