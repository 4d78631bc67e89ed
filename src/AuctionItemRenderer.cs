/*
 * Shows one auction lot in a list row and handles the player's bid on it. SetData stores the lot
 * and works out its display category and the minimum bid, which is the current price plus the
 * minimum increment. It also subscribes to the one-second tick and to AuctionHelper's data event,
 * then draws the row. Each tick redraws the prices and the countdown, and each refreshing cache
 * update swaps in the cached lot with the same index. A bid is checked against the minimum,
 * confirmed in a dialog and then posted; the reply is fed back into AuctionHelper, which raises
 * the update for every subscribed row. ClearData removes the subscriptions and must follow each
 * SetData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

public class AuctionItemRenderer : MonoBehaviour
{
    public UILabel      curItemTitle;
    public UILabel      curPriceText;
    public UILabel      curLeftTimeText;
    public UILabel      curMinAddAmount;
    public UILabel      curItemCount;
    public UILabel      curBidButtonText;
    public UILabel      curFeeText;
    public UILabel      yourBidPriceText;
    public UISprite     selectedHighlight;
    public UITexture    curItemTexture;
    public UIInput      curBiddingInput;
    public UILabel      curBiddingInputText;
    public UIButton     curBiddingButton;
    public UISprite     normalItemBkg;
    public UISprite     equipmentScrollItemBkg;
    public UITexture    equipmentItemBkg;
    public UITexture    artifactItemBkg;

    /// <summary>
    /// Raised after the server accepts a bid and the cache has been updated.
    /// </summary>
    public Action       onAuctionBiddingSuccessed;
    public Action<AuctionItemInfo>   onAuctionItemPressed;
    /// <summary>
    /// Raised from UpdateUI whenever the lot's end time has passed, so it repeats on every
    /// one-second tick after the lot ends.
    /// </summary>
    public Action       onAuctionBiddingFinished;

    private AuctionHelper.AuctionItemType  _auctionItemType;
    private AuctionHelper.AuctionType      _auctionType;
    private AuctionItemInfo             _auctionItemInfo;
    /// <summary>
    /// True for PUBLIC_AUCTION and WORLD_AUCTION. These show the price and increment and prefill
    /// the bid, while NON_PUBLIC_AUCTION shows the fee and the player's own bid instead.
    /// </summary>
    private bool                        _isPublicAuction;
    /// <summary>
    /// Current price plus minimum increment, for example 1000 + 50 = 1050. It is recomputed on
    /// every input change.
    /// </summary>
    private long                        _minBiddingAmount;
    /// <summary>
    /// The amount AuctionBidding posts, taken from the input field; 0 counts as no bid.
    /// </summary>
    private long                        _yourBiddingAmount;

    public void SetData(AuctionHelper.AuctionType auctionType, AuctionItemInfo itemInfo)
    {
        _auctionType = auctionType;
        _auctionItemInfo = itemInfo;
        _auctionItemType = AuctionHelper.Instance.GetAuctionItemType(_auctionItemInfo);
        _isPublicAuction = (_auctionType == AuctionHelper.AuctionType.PUBLIC_AUCTION || 
                            _auctionType == AuctionHelper.AuctionType.WORLD_AUCTION);
        _minBiddingAmount = (_auctionItemInfo != null) ? _auctionItemInfo.itemCurrentPrice + _auctionItemInfo.itemMinAddAmount : 0;

        // Each call adds subscriptions, so pair every SetData with ClearData before the row is
        // reused or destroyed.
        AddEventHandler();
        // ShowAuctionItemInfo sets the title and resets the bid input; UpdateUI then fills the
        // price, count and countdown.
        ShowAuctionItemInfo();
        UpdateUI();

    }

    public void OnBidButtonPressed()
    {
        // A bid of 0 or below the minimum is rejected with a toast and no request is sent. With a
        // minimum of 1050, a bid of 1049 is refused and 1050 is accepted.
        if(_yourBiddingAmount == 0 || _yourBiddingAmount < _minBiddingAmount)
        {
            // Public and world auctions name the minimum in the toast; the non-public auction
            // shows a generic message.
            if (_auctionType == AuctionHelper.AuctionType.PUBLIC_AUCTION ||
                _auctionType == AuctionHelper.AuctionType.WORLD_AUCTION)
            {
                Dictionary<string, string> para = new Dictionary<string, string>();
                para.Add("0", _minBiddingAmount.ToString());
                string toastmessage = I2.Loc.ScriptLocalization.GetWithPara("toast_exchange_auction_bid_too_low", para);
                UIManager.inst.toast.Show(toastmessage, null, 4f);
            }
            else
            {
                UIManager.inst.toast.Show(Utils.XLAT("toast_exchange_black_market_bid_too_low"), null, 4f);
            }
            return;
        }

        string title = Utils.XLAT("exchange_auction_uppercase_bid_confirmation_title");

        // The placeholders are the title as shown, the bid and the fee, the last two formatted
        // with thousands separators.
        string message = _isPublicAuction ? "exchange_auction_bid_confirmation" : "exchange_black_market_bid_confirmation";
        Dictionary<string, string> paraMessage = new Dictionary<string, string>();
        paraMessage.Add("0", curItemTitle.text);
        paraMessage.Add("1", Utils.FormatThousands(_yourBiddingAmount.ToString()));
        paraMessage.Add("2", Utils.FormatThousands(_auctionItemInfo.itemFeePrice.ToString()));
        message = I2.Loc.ScriptLocalization.GetWithPara(message, paraMessage);

        string buttonOK     = Utils.XLAT("id_uppercase_confirm");
        string buttonCancel = Utils.XLAT("id_uppercase_cancel");

        // The bid request is sent only when the player confirms; cancelling does nothing.
        UIManager.inst.ShowConfirmationBox(title,
                                           message,
                                           buttonOK,
                                           buttonCancel,
                                           ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT,
                                           new Action(()=>
                                           {
                                               AuctionBidding();
                                           }),
                                           null,
                                           null);
    }

    public void OnItemTexturePressed()
    {
        if (onAuctionItemPressed != null)
        {
            onAuctionItemPressed(_auctionItemInfo);
        }
        // The highlight stays on until HideItemSelectedEffects is called.
        NGUITools.SetActive(selectedHighlight.gameObject, true);
    }

    public void OnItemPress()
    {
        Utils.DelayShowTip(_auctionItemInfo.itemId, curItemTexture.transform);
    }

    public void OnItemRelease()
    {
        Utils.StopShowItemTip();
    }

    public void HideItemSelectedEffects()
    {
        NGUITools.SetActive(selectedHighlight.gameObject, false);
    }

    /// <summary>
    /// Parses the input into _yourBiddingAmount and corrects the field when needed. "0" becomes the
    /// minimum and is written back. Non-numeric text falls back to the minimum and is written back
    /// unless the field is empty. A number beyond int range becomes the player's gold and is
    /// written back.
    /// </summary>
    public void OnBiddingAmountInputChange()
    {
        long newBiddingValue = 0;
        long minBiddingAmount = _minBiddingAmount = (_auctionItemInfo != null) ? _auctionItemInfo.itemCurrentPrice + _auctionItemInfo.itemMinAddAmount : 0;
        bool shouldUpdateInput = false;

        try
        {
            // Convert.ToInt32 throws FormatException for empty or non-numeric text and
            // OverflowException for values outside the int range; the handlers below catch both.
            newBiddingValue = Convert.ToInt32(curBiddingInput.value);
            if (curBiddingInput.value == "0")
            {
                shouldUpdateInput = true;
                newBiddingValue = minBiddingAmount;
            }
        }
        catch(FormatException)
        {
            // An empty field is left empty, but the bid still becomes the minimum.
            shouldUpdateInput = !string.IsNullOrEmpty(curBiddingInput.value);
            newBiddingValue = minBiddingAmount;
        }
        catch(OverflowException)
        {
            shouldUpdateInput = true;
            newBiddingValue = PlayerData.inst.userData.currency.gold;
        }
        finally
        {
            // Runs for every outcome, so _yourBiddingAmount always holds the result of the last
            // input.
            _yourBiddingAmount = newBiddingValue;
            if(shouldUpdateInput)
            {
                curBiddingInput.value = _yourBiddingAmount.ToString();
                curBiddingInputText.text = _yourBiddingAmount.ToString();
            }
            UpdateBiddingBtnStatus();
        }
    }

    public void ClearData()
    {
        RemoveEventHandler();
    }

    private void UpdateBiddingBtnStatus()
    {
    }

    /// <summary>
    /// Coroutine that hides the selection highlight after five seconds.
    /// </summary>
    private IEnumerator HideItemSelectedHighlight()
    {
        yield return new WaitForSeconds(5f);
        HideItemSelectedEffects();

        yield break;
    }

    private void AuctionBidding()
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        // auction_id carries the lot index, and server_type is taken from the decoded lot.
        postData.Add("auction_id", _auctionItemInfo.itemIndex);
        postData.Add("price", _yourBiddingAmount);
        postData.Add("type", (int)_auctionType);
        postData.Add("server_type", _auctionItemInfo.itemServerType);

        MessageHub.inst.GetPortByAction("auction:bid").SendRequest(postData, (bool ret, object orgData) =>
        {
            if (ret)
            {
                // The reply is decoded with refresh on, which raises the data event so this row
                // and the others redraw from the new cache.
                AuctionHelper.Instance.UpdateData(_auctionType, orgData as Hashtable);

                if(onAuctionBiddingSuccessed != null)
                {
                    onAuctionBiddingSuccessed();
                }
            }
            else
            {
                int errorCode = 0;

                Hashtable error = orgData as Hashtable;
                if(error != null)
                {
                    DatabaseTools.UpdateData(error, "errno", ref errorCode);
                }

                // On error code 2030050 the auction data is reloaded without a callback, which
                // still refreshes the cache and raises the data event. Other errors leave the row
                // unchanged.
                if(errorCode == 2030050)
                {
                    AuctionHelper.Instance.LoadAuctionData(_auctionType, null, false);
                }
            }
        }, true);
    }

    /// <summary>
    /// Called from SetData, on every second tick and after refreshing updates; it returns early
    /// when there is no lot.
    /// </summary>
    private void UpdateUI()
    {
        if (_auctionItemInfo == null)
        {
            return;
        }

        if (_isPublicAuction)
        {
            curPriceText.text = Utils.FormatThousands(_auctionItemInfo.itemCurrentPrice.ToString());
            // Appends the bid-placed note inside a color tag when the player holds the top bid.
            if(_auctionItemInfo.isYourBiddingPrice)
            {
                curPriceText.text = string.Format("{0}[3FC526] ({1})[-]", curPriceText.text, Utils.XLAT("exchange_auction_bided_description"));
            }

            curMinAddAmount.text = Utils.FormatThousands(_auctionItemInfo.itemMinAddAmount.ToString());
        }
        else
        {
            curFeeText.text = Utils.FormatThousands(_auctionItemInfo.itemFeePrice.ToString());

            // A player who has already bid sees their bid, with the bid button and input hidden;
            // otherwise the bid is hidden and the button and input are shown.
            if (_auctionItemInfo.itemYourBidPrice > 0)
            {
                yourBidPriceText.text = Utils.FormatThousands(_auctionItemInfo.itemYourBidPrice.ToString());
            }

            NGUITools.SetActive(yourBidPriceText.transform.parent.gameObject, _auctionItemInfo.itemYourBidPrice > 0);
            NGUITools.SetActive(curBidButtonText.transform.parent.gameObject, _auctionItemInfo.itemYourBidPrice <= 0);
            NGUITools.SetActive(curBiddingInput.transform.parent.gameObject, _auctionItemInfo.itemYourBidPrice <= 0);
        }

        curItemCount.text = "x" + _auctionItemInfo.itemCount.ToString();
        // itemRemainedTime holds the end timestamp, so the time left is end minus server time, for
        // example 5000 - 4940 = 60 seconds.
        curLeftTimeText.text = Utils.FormatTime(_auctionItemInfo.itemRemainedTime - NetServerTime.inst.ServerTimestamp);
        curBidButtonText.text = Utils.XLAT("id_uppercase_bid");
        UpdateBiddingBtnStatus();

        if((_auctionItemInfo.itemRemainedTime - NetServerTime.inst.ServerTimestamp) < 0)
        {
            if(onAuctionBiddingFinished != null)
            {
                onAuctionBiddingFinished();
            }
        }
    }

    /// <summary>
    /// Artifacts get no item config lookup, so for them the item branch is skipped and the artifact
    /// config supplies the image and title.
    /// </summary>
    private void ShowAuctionItemInfo()
    {
        NGUITools.SetActive(equipmentScrollItemBkg.gameObject, false);

        ItemStaticInfo itemInfo = null;
        switch (_auctionItemType)
        {
            case AuctionHelper.AuctionItemType.PROPS:
            case AuctionHelper.AuctionItemType.EQUIPMENT:
            case AuctionHelper.AuctionItemType.EQUIPMENT_SCROLL:
            case AuctionHelper.AuctionItemType.DK_EQUIPMENT:
            case AuctionHelper.AuctionItemType.DK_EQUIPMENT_SCROLL:
                itemInfo = ConfigManager.inst.DB_Items.GetItem(_auctionItemInfo.itemId);
                break;
            case AuctionHelper.AuctionItemType.ARTIFACT:
                break;
        }

        if(itemInfo != null)
        {
            // The texture is rebuilt only when none is loaded or its name differs from the item's
            // image, so it is not reloaded on every redraw.
            if (curItemTexture.mainTexture == null ||
               (curItemTexture.mainTexture != null && curItemTexture.mainTexture.name != itemInfo.Image))
            {
                BuilderFactory.Instance.HandyBuild(curItemTexture, itemInfo.ImagePath, null);
            }

            Utils.SetItemBackground(equipmentItemBkg, itemInfo.internalId);

            // Equipment and scrolls use the hero tables unless they are dk_ types, which use the
            // DragonKnight tables.
            BagType bagType = BagType.Hero; // default is Main Hero
            switch (_auctionItemType)
            {
                case AuctionHelper.AuctionItemType.EQUIPMENT:
                case AuctionHelper.AuctionItemType.EQUIPMENT_SCROLL:
                    bagType = BagType.Hero;
                    break;
                case AuctionHelper.AuctionItemType.DK_EQUIPMENT:
                case AuctionHelper.AuctionItemType.DK_EQUIPMENT_SCROLL:
                    bagType = BagType.DragonKnight;
                    break;
            }

            if (_auctionItemType == AuctionHelper.AuctionItemType.EQUIPMENT ||
                _auctionItemType == AuctionHelper.AuctionItemType.DK_EQUIPMENT)
            {
                FeedEquipmentData(itemInfo.ID + "_0", bagType);
            }
            else if (_auctionItemType == AuctionHelper.AuctionItemType.EQUIPMENT_SCROLL ||
                        _auctionItemType == AuctionHelper.AuctionItemType.DK_EQUIPMENT_SCROLL)
            {
                // A scroll is shown through the equipment it maps to: that equipment's quality
                // frame, the scroll overlay, and the scroll image scaled to 0.72.
                ConfigEquipmentScrollInfo data = ConfigManager.inst.GetEquipmentScroll(bagType).GetDataByItemID(itemInfo.internalId);
                if (data != null)
                {
                    ConfigEquipmentMainInfo info = ConfigManager.inst.GetEquipmentMain(bagType).GetData(data.equipmenID);
                    if (info != null)
                    {
                        FeedEquipmentData(info.ID + "_0", bagType);
                        NGUITools.SetActive(equipmentScrollItemBkg.gameObject, true);
                        BuilderFactory.Instance.HandyBuild(curItemTexture, data.ImagePath(bagType), null);
                        curItemTexture.transform.localScale = new Vector3(0.72f, 0.72f, 1f);
                    }
                }
            }

            curItemTitle.text = string.Format("{0} [FFFFFF]x {1}[-]", itemInfo.LocName, _auctionItemInfo.itemCount.ToString());
            EquipmentManager.Instance.ConfigQualityLabelWithColor(curItemTitle, itemInfo.Quality);
        }

        // Non-artifacts show the equipment background. Artifacts get the fixed artifact frame, and
        // their title color uses quality 5.
        if (!_auctionItemInfo.IsArtifact)
        {
            NGUITools.SetActive(normalItemBkg.gameObject, false);
            NGUITools.SetActive(equipmentItemBkg.gameObject, true);
            NGUITools.SetActive(artifactItemBkg.gameObject, false);
        }
        else
        {
            BuilderFactory.Instance.HandyBuild(artifactItemBkg, "Texture/Equipment/frame_equipment_5", null);
            NGUITools.SetActive(normalItemBkg.gameObject, false);
            NGUITools.SetActive(equipmentItemBkg.gameObject, false);
            NGUITools.SetActive(artifactItemBkg.gameObject, true);

            ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(_auctionItemInfo.itemArtifactId);
            if(artifactInfo != null)
            {
                BuilderFactory.Instance.HandyBuild(curItemTexture, artifactInfo.ImagePath, null);
                curItemTitle.text = string.Format("{0} [FFFFFF]x {1}[-]", artifactInfo.Name, _auctionItemInfo.itemCount.ToString());
                EquipmentManager.Instance.ConfigQualityLabelWithColor(curItemTitle, 5);
            }
        }

        // Runs last, so the bid input is reset every time the lot is redrawn.
        UpdateBiddingInputText();
    }

    /// <summary>
    /// Looks up the equipment property by the given key and, if it exists, loads its quality frame
    /// into the equipment background. An unknown key leaves the background unchanged.
    /// </summary>
    private void FeedEquipmentData(string equipmentId, BagType bagType)
    {
        ConfigEquipmentPropertyInfo epInfo = ConfigManager.inst.GetEquipmentProperty(bagType).GetData(equipmentId);
        if (epInfo != null)
        {
            EquipmentComponentData equipmentData = new EquipmentComponentData(epInfo.equipID, 0, bagType, 0);
            if (equipmentData != null)
            {
                BuilderFactory.Instance.HandyBuild(equipmentItemBkg, equipmentData.equipmentInfo.QualityImagePath, null);
            }
        }
    }

    /// <summary>
    /// Public types prefill the input with the minimum bid and set _yourBiddingAmount to match. The
    /// non-public type shows only a placeholder and leaves _yourBiddingAmount unchanged.
    /// </summary>
    private void UpdateBiddingInputText()
    {
        if (_isPublicAuction)
        {
            _yourBiddingAmount = _auctionItemInfo.itemCurrentPrice + _auctionItemInfo.itemMinAddAmount;
            curBiddingInput.value = _yourBiddingAmount.ToString();
            curBiddingInputText.text = _yourBiddingAmount.ToString();
            curBiddingInput.defaultText = _yourBiddingAmount.ToString();
        }
        else
        {
            string value = Utils.XLAT("exchange_enter_bid_placeholder");
            curBiddingInputText.text = value;
            curBiddingInput.defaultText = value;
        }
    }

    private void OnSecondEventHandler(int time)
    {
        UpdateUI();
    }

    /// <summary>
    /// Skips non-refreshing updates. Otherwise it replaces the lot with the cached one of the same
    /// index and redraws, keeping the old data when the lot is no longer in the list.
    /// </summary>
    private void OnAuctionItemDataUpdated(bool refresh)
    {
        if(!refresh)
        {
            return;
        }

        List<AuctionItemInfo> auctionItemInfoList = AuctionHelper.Instance.GetAuctionItemInfoList(_auctionType);
        if(auctionItemInfoList != null)
        {
            AuctionItemInfo itemInfo = auctionItemInfoList.Find(x => {return x.itemIndex == _auctionItemInfo.itemIndex;});
            if(itemInfo != null)
            {
                _auctionItemInfo = itemInfo;

                UpdateBiddingInputText();
                UpdateUI();
            }
        }
    }

    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += OnSecondEventHandler;
        AuctionHelper.Instance.onAuctionItemDataUpdated += OnAuctionItemDataUpdated;
    }

    private void RemoveEventHandler()
    {
        // Removes the tick handler only while Oscillator is available; the data event handler is
        // always removed.
        if(Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondEventHandler;
        }
        AuctionHelper.Instance.onAuctionItemDataUpdated -= OnAuctionItemDataUpdated;
    }
}
