/*
 * Lists finished auction records that are passed in through the popup parameter. OnShow stores the
 * type and the list, readies the pool and fills the table. The title depends on the auction type.
 * Each record gets a pooled renderer, stored in _itemDict under its index. The empty-state node is
 * shown when there are no records, and then the table and scroll view are laid out.
 */
using System.Collections.Generic;
using UnityEngine;

public class AuctionHallRecordPopup : UI.Popup
{
    public GameObject noAuctionRecordNode;

    public UILabel panelTitle;
    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    private AuctionHelper.AuctionType _auctionType;
    private List<AuctionRecordItemInfo> _auctionRecordItemInfoList;

    private Dictionary<int, AuctionRecordItemRenderer> _itemDict = new Dictionary<int, AuctionRecordItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // When the parameter is not a Paramter, the type and list kept from the previous show are
        // used.
        Paramter param = orgParam as Paramter;
        if (null != param)
        {
            _auctionType = param.auctionType;
            _auctionRecordItemInfoList = param.auctionRecordItemInfoList;
        }

        _itemPool.Initialize(itemPrefab, itemRoot);

        ShowRecordContent();
    }

    public void OnCloseBtnPressed()
    {
        UI.UIManager.inst.ClosePopup(ID, null);
    }

    public class Paramter : UI.Popup.PopupParameter
    {
        public AuctionHelper.AuctionType auctionType;
        public List<AuctionRecordItemInfo> auctionRecordItemInfoList;
    }

    private void ShowRecordContent()
    {
        // Renderers from the previous show are released first, because the keys below start again
        // at 0 and Dictionary.Add throws on a duplicate key.
        ClearData();
        switch (_auctionType)
        {
            case AuctionHelper.AuctionType.PUBLIC_AUCTION:
            // Public and world auctions share one title. A type not listed here leaves the title
            // text as it was.
            case AuctionHelper.AuctionType.WORLD_AUCTION:
                panelTitle.text = Utils.XLAT("exchange_auction_uppercase_auction_history");
                break;

            case AuctionHelper.AuctionType.NON_PUBLIC_AUCTION:
                panelTitle.text = Utils.XLAT("exchange_black_market_uppercase_black_market_history");
                break;
        }

        if (null != _auctionRecordItemInfoList)
        {
            for (int i = 0; i < _auctionRecordItemInfoList.Count; i++)
            {
                AuctionRecordItemRenderer itemRenderer = CreateItemRenderer(_auctionRecordItemInfoList[i]);

                _itemDict.Add(i, itemRenderer);
            }
        }

        // The empty-state node is shown both for a null list and for an empty one.
        NGUITools.SetActive(noAuctionRecordNode, null == _auctionRecordItemInfoList || _auctionRecordItemInfoList.Count <= 0);

        Reposition();
    }

    private void ClearData()
    {
        foreach (KeyValuePair<int, AuctionRecordItemRenderer> pair in _itemDict)
        {
            GameObject itemRenderer = pair.Value.gameObject;
            itemRenderer.SetActive(false);
            _itemPool.Release(itemRenderer);
        }

        _itemDict.Clear();
        _itemPool.Clear();
    }

    /// <summary>
    /// Forces an immediate table layout, then returns the scroll view to its start.
    /// </summary>
    private void Reposition()
    {
        table.repositionNow = true;
        table.Reposition();

        scrollView.ResetPosition();
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    private AuctionRecordItemRenderer CreateItemRenderer(AuctionRecordItemInfo itemInfo)
    {
        GameObject itemRenderer = _itemPool.AddChild(table.gameObject);
        itemRenderer.SetActive(true);

        AuctionRecordItemRenderer auctionRecordItemInfo = itemRenderer.GetComponent<AuctionRecordItemRenderer>();
        auctionRecordItemInfo.SetData(itemInfo);

        return auctionRecordItemInfo;
    }
}
