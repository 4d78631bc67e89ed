/*
 * Shows the player's purchased time-limited artifacts as a pooled, tappable list, with a left
 * detail panel for the picked one and Equip, Remove or Replace buttons that forward to
 * ArtifactSalePayload. OnShow builds everything and subscribes to a one-second tick plus city,
 * hero and user data updates; OnHide unsubscribes and returns list items to the pool.
 * _pickedArtifactPurchasedIndex is the shared selection state: -1 means none, UpdateLeftUI falls
 * back to the hero's equipped artifact, and presses reported by list items change it. Data updates
 * rebuild the list and left panel, while the tick refreshes countdowns and drops artifacts whose
 * EndTime has passed.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
using UI;

public class ArtifactBuyInventoryDlg : UI.Dialog
{
    public UILabel currency;
    public UILabel leftArtifactName;
    public UILabel leftArtifactEffectText;
    public UILabel leftArtifactEndTimeText;
    public UILabel leftArtifactCooldownTimeText;
    public UILabel leftArtifactTimesLimitedText;
    public UITexture leftArtifactTexture;
    public UITexture leftArtifactFrame;
    public EquipmentBenefits artifactBenefitContent;

    public GameObject noArtifactSelectedNode;
    public GameObject artifactSelectedNode;
    public GameObject leftArtifactEquipStatusNode;
    public UIScrollView leftArtifactDetailScrollView;
    public UITable leftArtifactDetailTable;
    public UIButton leftArtifactRemoveButton;
    public UIButton leftArtifactEquipButton;
    public UIButton leftArtifactReplaceButton;

    public ArtifactSpecialSaleView specialSaleView;

    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    /// <summary>
    /// List renderers keyed by purchased index; UpdateUI rebuilds it wholesale and ClearData
    /// empties it.
    /// </summary>
    private Dictionary<int, ArtifactBuyInventoryItemRenderer> _itemDict = new Dictionary<int, ArtifactBuyInventoryItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();
    /// <summary>
    /// Purchased index of the artifact shown in the left panel; -1 means nothing is picked, and any
    /// value &lt;= -1 shows the empty-state node.
    /// </summary>
    private int _pickedArtifactPurchasedIndex = -1;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The pool has to be initialized before UpdateUI draws items from it through
        // CreateItemRenderer.
        _itemPool.Initialize(itemPrefab, itemRoot);
        AddEventHandler();
        UpdateTips();
        // UpdateLeftUI runs before UpdateUI so that a default pick taken from the equipped
        // artifact already exists when the renderers are created with it as their highlight index.
        UpdateLeftUI();
        UpdateUI(true);
        UpdateSpecialSaleUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Pairs with AddEventHandler in OnShow; without it the hidden dialog would keep reacting
        // to ticks and data updates.
        RemoveEventHandler();
        ClearData();
        specialSaleView.ClearData();
    }

    public void OnBuyGoldBtnPressed()
    {
        Utils.ShowIAPStore();
    }

    #region Artifact
    //Remove Artifact
    public void OnArtifactRemoveBtnPressed()
    {
        // Both lookups must succeed; a purchased index no longer in city data, or an artifact id
        // missing from config, sends no request.
        ArtifactLimitedData artifactLimitedData = PlayerData.inst.playerCityData.GetArtifactLimitedDataByPurchasedId(_pickedArtifactPurchasedIndex);
        if (artifactLimitedData != null)
        {
            ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(artifactLimitedData.ArtifactId);
            if (artifactInfo != null)
            {
                ArtifactSalePayload.Instance.RemoveLimitedArtifact(_pickedArtifactPurchasedIndex, artifactInfo.internalId);
            }
        }
    }

    //Equip Artifact
    public void OnArtifactEquipBtnPressed()
    {
        ArtifactLimitedData artifactLimitedData = PlayerData.inst.playerCityData.GetArtifactLimitedDataByPurchasedId(_pickedArtifactPurchasedIndex);
        if (artifactLimitedData != null)
        {
            ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(artifactLimitedData.ArtifactId);
            if (artifactInfo != null)
            {
                ArtifactSalePayload.Instance.EquipLimitedArtifact(_pickedArtifactPurchasedIndex, artifactInfo.internalId);
            }
        }
    }

    //Replace Artifact
    public void OnArtifactReplaceBtnPressed()
    {
        DB.HeroData heroData = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        if (heroData != null)
        {
            // Sends one replace request for each purchased index the hero has equipped, pairing
            // that index with the picked one.
            foreach (int purchasedIndex in heroData.ArtifactsLimited.Values)
            {
                ArtifactLimitedData oldArtifactLimitedData = PlayerData.inst.playerCityData.GetArtifactLimitedDataByPurchasedId(purchasedIndex);
                ArtifactLimitedData newArtifactLimitedData = PlayerData.inst.playerCityData.GetArtifactLimitedDataByPurchasedId(_pickedArtifactPurchasedIndex);
                if (oldArtifactLimitedData != null && newArtifactLimitedData != null)
                {
                    ArtifactInfo oldArtifactInfo = ConfigManager.inst.DB_Artifact.Get(oldArtifactLimitedData.ArtifactId);
                    ArtifactInfo newArtifactInfo = ConfigManager.inst.DB_Artifact.Get(newArtifactLimitedData.ArtifactId);
                    if (oldArtifactInfo != null && newArtifactInfo != null)
                    {
                        ArtifactSalePayload.Instance.ReplaceLimitedArtifact(purchasedIndex, oldArtifactInfo.internalId, _pickedArtifactPurchasedIndex, newArtifactInfo.internalId);
                    }
                }
            }
        }
    }

    public void OnArtifactStoreBtnPressed()
    {
        ArtifactSalePayload.Instance.ShowArtifactSaleStore();
    }
    #endregion    

    #region UI
    private void UpdateTips()
    {
        // Gold balance, formatted with thousands separators.
        currency.text = Utils.FormatThousands(PlayerData.inst.userData.currency.gold.ToString());
    }

    private void UpdateLeftUI(bool forceHideLeftContent = false)
    {
        // With nothing picked, default to the hero's equipped limited artifact; if that also
        // yields -1 or less, the empty-state node shows.
        if (_pickedArtifactPurchasedIndex == -1 && PlayerData.inst.heroData != null)
        {
            _pickedArtifactPurchasedIndex = PlayerData.inst.heroData.GetEquippedArtifactLimitedBuyIndex();
        }

        // forceHideLeftContent shows the empty state even when the pick is valid; OnSecondEvent
        // uses it when the pick has vanished or expired.
        NGUITools.SetActive(noArtifactSelectedNode, _pickedArtifactPurchasedIndex <= -1 || forceHideLeftContent);
        NGUITools.SetActive(artifactSelectedNode, _pickedArtifactPurchasedIndex > -1 && !forceHideLeftContent);
        // The status node and all three buttons start hidden and are re-enabled from hero data at
        // the end, so at most one action button is visible.
        NGUITools.SetActive(leftArtifactEquipStatusNode, false);
        NGUITools.SetActive(leftArtifactRemoveButton.gameObject, false);
        NGUITools.SetActive(leftArtifactEquipButton.gameObject, false);
        NGUITools.SetActive(leftArtifactReplaceButton.gameObject, false);

        Dictionary<int, ArtifactLimitedData> artifactsLimited = PlayerData.inst.playerCityData.ArtifactsLimited;
        if (artifactsLimited != null && artifactsLimited.ContainsKey(_pickedArtifactPurchasedIndex))
        {
            ArtifactLimitedData artifactLimitedData = artifactsLimited[_pickedArtifactPurchasedIndex];
            if (artifactLimitedData != null)
            {
                ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(artifactLimitedData.ArtifactId);
                if (artifactInfo != null)
                {
                    leftArtifactName.text = artifactInfo.Name;
                    if (artifactInfo.activeEffect == "magic_source_stone")
                    {
                        leftArtifactEffectText.text = artifactInfo.GetSpecialDescription(artifactInfo.deleteTypeParam, artifactInfo.activeEffectValue);
                        // Remaining uses are activeEffectValue2 minus ReleaseCount: 3 and 1 give
                        // "2/3", while 3 and 3 give "0/3" wrapped in a red NGUI color tag.
                        int leftTime = (int)artifactInfo.activeEffectValue2 - artifactLimitedData.ReleaseCount;
                        Dictionary<string, string> para = new Dictionary<string, string>();
                        para.Add("0", string.Format(leftTime <= 0 ? "[ff0000]{0}/{1}[-]" : "{0}/{1}", leftTime, (int)artifactInfo.activeEffectValue2));
                        leftArtifactTimesLimitedText.text = I2.Loc.ScriptLocalization.GetWithPara("artifact_temp_peace_shields_remaining", para);
                    }
                    else
                    {
                        leftArtifactEffectText.text = artifactInfo.Description;
                    }

                    //Benefits
                    artifactBenefitContent.Init(artifactInfo.benefits);

                    //Icon
                    if (leftArtifactFrame.mainTexture == null || leftArtifactFrame.mainTexture.name != artifactInfo.TimeLimitedArtifactFrameIcon)
                    {
                        // Textures are rebuilt only when the loaded texture's name differs from
                        // the configured one, so repeated refreshes of the same artifact do not
                        // reload them.
                        BuilderFactory.Instance.HandyBuild(leftArtifactFrame, artifactInfo.TimeLimitedArtifactFramePath, null);
                    }
                    if (leftArtifactTexture.mainTexture == null || leftArtifactTexture.mainTexture.name != artifactInfo.icon)
                    {
                        BuilderFactory.Instance.HandyBuild(leftArtifactTexture, artifactInfo.ImagePath, null);
                    }
                    // The effect row hides when the config Description is empty, even for
                    // magic_source_stone artifacts whose text came from GetSpecialDescription.
                    NGUITools.SetActive(leftArtifactEffectText.transform.parent.gameObject, !string.IsNullOrEmpty(artifactInfo.Description));
                }

                // Remaining end and cooldown times are differences from server time; OnSecondEvent
                // rewrites the same two labels every tick.
                leftArtifactEndTimeText.text = Utils.FormatTime(artifactLimitedData.EndTime - NetServerTime.inst.ServerTimestamp);
                leftArtifactCooldownTimeText.text = Utils.XLAT("id_cooldown") + Utils.FormatTime(artifactLimitedData.CDTime - NetServerTime.inst.ServerTimestamp);
                NGUITools.SetActive(leftArtifactCooldownTimeText.gameObject, artifactLimitedData.CDTime > 0);
                NGUITools.SetActive(leftArtifactTimesLimitedText.gameObject, artifactLimitedData.IsTimesLimited);
            }
        }

        // The reposition is deferred by 0.01 s so it runs after this call's text and visibility
        // changes rather than in the middle of them.
        Utils.ExecuteInSecs(0.01f, () =>
        {
            leftArtifactDetailTable.repositionNow = true;
            leftArtifactDetailTable.Reposition();
            leftArtifactDetailScrollView.ResetPosition();
        });

        // Button state needs the hero record; if it is missing, the status node and all buttons
        // stay hidden.
        DB.HeroData heroData = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        if (heroData == null)
        {
            return;
        }
        if (heroData.IsArtifactLimitedEquiped(_pickedArtifactPurchasedIndex))
        {
            NGUITools.SetActive(leftArtifactEquipStatusNode, true);
        }

        // If IsArtifactLimitedEquiped(-1) is false, only Equip shows; otherwise Remove shows when
        // the picked artifact is the equipped one and Replace shows for any other pick.
        if (!heroData.IsArtifactLimitedEquiped(-1))
        {
            NGUITools.SetActive(leftArtifactEquipButton.gameObject, true);
        }
        else if (heroData.IsArtifactLimitedEquiped(_pickedArtifactPurchasedIndex))
        {
            NGUITools.SetActive(leftArtifactRemoveButton.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(leftArtifactReplaceButton.gameObject, true);
        }
    }

    private void UpdateSpecialSaleUI()
    {
        specialSaleView.UpdateUI();
    }

    private void UpdateUI(bool forceRefreshScrollView = false)
    {
        // Full rebuild: every current renderer goes back to the pool first, then one is created
        // for each artifact whose EndTime has not yet passed, so expired purchases are left out.
        ClearData();
        Dictionary<int, ArtifactLimitedData> artifactsLimited = PlayerData.inst.playerCityData.ArtifactsLimited;
        if (artifactsLimited != null)
        {
            foreach (int key in artifactsLimited.Keys)
            {
                if (artifactsLimited[key].EndTime >= NetServerTime.inst.ServerTimestamp)
                {
                    ArtifactBuyInventoryItemRenderer artifactBuyInventoryItemRenderer = CreateItemRenderer(key, artifactsLimited[key]);
                    _itemDict.Add(key, artifactBuyInventoryItemRenderer);
                }
            }
        }
        Reposition(forceRefreshScrollView);
    }

    /// <summary>
    /// The pressed renderer has already turned on its own selection node; RefreshUI with no
    /// arguments turns off the node on every other renderer, and then the left panel shows the new
    /// pick.
    /// </summary>
    private void OnPurchasedArtifactPressed(int purchasedIndex)
    {
        foreach (int purchasedId in _itemDict.Keys)
        {
            if (purchasedIndex != purchasedId && _itemDict[purchasedId] != null)
            {
                _itemDict[purchasedId].RefreshUI();
            }
        }
        _pickedArtifactPurchasedIndex = purchasedIndex;
        UpdateLeftUI();
    }

    private void ClearData()
    {
        foreach (KeyValuePair<int, ArtifactBuyInventoryItemRenderer> pair in _itemDict)
        {
            // The press handler is detached before the object returns to the pool, so a reused
            // object does not call OnPurchasedArtifactPressed twice once CreateItemRenderer
            // subscribes again.
            pair.Value.onArtifactPressed -= OnPurchasedArtifactPressed;
            GameObject go = pair.Value.gameObject;
            go.SetActive(false);
            _itemPool.Release(go);
        }
        _itemDict.Clear();
        _itemPool.Clear();
    }

    private void Reposition(bool forceRefreshScrollView = false)
    {
        table.repositionNow = true;
        table.Reposition();
        if (forceRefreshScrollView)
        {
            scrollView.ResetPosition();
        }

        // Toggling the scroll view's GameObject off and on makes Unity re-run its disable and
        // enable callbacks after the table layout has changed.
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    private ArtifactBuyInventoryItemRenderer CreateItemRenderer(int purchasedIndex, ArtifactLimitedData artifactLimitedData)
    {
        GameObject go = _itemPool.AddChild(table.gameObject);
        go.SetActive(true);
        ArtifactBuyInventoryItemRenderer renderer = go.GetComponent<ArtifactBuyInventoryItemRenderer>();
        // Passing the current pick as the highlight index makes that item start out selected.
        renderer.SetData(purchasedIndex, artifactLimitedData, _pickedArtifactPurchasedIndex);
        renderer.onArtifactPressed += OnPurchasedArtifactPressed;
        return renderer;
    }

    private void OnSecondEvent(int time)
    {
        Dictionary<int, ArtifactLimitedData> artifactsLimited = PlayerData.inst.playerCityData.ArtifactsLimited;
        // Runs once a second while the dialog is shown; it only rewrites the countdown labels
        // while the pick still exists.
        if (artifactsLimited != null && artifactsLimited.ContainsKey(_pickedArtifactPurchasedIndex))
        {
            ArtifactLimitedData artifactLimitedData = artifactsLimited[_pickedArtifactPurchasedIndex];
            if (artifactLimitedData != null)
            {
                leftArtifactEndTimeText.text = Utils.FormatTime(artifactLimitedData.EndTime - NetServerTime.inst.ServerTimestamp);
                leftArtifactCooldownTimeText.text = Utils.XLAT("id_cooldown") + Utils.FormatTime(artifactLimitedData.CDTime - NetServerTime.inst.ServerTimestamp);
            }
        }
        else
        {
            // The picked index is no longer in city data, so the left panel switches to the empty
            // state.
            UpdateLeftUI(true);
        }
        
        ArtifactLimitedData artifactLimitedData1 = PlayerData.inst.playerCityData.GetArtifactLimitedDataByPurchasedId(_pickedArtifactPurchasedIndex);
        // The pick is cleared once its data is gone or expired, and the next UpdateLeftUI falls
        // back to the equipped artifact.
        if (artifactLimitedData1 == null || artifactLimitedData1.EndTime < NetServerTime.inst.ServerTimestamp)
        {
            _pickedArtifactPurchasedIndex = -1;
        }

        if (_itemDict != null)
        {
            foreach (ArtifactBuyInventoryItemRenderer item in _itemDict.Values)
            {
                // Only the first expired renderer is handled per tick; the break is required
                // because UpdateUI clears and refills _itemDict, which would invalidate this
                // foreach.
                if (item.CurrentArtifactLimitedData != null && item.CurrentArtifactLimitedData.EndTime < NetServerTime.inst.ServerTimestamp)
                {
                    // If the expired item was the picked one, the pick is cleared and the empty
                    // state is forced; otherwise the left panel just refreshes.
                    if (item.CurrentArtifactLimitedData.PurchasedIndex == _pickedArtifactPurchasedIndex)
                    {
                        _pickedArtifactPurchasedIndex = -1;
                        UpdateLeftUI(true);
                    }
                    else
                    {
                        UpdateLeftUI();
                    }
                    UpdateUI();
                    break;
                }
            }
        }
    }

    private void OnCityDataUpdated(long cityId)
    {
        // Only updates to the player's own city matter; they can add or remove purchases, so both
        // the panel and the list are rebuilt.
        if (cityId == PlayerData.inst.cityId)
        {
            UpdateLeftUI();
            UpdateUI();
        }
    }

    private void OnHeroDataUpdated(long uid)
    {
        if (uid == PlayerData.inst.uid)
        {
            UpdateLeftUI();
            // Hero updates can change what is equipped, so each renderer reloads its data and
            // redraws its equip status, using the current pick as its highlight.
            RefreshArtifactStatus();
        }
    }

    private void OnUserDataUpdated(long uid)
    {
        if (uid == PlayerData.inst.uid)
        {
            UpdateTips();
        }
    }

    private void RefreshArtifactStatus()
    {
        foreach (int purchaseId in _itemDict.Keys)
        {
            if (_itemDict[purchaseId] != null)
            {
                _itemDict[purchaseId].RefreshUI(true, _pickedArtifactPurchasedIndex);
            }
        }
    }
    #endregion

    #region Event
    private void AddEventHandler()
    {
        // Every subscription here must be mirrored in RemoveEventHandler, which OnHide calls.
        Oscillator.Instance.secondEvent += OnSecondEvent;
        DBManager.inst.DB_City.onDataUpdate += OnCityDataUpdated;
        DBManager.inst.DB_hero.onDataUpdated += OnHeroDataUpdated;
        DBManager.inst.DB_User.onDataUpdate += OnUserDataUpdated;
    }

    private void RemoveEventHandler()
    {
        Oscillator.Instance.secondEvent -= OnSecondEvent;
        DBManager.inst.DB_City.onDataUpdate -= OnCityDataUpdated;
        DBManager.inst.DB_hero.onDataUpdated -= OnHeroDataUpdated;
        DBManager.inst.DB_User.onDataUpdate -= OnUserDataUpdated;
    }
    #endregion
}
