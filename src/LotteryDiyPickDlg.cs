/*
 * A reward-picking dialog in which the player fills nine slots with rewards drawn from tabbed
 * categories, then saves the selection to the server. The left table holds nine fixed slots filled
 * in pick order. The right table lists the current tab's rewards and is rebuilt from a pool
 * whenever the tab changes. Pressing any item renderer toggles that reward in
 * _pickedRewardDataList, the shared state from which both tables are refreshed. Each category has
 * a pick limit, and reaching it moves the dialog on to the next tab. Confirming with all nine
 * picked sends the ids and opens the play dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class LotteryDiyPickDlg : UI.Dialog
{
    /// <summary>
    /// Exact number of picks needed to confirm, and the number of left slots created.
    /// </summary>
    const int PICKED_TOTAL_REWARD = 9;

    public UIToggle[] tabCategories;
    public UILabel panelTitle;
    public GameObject freeBadgeNode;
    public UITexture panelBkgFrame;

    public UITexture currentPropsTexture;
    public UILabel currentPropsCountText;

    public GameObject itemTipsNode;
    public UILabel itemName;
    public UILabel itemDetail;

    public UILabel pickRankHint;
    public Animation pickRankHintAnim;

    public UIScrollView leftScrollView;
    public UITable leftTable;
    public GameObject leftItemPrefab;
    public GameObject leftItemRoot;

    public UIScrollView rightScrollView;
    public UITable rightTable;
    public GameObject rightItemPrefab;
    public GameObject rightItemRoot;

    Color pickHintTextColor;
    /// <summary>
    /// Left entries are keyed by slot index 0 to 8; right entries are keyed by position in the
    /// current tab's reward list.
    /// </summary>
    Dictionary<int, LotteryDiyItemRenderer> _leftItemDict = new Dictionary<int, LotteryDiyItemRenderer>();
    Dictionary<int, LotteryDiyItemRenderer> _rightItemDict = new Dictionary<int, LotteryDiyItemRenderer>();

    GameObjectPool _leftItemPool = new GameObjectPool();
    GameObjectPool _rightItemPool = new GameObjectPool();

    /// <summary>
    /// Stays -1 until OnTabToggleUpdate records a selected tab; while it is -1, category lookups
    /// use key 0.
    /// </summary>
    int _curPickedTab = -1;
    /// <summary>
    /// Picks in the order they were made, with no two sharing an id; this order decides which left
    /// slot shows each pick.
    /// </summary>
    List<LotteryDiyBaseData.RewardData> _pickedRewardDataList = new List<LotteryDiyBaseData.RewardData>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Selects the first tab before the content below is built for tab 0.
        tabCategories[0].value = true;
        // Caches the label's normal color so ResetHintColor can restore it after the red flash.
        pickHintTextColor = pickRankHint.color;
        // Both pools must be initialized before any CreateItemRenderer call, which the Show calls
        // below make.
        _leftItemPool.Initialize(leftItemPrefab, leftItemRoot);
        _rightItemPool.Initialize(rightItemPrefab, rightItemRoot);
        AddEventHandler();

        ShowMainContent();
        ShowProps();
        ShowLotteryLeftContent();
        // Builds tab 0's rewards directly rather than waiting for a toggle callback.
        ShowLotteryRightContent(0);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        HideTips();
        RemoveEventHandler();
        // Unhooks renderer callbacks and returns the objects to the pools; ClearCachedData then
        // empties the picks so the next OnShow starts with no picks.
        ClearData(LotteryDiyPayload.LotteryArea.LEFT);
        ClearData(LotteryDiyPayload.LotteryArea.RIGHT);
        ClearCachedData();
    }

    public void OnPickConfirmBtnPressed()
    {
        // With fewer than nine picks nothing is sent; the dialog may jump to another tab and
        // flashes the limit hint instead.
        if (_pickedRewardDataList.Count != PICKED_TOTAL_REWARD)
        {
            CheckTabPageSkip();
            ShowPickTips();
        }
        else
        {
            string title = Utils.XLAT("event_lucky_draw_confirm_prize_title");
            string msg = Utils.XLAT("event_lucky_draw_confirm_prize_description");
            string yesText = ScriptLocalization.Get("id_uppercase_confirm", true);
            string noText = ScriptLocalization.Get("id_uppercase_cancel", true);
            UIManager.inst.ShowConfirmationBox(title, msg, yesText, noText, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, delegate
            {
                // Collects the picked ids in pick order for the "selected" parameter.
                ArrayList idList = new ArrayList();
                for (int i = 0; i < _pickedRewardDataList.Count; i++)
                {
                    idList.Add(_pickedRewardDataList[i].id);
                }
                Hashtable param = new Hashtable();
                param.Add("uid", PlayerData.inst.uid);
                param.Add("selected", idList.ToArray());
                // On success the response is decoded into the shared lottery data before the play
                // dialog opens; on failure nothing changes and the picks stay in place.
                RequestManager.inst.SendRequest("casino:saveLottery", param, delegate(bool result, object data)
                {
                    if (result)
                    {
                        LotteryDiyPayload.Instance.LotteryData.Decode(data as Hashtable);
                        UIManager.inst.OpenDlg("LotteryDiy/LotteryDiyPlayDlg", null, true, true, true);
                    }
                }, true);
            }, null, null);
        }
    }

    public void OnFreeRewardBtnPressed()
    {
        // Server data is refreshed before the popup opens; the popup's claim callback re-runs
        // ShowMainContent so the free badge follows HasFreeReward.
        LotteryDiyPayload.Instance.RequestServerData((result, data) =>
        {
            if (result)
            {
                var parameter = new LotteryDiyFreeRewardPopup.Parameter
                {
                    freeClaimedHandler = () => ShowMainContent()
                };
                UIManager.inst.OpenPopup("LotteryDiy/LotteryDiyFreeRewardPopup", parameter);
            }
        });
    }

    public void OnTabToggleUpdate()
    {
        // Reacts only when a different tab becomes selected; -1, meaning no toggle is on, is
        // ignored.
        int picketTab = GetPickedTabIndex();
        if (picketTab != _curPickedTab && picketTab >= 0)
        {
            _curPickedTab = picketTab;
            ShowLotteryRightContent(_curPickedTab);
            ShowLotteryRankInfo(_curPickedTab);
        }
    }

    void ShowPickTips()
    {
        StopCoroutine(ResetHintColor(0f));
        // The hint turns red, and ResetHintColor restores the cached color once the animation
        // clip's length has passed.
        pickRankHint.color = Color.red;
        if (pickRankHintAnim != null)
        {
            pickRankHintAnim.Play();
            StartCoroutine(ResetHintColor(pickRankHintAnim.clip.length));
        }
    }

    IEnumerator ResetHintColor(float delay)
    {
        yield return new WaitForSeconds(delay);
        pickRankHint.color = pickHintTextColor;
    }

    void ShowMainContent()
    {
        panelTitle.text = Utils.XLAT(LotteryDiyPayload.Instance.LotteryData.Title);
        BuilderFactory.Instance.HandyBuild(panelBkgFrame, "Texture/STATIC_TEXTURE/bg_diy_lottery", null, false, true, string.Empty);
        // The badge is shown only while the lottery data reports a free reward.
        NGUITools.SetActive(freeBadgeNode, LotteryDiyPayload.Instance.LotteryData.HasFreeReward);
    }

    void ShowProps()
    {
        OnItemDataChanged(LotteryDiyPayload.Instance.LotteryData.SpendItem);
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(LotteryDiyPayload.Instance.LotteryData.SpendItem);
        if (item != null)
        {
            BuilderFactory.Instance.HandyBuild(currentPropsTexture, item.ImagePath, null, true, false, string.Empty);
        }
    }

    /// <summary>
    /// Also runs through DB_Item.onDataChanged; any other item id is ignored, and the count shown
    /// is read from LotteryData, not from the changed item.
    /// </summary>
    void OnItemDataChanged(int itemId)
    {
        if (itemId == LotteryDiyPayload.Instance.LotteryData.SpendItem)
        {
            currentPropsCountText.text = Utils.FormatThousands(LotteryDiyPayload.Instance.LotteryData.SpendItemCount.ToString());
        }
    }

    /// <summary>
    /// Returns the index of the first toggle that is on, or -1 when none is.
    /// </summary>
    int GetPickedTabIndex()
    {
        for (int i = 0; i < tabCategories.Length; i++)
        {
            if (tabCategories[i].value)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Tab i maps to category key i + 1. For tab 0 the hint gets "0" = 1, "1" = LimitCount and "2"
    /// = the category's reward count, for example 1, 2 and 6. If the key is missing, the previous
    /// text stays.
    /// </summary>
    void ShowLotteryRankInfo(int curTab)
    {
        Dictionary<int, LotteryDiyBaseData.LotteryDiyReward> lotteryRewards = LotteryDiyPayload.Instance.LotteryData.LotteryRewards;
        Dictionary<string, string> dic = new Dictionary<string, string>();
        if (lotteryRewards != null && lotteryRewards.ContainsKey(curTab + 1))
        {
            int totalCount = lotteryRewards[curTab + 1].RewardData.Count;
            int limitCount = lotteryRewards[curTab + 1].LimitCount;
            dic.Add("0", (curTab + 1).ToString());
            dic.Add("1", limitCount.ToString());
            dic.Add("2", totalCount.ToString());
            pickRankHint.text = ScriptLocalization.GetWithPara("event_lucky_draw_choose_prize_conditions", dic, true);
        }
    }

    void ShowLotteryLeftContent()
    {
        ClearData(LotteryDiyPayload.LotteryArea.LEFT);
        for (int i = 0; i < PICKED_TOTAL_REWARD; i++)
        {
            LotteryDiyItemRenderer itemRenderer = CreateItemRenderer(null, LotteryDiyPayload.LotteryArea.LEFT);
            _leftItemDict.Add(i, itemRenderer);
        }
        Reposition(LotteryDiyPayload.LotteryArea.LEFT);
    }

    /// <summary>
    /// Rebuilds the right table for a tab; if its category key is missing, the table is left empty,
    /// though the status refresh and reposition still run.
    /// </summary>
    void ShowLotteryRightContent(int curTab)
    {
        ClearData(LotteryDiyPayload.LotteryArea.RIGHT);
        Dictionary<int, LotteryDiyBaseData.LotteryDiyReward> lotteryRewards = LotteryDiyPayload.Instance.LotteryData.LotteryRewards;
        if (lotteryRewards != null && lotteryRewards.ContainsKey(curTab + 1))
        {
            int totalCount = lotteryRewards[curTab + 1].RewardData.Count;            
            for (int i = 0; i < totalCount; i++)
            {
                LotteryDiyItemRenderer itemRenderer = CreateItemRenderer(lotteryRewards[curTab + 1].RewardData[i], LotteryDiyPayload.LotteryArea.RIGHT);
                _rightItemDict.Add(i, itemRenderer);
            }
        }
        UpdateLotteryRewardStatus();
        Reposition(LotteryDiyPayload.LotteryArea.RIGHT);
    }

    /// <summary>
    /// Every right item is first marked unpicked, then marked picked when its reward id matches any
    /// entry in the pick list.
    /// </summary>
    void UpdateLotteryRewardStatus()
    {
        if (_rightItemDict != null)
        {
            foreach (LotteryDiyItemRenderer item in _rightItemDict.Values)
            {
                item.UpdateLotteryItemStatus(false);
                if (item.RewardData != null)
                {
                    for (int i = 0; i < _pickedRewardDataList.Count; i++)
                    {
                        if (item.RewardData.id == _pickedRewardDataList[i].id)
                        {
                            item.UpdateLotteryItemStatus(true);                             
                        }         
                    }
                }
            }
        }
    }

    /// <summary>
    /// Slots 0 to count - 1 show the picks in order and the rest are emptied. For example, three
    /// picks fill slots 0, 1 and 2 and clear slots 3 to 8, so removing a pick shifts later picks
    /// one slot left.
    /// </summary>
    void UpdateLeftPickedContent()
    {
        int pickedCount = 0;
        {
            for (pickedCount = 0; pickedCount < _pickedRewardDataList.Count; pickedCount++)
            {
                if (_leftItemDict.ContainsKey(pickedCount))
                {
                    _leftItemDict[pickedCount].SetData(_pickedRewardDataList[pickedCount], LotteryDiyPayload.LotteryArea.LEFT, -1, false);
                }
            }

            int emptyRewardCount = PICKED_TOTAL_REWARD - pickedCount;
            if (emptyRewardCount > 0)
            {
                for (int i = pickedCount; i < PICKED_TOTAL_REWARD; i++)
                {
                    if (_leftItemDict.ContainsKey(i))
                    {
                        _leftItemDict[i].SetData(null, LotteryDiyPayload.LotteryArea.LEFT, -1, false);                        
                    }
                }
            }                        
        }
    }
    
    /// <summary>
    /// Toggles a reward by id; empty left slots pass null and are ignored. Because left and right
    /// renderers share this handler, pressing a filled left slot removes that pick. A reward
    /// already picked can always be removed, even when its tab is at its limit. A new pick is
    /// refused with the hint flash when the current tab is at its limit, and is silently dropped
    /// once nine are picked.
    /// </summary>
    void OnItemSinglePressed(LotteryDiyBaseData.RewardData rewardData)
    {
        if (rewardData == null)
        {
            return;
        }
        HideTips();
        if (!CheckCurTabSelectable() && !IsPickedRewardDataExist(rewardData))
        {
            ShowPickTips();
            return;
        }

        if (IsPickedRewardDataExist(rewardData))
        {
            _pickedRewardDataList.RemoveAll(x => x.id == rewardData.id);
        }
        else
        {
            if (_pickedRewardDataList.Count < PICKED_TOTAL_REWARD)
            {
                _pickedRewardDataList.Add(rewardData);
            }
        }
        UpdateLeftPickedContent();
        UpdateLotteryRewardStatus();
        CheckTabPageSkip();
    }

    /// <summary>
    /// Counts the picks whose ids appear in the current tab's category and returns false once that
    /// count reaches LimitCount. For example, with a limit of 2 and two picks from this tab, it
    /// returns false. It returns true when the category key is missing.
    /// </summary>
    bool CheckCurTabSelectable()
    {
        int curSelectedCount = 0;
        Dictionary<int, LotteryDiyBaseData.LotteryDiyReward> lotteryRewards = LotteryDiyPayload.Instance.LotteryData.LotteryRewards;
        if (lotteryRewards != null && lotteryRewards.ContainsKey(_curPickedTab + 1))
        {
            List<LotteryDiyBaseData.RewardData> curShowRewardList = lotteryRewards[_curPickedTab + 1].RewardData;
            for (int i = 0; i < curShowRewardList.Count; i++)
            {
                for (int rewardIdx = 0; rewardIdx < _pickedRewardDataList.Count; rewardIdx++)
                {
                    if (curShowRewardList[i].id == _pickedRewardDataList[rewardIdx].id)
                    {
                        curSelectedCount++;
                    }
                }
            }

            if (curSelectedCount >= lotteryRewards[_curPickedTab + 1].LimitCount)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Does nothing once nine are picked. When the current category has reached its limit, it turns
    /// on the next tab's toggle, rebuilds the right table for it and calls itself with that tab.
    /// The next index counts on from checkTab when given, otherwise from _curPickedTab, and wraps
    /// to 0 at lotteryRewards.Count. For example, with three categories, tab 2 is followed by tab
    /// 0. The count and limit are always read for _curPickedTab + 1.
    /// </summary>
    void CheckTabPageSkip(int checkTab = -1)
    {
        if (_pickedRewardDataList.Count == PICKED_TOTAL_REWARD)
        {
            return;
        }
        int curSelectedCount = 0;
        int nextTabPage = checkTab >= 0 ? checkTab : _curPickedTab;
        Dictionary<int, LotteryDiyBaseData.LotteryDiyReward> lotteryRewards = LotteryDiyPayload.Instance.LotteryData.LotteryRewards;
        if (lotteryRewards != null && lotteryRewards.ContainsKey(_curPickedTab + 1))
        {
            List<LotteryDiyBaseData.RewardData> curShowRewardList = lotteryRewards[_curPickedTab + 1].RewardData;
            for (int i = 0; i < curShowRewardList.Count; i++)
            {
                for (int rewardIdx = 0; rewardIdx < _pickedRewardDataList.Count; rewardIdx++)
                {
                    if (curShowRewardList[i].id == _pickedRewardDataList[rewardIdx].id)
                    {
                        curSelectedCount++;
                    }
                }
            }

            nextTabPage = nextTabPage + 1;
            if (nextTabPage == lotteryRewards.Count)
            {
                nextTabPage = 0;
            }

            if (curSelectedCount >= lotteryRewards[_curPickedTab + 1].LimitCount && nextTabPage < lotteryRewards.Count)
            {
                tabCategories[nextTabPage].value = true;
                ShowLotteryRightContent(nextTabPage);
                CheckTabPageSkip(nextTabPage);
            }
        }
    }

    /// <summary>
    /// Matches by id, so a different RewardData instance with the same id counts as picked.
    /// </summary>
    bool IsPickedRewardDataExist(LotteryDiyBaseData.RewardData rewardData)
    {
        LotteryDiyBaseData.RewardData tempData = _pickedRewardDataList.Find(x => x.id == rewardData.id);
        return tempData != null;
    }

    /// <summary>
    /// Entries with no reward, such as empty slots, show nothing. Because the hide coroutine is
    /// started and stopped by name, a new tip cancels the previous 3.5 second timer. The tip node
    /// is activated only when item static info is found, but the timer restarts either way.
    /// </summary>
    void OnItemTipsDisplay(LotteryDiyBaseData.RewardData rewardData, LotteryDiyPayload.LotteryArea lotteryArea, Vector3 itemPosition)
    {
        if (rewardData == null)
        {
            return;
        }
        StopCoroutine("HideItemTips");
        UpdateItemTipsPosition(lotteryArea, itemPosition);
        ItemStaticInfo staticInfo = ConfigManager.inst.DB_Items.GetItem(rewardData.itemId);
        if (staticInfo != null)
        {
            itemName.text = staticInfo.LocName;
            itemDetail.text = staticInfo.LocDescription;
            NGUITools.SetActive(itemTipsNode, true);
        }
        StartCoroutine("HideItemTips");
    }

    /// <summary>
    /// Offsets are added to the item's local position. For example, a right-side item at (100, 50,
    /// 0) puts the tip at (20, 250, 0), while left-side items get the larger (-700, 400) offset.
    /// </summary>
    void UpdateItemTipsPosition(LotteryDiyPayload.LotteryArea lotteryArea, Vector3 itemPosition)
    {
        float offsetX = 0;
        float offsetY = 0;
        if (lotteryArea == LotteryDiyPayload.LotteryArea.RIGHT)
        {
            offsetX = -80;
            offsetY = 200;
        }
        else
        {
            offsetX = -700;
            offsetY = 400;
        }
        itemTipsNode.transform.localPosition = new Vector3(itemPosition.x + offsetX, itemPosition.y + offsetY, itemPosition.z);        
    }

    IEnumerator HideItemTips()
    {
        yield return new WaitForSeconds(3.5f);
        NGUITools.SetActive(itemTipsNode, false);
    }

    void HideTips()
    {
        NGUITools.SetActive(itemTipsNode, false);
    }
    
    /// <summary>
    /// Both callbacks are unsubscribed before each object goes back to the pool. CreateItemRenderer
    /// subscribes them again on reuse, so skipping this would make a reused renderer call each
    /// handler more than once.
    /// </summary>
    void ClearData(LotteryDiyPayload.LotteryArea lotteryArea)
    {
        Dictionary<int, LotteryDiyItemRenderer> curDict = null;
        GameObjectPool curPool = null;
        if (lotteryArea == LotteryDiyPayload.LotteryArea.RIGHT)
        {
            curDict = _rightItemDict;
            curPool = _rightItemPool;
        }
        else
        {
            curDict = _leftItemDict;
            curPool = _leftItemPool;
        }
        foreach (var oneItem in curDict)
        {
            oneItem.Value.onItemTipsDisplay -= OnItemTipsDisplay;
            oneItem.Value.onItemSinglePressed -= OnItemSinglePressed;
            GameObject item = oneItem.Value.gameObject;
            item.SetActive(false);
            curPool.Release(item);
        }
        curDict.Clear();
        curPool.Clear();
    }

    void ClearCachedData()
    {
        if (_pickedRewardDataList != null)
        {
            _pickedRewardDataList.Clear();
        }
    }

    /// <summary>
    /// Forces the table layout at once and resets the scroll view to its start, so the rebuilt
    /// items appear from the top.
    /// </summary>
    void Reposition(LotteryDiyPayload.LotteryArea lotteryArea)
    {
        UITable curTable = null;
        UIScrollView curScrollView = null;
        if (lotteryArea == LotteryDiyPayload.LotteryArea.RIGHT)
        {
            curTable = rightTable;
            curScrollView = rightScrollView;
        }
        else
        {
            curTable = leftTable;
            curScrollView = leftScrollView;
        }
        curTable.repositionNow = true;
        curTable.Reposition();
        curScrollView.ResetPosition();
        curScrollView.gameObject.SetActive(false);
        curScrollView.gameObject.SetActive(true);
    }

    /// <summary>
    /// Takes an object from the area's pool, parented under its table, and activates it. It then
    /// sets the reward, or null for an empty slot, and subscribes the two callbacks that ClearData
    /// later removes.
    /// </summary>
    LotteryDiyItemRenderer CreateItemRenderer(LotteryDiyBaseData.RewardData rewardData, LotteryDiyPayload.LotteryArea lotteryArea)
    {
        GameObjectPool curPool = null;
        UITable curTable = null;        
        if (lotteryArea == LotteryDiyPayload.LotteryArea.RIGHT)
        {
            curPool = _rightItemPool;
            curTable = rightTable;
        }
        else
        {
            curPool = _leftItemPool;
            curTable = leftTable;
        }
        GameObject item = curPool.AddChild(curTable.gameObject);        
        item.SetActive(true);

        LotteryDiyItemRenderer itemRenderer = item.GetComponent<LotteryDiyItemRenderer>();
        itemRenderer.SetData(rewardData, lotteryArea, -1, false);
        itemRenderer.onItemTipsDisplay += OnItemTipsDisplay;
        itemRenderer.onItemSinglePressed += OnItemSinglePressed;
        return itemRenderer;
    }

    /// <summary>
    /// Paired with RemoveEventHandler: subscribed in OnShow, removed in OnHide.
    /// </summary>
    void AddEventHandler()
    {
        DBManager.inst.DB_Item.onDataChanged += OnItemDataChanged;
    }

    void RemoveEventHandler()
    {
        DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        
    }
}
