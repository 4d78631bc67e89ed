/*
 * Shows an active round: reward rows placed into fixed slots, the props count and expiry, and a
 * give-up or finish control. OnShow captures the label colour, subscribes to item, user and
 * per-second events, and fills every part from MarksmanPayload's cached data. OnHide unsubscribes
 * and returns the rows to the pool. Each row reports clicks through onMarkFrameClicked, which
 * redraws the rows, the button text and the abandon price, and plays a collection animation when
 * the slot index is positive. Giving up refreshes the rewards on the server and switches to the
 * pick dialog on success.
 */
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class MarksmanPlayDlg : UI.Dialog
{
    public UITexture npcTexture;
    public UITexture propsTexture;
    public UILabel propsText;
    public UILabel propsValidTimeText;
    public UILabel finishedButtonText;
    public UILabel abandonNeedGoldText;
    public UIButton paidAbandonButton;
    public UIButton freeAbandonButton;

    public GameObject itemPrefab;
    /// <summary>
    /// Slot anchors. A reward whose RewardStayIndex is N is placed under itemParents[N-1], so valid
    /// indexes run from 1 to itemParents.Length.
    /// </summary>
    public Transform[] itemParents;

    private string _propsImagePath;
    private Color _abandonButtonTextOriginColor;

    private Dictionary<string, string> _propsValidTimeParam = new Dictionary<string, string>();
    /// <summary>
    /// Keyed by the reward's position in RewardDataList, not by its slot. A reward outside the slot
    /// range gets no entry, so keys can have gaps.
    /// </summary>
    private Dictionary<int, MarksmanRewardItemRenderer> _itemDict = new Dictionary<int, MarksmanRewardItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Read before UpdateAbandonUI runs, so a red label is never saved as the original colour.
        _abandonButtonTextOriginColor = abandonNeedGoldText.color;
        AddEventHandler();
        // Runs the per-second handler once so the props text is filled before the first tick.
        OnSecondEvent(0);
        UpdateNpcUI();
        UpdatePropsUI();
        UpdateAbandonUI();
        UpdateButtonUI();

        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        RemoveEventHandler();
        ClearData();
    }

    #region ButtonClicked
    public void OnPropsButtonClicked()
    {
        Utils.ShowIAPStore();
    }

    public void OnHelpButtonClicked()
    {
        MarksmanPayload.Instance.ShowMarksmanHelp();
    }

    /// <summary>
    /// When ShootDone is true the refresh runs at once. Otherwise a confirmation box asks first,
    /// and the same refresh runs from its OK callback. In both cases the pick dialog opens only
    /// after a successful refresh.
    /// </summary>
    public void OnGiveUpButtonClicked()
    {
        if (MarksmanPayload.Instance.TempMarksmanData.ShootDone)
        {
            MarksmanPayload.Instance.RefreshMarksmanRewards((ret, data) =>
            {
                if ((bool)ret)
                {
                    MarksmanPayload.Instance.ShowMarksmanPickScene();
                }
            });
        }
        else
        {
            var title = Utils.XLAT("tavern_lucky_archer_uppercase_reset");
            var content = Utils.XLAT("tavern_lucky_archer_give_up_description");
            var btnTxt = ScriptLocalization.Get("id_uppercase_okay");
            UIManager.inst.ShowConfirmationBox(title, content, btnTxt, null,
                ChooseConfirmationBox.ButtonState.OK_CENTER,
                () =>
                {
                    MarksmanPayload.Instance.RefreshMarksmanRewards((ret, data) =>
                    {
                        if ((bool)ret)
                        {
                            MarksmanPayload.Instance.ShowMarksmanPickScene();
                        }
                    });
                }, null, null);
        }
    }

    public void OnRecordButtonClicked()
    {
        MarksmanPayload.Instance.ShowRecordScene();
    }

    #endregion

    #region PrivateMethod
    private void UpdateNpcUI()
    {
        Utils.SetPortrait(npcTexture, "Texture/STATIC_TEXTURE/tutorial_npc_05");
    }

    private void UpdatePropsUI()
    {
        propsText.text = Utils.FormatThousands(MarksmanPayload.Instance.TempMarksmanData.PropsCount.ToString());
        _propsValidTimeParam.Clear();
        _propsValidTimeParam.Add("0", Utils.FormatTime(MarksmanPayload.Instance.TempMarksmanData.PropsValidTime - NetServerTime.inst.ServerTimestamp));
        propsValidTimeText.text = ScriptLocalization.GetWithPara("tavern_lucky_archer_expires_num", _propsValidTimeParam);
        NGUITools.SetActive(propsValidTimeText.transform.parent.gameObject, MarksmanPayload.Instance.TempMarksmanData.PropsValidTime > 0);

        if (_propsImagePath != MarksmanPayload.Instance.TempMarksmanData.PropsImagePath)
        {
            _propsImagePath = MarksmanPayload.Instance.TempMarksmanData.PropsImagePath;
            MarksmanPayload.Instance.FeedMarksmanTexture(propsTexture, _propsImagePath);
        }
    }

    /// <summary>
    /// The price comes from RefreshNeedGold because giving up is carried out by the refresh
    /// request.
    /// </summary>
    private void UpdateAbandonUI()
    {
        abandonNeedGoldText.text = Utils.FormatThousands(MarksmanPayload.Instance.RefreshNeedGold.ToString());
        if (PlayerData.inst.userData.currency.gold < MarksmanPayload.Instance.RefreshNeedGold)
        {
            abandonNeedGoldText.color = Color.red;
        }
        else
        {
            abandonNeedGoldText.color = _abandonButtonTextOriginColor;
        }
        // The two conditions are exact complements, so exactly one button is shown. Once ShootDone
        // is set, the free button shows even when a refresh would cost gold.
        NGUITools.SetActive(paidAbandonButton.gameObject, !MarksmanPayload.Instance.IsRefreshFree && !MarksmanPayload.Instance.TempMarksmanData.ShootDone);
        NGUITools.SetActive(freeAbandonButton.gameObject, MarksmanPayload.Instance.IsRefreshFree || MarksmanPayload.Instance.TempMarksmanData.ShootDone);
    }

    private void UpdateButtonUI()
    {
        // A finished round shows the end label, and an unfinished one shows reset.
        // OnGiveUpButtonClicked uses the same flag to decide whether to confirm first.
        if (MarksmanPayload.Instance.TempMarksmanData.ShootDone)
        {
            finishedButtonText.text = Utils.XLAT("tavern_lucky_archer_end_button");
        }
        else
        {
            finishedButtonText.text = Utils.XLAT("tavern_lucky_archer_uppercase_reset");
        }
    }

    private void UpdateUI()
    {
        ClearData();

        var rewardList = MarksmanPayload.Instance.TempMarksmanData.RewardDataList;
        if (rewardList != null)
        {
            for (int i = 0; i < rewardList.Count; i++)
            {
                // Skips rewards whose slot index is zero, negative or beyond the slot count.
                // Example: with 8 slots, index 8 maps to itemParents[7] and index 9 is skipped.
                if (rewardList[i].RewardStayIndex <= itemParents.Length && rewardList[i].RewardStayIndex>0)
                {
                    var rewardItem = CreateItemRenderer(rewardList[i], MarksmanData.RewardType.PLAY, itemParents[rewardList[i].RewardStayIndex - 1]);
                    _itemDict.Add(i, rewardItem);
                }
            }
        }
    }

    private void ClearData()
    {
        foreach (var itemRenderer in _itemDict)
        {
            // The click handler is removed before pooling, because CreateItemRenderer adds it
            // again whenever a row is reused.
            itemRenderer.Value.onMarkFrameClicked -= OnMarkFrameClicked;
            var item = itemRenderer.Value.gameObject;
            item.SetActive(false);
            _itemPool.Release(item);
        }

        _itemDict.Clear();
        _itemPool.Clear();
    }

    private MarksmanRewardItemRenderer CreateItemRenderer(MarksmanData.RewardData rewardData, MarksmanData.RewardType rewardType, Transform parent)
    {
        // The pool is initialised again with each row's own slot before an object is taken,
        // because rows are spread over several parents.
        _itemPool.Initialize(itemPrefab, parent.gameObject);
        var go = _itemPool.AddChild(parent.gameObject);
        go.SetActive(true);
        var renderer = go.GetComponent<MarksmanRewardItemRenderer>();
        renderer.SetData(rewardData, rewardType);
        // Every row created here is subscribed, and ClearData removes the subscription again.
        renderer.onMarkFrameClicked += OnMarkFrameClicked;
        return renderer;
    }

    private void ShowCollectedEffect(int rewardStayIndex)
    {
        // Finds the reward by its slot index. No match plays nothing.
        var reward = MarksmanPayload.Instance.TempMarksmanData.RewardDataList.Find(x=>x.RewardStayIndex==rewardStayIndex);
        if (reward != null)
        {
            // The animator's list is cleared first, so only this reward's id and count are
            // animated.
            RewardsCollectionAnimator.Instance.Clear();
            var item = new Item2RewardInfo.Data();
            item.count = reward.RewardCount;
            item.itemid = reward.RewardId;
            RewardsCollectionAnimator.Instance.items2.Add(item);
            RewardsCollectionAnimator.Instance.CollectItems2();
        }
    }

    #endregion

    #region EventHandler
    /// <summary>
    /// Redraws every row from its current data and then the button and abandon parts. Only a
    /// positive slot index plays the collected effect, so OnItemDataUpdated passes -1 to redraw
    /// without it.
    /// </summary>
    private void OnMarkFrameClicked(int rewardStayIndex)
    {
        if (_itemDict != null)
        {
            foreach (var itemRenderer in _itemDict.Values)
            {
                itemRenderer.RefreshUI();
            }
        }
        
        UpdateButtonUI();
        UpdateAbandonUI();

        if (rewardStayIndex > 0)
        {
            ShowCollectedEffect(rewardStayIndex);
        }
    }

    private void OnItemDataUpdated(int itemId)
    {
        if (itemId == MarksmanPayload.Instance.TempMarksmanData.PropsId)
        {
            UpdatePropsUI();
            // A change in the props item also redraws the rows and buttons, through the click
            // handler with -1 so no collection effect plays.
            OnMarkFrameClicked(-1);
        }
    }

    private void OnUserDataUpdated(long uid)
    {
        // A change in the player's gold can change the abandon price colour.
        if (uid == PlayerData.inst.uid)
        {
            UpdateAbandonUI();
        }
    }

    /// <summary>
    /// Called every second by Oscillator, and once from OnShow, to keep the expiry countdown
    /// current.
    /// </summary>
    private void OnSecondEvent(int time)
    {
        UpdatePropsUI();
    }

    /// <summary>
    /// Must be paired with RemoveEventHandler in OnHide. The Oscillator handler is removed there
    /// only when Oscillator.IsAvailable is true.
    /// </summary>
    private void AddEventHandler()
    {
        DBManager.inst.DB_Item.onDataUpdated += OnItemDataUpdated;
        DBManager.inst.DB_User.onDataUpdate += OnUserDataUpdated;
        Oscillator.Instance.secondEvent += OnSecondEvent;
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_Item.onDataUpdated -= OnItemDataUpdated;
        DBManager.inst.DB_User.onDataUpdate -= OnUserDataUpdated;
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondEvent;
        }
    }

    #endregion
}
