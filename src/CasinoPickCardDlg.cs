/*
 * Drives a card-picking dialog. It loads a casino chest's reward layout, shows the rewards face
 * up, lets the player shuffle once if allowed, and then opens cards one at a time through server
 * requests. The chest id, the opened cells and the shuffle state come either from the show
 * parameter or from a casino:getChest request. ShowCardItemDataDetails then renders the layout and
 * replays cells that are already open through ShowClickedRewardItemDetails. Each opened card
 * raises clickedCount, which sets the runestone cost of the next pick and the give-up label, while
 * multiplier cards build up totalMultiplier for the next item card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using DB;
using UI;
using UnityEngine;

public class CasinoPickCardDlg : Dialog
{
    /// <summary>
    /// Widgets for one card, set in the inspector. itemId and type are filled at runtime from the
    /// chest's reward config, and itemId is -1 for non-item rewards.
    /// </summary>
    [Serializable]
    public class CardItemInfo
    {
        [HideInInspector]
        public int itemId;
        [HideInInspector]
        public string type;
        public UITexture texture;
        public UISprite sprite;
        public UISprite bkgSprite;
        public UILabel label;
        public GameObject effects;
        public GameObject highlight;
        public GameObject multiplier;
        public Animation clickedEffectAnim;
    }

    /// <summary>
    /// Show parameter. When it is supplied, OnShow skips its own getChest request and renders
    /// straight from these values.
    /// </summary>
    public class Parameter : DialogParameter
    {
        /// <summary>
        /// Chest config id. A value of -1 makes ShowCardItemDataDetails fetch the id from the
        /// server.
        /// </summary>
        public int hitChestId;
        /// <summary>
        /// Cells that are already open, as Hashtables holding a 1-based open_index and
        /// config_index. They are replayed on show.
        /// </summary>
        public ArrayList openedCells;
        public bool canShuffle;
    }

    public Animator shuffleAnim;
    public UILabel runestone;
    public UIButton shuffleButton;
    public UIButton shareButton;
    public UIButton giveupButton;
    public UILabel giveupBtnText;
    public GameObject tipItem;
    public UILabel tipName;
    public UILabel tipDetails;
    public CardItemInfo[] cardItemInfo;

    /// <summary>
    /// Number of cards opened so far, replayed ones included. At 0 the next pick is free, and when
    /// it equals cardItemInfo.Length every card is open.
    /// </summary>
    private int clickedCount;
    /// <summary>
    /// Product of the multiplier cards opened since the last item card. It is reset to 1 when an
    /// item card consumes it.
    /// </summary>
    private int totalMultiplier = 1;
    /// <summary>
    /// -1 marks the chest id as not yet known.
    /// </summary>
    private int currentChestId = -1;
    private int currentOpenedCell;
    /// <summary>
    /// Cost of the next pick. UpdateAllCostText recomputes it and CheckRunestoneCount checks the
    /// balance against it.
    /// </summary>
    private long needRunestoneCount;
    /// <summary>
    /// World-space distance to the left of the pressed icon at which the preview tip is placed.
    /// </summary>
    private float tipShowOffsetX = 0.65f;
    /// <summary>
    /// Stays true while cards are only being replayed from openedCellList. The first live pick sets
    /// it to false, so opening particles and the collect animation run only for live picks.
    /// </summary>
    private bool isCardPicked = true;
    private long currentRunestoneCount;
    /// <summary>
    /// True while the chest has not yet been shuffled. It decides whether the shuffle or the share
    /// button shows and whether the PreShuffle pose is applied.
    /// </summary>
    private bool canShuffle;

    private CasinoChestInfo chestItemInfo;
    private ArrayList openedCellList = new ArrayList();


    /// <summary>
    /// Resets the pick state and subscribes to user data, then takes the chest state from the
    /// parameter or from a getChest round trip. Rendering happens here only when a parameter is
    /// given; otherwise CheckCardShuffledStatus renders from its callback.
    /// </summary>
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        currentChestId = -1;
        runestone.text = string.Empty;
        openedCellList.Clear();
        clickedCount = 0;
        totalMultiplier = 1;
        isCardPicked = true;
        currentRunestoneCount = PlayerData.inst.userData.dragon_coin;
        AddEventHandler();
        Parameter param = orgParam as Parameter;
        if (param != null)
        {
            currentChestId = param.hitChestId;
            // A null openedCells keeps the list that was cleared above, so no cells are replayed.
            if (param.openedCells != null)
            {
                openedCellList = param.openedCells;
            }
            canShuffle = param.canShuffle;
        }
        else
        {
            CheckCardShuffledStatus();
        }

        if (canShuffle && shuffleAnim != null)
        {
            shuffleAnim.Play("PreShuffle", -1, 0);
            // Update(0) applies the PreShuffle pose at once instead of on the next frame.
            shuffleAnim.Update(0);
        }

        if (param != null)
        {
            ShowCardItemDataDetails();
        }
    }

    /// <summary>
    /// Puts every card back face-down and unsubscribes, so the next OnShow starts from a fresh
    /// layout.
    /// </summary>
    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        clickedCount = 0;
        totalMultiplier = 1;
        canShuffle = false;
        if (shuffleAnim != null)
        {
            shuffleAnim.Play("Empty", -1, 0);
            shuffleAnim.Update(0);
        }
        UpdateFrameInitStatus();
        RemoveEventHandler();
    }

    /// <summary>
    /// Live pick. It does nothing but open the get-more popup when the player cannot afford
    /// needRunestoneCount. Otherwise it marks picks as live and asks the server to open the cell.
    /// </summary>
    public void OnCardRewardItemPressed(int clickedIndex)
    {
        if (!CheckRunestoneCount())
            return;
        isCardPicked = false;
        shuffleAnim.Play("Empty", -1, 0);
        shuffleAnim.Update(0);
        AudioManager.Instance.StopAndPlaySound("sfx_city_casino_turn");
        ShowClickedRewardItem(clickedIndex);
    }

    public void OnShareBtnPressed()
    {
        UIManager.inst.OpenPopup("Casino/ConfirmationPopup", new CasinoConfirmationPopup.Parameter()
        {
            type = 0
        });
    }

    public void OnBackBtnPressed()
    {
        OnGiveupBtnPressed();
    }

    /// <summary>
    /// Leaves directly only once every card is open, closing the chest on the server first.
    /// Otherwise it asks for confirmation with popup type 1.
    /// </summary>
    public void OnGiveupBtnPressed()
    {
        if (clickedCount == cardItemInfo.Length)
        {
            MessageHub.inst.GetPortByAction("casino:closeChest").SendRequest(null, null, true);
            UIManager.inst.OpenDlg("Casino/CasinoDlg", null, true, true, true);
        }
        else
        {
            UIManager.inst.OpenPopup("Casino/ConfirmationPopup", new CasinoConfirmationPopup.Parameter()
            {
                type = 1
            });
        }
    }

    /// <summary>
    /// The shuffle is shown as started before the server replies. canShuffle is cleared only in the
    /// casino:shuffle success callback.
    /// </summary>
    public void OnShuffleBtnPressed()
    {
        DisableHighlightEffect();
        if (shuffleAnim != null)
        {
            shuffleAnim.Play("Shuffle", -1, 0);
            shuffleAnim.Update(0);
        }
        tipItem.SetActive(false);
        shuffleButton.gameObject.SetActive(false);
        shareButton.gameObject.SetActive(true);
        AudioManager.Instance.StopAndPlaySound("sfx_city_casino_shuffle");
        UpdateCardShuffleStatus();
    }

    /// <summary>
    /// Long-press tip for a card's item. Cards whose id has no item config show no tip.
    /// </summary>
    public void OnItemPressHandler(int clickId)
    {
        if (clickId <= cardItemInfo.Length - 1)
        {
            ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(cardItemInfo[clickId].itemId);
            if (item != null)
            {
                Utils.DelayShowTip(item.internalId, cardItemInfo[clickId].texture.transform);
            }
        }
    }

    public void OnItemReleaseHandler()
    {
        Utils.StopShowItemTip();
    }

    /// <summary>
    /// The preview tip works only before any card is opened. Once clickedCount is positive, the
    /// card faces show opened picks instead.
    /// </summary>
    public void OnDisplayedIconPressed(int clickedId)
    {
        if (clickedCount > 0)
        {
            return;
        }
        ShowClickedItemTipInfo(clickedId);
        if (clickedId < cardItemInfo.Length)
        {
            Vector3 itemPosition = cardItemInfo[clickedId].texture.transform.position;
            Vector3 tipItemPosition = tipItem.transform.position;
            // Keeps the tip's own z, while x and y follow the icon.
            tipItem.transform.position = new Vector3(itemPosition.x - tipShowOffsetX, itemPosition.y, tipItemPosition.z);
        }
    }

    public void ShowClickedItemTipInfo(int clickedIndex)
    {
        if (clickedIndex <= cardItemInfo.Length - 1)
        {
            ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(cardItemInfo[clickedIndex].itemId);
            // These placeholders stay when a card is item-typed but its id has no item config.
            tipName.text = "~";
            tipDetails.text = "~";
            if (item != null)
            {
                Utils.ShowItemTip(item.internalId, cardItemInfo[clickedIndex].texture.transform);
            }
            else if (!cardItemInfo[clickedIndex].type.Contains("item"))
            {
                // Multiplier cards use their type text, for example X2, as the tip title.
                tipName.text = cardItemInfo[clickedIndex].type;
                tipDetails.text = Utils.XLAT("tavern_cards_rewards_multiply_description");
            }
        }
    }

    /// <summary>
    /// ResetCardsDepthByRandom runs first, so the card stacking changes on every render. When the
    /// chest id is unknown, the cards render only from the getChest callback, but the currency
    /// icon, the NPC and the cost labels are set right away.
    /// </summary>
    public void ShowCardItemDataDetails()
    {
        ResetCardsDepthByRandom();
        if (currentChestId == -1)
        {
            MessageHub.inst.GetPortByAction("casino:getChest").SendRequest(null, (bool ret, object data) =>
            {
                if (ret)
                {
                    Hashtable result = data as Hashtable;
                    if (result != null && result["chest_id"] != null)
                    {
                        DatabaseTools.UpdateData(result, "chest_id", ref currentChestId);
                        DatabaseTools.CheckAndParseOrgData(result["opened"], out openedCellList);
                        ShowAllCardItemData();
                    }
                }
            }, true);
        }
        else
        {
            ShowAllCardItemData();
        }
        ShowMainContent();
        UpdataNPC();
        UpdateAllCostText();
    }

    /// <summary>
    /// Fills card i with reward i of the chest config, which is the face-up preview. It then
    /// overlays cells that are already open through UpdateCellFrameStatus, and those may put a
    /// different reward on a card.
    /// </summary>
    public void ShowAllCardItemData()
    {
        if (canShuffle)
        {
            shuffleButton.gameObject.SetActive(true);
            shareButton.gameObject.SetActive(false);
        }
        else
        {
            shuffleButton.gameObject.SetActive(false);
            shareButton.gameObject.SetActive(true);
        }

        chestItemInfo = ConfigManager.inst.DB_CasinoChest.GetItem(currentChestId);
        // With an unknown chest id the faces stay unchanged and no cells are replayed.
        if (chestItemInfo == null)
            return;
        List<CasinoChestInfo> chestInfoList = ConfigManager.inst.DB_CasinoChest.GetCasinoChestInfoList();
        Dictionary<int, CasinoChestInfo.RewardItemInfo> rewardInfo = chestItemInfo.GetRewardItemInfo();
        for (int i = 0; i < cardItemInfo.Length; i++)
        {
            CardItemInfo item = cardItemInfo[i];
            string iconPath = string.Empty;
            if (item != null && rewardInfo[i] != null)
            {
                item.itemId = -1;
                item.type = rewardInfo[i].type;
                if (rewardInfo[i].type == "item")
                {
                    // Item rewards store the item id as a string. An empty string becomes -1,
                    // which finds no item and leaves iconPath empty.
                    int itemId = string.IsNullOrEmpty(rewardInfo[i].reward) ? -1 : int.Parse(rewardInfo[i].reward);
                    ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
                    item.itemId = itemId;
                    if (itemInfo != null)
                    {
                        iconPath = itemInfo.ImagePath;
                    }
                }
                else
                {
                    // For example, type X2 maps to the icon path ending in icon_casino_x2.
                    iconPath = "Texture/ItemIcons/icon_casino_" +
                        rewardInfo[i].type.ToLower();
                }
                if (!string.IsNullOrEmpty(iconPath))
                {
                    BuilderFactory.Instance.HandyBuild(item.texture, iconPath, null);
                    if (rewardInfo[i].type != "item")
                    {
                        ResetTexture(item.texture);
                    }
                }
                // highlightIndex is 1-based, and the highlight plays only while shuffling is still
                // possible.
                if (chestItemInfo.highlightIndex == i + 1 && canShuffle)
                {
                    CasinoFunHelper.Instance.PlayParticles(item.highlight);
                }
            }
        }
        UpdateCellFrameStatus();
    }

    /// <summary>
    /// Returns when there is nothing to replay. Otherwise it first shows every card back and stops
    /// all effects, then replays each opened cell in list order; the order matters because
    /// multipliers build up from card to card.
    /// </summary>
    public void UpdateCellFrameStatus()
    {
        if ((openedCellList != null && openedCellList.Count <= 0) || openedCellList == null)
            return;
        for (int i = 0; i < cardItemInfo.Length; i++)
        {
            CardItemInfo item = cardItemInfo[i];
            item.sprite.enabled = true;
            item.label.enabled = true;
            CasinoFunHelper.Instance.StopParticles(item.effects);
            CasinoFunHelper.Instance.StopParticles(item.highlight);
        }
        for (int j = 0; j < openedCellList.Count; j++)
        {
            Hashtable openedCell = openedCellList[j] as Hashtable;
            int openId = -1;
            int configId = -1;
            DatabaseTools.UpdateData(openedCell, "open_index", ref openId);
            DatabaseTools.UpdateData(openedCell, "config_index", ref configId);
            if (openId != -1 && configId != -1)
            {
                // Server indexes are 1-based. For example, open_index 3 with config_index 7 shows
                // reward slot 6 on card 2.
                ShowClickedRewardItemDetails(openId - 1, configId - 1);
            }
        }
    }

    public void OnCurrencyBtnPressed()
    {
        UIManager.inst.OpenDlg("Casino/CasinoStoreDlg", new CasinoStoreDlg.Parameter()
            {
                displayType = (int)CasinoStoreDlg.DisplayType.Card
            }, true, true, true);
    }

    /// <summary>
    /// Fetches the current chest and opens the history popup with its opened cells. Nothing opens
    /// if the request fails or no chest_id comes back.
    /// </summary>
    public void OnRewardRecordBtnPressed()
    {
        tipItem.SetActive(false);
        MessageHub.inst.GetPortByAction("casino:getChest").SendRequest(null, (bool ret, object data) =>
        {
            if (ret)
            {
                Hashtable result = data as Hashtable;
                int chestId = -1;
                ArrayList rewardList = new ArrayList();
                if (result != null && result["chest_id"] != null)
                {
                    DatabaseTools.UpdateData(result, "chest_id", ref chestId);
                    DatabaseTools.CheckAndParseOrgData(result["opened"], out rewardList);
                    UIManager.inst.OpenPopup("Casino/CardHistoryPopup", new CasinoCardHistoryPopup.Parameter()
                    {
                        uid = PlayerData.inst.uid,
                        chestId = chestId,
                        openedCellList = rewardList
                    });
                }
            }
        }, true);
    }

    #region PrivateMedthods

    private void AddEventHandler()
    {
        // Keeps the runestone label in step with the player's balance. It is paired with
        // RemoveEventHandler in OnHide.
        DBManager.inst.DB_User.onDataChanged += OnUerDataChange;
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_User.onDataChanged -= OnUerDataChange;
    }

    private void OnUerDataChange(long user_id)
    {
        if (user_id == PlayerData.inst.uid)
        {
            runestone.text = PlayerData.inst.userData.dragon_coin.ToString();
        }
    }

    /// <summary>
    /// Compares the balance with needRunestoneCount from the last UpdateAllCostText call, so the
    /// free first pick, which costs 0, passes for any non-negative balance.
    /// </summary>
    private bool CheckRunestoneCount()
    {
        if (PlayerData.inst.userData.dragon_coin < needRunestoneCount)
        {
            UIManager.inst.OpenPopup("Casino/GetMorePopup", new CasinoGetMorePopup.Parameter()
            {
                type = "casino2"
            });
            return false;
        }
        return true;
    }

    /// <summary>
    /// Sends the 1-based cell index. The server answers with the 1-based config slot that the card
    /// revealed, and that slot is shown on the pressed card. A failed request changes nothing and
    /// clickedCount does not advance.
    /// </summary>
    private void ShowClickedRewardItem(int clickedIndex)
    {
        Hashtable postData = new Hashtable();
        postData.Add("cellIndex", clickedIndex + 1);
        MessageHub.inst.GetPortByAction("casino:openCell").SendRequest(postData, (bool ret, object data) =>
        {
            if (ret)
            {
                Hashtable result = data as Hashtable;
                if (result != null && result["config_index"] != null)
                {
                    DatabaseTools.UpdateData(result, "config_index", ref currentOpenedCell);
                    Hashtable reward = new Hashtable();
                    reward.Add("open_index", clickedIndex + 1);
                    reward.Add("config_index", currentOpenedCell);
                    ShowClickedRewardItemDetails(clickedIndex, currentOpenedCell - 1);
                }
            }
        }, true);
    }

    /// <summary>
    /// Shows reward config slot hitIndex on card clickedIndex, both for live picks and for replays.
    /// An out-of-range hitIndex returns before clickedCount is raised, so that card is not counted.
    /// </summary>
    private void ShowClickedRewardItemDetails(int clickedIndex, int hitIndex)
    {
        if (hitIndex < 0 || hitIndex > cardItemInfo.Length - 1)
            return;

        int configIndex = hitIndex;
        string texturePath = string.Empty;
        Dictionary<int, CasinoChestInfo.RewardItemInfo> rewardInfo = chestItemInfo.GetRewardItemInfo();
        CasinoChestInfo.RewardItemInfo rewardItem = rewardInfo[configIndex];
        CardItemInfo item = cardItemInfo[clickedIndex];
        if (item != null)
        {
            // Hiding the back sprite and the cost label reveals the face. The card's button is
            // disabled so the card cannot be opened twice.
            item.sprite.enabled = false;
            item.label.enabled = false;
            shareButton.gameObject.SetActive(true);
            shuffleButton.gameObject.SetActive(false);
            item.sprite.gameObject.GetComponent<UIButton>().enabled = false;
            if (!isCardPicked)
            {
                CasinoFunHelper.Instance.PlayParticles(item.effects);
            }
            item.clickedEffectAnim.Stop();
            item.clickedEffectAnim.Play();
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(string.IsNullOrEmpty(rewardItem.reward) ? -1 : int.Parse(rewardItem.reward));
            if (itemInfo != null)
            {
                texturePath = itemInfo.ImagePath;
                item.itemId = itemInfo.internalId;
            }

            if (!rewardItem.type.Contains("item"))
            {
                CasinoFunHelper.Instance.PlayParticles(item.multiplier);
                // For example, type X3 is lowercased to x3 and the x is stripped, leaving 3;
                // opening X2 and then X3 gives a totalMultiplier of 6.
                totalMultiplier *= int.Parse(rewardItem.type.ToLower().Replace("x", string.Empty));
                texturePath = "Texture/ItemIcons/icon_casino_" + rewardItem.type.ToLower();
            }
            else
            {
                // During replay, an item card drops the built-up multiplier. On a live pick,
                // ShowItemCollectedEffect consumes it and resets it instead.
                if (isCardPicked)
                {
                    totalMultiplier = 1;
                }
                DisableAllMultiplierEffect();
            }
            if (!string.IsNullOrEmpty(texturePath))
            {
                BuilderFactory.Instance.HandyBuild(item.texture, texturePath, null);
                if (!rewardItem.type.Contains("item"))
                {
                    ResetTexture(item.texture);
                }
                // The collect animation plays only for live item picks.
                if (rewardItem.type.Contains("item") && !isCardPicked)
                {
                    ShowItemCollectedEffect(texturePath);
                }
            }
            if (chestItemInfo.highlightIndex == configIndex + 1)
            {
                CasinoFunHelper.Instance.PlayParticles(item.highlight);
            }
        }
        // Counted even when item is null, so the cost still advances.
        clickedCount++;
        UpdateAllCostText();
    }

    /// <summary>
    /// Plays the collect animation with the built-up multiplier as the count, for example 6 after
    /// X2 and X3, then resets the multiplier to 1.
    /// </summary>
    private void ShowItemCollectedEffect(string texturePath)
    {
        RewardsCollectionAnimator.Instance.Clear();
        ItemRewardInfo.Data itemReward = new ItemRewardInfo.Data();
        itemReward.icon = texturePath;
        itemReward.count = totalMultiplier;
        totalMultiplier = 1;
        RewardsCollectionAnimator.Instance.items.Add(itemReward);
        RewardsCollectionAnimator.Instance.CollectItems(false);
    }

    /// <summary>
    /// Destroys the first AdvancedItemIcon found under the texture, if there is one. It is called
    /// after non-item icons are built.
    /// </summary>
    private void ResetTexture(UITexture texture)
    {
        AdvancedItemIcon itemIcon = texture.gameObject.GetComponentInChildren<AdvancedItemIcon>();
        if (itemIcon)
        {
            NGUITools.Destroy(itemIcon.gameObject);
        }
    }

    private void DisableAllClickedEffect()
    {
        for (int i = 0; i < cardItemInfo.Length; i++)
        {
            CardItemInfo item = cardItemInfo[i];
            CasinoFunHelper.Instance.StopParticles(item.effects);
        }
    }

    private void DisableAllMultiplierEffect()
    {
        for (int i = 0; i < cardItemInfo.Length; i++)
        {
            CardItemInfo item = cardItemInfo[i];
            CasinoFunHelper.Instance.StopParticles(item.multiplier);
        }
    }

    /// <summary>
    /// Checks that highlightIndex is a 1-based index inside the card array before stopping that
    /// card's highlight.
    /// </summary>
    private void DisableHighlightEffect()
    {
        if (chestItemInfo != null && chestItemInfo.highlightIndex > 0 && chestItemInfo.highlightIndex <= cardItemInfo.Length)
        {
            CasinoFunHelper.Instance.StopParticles(cardItemInfo[chestItemInfo.highlightIndex - 1].highlight);
        }
    }

    /// <summary>
    /// Turns every card back face-down and clickable, including clearing any rotation on the back
    /// sprite.
    /// </summary>
    private void UpdateFrameInitStatus()
    {
        for (int i = 0; i < cardItemInfo.Length; i++)
        {
            CardItemInfo item = cardItemInfo[i];
            item.sprite.enabled = true;
            item.label.enabled = true;
            item.sprite.gameObject.SetActive(true);
            item.label.gameObject.SetActive(true);
            item.sprite.transform.localRotation = Quaternion.identity;
            item.sprite.gameObject.GetComponent<UIButton>().enabled = true;
        }
    }

    /// <summary>
    /// The first pick is free, and after k cards are open the next one costs 2^(k-1). With nine
    /// cards, the second to ninth picks cost 1, 2, 4 and so on up to 128. A label turns red when
    /// the balance is short. Once every card is open, the labels and needRunestoneCount keep their
    /// last values and the give-up button reads go back.
    /// </summary>
    private void UpdateAllCostText()
    {
        for (int i = 0; i < cardItemInfo.Length; i++)
        {
            if (clickedCount == 0)
            {
                needRunestoneCount = 0;
                cardItemInfo[i].label.color = Color.white;
                cardItemInfo[i].label.text = Utils.XLAT("id_uppercase_free");
            }
            else if (clickedCount > 0 && clickedCount < cardItemInfo.Length)
            {
                needRunestoneCount = (long)Mathf.Pow(2, clickedCount - 1);
                cardItemInfo[i].label.text = needRunestoneCount.ToString();
                if (PlayerData.inst.userData.dragon_coin < needRunestoneCount)
                {
                    cardItemInfo[i].label.color = Color.red;
                }
                else
                {
                    cardItemInfo[i].label.color = Color.white;
                }
            }
        }
        if (clickedCount == cardItemInfo.Length)
        {
            giveupBtnText.text = Utils.XLAT("tavern_uppercase_go_back");
        }
        else
        {
            giveupBtnText.text = Utils.XLAT("tavern_uppercase_give_up");
        }
        runestone.text = PlayerData.inst.userData.dragon_coin.ToString();
    }

    private void UpdateShareBtnStatus(bool enable)
    {
        shareButton.isEnabled = enable;
        shareButton.UpdateColor(true);
    }

    private void ShowMainContent()
    {
        // The lookup depends on the prefab hierarchy, and a missing node just skips the icon.
        Transform btn = transform.Find("CasinoPickCard/FrontPanel/PremiumCurrencyBtn/icon");
        if (btn != null)
        {
            UITexture btnTexture = btn.GetComponent<UITexture>();
            if (btnTexture)
            {
                MarksmanPayload.Instance.FeedMarksmanTexture (btnTexture, "Texture/ItemIcons/item_casino_rune_stone_tiny");
            }
        }
    }

    private void UpdataNPC()
    {
        Transform npc = transform.Find("CasinoPickCard/npc");
        if (npc != null)
        {
            UITexture npcTexture = npc.GetComponent<UITexture>();
            if (npcTexture != null)
                Utils.SetPortrait(npcTexture, "Texture/STATIC_TEXTURE/tutorial_npc_03");
        }
    }

    /// <summary>
    /// Comparer that ignores its arguments and returns a random -1, 0 or 1. It is used only to
    /// scramble the list of depth slots.
    /// </summary>
    private int SortByRandom(int a, int b)
    {
        int[] values = new int[] { -1, 0, 1};
        int index = UnityEngine.Random.Range(0, values.Length);
        return values[index];
    }

    /// <summary>
    /// Gives each card a random slot s from 0 to 8, with depths 4s for the background, 4s+1 for the
    /// texture, 4s+6 for the sprite and 4s+7 for the label. For example, slot 3 gives 12, 13, 18
    /// and 19, so its sprite and label sit above the next slot's background and texture (16 and
    /// 17). Cards past the ninth keep their depths.
    /// </summary>
    private void ResetCardsDepthByRandom()
    {
        List<int> tempValues = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
        tempValues.Sort(SortByRandom);
        int length = cardItemInfo.Length;
        int depthValue = 0;
        for (int i = 0; i < length; i++)
        {
            CardItemInfo item = cardItemInfo[i];
            if (item != null && i < tempValues.Count)
            {
                depthValue = tempValues[i] * 4;
                item.bkgSprite.depth = depthValue;

                item.texture.depth = ++depthValue;

                item.sprite.depth = ++depthValue + 4;

                item.label.depth = ++depthValue + 4;
            }
        }
    }

    /// <summary>
    /// Clears canShuffle only when the server confirms. A failed request leaves the flag set.
    /// </summary>
    private void UpdateCardShuffleStatus()
    {
        MessageHub.inst.GetPortByAction("casino:shuffle").SendRequest(null, (bool ret, object data) =>
        {
            if (ret)
            {
                canShuffle = false;
            }
        }, true);
    }

    /// <summary>
    /// Used when OnShow gets no parameter. It reads the chest id, the shuffle flag and the opened
    /// cells, picks the shuffle or share button, then renders.
    /// </summary>
    private void CheckCardShuffledStatus()
    {
        MessageHub.inst.GetPortByAction("casino:getChest").SendRequest(null, (bool ret, object data) =>
        {
            if (ret)
            {
                Hashtable result = data as Hashtable;
                int shuffleStatus = -1;
                if (result != null && result["chest_id"] != null)
                {
                    DatabaseTools.UpdateData(result, "chest_id", ref currentChestId);
                    DatabaseTools.UpdateData(result, "shuffle", ref shuffleStatus);
                    DatabaseTools.CheckAndParseOrgData(result["opened"], out openedCellList);
                    // A shuffle value of 1 means the chest is already shuffled. Any other value,
                    // including a missing one left at -1, allows shuffling.
                    canShuffle = shuffleStatus == 1 ? false : true;
                    if (canShuffle && shuffleAnim != null)
                    {
                        shuffleAnim.Play("PreShuffle", -1, 0);
                        shuffleAnim.Update(0);
                        shuffleButton.gameObject.SetActive(true);
                        shareButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        shuffleButton.gameObject.SetActive(false);
                        shareButton.gameObject.SetActive(true);
                    }
                    // currentChestId is set by now, so this render does not fetch the chest again.
                    ShowCardItemDataDetails();
                }
            }
        }, true);
    }

    #endregion
}
