/*
 * Drives a slot-style jackpot dialog: a bet button asks CasinoFunHelper for a result, and
 * Play2WinJackpot spins the reel textures frame by frame until each slot stops on the last item of
 * its configured list. It then shows win effects, a reward popup and a collection animation.
 * JackpotPayload supplies the jackpot meter and the winner ranking, and the dialog subscribes to
 * its update event while shown, rebuilding the pooled ranking rows when new winners arrive. The
 * spin coroutines share state through fields: stopSlotIndex counts how many slots have been told
 * to stop (-1 when idle), stopSlotFlag marks slots already on their final item, and
 * rewardCollected tracks whether the current result has reached the collection animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;

public class JackpotDlg : UI.Dialog
{
    public class Parameter : UI.Dialog.DialogParameter
    {
        public bool activeOpened = false;
    }

    private const string JACKPOT_GOLD_IMAGE = "icon_jackpot_gold";
    /// <summary>
    /// Item id that stands for the gold prize in a slot's item list; it has no entry in the item
    /// table, so it is drawn with JACKPOT_GOLD_IMAGE.
    /// </summary>
    private const int JACKPOT_GOLD_ITEM_ID = -1;
    /// <summary>
    /// Win types as delivered by the gamble callback; roll-down (3) equals
    /// JackpotPayload.JACKPOT_EVENT_ROLL_DOWN and is the case that shows big-win effects and skips
    /// the reward popup.
    /// </summary>
    private const int WIN_TYPE_NEITHER = 0;
    private const int WIN_TYPE_LUCKY = 1;
    private const int WIN_TYPE_MEGA = 2;
    private const int WIN_TYPE_ROLL_DOWN = 3;
    /// <summary>
    /// Copies of the reward item queued for the collection animation on a lucky or a mega win.
    /// </summary>
    private const int LUCKY_WIN_REWARD_COUNT = 1;
    private const int MEGA_WIN_REWARD_COUNT = 5;

    public UILabel jackpot;
    public UILabel noWinHistory;
    public UILabel costGoldCount;
    public UIButton propsBetButton;
    public UIButton coinsBetButton;
    /// <summary>
    /// Reel textures, one per slot; JackpotSlotCount must not exceed this length, and a slot's
    /// index is also its index into the three per-slot effect arrays below.
    /// </summary>
    public UITexture[] itemSlot;
    public GameObject[] itemStopEffect;
    public GameObject[] itemSingleMultiEffect;
    public GameObject[] itemFiveMultiEffect;
    public GameObject crystalBallEffect;
    public GameObject bigWinCoinEffect;
    public GameObject bigWinFireworkEffect;
    public UIScrollView scrollView;
    public UIGrid grid;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    /// <summary>
    /// Ranking row renderers keyed by their position in the shown list; rows are taken from and
    /// returned to itemPool.
    /// </summary>
    private Dictionary<int, JackpotRankSlotRenderer> itemDict = new Dictionary<int, JackpotRankSlotRenderer>();
    private GameObjectPool itemPool = new GameObjectPool();
    private int curWinType = 0;
    private int curWinRewardId = 0;
    /// <summary>
    /// Index of the last slot told to stop during a spin: -1 while idle or still spinning freely,
    /// then advanced by PrepareStopJackpot once every stopTimeDuration seconds up to the final
    /// slot.
    /// </summary>
    private int stopSlotIndex = -1;
    /// <summary>
    /// Seconds between two consecutive slots stopping; with five slots the last one stops about 4.2
    /// s after the first.
    /// </summary>
    private float stopTimeDuration = 1.05f;
    /// <summary>
    /// Per-slot flag set to 1 once the slot shows its final item, so ShowItemInfo stops redrawing
    /// it and replaying the stop sound; sized for at most five slots and reset by ClearStatus.
    /// </summary>
    private int[] stopSlotFlag = new int[5] { 0, 0, 0, 0, 0 };
    /// <summary>
    /// False from the start of a spin until ShowWinCollectEffect runs, so closing the dialog
    /// mid-spin or with the reward popup open still plays the collection.
    /// </summary>
    private bool rewardCollected = true;
    /// <summary>
    /// Label color captured on show so CheckBetButtonStatus can restore it after painting the cost
    /// red.
    /// </summary>
    private Color costGoldTextColor;

    #region DLG Base
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // The pool must be initialized before UpdateUI requests ranking rows from it.
        itemPool.Initialize(itemPrefab, itemRoot);
        costGoldTextColor = costGoldCount.color;

        AddEventHandler();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        // Unsubscribing first keeps JackpotPayload from calling into a hidden dialog; the
        // remaining calls return ranking rows to the pool and release the reel textures.
        RemoveEventHandler();
        ClearStatus();
        ClearData();
        ClearSlotData();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        // A result that was rolled but not yet collected is collected now, using the win type and
        // reward stored by the gamble callback.
        if (!rewardCollected)
        {
            ShowWinCollectEffect(curWinType, curWinRewardId);
        }
        // Re-decodes cached payload data if it still carries the roll-down event, so the shared
        // jackpot state returns to its normal values after the dialog closes.
        JackpotPayload.Instance.UpdateDataByCache();
    }
    #endregion

    #region Button Event
    public void OnPropsBetBtnPressed()
    {
        // Bets with the jackpot-coin item; CheckBetButtonStatus enables this button only when
        // enough of that item is held.
        GambleJackpot("other");
    }

    public void OnCoinsBetBtnPressed()
    {
        // Not enough gold: the vault popup opens instead of a bet being sent.
        if (PlayerData.inst.userData.currency.gold < ConfigManager.inst.DB_CasinoJackpot.CostCoins2Play)
        {
            UIManager.inst.OpenPopup("Vault/VaultConfirmationPopup", new VaultConfirmationPopup.Parameter()
            {
                confirmType = VaultConfirmationPopup.ConfirmType.TO_EARN
            });
            return;
        }
        GambleJackpot("gold");
    }

    private void GambleJackpot(string betType)
    {
        // The callback stores the result in fields before spinning, so OnClose can still collect
        // it if the dialog closes early.
        CasinoFunHelper.Instance.GambleJackpot(betType, (int winType, int winRewardId) =>
        {
            curWinType = winType;
            curWinRewardId = winRewardId;
            PlayJackpot(curWinType, curWinRewardId);
        });
    }
    #endregion

    private void ClearData()
    {
        // Each renderer is cleared, hidden and handed back to the pool before the dictionary is
        // emptied.
        foreach (var item in itemDict)
        {
            item.Value.ClearData();
            var go = item.Value.gameObject;
            go.SetActive(false);
            itemPool.Release(go);
        }
        itemDict.Clear();
        itemPool.Clear();
    }

    private void ClearSlotData()
    {
        for (int i = 0; i < itemSlot.Length; i++)
        {
            BuilderFactory.Instance.Release(itemSlot[i]);
        }
    }

    private void Reposition()
    {
        // Grid layout runs before the scroll view is reset, so the reset sees the rows at their
        // final positions.
        grid.repositionNow = true;
        grid.Reposition();
        scrollView.ResetPosition();
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    private JackpotRankSlotRenderer CreateItemRenderer(JackpotRankInfo rankInfo, bool showDividingLine)
    {
        // Takes a pooled row parented to the grid; showDividingLine is false only for the last row
        // of the list.
        var newItem = itemPool.AddChild(grid.gameObject);
        newItem.SetActive(true);

        JackpotRankSlotRenderer slotRenderer = newItem.GetComponent<JackpotRankSlotRenderer>();
        slotRenderer.SetData(rankInfo, showDividingLine);
        return slotRenderer;
    }

    #region UI Montage
    private void UpdateUI()
    {
        // Existing rows go back to the pool first, so ShowRankingContent does not add duplicate
        // keys to itemDict, which would throw.
        ClearData();

        UpdataNPC();

        CheckBetButtonStatus();

        // slam shows the current jackpot at once instead of counting up to it.
        ShowCurrentJackpot(true);
        
        ShowRankingContent();
        // Reels start out showing the final items from CasinoFunHelper.JackpotFakeSavedData.
        ShowJackpotDefaultContent();
    }

    private void UpdataNPC()
    {
        // Both lookups are null-checked, so a layout without this child or without a UITexture on
        // it simply skips the portrait.
        Transform npc = transform.Find("Content/TableZone/npc");
        if (npc != null)
        {
            UITexture npcTex = npc.GetComponent<UITexture>();
            if (npcTex != null)
            {
                Utils.SetPortrait(npcTex, "Texture/STATIC_TEXTURE/tutorial_npc_03");
            }
        }
    }

    private void ShowRankingContent()
    {
        // Reading this property sorts the payload's list newest first in place.
        var infoList = JackpotPayload.Instance.JackpotRankInfoList;
        // When the current ranking is empty, for example after a roll-down event where Decode
        // leaves it cleared, the previous ranking is shown instead.
        if (infoList != null && infoList.Count == 0)
        {
            infoList = JackpotPayload.Instance.LastJackpotRankInfoList;
        }

        if (infoList != null)
        {
            for (int i = 0; i < infoList.Count; i++)
            {
                var slotRenderer = CreateItemRenderer(infoList[i], i != infoList.Count - 1);
                itemDict.Add(i, slotRenderer);
            }
        }

        // The empty-history label is shown when there is no list or the list has no entries.
        NGUITools.SetActive(noWinHistory.gameObject, infoList == null ||
            infoList != null && infoList.Count <= 0 ? true : false);

        Reposition();
    }

    private void ShowCurrentJackpot(bool slam = true, float rollupTime = 0.0f)
    {
        JackpotPayload.Instance.ShowCurrentJackpot(jackpot, slam, rollupTime);
    }

    private void OnJackpotDataUpdated(Hashtable data)
    {
        if (data == null)
            return;

        // type stays -1 unless the update carries a type value; an untyped update counts the meter
        // up over 4.5 s, while a typed one counts up by 1 per tick.
        int type = -1;
        DatabaseTools.UpdateData(data, JackpotPayload.JACKPOT_TYPE_KEY, ref type);

        ShowCurrentJackpot(false, type != -1 ? 0.0f : 4.5f);

        // The ranking is rebuilt only when the update brought a winner list, is not a roll-down,
        // and contains a winner missing from the previous list.
        if (data[JackpotPayload.JACKPOT_TOP1_KEY] != null && type != JackpotPayload.JACKPOT_EVENT_ROLL_DOWN)
        {
            if (JackpotPayload.Instance.NeedRefreshRankContent)
            {
                StartCoroutine(UpdateJackpotContent());
            }
        }
    }

    IEnumerator UpdateJackpotContent()
    {
        // Yields one frame, then waits until any running spin resets stopSlotIndex to -1, so the
        // ranking does not change while reels are still stopping.
        yield return null;

        //wait...
        while (stopSlotIndex != -1)
        {
            yield return null; ;
        }

        ClearData();
        ShowRankingContent();
    }
    #endregion

    #region Handle Status
    private void PlayJackpot(int winType = 0, int winRewardId = 0)
    {
        StartCoroutine(Play2WinJackpot(winType, winRewardId));
    }

    private IEnumerator Play2WinJackpot(int winType, int winRewardId)
    {
        // Bet buttons stay disabled until the roll-down callback at the end re-checks them.
        CheckBetButtonStatus(false);

        // Clears the stop flags and all effects left over from the previous spin.
        ClearStatus();
        ShowCrystalEffect(true);

        rewardCollected = false;

        yield return null;
        AudioManager.Instance.StopAndPlaySound("sfx_city_jackpot_start");
        yield return null;

        int itemEachSlotCount = ConfigManager.inst.DB_CasinoJackpot.ItemEachSlotCount;
        int jackpotSlotCount = ConfigManager.inst.DB_CasinoJackpot.JackpotSlotCount;
        // Per-slot item lists for this result; each slot's last entry is the item it stops on.
        // With no data the spin is skipped and only the result is shown.
        List<KeyValuePair<int, List<int>>> jackpotData = ConfigManager.inst.DB_CasinoJackpot.GetJackpotData(winType, winRewardId);
        if (jackpotData != null)
        {
            int itemIndex = 0;
            // delayChangeTime is the pause between reel steps: it shrinks by 0.015 s per step
            // while itemIndex is below two thirds of ItemEachSlotCount, then grows by 0.0375 s per
            // step. With ItemEachSlotCount 9 the pause falls from 0.25 s to 0.175 s over five
            // steps, then rises again.
            float delayChangeTime = 0.25f;
            float delayChangeOffset = 0.015f;
            bool stopJackpot = false;
            
            while (!stopJackpot)
            {
                yield return null;

                for (int i = 0; i < jackpotSlotCount; i++)
                {
                    var pair = jackpotData.Find(x => x.Key == i);
                    // The loop ends after the pass in which the last slot has been told to stop,
                    // so that pass still draws every slot on its final item.
                    if (stopSlotIndex == jackpotSlotCount - 1)
                    {
                        stopJackpot = true;
                    }
                    
                    // Slots up to stopSlotIndex are drawn on their final item; the others show the
                    // item at the shared itemIndex.
                    if (i <= stopSlotIndex)
                    {
                        ShowItemInfo(pair, i, pair.Value.Count - 1);
                    }
                    else
                    {
                        ShowItemInfo(pair, i, itemIndex);
                    }
                }

                itemIndex++;
                // After one full pass through the item lists, itemIndex restarts at 0 and
                // PrepareStopJackpot begins stopping slots one by one; once stopSlotIndex is set,
                // this branch no longer runs.
                if (itemIndex > itemEachSlotCount && stopSlotIndex == -1)
                {
                    itemIndex = 0;
                    StartCoroutine(PrepareStopJackpot());
                }

                if ((float)itemIndex / itemEachSlotCount < 2.0f / 3)
                {
                    delayChangeTime -= delayChangeOffset;
                }
                else
                {
                    delayChangeTime += delayChangeOffset * 2.5f;
                }
                
                yield return new WaitForSeconds(delayChangeTime);
            }
        }

        yield return null;
        ShowCrystalEffect(false);

        // Win effects need the slot data to find which slots landed on the reward item.
        if (jackpotData != null)
        {
            ShowItemWinEffect(winType, winRewardId, jackpotData);
        }

        // Results other than roll-down are collected when the reward popup closes; a roll-down is
        // collected immediately.
        if (winType != WIN_TYPE_ROLL_DOWN)
        {
            UIManager.inst.OpenPopup("Jackpot/JackpotRewardPopup", new JackpotRewardPopup.Parameter()
            {
                winType = winType,
                extraItemId = winRewardId,
                onPopupClosed = () =>
                {
                    ShowWinCollectEffect(winType, winRewardId);
                }
            });
        }
        else
        {
            ShowWinCollectEffect(winType, winRewardId);
        }

        yield return null;
        // Resetting to -1 ends the wait in UpdateJackpotContent and lets the next spin start a new
        // PrepareStopJackpot.
        stopSlotIndex = -1;
        curWinType = 0;

        yield return null;

        // The meter counts the reward down to zero when one is set; afterwards the cached
        // roll-down data is re-decoded and the bet buttons are re-enabled.
        JackpotPayload.Instance.ShowJackpotRollDown(jackpot, () =>
        {
            CheckJackpotRankStatus();
            CheckBetButtonStatus();            
        });
    }

    private void ShowItemInfo(KeyValuePair<int, List<int>> pair, int slot, int itemIndex)
    {
        // curSi is null for the gold id, which is then drawn from the gold icon path.
        ItemStaticInfo curSi = ConfigManager.inst.DB_Items.GetItem(pair.Value[itemIndex]);
        string defImage = JACKPOT_GOLD_IMAGE;
        // Name of the texture currently on the slot, or empty when none is set.
        string curImage = itemSlot[slot].mainTexture != null ? itemSlot[slot].mainTexture.name : string.Empty;
        bool isStopItem = itemIndex == pair.Value.Count - 1;

        // A slot that has already stopped is left alone while its texture still matches the item
        // or the gold image, so its stop effect and sound play only once.
        if (stopSlotFlag[slot] == 1)
        {
            if ((curSi != null && curSi.Image == curImage) || defImage == curImage)
            {
                return;
            }
        }

        string iconPath = string.Empty;
        if (curSi != null)
        {
            iconPath = curSi.ImagePath;
        }
        else if (pair.Value[itemIndex] == JACKPOT_GOLD_ITEM_ID)
        {
            iconPath = "Texture/ItemIcons/" + defImage;
        }
        if (!string.IsNullOrEmpty(iconPath))
        {
            // Whether the icon exists as a loose file under the raw art resources folder decides
            // the last argument passed to HandyBuild.
            bool isResourcesImage = System.IO.File.Exists("Assets/__RawArtData/Resources/" + iconPath + ".png");
            BuilderFactory.Instance.HandyBuild(itemSlot[slot], iconPath, null, !isResourcesImage);
        }
        
        // Reaching the last entry of the list marks the slot stopped, shows its stop effect and
        // plays either the item stop sound or the gold stop sound.
        if (isStopItem)
        {
            stopSlotFlag[slot] = 1;
            ShowItemStopEffect(slot, true);
            AudioManager.Instance.StopSound("sfx_city_jackpot_start");
            if (pair.Value[itemIndex] != JACKPOT_GOLD_ITEM_ID)
            {
                AudioManager.Instance.StopAndPlaySound("sfx_city_jackpot_item");
            }
            else
            {
                AudioManager.Instance.StopAndPlaySound("sfx_city_jackpot_item_special");
            }
        }
    }

    private void ShowWinCollectEffect(int winType, int winRewardId)
    {
        #region UI Reward
        // Marked collected first, so OnClose does not collect the same result again.
        rewardCollected = true;
        RewardsCollectionAnimator.Instance.Clear();

        // The configured base reward is queued for every result whenever
        // JackpotPayload.BaseRewardInfo resolves to an item.
        ItemRewardInfo.Data defData = new ItemRewardInfo.Data();
        ItemStaticInfo defSi = JackpotPayload.Instance.BaseRewardInfo;
        if (defSi != null)
        {
            defData.icon = defSi.ImagePath;
            defData.count = JackpotPayload.Instance.BaseRewardCount;
            RewardsCollectionAnimator.Instance.items.Add(defData);
        }

        // With no win, only the base reward is animated.
        if (WIN_TYPE_NEITHER == winType)
        {
            RewardsCollectionAnimator.Instance.CollectItems(false);
            return;
        }

        int rewardOffset = 0;
        // Lucky queues one copy of the reward item and mega five; roll-down and any other type
        // return here with the base reward queued but without calling CollectItems.
        switch (winType)
        {
            case WIN_TYPE_LUCKY:
                rewardOffset = LUCKY_WIN_REWARD_COUNT;
                break;
            case WIN_TYPE_MEGA:
                rewardOffset = MEGA_WIN_REWARD_COUNT;
                break;
            default:
                return;
        }

        var rewardData = new ResRewardsInfo.Data();
        ItemRewardInfo.Data itemData = new ItemRewardInfo.Data() { count = rewardData.count = 1 };
        ItemStaticInfo si = ConfigManager.inst.DB_Items.GetItem(winRewardId);
        // If the reward id has no item entry, nothing is collected for a lucky or mega win.
        if (si != null)
        {
            ItemBag.ItemType type = si.Type;
            itemData.icon = si.ImagePath;

            for (int i = 0; i < rewardOffset; i++)
            {
                RewardsCollectionAnimator.Instance.items.Add(itemData);
            }

            RewardsCollectionAnimator.Instance.CollectItems(false);
        }
        #endregion
    }

    private void ClearStatus()
    {
        // Stop flags are reset so ShowItemInfo redraws every slot in the next spin.
        for (int i = 0; i < stopSlotFlag.Length; i++)
        {
            stopSlotFlag[i] = 0;
        }

        // The three per-slot effect arrays are indexed together, so each must be at least as long
        // as itemStopEffect.
        for (int i = 0; i < itemStopEffect.Length; i++)
        {
            NGUITools.SetActive(itemStopEffect[i], false);
            NGUITools.SetActive(itemSingleMultiEffect[i], false);
            NGUITools.SetActive(itemFiveMultiEffect[i], false);
        }

        NGUITools.SetActive(crystalBallEffect, false);
        NGUITools.SetActive(bigWinCoinEffect, false);
        NGUITools.SetActive(bigWinFireworkEffect, false);
    }

    private void ShowItemStopEffect(int slot, bool show = true)
    {
        NGUITools.SetActive(itemStopEffect[slot], show);
    }

    private void ShowItemWinEffect(int winType, int winRewardId, List<KeyValuePair<int, List<int>>> jackpotData)
    {
        int jackpotSlotCount = ConfigManager.inst.DB_CasinoJackpot.JackpotSlotCount;
        // A slot is highlighted when its final item equals the reward id; for a roll-down, each
        // such slot also turns on the big-win effects and rebuilds the ranking.
        for (int i = 0; i < jackpotSlotCount; i++)
        {
            var pair = jackpotData.Find(x => x.Key == i);
            if (pair.Value[pair.Value.Count - 1] == winRewardId)
            {
                switch (winType)
                {
                    case WIN_TYPE_LUCKY:
                        NGUITools.SetActive(itemSingleMultiEffect[pair.Key], true);
                        break;
                    case WIN_TYPE_MEGA:
                        NGUITools.SetActive(itemFiveMultiEffect[pair.Key], true);
                        break;
                    case WIN_TYPE_ROLL_DOWN:
                        NGUITools.SetActive(bigWinCoinEffect, true);
                        NGUITools.SetActive(bigWinFireworkEffect, true);
                        ClearData();
                        ShowRankingContent();
                        break;
                }
            }
        }

        switch (winType)
        {
            case WIN_TYPE_LUCKY:
            case WIN_TYPE_MEGA:
                AudioManager.Instance.StopAndPlaySound("sfx_city_jackpot_win");
                break;
            case WIN_TYPE_ROLL_DOWN:
                AudioManager.Instance.StopAndPlaySound("sfx_city_jackpot_win_special");
                break;
        }
    }

    private void ShowCrystalEffect(bool show = true)
    {
        NGUITools.SetActive(crystalBallEffect, show);
    }

    private IEnumerator PrepareStopJackpot()
    {
        // Stops slots in order: after one frame, stopSlotIndex goes 0, 1, 2 and so on, with
        // stopTimeDuration seconds between steps; the spin loop reads it on each pass.
        yield return null;

        int jackpotSlotCount = ConfigManager.inst.DB_CasinoJackpot.JackpotSlotCount;
        stopSlotIndex = -1;
        for (int i = 0; i < jackpotSlotCount; i++)
        {
            stopSlotIndex++;
            yield return new WaitForSeconds(stopTimeDuration);
        }
    }

    private void ShowJackpotDefaultContent()
    {
        // For each slot the last entry of its saved list is drawn, using the gold icon for the
        // gold id; an id that is neither an item nor gold leaves the slot unchanged.
        List<KeyValuePair<int, List<int>>> dataList = CasinoFunHelper.Instance.JackpotFakeSavedData;
        int jackpotSlotCount = ConfigManager.inst.DB_CasinoJackpot.JackpotSlotCount;
        int itemEachSlotCount = ConfigManager.inst.DB_CasinoJackpot.ItemEachSlotCount;
        for (int i = 0; i < jackpotSlotCount; i++)
        {
            var data = dataList.Find(x => x.Key == i);
            int lastData = data.Value.Count - 1;
            ItemStaticInfo si = ConfigManager.inst.DB_Items.GetItem(data.Value[lastData]);
            if (si != null)
            {
                BuilderFactory.Instance.HandyBuild(itemSlot[i], si.ImagePath, null, true);
            }
            else if (data.Value[lastData] == JACKPOT_GOLD_ITEM_ID)
            {
                BuilderFactory.Instance.HandyBuild(itemSlot[i], "Texture/ItemIcons/" + JACKPOT_GOLD_IMAGE, null, true);
            }
        }
    }

    private void CheckBetButtonStatus(bool enable = true)
    {
        // Does nothing when either button is not assigned.
        if (propsBetButton == null || coinsBetButton == null)
        {
            return;
        }

        ItemStaticInfo si = ConfigManager.inst.DB_Items.GetItem("item_jackpot_coin");
        if (si != null)
        {
            DB.ConsumableItemData data = DBManager.inst.DB_Item.Get(si.internalId);
            // The props button is enabled only when enable is set and at least CostProps2Play
            // jackpot coins are held; if that item is not configured, the button's state is left
            // unchanged.
            if (data != null && data.quantity >= ConfigManager.inst.DB_CasinoJackpot.CostProps2Play && enable)
            {
                propsBetButton.isEnabled = true;
            }
            else
            {
                propsBetButton.isEnabled = false;
            }
        }
        // The coins button follows enable alone; missing gold is handled when the button is
        // pressed.
        coinsBetButton.isEnabled = enable;

        costGoldCount.text = Utils.FormatThousands(ConfigManager.inst.DB_CasinoJackpot.CostCoins2Play.ToString());
        // The cost turns red when gold is short of the price, and returns to the saved color
        // otherwise.
        if (PlayerData.inst.userData.currency.gold < ConfigManager.inst.DB_CasinoJackpot.CostCoins2Play)
        {
            costGoldCount.color = Color.red;
        }
        else
        {
            costGoldCount.color = costGoldTextColor;
        }
    }

    private void CheckJackpotRankStatus()
    {
        // Re-decodes the cached server data if it still carries the roll-down event.
        JackpotPayload.Instance.UpdateDataByCache();
    }
    #endregion

    #region Event Handle
    private void AddEventHandler()
    {
        // Removing before adding keeps a repeated OnShow from registering the handler twice.
        JackpotPayload.Instance.onJackpotDataUpdated -= OnJackpotDataUpdated;
        JackpotPayload.Instance.onJackpotDataUpdated += OnJackpotDataUpdated;
    }

    private void RemoveEventHandler()
    {
        JackpotPayload.Instance.onJackpotDataUpdated -= OnJackpotDataUpdated;
    }
    #endregion
}
