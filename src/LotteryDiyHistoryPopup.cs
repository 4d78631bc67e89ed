/*
 * Popup listing the previous lottery rewards. On show it returns earlier rows to a pool, builds
 * one renderer per entry of the payload's LotteryPrevItemDict on the grid, and repositions the
 * grid and scroll view. Each renderer reports taps through onItemTipsDisplay, which fills and
 * places a tip with the item's name and description and hides it 3.5 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using I2.Loc;

public class LotteryDiyHistoryPopup : Popup
{
    public GameObject itemTipsNode;
    public UILabel itemName;
    public UILabel itemDetail;
    public UIScrollView scrollView;
    public UIGrid grid;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    private Dictionary<int, LotteryDiyItemRenderer> _itemDict = new Dictionary<int, LotteryDiyItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        _itemPool.Initialize(itemPrefab, itemRoot);
        ShowLotteryHistoryContent();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void OnItemTipsDisplay(LotteryDiyBaseData.RewardData rewardData, LotteryDiyPayload.LotteryArea lotteryArea, Vector3 itemPosition)
    {
        if (rewardData == null)
            return;

        // The hide coroutine is started and stopped by name, so a new tap cancels the pending hide
        // and restarts the 3.5 second timer.
        StopCoroutine("HideItemTips");

        UpdateItemTipsPosition(lotteryArea, itemPosition);

        var item = ConfigManager.inst.DB_Items.GetItem(rewardData.itemId);
        if (item != null)
        {
            itemName.text = item.LocName;
            itemDetail.text = item.LocDescription;

            NGUITools.SetActive(itemTipsNode, true);
        }

        StartCoroutine("HideItemTips");
    }

    private void UpdateItemTipsPosition(LotteryDiyPayload.LotteryArea lotteryArea, Vector3 itemPosition)
    {
        //Current ui style focus on left direction
        float itemTipsRectWidth = -500f;
        float itemTipsRectHeight = 25f;
        // The tip is placed 500 units left of the item and 25 up: an item at (100, 40, 0) puts it
        // at (-400, 65, 0).
        itemTipsNode.transform.localPosition = new Vector3(itemPosition.x + itemTipsRectWidth, itemPosition.y + itemTipsRectHeight , itemPosition.z);
    }

    private IEnumerator HideItemTips()
    {
        yield return new WaitForSeconds(3.5f);

        NGUITools.SetActive(itemTipsNode, false);
    }

    private void ShowLotteryHistoryContent()
    {
        ClearData();

        Dictionary<int, LotteryDiyBaseData.RewardData> itemDict = LotteryDiyPayload.Instance.LotteryData.LotteryPrevItemDict;
        if (itemDict != null)
        {
            // Keys are read as 1 to Count in order, and any key outside that range is skipped;
            // with keys 1, 2 and 5, only the first two rows are shown.
            for (int index = 1; index <= itemDict.Count; ++index)
            {
                if (itemDict.ContainsKey(index))
                {
                    var item = CreateItemRenderer(itemDict[index], LotteryDiyPayload.LotteryArea.RIGHT);
                    _itemDict.Add(index, item);
                }
            }
        }

        Reposition();
    }

    private void ClearData()
    {
        foreach (var pair in _itemDict)
        {
            // Unsubscribing before pooling keeps a reused renderer from calling this handler
            // twice.
            pair.Value.onItemTipsDisplay -= OnItemTipsDisplay;

            var itemGO = pair.Value.gameObject;
            itemGO.SetActive(false);
            _itemPool.Release(itemGO);
        }

        _itemDict.Clear();
        _itemPool.Clear();
    }

    private void Reposition()
    {
        grid.repositionNow = true;
        grid.Reposition();
        scrollView.ResetPosition();

        // Turning the scroll view object off and on again runs its OnDisable and OnEnable after
        // the grid has moved.
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    private LotteryDiyItemRenderer CreateItemRenderer(LotteryDiyBaseData.RewardData rewardData, LotteryDiyPayload.LotteryArea lotteryArea)
    {
        var itemGO = _itemPool.AddChild(grid.gameObject);
        itemGO.SetActive(true);

        var item = itemGO.GetComponent<LotteryDiyItemRenderer>();
        item.SetData(rewardData, lotteryArea, -1, true);
        item.onItemTipsDisplay += OnItemTipsDisplay;

        return item;
    }
}
