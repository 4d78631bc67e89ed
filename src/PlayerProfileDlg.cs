/*
 * Shows the local player's profile: name, alliance, kingdom, motto, power, kills, the hero
 * experience and stamina bars, portrait, kingdom title, artifact and equipment-switch slots, and
 * buttons that open related dialogs and popups. On the first show it asks the server for the
 * player's achievement data and builds the UI only when the reply arrives. Later shows rebuild the
 * UI at once. Either way it then subscribes to a per-second tick that redraws the bars, and it
 * listens for hero data updates that redraw the equipment slots. Hiding clears the time-limited
 * artifact slot and removes both subscriptions. Values are read afresh from PlayerData, DBManager
 * and ConfigManager on each refresh.
 */
using System.Collections;
using System.Collections.Generic;

using DB;

using UI;

using UnityEngine;

using I2.Loc;
public class PlayerProfileDlg : UI.Dialog
{
    /// <summary>
    /// UpdateImage appends the player's portrait value to this path to load the portrait texture.
    /// </summary>
    public const string IMAGE_PREFIX = "Texture/Hero/player_portrait_";
    public UILabel title;
    public PlayerProfileInfo info;
    public PlayerProfileSlider expSlider;
    public PlayerProfileSlider vitSlider;
    public AllianceSymbol mAllianceSymbol;
    public UITexture image;
    public UISprite newHeroProfileTipNode;
    public UISprite titleSprite;
    public UITexture titleTexture;
    public UILabel titleText;
    public UIButton nominateButton;
    public UILabel btnLabel1;
    public UILabel btnLabel2;
    public GameObject achievementTip;
    public UILabel achievementCount;
    public UILabel recoverTimeLabel;

    /// <summary>
    /// Set before the first achievement request is sent, so every later show skips the request and
    /// refreshes the UI straight away.
    /// </summary>
    private bool isInitAchievenment = false;
    /// <summary>
    /// Set in OnDestroy and checked by the achievement callback, so a reply that arrives after the
    /// dialog object is gone does not touch its widgets.
    /// </summary>
    private bool _isDestroy;
    /// <summary>
    /// Filled from the "ios_exchange_switch" key of the achievement reply and passed on to the
    /// settings dialog. It stays false until a reply carrying that key arrives.
    /// </summary>
    private bool _iOSExchangeSwitch;


    public ArtifactSlot[] allArtifactSlot;
    public ArtifactTimeLimitedSlot artifactTimeLimitedSlot;
    public EquipmentSwitchSlot[] equipmentSwitchSlots;

    void OnDestroy()
    {
       _isDestroy = true; 
    }

    public override void OnCreate(UIControler.UIParameter param)
    {
        // Only the static boost label is set here; all player-dependent content waits for OnShow.
        InitUI();
    }
    public override void OnOpen(UIControler.UIParameter param)
    {
    }
    public override void OnShow(UIControler.UIParameter param)
    {
        base.OnShow(param);
        // On the first show the UI is filled in OnGetAchievementCallBack once the server answers.
        // Later shows redraw directly and subscribe to the tick here.
        if (!isInitAchievenment)
        {
            isInitAchievenment = true;
            RequestManager.inst.SendRequest("Player:loadUserAchievement", Utils.Hash("uid", PlayerData.inst.uid), OnGetAchievementCallBack);
        }
        else
        {
            UpdateUI();
            // We should only listen to second event when fully on screen
            Oscillator.Instance.secondEvent += OnSecond;
        }
        // Registered on every show and removed in OnHide through ClearData, so subscriptions stay
        // paired with visibility.
        AddEventHandler();
    }

    public override void OnHide(UIControler.UIParameter param)
    {
        base.OnHide(param);
        // Unsubscribes from the tick and from hero updates so a hidden dialog stops redrawing.
        ClearData();
    }

    public UIGrid buttonContainer;

  
    public void OnBackBtnClick()
    {
        UIManager.inst.BackToPreDlg();
    }
    public void OnCloseBtnClick()
    {
        UIManager.inst.CloseDlg();
    }
    public void OnMoreInfoClick()
    {
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail",
            new PlayerProfileDlgDetail.Parameter() { uid = PlayerData.inst.uid },
            true, true, true);
    }
    public void OnSkillBtnClick()
    {
        UIManager.inst.OpenDlg("Talent/TalentTreeDlg",
            null,
            true, true, true);
    }
    public void OnBoostBtnClick()
    {
        Utils.PopUpCommingSoon();
    }
    public void OnChangeMottoBtnClick()
    {
        UIManager.inst.OpenPopup("PlayerProfileChangeMottoPopup", new PlayerProfileChangeMottoPopup.Parameter()
        {
            closeCallBack = UpdateHeroInfo,
        });
    }
    public void OnRenameBtnClick()
    {
        PlayerProfileRenamePopup.Parameter param = new PlayerProfileRenamePopup.Parameter();
        param.closeCallBack = OnRenamePopupClose;
        UIManager.inst.OpenPopup("PlayerProfileRenamePopup", param);
    }


    /// <summary>
    /// Acts only when the wonder of the player's kingdom is in the "protected" state. It then
    /// requests the title info, stores the reply in DB_WonderTitle, and opens the title popup for
    /// the player's own title. Nothing opens if the request fails or no title entry matches.
    /// </summary>
    public void OnNominateBtnClick()
    {
        var userData = PlayerData.inst.userData;
        if (userData == null)
            return;
        var freeWonder = DBManager.inst.DB_Wonder.Get(userData.world_id);
        if (freeWonder != null && freeWonder.State == "protected")
        {
            Hashtable postData = new Hashtable();
            postData.Add("target_world_id", userData.world_id);
            MessageHub.inst.GetPortByAction("wonder:loadTitleInfo").SendRequest(postData, (bool ret, object data) =>
            {
                if(ret)
                {
                    if (data != null)
                    {
                        ConfigManager.inst.DB_WonderTitle.UpdateWonderTitleData(data as Hashtable, true);
                    }
                    // Title entries are keyed by the string form of the numeric Title, the same
                    // key UpdateNominateBtnStatus uses.
                    var wonderTitleInfo = ConfigManager.inst.DB_WonderTitle.Get(userData == null ? string.Empty : userData.Title.ToString());
                    if (wonderTitleInfo != null)
                        UIManager.inst.OpenPopup("Wonder/KingdomTitleInfoPopup", new KingdomTitleInfoPopup.Parameter()
                        {
                            kingdomId = userData.world_id,
                            wonderTitleInfo = wonderTitleInfo,
                            showKingBenefit = userData.IsKing ? true : false,
                            needViewInfo = false
                        });
                }
                
            },true);
        }
    }

    private void OnRenamePopupClose()
    {
        UpdateHeroInfo();
    }
    /// <summary>
    /// The achievement tip is hidden first so that RefreshAchievement decides whether it reappears.
    /// The grid is repositioned last because UpdateNominateBtnStatus may show or hide the nominate
    /// button, which changes the layout.
    /// </summary>
    private void UpdateUI()
    {
        // Hide achievementTip by default
        NGUITools.SetActive(achievementTip.gameObject, false);
        RefreshAchievement();
        UpdateHeroInfo();
        UpdateSymbol();
        UpdateTitle();
        UpdateSlider();
        UpdateImage();
        UpdateArtifactStatus();
        UpdateEquipmentSwitchStatus();
        UpdateNominateBtnStatus();
        UpdateHeroProfileNewStatus();

        buttonContainer.repositionNow = true;
        buttonContainer.Reposition();
    }
    private void InitUI()
    {
        btnLabel2.text = Utils.XLAT("player_profile_boost");
    }
    private void UpdateImage()
    {
        Utils.SetPortrait(image, IMAGE_PREFIX + PlayerData.inst.userData.portrait);
    }
    void UpdateSlider()
    {
        DB.HeroData profile = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        if (profile != null)
        {
            // Level 0, a MaxLevel of 0 (no level table) or being at MaxLevel all show a full bar
            // with the max-level text, which also avoids reading a level+1 entry that may not
            // exist.
            if (profile.level == 0 ||
                ConfigManager.inst.DB_Hero_Point.MaxLevel == 0 ||
                profile.level == ConfigManager.inst.DB_Hero_Point.MaxLevel)
            {
                expSlider.slider.value = 1;
                expSlider.contextLable.text = Utils.XLAT("dragon_max_level");
            }
            else
            {
                var cur_level_xp = ConfigManager.inst.DB_Hero_Point[profile.level].ExperienceRequired;
                var next_level_xp = ConfigManager.inst.DB_Hero_Point[profile.level + 1].ExperienceRequired;
                // The bar shows progress within the current level. With a current threshold of
                // 1000, a next threshold of 1500 and 1200 xp, the value is 200/500 = 0.4 and the
                // text reads "200/500". The float cast keeps the division from truncating to 0.
                expSlider.slider.value = ((float)profile.xp - cur_level_xp) / (next_level_xp - cur_level_xp);
                expSlider.contextLable.text = (profile.xp - cur_level_xp).ToString() + "/" + (next_level_xp - cur_level_xp).ToString();
            }
        }

        // Falls back to 100 when "spirit_max" is missing from the game config.
        int spiritMax = 100;
        GameConfigInfo spiritMaxInfo = ConfigManager.inst.DB_GameConfig.GetData("spirit_max");
        if (spiritMaxInfo != null)
        {
            spiritMax = spiritMaxInfo.ValueInt;
        }

        // Stays 0 if the base rate is missing. Otherwise the base goes through the
        // "calc_spirit_recover_speed" benefit calculation and is rounded up, so a result of 4.2
        // becomes 5.
        int recoverSpeedBase = 0;
        GameConfigInfo recoverSpeedBaseInfo = ConfigManager.inst.DB_GameConfig.GetData("prop_spirit_recover_speed_base_value");
        if (recoverSpeedBaseInfo != null)
        {
            recoverSpeedBase = recoverSpeedBaseInfo.ValueInt;
            recoverSpeedBase = Mathf.CeilToInt((float)ConfigManager.inst.DB_BenefitCalc.GetFinalData(recoverSpeedBase, "calc_spirit_recover_speed"));
        }

        // The config reads above run even without a hero record, but the stamina widgets are left
        // untouched in that case.
        if (profile == null)
            return;

        vitSlider.contextLable.text = profile.spirit + "/" + spiritMax;
        // Float division, so 50 spirit out of 100 gives 0.5.
        vitSlider.slider.value = (float)profile.spirit / spiritMax;
        if(profile.spirit < spiritMax)
        {
            // The countdown is the seconds left until spirit_recover_time, measured against server
            // time rather than device time.
            string firstPart = Utils.FormatTime((int)(profile.spirit_recover_time - NetServerTime.inst.ServerTimestamp), true, false);
            string secondPart = 
                "1/" + recoverSpeedBase;
            
            recoverTimeLabel.text = ScriptLocalization.GetWithMultyContents("player_profile_stamina_full_in", true, firstPart, secondPart);
        }
        else
        {
            // When stamina is full, only the recovery rate is shown, as "(1/N" plus the seconds
            // unit and ")".
            recoverTimeLabel.text = "(1/" + recoverSpeedBase + Utils.XLAT("id_sec") + ")";
        }
    }

    /// <summary>
    /// Called once per tick while subscribed, so the stamina countdown and the bars stay current
    /// while the dialog is visible.
    /// </summary>
    private void OnSecond(int timestamp)
    {
        UpdateSlider();
    }

    public void OnSettingBtPress()
    {
        UIManager.inst.OpenDlg("SystemSettingDlg", new SettingDlg.Parameter() 
        {
            iOSExchangeSwitch = _iOSExchangeSwitch
        }, true, true, true);
    }

    public void OnAchievementBtPress()
    {
        UIManager.inst.OpenDlg("Achievement/AchievementDlg", null,
            true, true, true);
    }

    /// <summary>
    /// The success flag is not checked. The UI is built in every case, and the switch keeps its
    /// value unless the result is a Hashtable.
    /// </summary>
    private void OnGetAchievementCallBack(bool success, object result)
    {
        if (_isDestroy)
            return;
        if (result is Hashtable data)
            DatabaseTools.UpdateData(data, "ios_exchange_switch", ref _iOSExchangeSwitch);
        UpdateUI();
        // The tick subscription starts only after the first full build, so OnSecond never runs
        // against an unfilled dialog.
        Oscillator.Instance.secondEvent += OnSecond;
    }

    private void RefreshAchievement()
    {
        var complete_count = DBManager.inst.DB_Achievements.GetCompleteCount();
        NGUITools.SetActive(achievementTip.gameObject, complete_count > 0);
        // Counts of 100 or more are capped as "99+", so 100 shows "99+" and 99 shows "99". A count
        // of 0 leaves the tip hidden.
        var tip = complete_count >= 100 ? "99+" : complete_count.ToString();
        achievementCount.text = tip;
    }

    public void OnLeaderBoradBtPress()
    {
        RankBoardDlg.Parameter data = new RankBoardDlg.Parameter();
        data.LeaderBoardType = RankBoardDlg.LeaderBoardType.Kingdom;
        UIManager.inst.OpenDlg("LeaderBoard/LeaderRankBoardDlg",
            data,
            true, true, true);
    }
    private void UpdateTitle()
    {
        title.text = ScriptLocalization.Get("player_profile_name", true);
    }
    private void UpdateSymbol()
    {
        var allianceData = PlayerData.inst.allianceData;
        // The alliance symbol is shown only when the player belongs to an alliance; otherwise the
        // widget is hidden.
        if (allianceData != null)
        {
            mAllianceSymbol.gameObject.SetActive(true);
            mAllianceSymbol.SetSymbols(allianceData.allianceSymbolCode);
        }
        else
            mAllianceSymbol.gameObject.SetActive(false);
    }
    /// <summary>
    /// Also serves as the close callback of the motto and rename popups, so an edited name or motto
    /// appears without rebuilding the whole dialog.
    /// </summary>
    private void UpdateHeroInfo()
    {
        info.name.text = ScriptLocalization.Get("player_profile_playername", true) + ":";
        info.nameValue.text = PlayerData.inst.userData.userName;
        info.alliance.text = ScriptLocalization.Get("player_profile_alliance", true) + ":";
        if (PlayerData.inst.allianceData != null)
        {
            info.allianceValue.text = PlayerData.inst.allianceData.allianceFullName;
        }
        else
        {
            // A placeholder is shown when the player has no alliance.
            info.allianceValue.text = "--";
        }
        info.kiongdom.text = ScriptLocalization.Get("player_profile_kingdom", true) + ":";
        info.kingdomValue.text = PlayerData.inst.userData.world_id.ToString();
        info.group.text = ScriptLocalization.Get("id_kingdom_group", true) + ":";
        info.groupValue.text = PlayerData.inst.userData.groupName;
        info.motto.text = ScriptLocalization.Get("player_profile_motto", true) + ":";
        info.mottoValue.text = PlayerData.inst.userData.signature;
        info.power.text = ScriptLocalization.Get("player_profile_power", true) + ":";
        info.powerValue.text = PlayerData.inst.userData.power.ToString();
        info.kill.text = ScriptLocalization.Get("player_profile_kills", true) + ":";
        info.killValue.text = PlayerData.inst.userData.troopsKilled.ToString();

        DB.HeroData profile = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        if(profile != null)
        {
            // The skill-point label is updated only when a hero record exists; otherwise it keeps
            // its previous text.
            btnLabel1.text = string.Format("{0} : {1}", Utils.XLAT("player_profile_skill_points"), profile.skill_points);
        }
    }

    private void UpdateHeroProfileNewStatus()
    {
        // The tip widget may be unassigned, and Unity's object-to-bool check skips it in that
        // case.
        if (newHeroProfileTipNode)
        {
            NGUITools.SetActive(newHeroProfileTipNode.gameObject, HeroProfileUtils.HasNewHeroProfile());
        }
    }

    private void UpdateNominateBtnStatus()
    {
        // True only when the kingdom's wonder is protected and the player holds a title above 0.
        // In that case the nominate button and title texture are shown instead of the default
        // title sprite.
        bool isKingDom = false;
        var freeWonder = DBManager.inst.DB_Wonder.Get(PlayerData.inst.userData.world_id);
        if (freeWonder != null && freeWonder.State == "protected")
        {
            if (PlayerData.inst.userData.Title > 0)
                isKingDom = true;
        }
        var wonderTitleInfo = ConfigManager.inst.DB_WonderTitle.Get(PlayerData.inst.userData.Title.ToString());
        NGUITools.SetActive(nominateButton.gameObject, isKingDom);
        NGUITools.SetActive(titleSprite.gameObject, !isKingDom);
        NGUITools.SetActive(titleTexture.gameObject, isKingDom);
        // The name and icon are loaded only when a config entry exists for the title, from
        // "Texture/Kingdom/" plus its icon name.
        if (isKingDom && wonderTitleInfo != null)
        {
            titleText.text = wonderTitleInfo.Name;
            BuilderFactory.Instance.HandyBuild(titleTexture, "Texture/Kingdom/" + wonderTitleInfo.icon, null, true);
        }
    }

    private void UpdateArtifactStatus()
    {
        foreach (ArtifactSlot slot in allArtifactSlot)
        {
            // Artifact slots are refreshed by city id, while the time-limited slot below is
            // refreshed by player uid.
            slot.RefreshForPlayer(PlayerData.inst.cityId);
        }
        artifactTimeLimitedSlot.RefreshForPlayer(PlayerData.inst.uid, true);
    }

    private void UpdateEquipmentSwitchStatus()
    {
        // Skips the update entirely when the hero data or the slot array is missing.
        if (PlayerData.inst.heroData == null || equipmentSwitchSlots == null)
            return;
        for (int i = 0; i < equipmentSwitchSlots.Length; i++)
        {
            // Slots receive 1-based indices, so the first slot gets 1, alongside the hero's
            // current EquipSwitchIndex.
            equipmentSwitchSlots[i].SetData(
                EquipmentType.PLAYER,
                i + 1,
                PlayerData.inst.heroData.EquipSwitchIndex);
        }
    }

    public void OnButtonViewEquipmentEffectClicked()
    {
        DB.HeroData heroData = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        DB.CityData cityData = PlayerData.inst.playerCityData;
        // The popup opens only when both the hero record and the city data exist.
        if (heroData != null && cityData != null)
        {
            List<int> allItemIDs = heroData.equipments.GetAllEquipments();
            List<DB.InventoryItemData> allInventoryItemData = new List<DB.InventoryItemData>();
            foreach (int itemID in allItemIDs)
            {
                // Each equipped item ID is looked up in the hero bag, and the result is added to
                // the list without a null check.
                var itemData = DBManager.inst.GetInventory(BagType.Hero).GetMyItemByItemID(itemID);
                allInventoryItemData.Add(itemData);
            }
            List<DB.ArtifactData> allArtifactData = new List<DB.ArtifactData>();
            foreach (var artifactItem in heroData.Artifacts)
            {
                var artifactData = DBManager.inst.DB_Artifact.Get(PlayerData.inst.userData.world_id,artifactItem.Value);
                // Artifacts with no record in the player's world are left out of the popup.
                if (artifactData != null)
                {
                    allArtifactData.Add(artifactData);
                }
            }
            
            UIManager.inst.OpenPopup("Equipment/EquipmentEffectPopup", new EquipmentEffectPopup.Parameter
            {
                BagType = BagType.Hero,
                AllInventoryItemData = allInventoryItemData,
                AllArtifactData = allArtifactData
            });
        }
    }

    private void OnHeroDataUpdated(long uid)
    {
        // The hero table reports updates for any uid, so only the local player's changes trigger a
        // redraw.
        if (uid == PlayerData.inst.uid)
            UpdateEquipmentSwitchStatus();
    }

    private void AddEventHandler()
    {
        DBManager.inst.DB_hero.onDataUpdated += OnHeroDataUpdated;
    }

    private void RemoveEventHandler()
    {
        // The tick is unsubscribed only when Oscillator reports it is available; the hero-update
        // handler is removed in every case.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
        DBManager.inst.DB_hero.onDataUpdated -= OnHeroDataUpdated;
    }

    private void ClearData()
    {
        artifactTimeLimitedSlot.ClearData();
        RemoveEventHandler();
    }

    /// <summary>
    /// OnClick响应，复制玩家名称至剪切板
    /// </summary>
    public void onCopyNameClick()
    {
        // The toast is shown right after the copy call, with no check of the clipboard result.
        Utils.SetClipboardText(PlayerData.inst.userData.userName);
        string toast = ScriptLocalization.Get("toast_player_profile_copy_name_success", true);
        UIManager.inst.toast.Show(toast);
    }
}
