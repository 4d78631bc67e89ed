/*
 * Drives a lottery board screen. On show it fills the header art, the spend-item counter, the
 * special reward area and a table of pooled card renderers built from LotteryDiyPayload's
 * LotteryPrevItemDict. Each card reports touches, picks and tip requests through events. A pick
 * stores the reward, plays a sound, runs the collect animation and the special-prop effect, and
 * updates every card's cost hint. When the payload reports the board finished, a confirm popup
 * follows after a delay, and either of its buttons restarts from the first lottery scene. Changes
 * to the spend item in the item DB refresh the counter and hints, and OnHide unsubscribes and
 * returns the cards to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;

public class LotteryDiyPlayDlg : Dialog
{
    /// <summary>
    /// Used both as the wait before the special effect starts and as part of the delay before the
    /// completion popup.
    /// </summary>
    private const float SPECIAL_ANIM_SHOW_DELAY_TIME = 0.1f;

    private const string SPECIAL_MARK_ANIMATION = "fx_SurpriseItem_ain";
    private const string SPECIAL_MARK_RESET_ANIMATION = "fx_SurpriseItem_reset";

    // panel
    public UILabel panelTitle;
    public GameObject freeBadgeNode;
    public UITexture panelBkgFrame;
    public UITexture panelNpcTexture;

    // items panel
    public GameObject itemTipsNode;
    public UILabel itemName;
    public UILabel itemDetail;

    // special
    public GameObject specialPropsHitEffect;
    public Animation specialPropsAnim;
    public GameObject specialQuestionMarkNode;
    public UITexture rewardPropsTexture;
    public UILabel rewardPropsCountText;

    // props
    public UITexture currentPropsTexture;
    public UILabel currentPropsCountText;

    // scroll view
    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;
    /// <summary>
    /// Card renderers keyed by their 1-based slot key from LotteryPrevItemDict. Every entry stays
    /// subscribed to this dialog's handlers until ClearData.
    /// </summary>
    private Dictionary<int, LotteryDiyItemRendererEx> _itemDict = new Dictionary<int, LotteryDiyItemRendererEx>();

    private int _rewardItemId;
    private int _rewardItemCount;
    /// <summary>
    /// Extra spend items won by the last pick. Any value above zero triggers the special-prop
    /// effect.
    /// </summary>
    private int _rewardPropsCount;

    private GameObjectPool _itemPool = new GameObjectPool();
    /// <summary>
    /// False while the special effect plays. Card touches count as picks only while it is true, and
    /// every card is given the same flag.
    /// </summary>
    private bool _specialShowFinished = true;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // The pool must be ready before ShowLotteryContent takes cards from it.
        _itemPool.Initialize(itemPrefab, itemRoot);

        AddEventHandler();
        // Rewinds the mark animation and starts the reset clip, then the next call halts all
        // playback, so the special area opens still.
        ResetSpecialAnim();
        StopSpecialAnim();

        ShowMainContent();
        ShowSpecial();
        ShowProps();
        ShowLotteryContent();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        ResetSpecialAnim();
        HideTips();
        // The item DB handler is detached before ClearData, so OnItemDataChanged cannot update
        // cards that are being released.
        RemoveEventHandler();
        ClearData();
    }

    #region UI Event Handler
    public void OnRewardHistoryBtnPressed()
    {
        UIManager.inst.OpenPopup("LotteryDiy/LotteryDiyHistoryPopup", null);
    }

    public void OnFreeRewardBtnPressed()
    {
        // The popup opens only when the server request succeeds. ShowMainContent is passed in so
        // the title and free badge refresh after a claim.
        LotteryDiyPayload.Instance.RequestServerData((ret, data) =>
        {
            if (ret == true)
            {
                UIManager.inst.OpenPopup("LotteryDiy/LotteryDiyFreeRewardPopup", new LotteryDiyFreeRewardPopup.Parameter()
                {
                    freeClaimedHandler = ShowMainContent,
                });
            }
        });
    }

    public void OnSpecialFramePressed()
    {
        UIManager.inst.toast.Show(Utils.XLAT("toast_event_lucky_draw_auto_start"), null, 4f, true);
    }
    #endregion

    #region main content
    private void ShowMainContent()
    {
        panelTitle.text = Utils.XLAT(LotteryDiyPayload.Instance.LotteryData.Title);
        BuilderFactory.Instance.HandyBuild(panelBkgFrame, "Texture/STATIC_TEXTURE/bg_diy_lottery", null, false, true, string.Empty);
        BuilderFactory.Instance.HandyBuild(panelNpcTexture, "Texture/STATIC_TEXTURE/tutorial_npc_04", null, false, true, string.Empty);
        NGUITools.SetActive(freeBadgeNode, LotteryDiyPayload.Instance.LotteryData.HasFreeReward);
    }
    #endregion
    #region prop
    private void ShowProps()
    {
        OnItemDataChanged(LotteryDiyPayload.Instance.LotteryData.SpendItem);

        var currentPropsData = ConfigManager.inst.DB_Items.GetItem(LotteryDiyPayload.Instance.LotteryData.SpendItem);
        if (currentPropsData != null)
        {
            BuilderFactory.Instance.HandyBuild(currentPropsTexture, currentPropsData.ImagePath, null, true, false, string.Empty);
        }
    }

    private void OnItemDataChanged(int itemId)
    {
        // Only changes to the spend item matter. They refresh the remaining count and each card's
        // cost hint.
        if (itemId == LotteryDiyPayload.Instance.LotteryData.SpendItem)
        {
            ShowRemainProps();
            CheckEachLotteryCard();
        }
    }

    private void ShowRemainProps()
    {
        currentPropsCountText.text = Utils.FormatThousands(LotteryDiyPayload.Instance.LotteryData.SpendItemCount.ToString());
    }
    #endregion
    #region lottery content
    private void ShowLotteryContent()
    {
        // Returns any existing cards to the pool and zeroes the pick state before rebuilding.
        ClearData();

        CheckEachLotteryCard();

        Dictionary<int, LotteryDiyBaseData.RewardData> previousDict = LotteryDiyPayload.Instance.LotteryData.LotteryPrevItemDict;
        if (previousDict != null)
        {
            // Walks keys 1 through Count so cards are added to the table in key order.
            for (int i = 1; i <= previousDict.Count; ++i)
            {
                if (previousDict.ContainsKey(i))
                {
                    LotteryDiyItemRendererEx itemRenderer = CreateItemRenderer(previousDict[i], LotteryDiyPayload.LotteryArea.RIGHT, i);
                    _itemDict.Add(i, itemRenderer);
                }
            }
        }

        Reposition();
    }

    private void OnItemTipsDisplay(LotteryDiyBaseData.RewardData rewardData, LotteryDiyPayload.LotteryArea lotteryArea, Vector3 itemPosition)
    {
        if (rewardData != null)
        {
            // The coroutine is started and stopped by name, so a new tip cancels the pending hide
            // and restarts the 3.5 second timer.
            StopCoroutine("HideItemTips");

            UpdateItemTipsPosition(lotteryArea, itemPosition);
            var itemData = ConfigManager.inst.DB_Items.GetItem(rewardData.itemId);
            if (itemData != null)
            {
                itemName.text = itemData.LocName;
                itemDetail.text = itemData.LocDescription;
                NGUITools.SetActive(itemTipsNode, true);
            }

            StartCoroutine("HideItemTips");
        }
    }

    private void UpdateItemTipsPosition(LotteryDiyPayload.LotteryArea lotteryArea, Vector3 itemPosition)
    {
        float offsetX = -420;
        float offsetY = 500;

        // The tip sits 420 units left of and 500 units above the card position, whatever the area
        // argument is.
        itemTipsNode.transform.localPosition = new Vector3(itemPosition.x + offsetX, itemPosition.y + offsetY, itemPosition.z);
    }

    private IEnumerator HideItemTips()
    {
        yield return new WaitForSeconds(3.5f);
        NGUITools.SetActive(itemTipsNode, false);
    }

    private void HideTips()
    {
        NGUITools.SetActive(itemTipsNode, false);
    }
    #endregion

    /// <summary>
    /// Called by a card with the reward it gave. The stored values drive the collect animation and
    /// the special effect, and a props count above zero marks a special win.
    /// </summary>
    private void OnLotteryCardPicked(int rewardItemId, int rewardItemCount, int rewardPropsCount)
    {
        _rewardItemId = rewardItemId;
        _rewardItemCount = rewardItemCount;
        _rewardPropsCount = rewardPropsCount;

        PlayPickedSound();
        ShowRewardReceivedEffect();
        ShowSpecial();
        CheckEachLotteryCard();

        CheckLotteryPickFinished(_rewardPropsCount > 0);
    }

    private void OnLotterCardTouched()
    {
        HideTips();

        // A touch while the special effect is still playing only hides the tip. Otherwise the
        // touch is treated as an empty pick, which resets the special area without any reward
        // animation.
        if (_specialShowFinished)
        {
            OnLotteryCardPicked(0, 0, 0);
        }
    }

    private void CheckEachLotteryCard()
    {
        int needPropsCount = LotteryDiyPayload.Instance.NeedPropsCount2Play;
        if (_itemDict != null)
        {
            foreach (var itemRenderer in _itemDict.Values)
            {
                itemRenderer.UpdatePropsTips(needPropsCount);
            }
        }
    }

    private void CheckLotteryPickFinished(bool isSpecialWin)
    {
        if (LotteryDiyPayload.Instance.LotteryData.IsPrevLotteryFinished)
        {
            if (isSpecialWin)
            {
                float clipLenth = 0.0f;

                if (specialPropsAnim != null)
                {
                    clipLenth = specialPropsAnim.clip.length;
                }

                // The special clip counts for at least 2.5 seconds. A 1.2 second clip gives a
                // delay of 0.1 + 2.5 = 2.6, the same as a normal pick, while a 3 second clip gives
                // 3.1.
                clipLenth = clipLenth < 2.5f ? 2.5f : clipLenth;

                StartCoroutine(this.ConfirmFinished(SPECIAL_ANIM_SHOW_DELAY_TIME + clipLenth));
            }
            else
            {
                StartCoroutine(this.ConfirmFinished(2.6f));
            }
        }
    }

    IEnumerator ConfirmFinished(float delay)
    {
        yield return new WaitForSeconds(delay);
        string title = Utils.XLAT("event_lucky_draw_completed_title");
        string content = Utils.XLAT("event_lucky_draw_completed_description");
        string confirm = Utils.XLAT("event_lucky_draw_try_again_button");

        // Both buttons call PickLottery, so closing the popup also restarts.
        UIManager.inst.OpenPopup("LotteryDiy/LotteryDiyConfirmPopup", new LotteryDiyConfirmPopup.Parameter()
        {
            title = title,
            content = content,
            buttonText = confirm,
            onOkayButtonPressed = PickLottery,
            onCloseButtonPressed = PickLottery,
        });
    }

    void PickLottery()
    {
        // Closes every open popup, the confirm popup included, before switching to the first
        // lottery scene.
        UIManager.inst.CloseAllPopup();
        LotteryDiyPayload.Instance.ShowFirstLotteryScene();
    }

    void PlayPickedSound()
    {
        AudioManager.Instance.StopAndPlaySound("sfx_city_casino_turn");
    }

    #region special display
    private void ShowSpecial()
    {
        // Without a props win, the coroutine is stopped, the animation and particles are reset,
        // and the question mark is shown in place of the reward icon and count.
        if (_rewardPropsCount > 0)
        {
            StartCoroutine("ShowSpecialPropsEffect");
        }
        else
        {
            StopCoroutine("ShowSpecialPropsEffect");

            ResetSpecialAnim();

            NGUITools.SetActive(specialQuestionMarkNode, true);
            NGUITools.SetActive(rewardPropsTexture.gameObject, false);
            NGUITools.SetActive(rewardPropsCountText.transform.parent.gameObject, false);
        }
    }

    private void StopSpecialAnim()
    {
        if (specialPropsAnim != null)
        {
            specialPropsAnim.Stop();
        }
    }

    private void ResetSpecialAnim()
    {
        if (specialPropsAnim != null)
        {
            // The mark clip is rewound only when that state exists on the component; the reset
            // clip is played either way.
            if (specialPropsAnim[SPECIAL_MARK_ANIMATION] != null)
            {
                specialPropsAnim.Stop();
                specialPropsAnim[SPECIAL_MARK_ANIMATION].time = 0;
            }

            specialPropsAnim.Play(SPECIAL_MARK_RESET_ANIMATION);
        }

        CasinoFunHelper.Instance.StopParticles(specialPropsHitEffect);
    }

    private IEnumerator ShowSpecialPropsEffect()
    {
        yield return new WaitForSeconds(SPECIAL_ANIM_SHOW_DELAY_TIME);

        // Cards are told the effect is running, which blocks touch picks until
        // NotifySpecialFinished(true) below.
        NotifySpecialFinished(false);

        if (specialPropsAnim != null)
        {
            NGUITools.SetActive(specialQuestionMarkNode, true);
            specialPropsAnim.Play(SPECIAL_MARK_ANIMATION);
        }

        CasinoFunHelper.Instance.PlayParticles(specialPropsHitEffect);

        var itemData = ConfigManager.inst.DB_Items.GetItem(LotteryDiyPayload.Instance.LotteryData.SpendItem);
        if (itemData != null)
        {
            BuilderFactory.Instance.HandyBuild(rewardPropsTexture, itemData.ImagePath, null, true, false, string.Empty);
            rewardPropsCountText.text = _rewardPropsCount.ToString();

            if (specialPropsAnim != null)
            {
                // Waits out the mark clip, then resets it and releases the cards. After that, the
                // question mark is swapped for the won spend item's icon and count.
                yield return new WaitForSeconds(specialPropsAnim.clip.length);

                ResetSpecialAnim();

                NotifySpecialFinished(true);
            }

            NGUITools.SetActive(specialQuestionMarkNode, false);
            NGUITools.SetActive(rewardPropsTexture.gameObject, true);
            NGUITools.SetActive(rewardPropsCountText.transform.parent.gameObject, true);
        }
    }

    private void NotifySpecialFinished(bool specialShowFinished)
    {
        _specialShowFinished = specialShowFinished;

        if (_itemDict != null)
        {
            foreach (var item in _itemDict.Values)
            {
                item.SpecialShowFinished = specialShowFinished;
            }
        }
    }

    private void ShowRewardReceivedEffect()
    {
        // Nothing is animated for a pick with no item reward, such as the empty pick from a touch.
        if (_rewardItemCount <= 0)
        {
            return;
        }

        // The animator's list is cleared so only this pick's item is collected.
        RewardsCollectionAnimator.Instance.Clear();

        var itemData = ConfigManager.inst.DB_Items.GetItem(_rewardItemId);
        if (itemData != null)
        {
            ItemRewardInfo.Data info = new ItemRewardInfo.Data();
            info.icon = itemData.ImagePath;
            info.count = _rewardItemCount;
            RewardsCollectionAnimator.Instance.items.Add(info);
        }

        RewardsCollectionAnimator.Instance.CollectItems(false);
    }
    #endregion
    private void ClearData()
    {
        // Each card is unsubscribed before it goes back to the pool, so a reused object cannot
        // call into this dialog.
        foreach (var item in _itemDict)
        {
            item.Value.onLotteryCardTouched -= OnLotterCardTouched;
            item.Value.onLotteryCardPicked -= OnLotteryCardPicked;
            item.Value.onItemTipsDisplay -= OnItemTipsDisplay;

            GameObject childGo = item.Value.gameObject;
            childGo.SetActive(false);
            _itemPool.Release(childGo);
        }

        _itemDict.Clear();
        _itemPool.Clear();

        _rewardItemId = 0;
        _rewardItemCount = 0;
        _rewardPropsCount = 0;
        // Reset to true so the next board accepts touches immediately.
        _specialShowFinished = true;
    }

    private void Reposition()
    {
        table.repositionNow = true;
        table.Reposition();
        scrollView.ResetPosition();
        // Turning the scroll view object off and on runs its disable and enable callbacks after
        // the table has been laid out.
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    private LotteryDiyItemRendererEx CreateItemRenderer(LotteryDiyBaseData.RewardData rewardData, LotteryDiyPayload.LotteryArea lotteryArea, int index = -1)
    {
        GameObject childGo = _itemPool.AddChild(table.gameObject);
        childGo.SetActive(true);

        LotteryDiyItemRendererEx lotteryDiyItemRenderer = childGo.GetComponent<LotteryDiyItemRendererEx>();
        // Cards are subscribed here and unsubscribed only in ClearData.
        lotteryDiyItemRenderer.SetData(rewardData, lotteryArea, index, false);
        lotteryDiyItemRenderer.onLotteryCardTouched += OnLotterCardTouched;
        lotteryDiyItemRenderer.onLotteryCardPicked += OnLotteryCardPicked;
        lotteryDiyItemRenderer.onItemTipsDisplay += OnItemTipsDisplay;

        return lotteryDiyItemRenderer;
    }

    private void AddEventHandler()
    {
        DBManager.inst.DB_Item.onDataChanged += OnItemDataChanged;
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
    }
}
