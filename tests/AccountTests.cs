// Jobs 2 (settings and account) and 3 (player profile: the profile, its portrait change), through the game's own dialogs.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

[Collection(GameCollection.Name)]
public class AccountTests
{
    readonly GameFixture game;

    public AccountTests(GameFixture game)
    {
        this.game = game;
    }

    /// <summary>What a button wired in the prefab does, as the loop's `send` does it: calls the handler on the
    /// object at that path, then runs a frame.</summary>
    internal static void Send(GameFixture game, string path, string method, string arg = null)
    {
        Assert.Null(EngineLoop.Execute("send " + path + " " + method + (arg == null ? "" : " " + arg), TextWriter.Null));
        game.RunFrames(1);
    }

    internal const string Settings = "/UIManager/ui2DCamera/SystemSettingDlg(Clone)";
    const string Profile = "/UIManager/ui2DCamera/PlayerProfileDlg(Clone)";
    const string Hud = "/UIManager/ui2DCamera/PublicHUD(Clone)";

    /// <summary>Opens a dialog by the game's own link that quests use, as the loop's `send /LinkerHub
    /// LHGotoDialog {"dType":...}` does; the link waits while the city camera zooms.</summary>
    internal static void Link(GameFixture game, string dialog)
    {
        Send(game, "/LinkerHub", "LHGotoDialog", "{\"dType\":\"" + dialog + "\"}");
    }

    /// <summary>Opens the lord's profile as a player does (the HUD has no profile button): the HUD's kingdom
    /// button, the player's city at the map's centre, its circle's first button (the profile); waits for it
    /// and its achievement reply.</summary>
    internal static PlayerProfileDlg OpenProfile(GameFixture game)
    {
        int sent = game.Received("Player:loadUserAchievement").Length;
        Assert.True(game.Click(Hud + "/mKingdomBtn"));
        Assert.True(game.RunUntil(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode
            && PVPSystem.Instance.IsAvailable && PVPSystem.Instance.IsReady && PVPMapData.MapData.IsLoaded), game.Screen());
        Assert.Null(EngineLoop.Execute("tap " + Screen.width / 2 + " " + Screen.height / 2, TextWriter.Null));
        game.RunFrames(5);
        Assert.True(game.Click("/PVPSystem(Clone)/Map/KingdomCircleMenu/KingdomTouchCircle(Clone)/btnTemplate(Clone)"));
        Assert.True(game.RunUntil(() => game.Received("Player:loadUserAchievement").Length > sent, 300));
        var profile = Object.FindObjectOfType<PlayerProfileDlg>();
        Assert.NotNull(profile);
        game.RunFrames(5);
        return profile;
    }

    /// <summary>The profile's settings button opens the settings dialog on its menu.</summary>
    internal static SettingDlg OpenSettings(GameFixture game)
    {
        OpenProfile(game);
        Assert.True(game.Click(Profile + "/buttonContainer/settingBt"));
        return Assert.IsType<SettingDlg>(Object.FindObjectOfType<SettingDlg>());
    }

    [Fact]
    public void TheSettingsMenuListsThePackagesEntriesAndSendsTheEquipmentSetting()
    {
        try
        {
            SettingDlg settings = OpenSettings(game);
            // The menu shows alone: the settings and language tabs stay hidden until their entries.
            Assert.True(settings.tabSettingMenuContent.activeInHierarchy);
            Assert.False(settings.tabSettingContent.activeInHierarchy);
            Assert.False(settings.tabLanguageContent.activeInHierarchy);
            Assert.False(settings.equipmentOn.gameObject.activeInHierarchy);
            // The TorlaZo package's menu: terms of service and log out, no account or language entries.
            Assert.True(game.Find(Settings + "/menu/buttonsGrid/term_of_services") != null);
            Assert.Null(game.Find(Settings + "/menu/buttonsGrid/account"));
            Assert.Null(game.Find(Settings + "/menu/buttonsGrid/language"));
            // One language row a localization, the player's own ("en") chosen.
            var rows = settings.languageGrid.GetComponentsInChildren<AllianceLanguageRenderer>(true);
            Assert.Equal(new[] { "en", "zh-CN" }, rows.Select(r => r.m_Locale).ToArray());
            Assert.True(rows[0].GetComponent<UIToggle>().value);

            // The terms of service open in the settings' stead.
            Assert.True(game.Click(Settings + "/menu/buttonsGrid/term_of_services"));
            Assert.NotNull(Object.FindObjectOfType<TermsOfServiceDialog>());
            Assert.False(settings.gameObject.activeSelf);
            // Its back button goes back to the settings.
            Assert.True(game.Click("/UIManager/ui2DCamera/TermsOfServiceDialog(Clone)/BT_Back"));
            Assert.True(settings.gameObject.activeSelf);

            // The settings tab shows its switches alone: the player turns the equipment display off; the server takes setting 1 = 0.
            Assert.True(game.Click(Settings + "/menu/buttonsGrid/settings"));
            Assert.True(settings.tabSettingContent.activeInHierarchy);
            Assert.False(settings.tabSettingMenuContent.activeInHierarchy);
            Assert.True(settings.equipmentOn.gameObject.activeInHierarchy && settings.musicOff.gameObject.activeInHierarchy);
            Assert.True(settings.equipmentOn.value);
            var sent = game.RunUntilReceived("Player:setSetting", () => Assert.True(game.Click(Settings + "/settings/scrollView/equipmentOn")));
            Assert.Equal(0, (int)sent["setting"]["1"]);
            // The reply keeps the setting, so the switch turned on again sends setting 1 = 1.
            Assert.True(game.RunUntil(() => !PlayerData.inst.userData.IsSettingOn(1), 60));
            sent = game.RunUntilReceived("Player:setSetting", () => Assert.True(game.Click(Settings + "/settings/scrollView/equipmentOn")));
            Assert.Equal(1, (int)sent["setting"]["1"]);

            // The game strategy opens the help page that the sign-in gave (a page of the server).
            Assert.True(game.Click(Settings + "/backBt"));
            var opened = new System.Collections.Generic.List<string>();
            Application.LogCallback log = (text, stack, type) => { if (text.StartsWith("Application.OpenURL: ")) opened.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                Assert.True(game.Click(Settings + "/menu/buttonsGrid/game_strategy"));
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            Assert.StartsWith("Application.OpenURL: http://127.0.0.1:", Assert.Single(opened));
            // The gift exchange redeems the code typed (player:exchangeCode) and closes.
            Assert.True(game.Click(Settings + "/menu/buttonsGrid/gift_exchange"));
            Assert.Null(EngineLoop.Execute("type /UIManager/ui2DCamera/GiftExchangePopup(Clone)/codeInput GIFT2024", System.IO.TextWriter.Null));
            sent = game.RunUntilReceived("player:exchangeCode", () => Assert.True(game.Click("/UIManager/ui2DCamera/GiftExchangePopup(Clone)/exchangeBtn")));
            Assert.Equal("GIFT2024", (string)sent["code"]);
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void LoggingOutRestartsTheGameBackIntoTheCity()
    {
        try
        {
            OpenSettings(game);
            GameEngine before = GameEngine.Instance;
            // Log out: the game restarts (NetWorkDetector.RestartGame loads the start scene again), its
            // objects are laid again, and the new start signs in and reaches the city.
            int inits = game.Received("call init").Length;
            var thrown = new System.Collections.Generic.List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) thrown.Add(text + "\n" + stack); };
            Application.logMessageReceived += log;
            try
            {
                Assert.True(game.Click(Settings + "/menu/buttonsGrid/logout"));
                Assert.True(game.RunUntil(() => game.Received("call init").Length > inits && GameEngine.Instance != before && GameFixture.InCity(), 3000));
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            // The old game's parts let go of the clock before its data goes (GameEngine.RestartGame).
            Assert.Empty(thrown);
            Assert.Null(Object.FindObjectOfType<SettingDlg>());
            Assert.Equal("Player10001", PlayerData.inst.userData.userName);
        }
        finally
        {
            // The new start's sign-in holds the mine's upgrade again; it ends as on the first run.
            game.PassTheOpening();
            game.BackToCity();
        }
    }

    [Fact]
    public void TheAccountDialogSyncsTheAccountsAndShowsTheLord()
    {
        try
        {
            // The settings' account entry (hidden in this package; the game's own link reaches it).
            var sync = game.RunUntilReceived("player:syncAccounts", () => Link(game, "Account/AccountDialog"));
            Assert.NotNull(sync);
            game.RunFrames(5);
            var dialog = Object.FindObjectOfType<AccountDialog>();
            Assert.Equal("Player10001", dialog.m_PlayerName.text);
            // The server lists the guest account only: a guest binds no social account, so no row shows.
            Assert.False(AccountManager.Instance.HadBindInfo());
            Assert.Empty(dialog.m_BindingGrid.GetComponentsInChildren<AccountBindInfoRenderer>());
            // Its account management and account switch open their popups, each closed by its button.
            Assert.True(game.Click("/UIManager/ui2DCamera/AccountDialog(Clone)/accountManagementBtn"));
            Assert.True(game.Click("/UIManager/ui2DCamera/AccountManagementPopup(Clone)/closeBtn"));
            Assert.True(game.Click("/UIManager/ui2DCamera/AccountDialog(Clone)/switchAccountBtn"));
            // Its Game Center (shown on any platform but Android): the guest account is bound to none, so two
            // warnings come first; then the sign-in answers that the service is not there.
            Assert.True(game.Click("/UIManager/ui2DCamera/AccountSwitchPopup(Clone)/gcButton"));
            Assert.True(game.Click("/UIManager/ui2DCamera/ChooseConfirmationBox(Clone)/yesButton"));
            Assert.True(game.Click("/UIManager/ui2DCamera/ChooseConfirmationBox(Clone)/yesButton"));
            game.RunFrames(2);
            Assert.Equal("This sign-in service is not available.", game.Find("/UIManager/ui2DCamera/ChooseConfirmationBox(Clone)/message").GetComponent<UILabel>().text);
            Assert.True(game.Click("/UIManager/ui2DCamera/ChooseConfirmationBox(Clone)/okButton"));
            Assert.True(game.Click("/UIManager/ui2DCamera/AccountSwitchPopup(Clone)/closeBtn"));
            Assert.Null(Object.FindObjectOfType<AccountSwitchPopup>());
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void ThePlayerPicksAnotherPortraitAndBuysTheChangeWithGold()
    {
        try
        {
            // The profile's more-info opens the details: one row a category's player_profile rows
            // under its title, the kills from the player's profile reply.
            int loads = game.Received("player:loadUserProfile").Length;
            OpenProfile(game);
            Assert.True(game.Click(Profile + "/buttonContainer/moreInfo"));
            Assert.True(game.RunUntil(() => game.Received("player:loadUserProfile").Length > loads, 300));
            game.RunFrames(5);
            var details = Object.FindObjectOfType<PlayerProfileDlgDetail>();
            Assert.Equal(12, details.detailTableSelf.transform.childCount);
            Assert.Equal("0", details.info.killValue.text);
            // The rows carry their texts: the power of the troops from the reply.
            Assert.Contains(details.detailTableSelf.GetComponentsInChildren<UILabel>(), l => l.text == "450");
            // Each row shows its title or its stat's name in its first label.
            Assert.All(details.detailTableSelf.GetComponentsInChildren<Icon>(), row => Assert.NotEqual("", row.labels[0].text));
            // Its copy button puts the lord's name on the clipboard.
            GUIUtility.systemCopyBuffer = "";
            Assert.True(game.Click(EngineLoop.PathOf(details.gameObject) + "/onCopyNameClick"));
            Assert.NotEqual("", GUIUtility.systemCopyBuffer);
            Assert.Equal(PlayerData.inst.userData.userName, GUIUtility.systemCopyBuffer);
            // The buttons to another lord (alliance, comment, mail, manage) do not show on his own.
            Assert.DoesNotContain(new[] { details.btn1, details.btn2, details.btn3, details.btn4 }, button => button.gameObject.activeInHierarchy);

            // Its portrait button opens the gallery: one entry a hero_profile row (portraits 1 and 2).
            Assert.True(game.Click(EngineLoop.PathOf(details.gameObject) + "/selfView/changePortraitBtn"));
            var dialog = Object.FindObjectOfType<PlayerProfileChangePortraitDlg>();
            string gallery = EngineLoop.PathOf(dialog.gameObject);
            Assert.Equal(new[] { "1", "2" }, dialog.galleryGrid.GetComponentsInChildren<PlayerProfilePortaitRender>().Select(r => r.name).ToArray());
            // The player holds no change item: buying one costs the shop item's 200 gold.
            Assert.Equal("200", dialog.mGetAndUseBtnValue.text);
            Assert.False(dialog.mGetAndUseBtn.isEnabled);
            Assert.False(dialog.mUseBtnValue.gameObject.activeInHierarchy);
            // Its upload opens the custom portrait's upload: the device's pictures offer none here, and its close closes it.
            Assert.True(game.Click(gallery + "/mButtonUploadIcon"));
            Assert.True(game.Click("/UIManager/ui2DCamera/UpLoadCustomIconPopup(Clone)/OnPickImageClicked"));
            Assert.True(game.Click("/UIManager/ui2DCamera/UpLoadCustomIconPopup(Clone)/OnButtonCloseClicked"));
            Assert.Null(Object.FindObjectOfType<UpLoadCustomIconPopup>());

            // The player drags the gallery one portrait to the left: portrait 2 is centred and picked.
            Assert.Null(EngineLoop.Execute("drag " + gallery + "/dragArea -200 0", TextWriter.Null));
            game.RunFrames(60);
            Assert.Equal("2", dialog.uiCenterOnChild.centeredObject.name);
            Assert.True(dialog.mGetAndUseBtn.isEnabled);
            Assert.True(game.Click(gallery + "/mGetAndUseBtn"));
            // The details' load after the buy is counted from here: it may reach the server before the toast shows.
            int basics = game.Received("Player:loadUserBasicInfo").Length;
            var request = game.RunUntilReceived("Item:buyAndUseConsumableGoods", () => Assert.True(game.Click("/UIManager/ui2DCamera/GoldConsumePopup(Clone)/confirmButton")));
            Assert.Equal(100003, (int)request["goods_id"]);
            Assert.Equal(2, (int)request["portrait"]);
            // On the reply the lord wears portrait 2, the dialog goes back to the details, and the item's use is toasted.
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<PlayerProfileChangePortraitDlg>() == null, 300));
            Assert.Equal(2, PlayerData.inst.userData.portrait);
            Assert.True(details.gameObject.activeSelf);
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<StandardToast>() != null, 300));
            // The details load again (the player's state) and the lord keeps portrait 2: the gallery, dragged
            // to it again, offers no change to the portrait he wears.
            Assert.True(game.RunUntil(() => game.Received("Player:loadUserBasicInfo").Length > basics, 300));
            game.RunFrames(5);
            Assert.True(game.Click(EngineLoop.PathOf(details.gameObject) + "/selfView/changePortraitBtn"));
            dialog = Object.FindObjectOfType<PlayerProfileChangePortraitDlg>();
            Assert.Null(EngineLoop.Execute("drag " + gallery + "/dragArea -200 0", TextWriter.Null));
            game.RunFrames(60);
            Assert.True(PlayerData.inst.userData.portrait == 2 && dialog.uiCenterOnChild.centeredObject.name == "2" && !dialog.mGetAndUseBtn.isEnabled);
        }
        finally
        {
            game.BackToCity();
        }
    }

    /// <summary>The profile's rename button, the name typed, the server's check passed: the name to buy with gold.</summary>
    PlayerProfileRenamePopup TypeName(string name)
    {
        Assert.True(game.Click(Profile + "/buttonContainer/renameBtn"));
        game.RunFrames(5);
        var popup = Object.FindObjectOfType<PlayerProfileRenamePopup>();
        var check = game.RunUntilReceived("City:checkCityNameAvailable",
            () => Assert.Null(EngineLoop.Execute("type " + EngineLoop.PathOf(popup.mPlayerNameInput.gameObject) + " " + name, TextWriter.Null)), 90);
        Assert.Equal(name, (string)check["name"]);
        Assert.True(game.RunUntil(() => popup.mGetAndUseBtn.isEnabled, 60));
        return popup;
    }

    [Fact]
    public void ATypedNameBoughtRenamesTheLordAndAnEmptyOneIsNotChecked()
    {
        try
        {
            PlayerProfileDlg profile = OpenProfile(game);
            var popup = TypeName("Lancelot");
            // No rename item held: the popup offers to buy one for the shop row's 300 gold.
            Assert.Equal("0", popup.mPropsOwnedValue.text);
            Assert.False(popup.mUseBtn.gameObject.activeSelf || popup.mUseBtnValue.gameObject.activeInHierarchy);

            // The player erases the name: nothing is asked and the buttons go off.
            Assert.Null(game.RunUntilReceived("City:checkCityNameAvailable", () => popup.mPlayerNameInput.value = "", 90));
            Assert.False(popup.mGetAndUseBtn.isEnabled);

            // Typed again and bought: the server renames the lord and the profile shows the new name.
            Assert.Null(EngineLoop.Execute("type " + EngineLoop.PathOf(popup.mPlayerNameInput.gameObject) + " Lancelot", TextWriter.Null));
            Assert.True(game.RunUntil(() => popup.mGetAndUseBtn.isEnabled, 90));
            var buy = game.RunUntilReceived("Item:buyAndUseConsumableGoods", () => Assert.True(game.Click(EngineLoop.PathOf(popup.mGetAndUseBtn.gameObject))));
            Assert.Equal(21001, (int)buy["goods_id"]);
            Assert.True(game.RunUntil(() => profile.info.nameValue.text == "Lancelot", 300));

            // The lord takes his name back the same way, for the tests after.
            game.RunUntilReceived("Item:buyAndUseConsumableGoods", () => Assert.True(game.Click(EngineLoop.PathOf(TypeName("Player10001").mGetAndUseBtn.gameObject))));
            Assert.True(game.RunUntil(() => profile.info.nameValue.text == "Player10001", 300));
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void ATypedMottoIsSentAndTheProfileShowsIt()
    {
        try
        {
            PlayerProfileDlg profile = OpenProfile(game);
            Assert.True(game.Click(Profile + "/buttonContainer/changeMottoBtn"));
            Assert.Null(EngineLoop.Execute("type /UIManager/ui2DCamera/PlayerProfileChangeMottoPopup(Clone)/inputLabel For the realm", TextWriter.Null));
            var sent = game.RunUntilReceived("player:updateSignature", () => Assert.True(game.Click("/UIManager/ui2DCamera/PlayerProfileChangeMottoPopup(Clone)/confirmBtn")));
            Assert.Equal("For the realm", (string)sent["signature"]);
            // On the reply the popup closes and the profile shows the lord's new motto.
            Assert.True(game.RunUntil(() => profile.info.mottoValue.text == "For the realm", 300));
            Assert.Null(Object.FindObjectOfType<PlayerProfileChangeMottoPopup>());
            // The details' load (the player's state) keeps the motto, in the details and in the profile after them.
            int basics = game.Received("Player:loadUserBasicInfo").Length;
            Assert.True(game.Click(Profile + "/buttonContainer/moreInfo"));
            Assert.True(game.RunUntil(() => game.Received("Player:loadUserBasicInfo").Length > basics, 300));
            game.RunFrames(5);
            Assert.Equal("For the realm", Object.FindObjectOfType<PlayerProfileDlgDetail>().info.mottoValue.text);
            Assert.True(game.Click("/UIManager/ui2DCamera/PlayerProfileDlgDetail(Clone)/BT_Back"));
            Assert.True(game.RunUntil(() => profile.info.mottoValue.text == "For the realm" && Object.FindObjectOfType<PlayerProfileDlgDetail>() == null, 60));
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void TheTalentTreeShowsTheLordsTalentsAndASlotsEnhanceSpendsAPoint()
    {
        try
        {
            OpenProfile(game);
            Assert.True(game.Click(Profile + "/buttonContainer/skillBtn"));
            var tree = Object.FindObjectOfType<TalentTreeDlg>();
            // Tree 1 of the skill table: food (learned at level 1 of 2) and wood, which requires it.
            const string Slots = "/UIManager/ui2DCamera/TalentTreeDlg(Clone)/slotsParent/";
            UILabel food = game.Find(Slots + "Talent_slot_21101").GetComponent<TalentSlot>().panel.talentLevel;
            UILabel wood = game.Find(Slots + "Talent_slot_21102").GetComponent<TalentSlot>().panel.talentLevel;
            Assert.Equal("1/2", food.text);
            Assert.Equal(1f, food.color.a);   // shown, as a learnt talent's
            Assert.Equal("0/2", wood.text);
            Assert.EndsWith(": 2", tree.talentLeftPoint.text);

            // The wood slot's tap opens its enhance dialog at level 0 to 1; its add button spends a point on wood level 1.
            Assert.True(game.Click(Slots + "Talent_slot_21102/icon"));
            var enhance = Object.FindObjectOfType<TalentEnhanceDlg>();
            Assert.True(enhance.lvluppart.activeSelf);
            // The full part's level and benefit, and the slot's template, do not show beside the level-up part.
            Assert.DoesNotContain(new[] { enhance.fullLevel.gameObject, enhance.fullBenefit.gameObject, enhance.ts.gameObject }, part => part.activeInHierarchy);
            var spend = game.RunUntilReceived("Hero:activeSkill", () => Assert.True(game.Click("/UIManager/ui2DCamera/TalentEnhanceDlg(Clone)/lvluppart/addPointBtn")));
            Assert.Equal(21121, (int)spend["skill_list"][0]);
            // The reply owns wood level 1: the dialog rebuilds on it (level 1 to 2), and the tree behind shows
            // wood at 1 of 2 and one point left.
            Assert.True(game.RunUntil(() => enhance.curLevel.text == "1", 300));
            Assert.Equal("2", enhance.nextLevel.text);
            Assert.Equal("1/2", wood.text);
            Assert.EndsWith(": 1", tree.talentLeftPoint.text);
            Assert.True(game.Click("/UIManager/ui2DCamera/TalentEnhanceDlg(Clone)/closeBtn"));
            Assert.Null(Object.FindObjectOfType<TalentEnhanceDlg>());
            // The tree's back shows the profile again.
            Assert.True(game.Click("/UIManager/ui2DCamera/TalentTreeDlg(Clone)/BT_Back"));
            Assert.Null(Object.FindObjectOfType<TalentTreeDlg>());
            Assert.NotNull(game.Find(Profile + "/buttonContainer/viewEquipmentEffect"));
        }
        finally
        {
            game.BackToCity();
        }
    }

    [Fact]
    public void TheProfileShowsTheLordsLevelAndOpensAnEquipmentSlotAndTheEquipmentsEffect()
    {
        try
        {
            PlayerProfileDlg profile = OpenProfile(game);
            Assert.Equal("Player10001", profile.info.nameValue.text);
            // The lord is the user_hero row of the player's uid (not the city's id): level 1 with 0 xp,
            // 0 of the 100 xp to level 2, and full stamina.
            Assert.Equal("0/100", profile.expSlider.contextLable.text);
            Assert.Equal("100/100", profile.vitSlider.contextLable.text);

            // The weapon's slot opens the lord's equipment dialog (the way to the forge).
            Assert.True(game.Click(Profile + "/equipment/weapon"));
            // No weapon held: no piece's slot shows, neither a row nor the picked piece's.
            Assert.DoesNotContain(Object.FindObjectOfType<PlayerEquipmentDialog>().GetComponentsInChildren<HeroItemSlot>(true), slot => slot.gameObject.activeInHierarchy);
            Assert.True(game.Click("/UIManager/ui2DCamera/PlayerEquipmentDlg(Clone)/BT_Back"));
            // The equipment's effect is the lord's (read by the player's uid): its popup opens, closed by its button.
            Assert.True(game.Click(Profile + "/buttonContainer/viewEquipmentEffect"));
            Assert.NotNull(Object.FindObjectOfType<EquipmentEffectPopup>());
            Assert.True(game.Click("/UIManager/ui2DCamera/EquipmentEffectPopup(Clone)/closeBtn"));
            Assert.Null(Object.FindObjectOfType<EquipmentEffectPopup>());
        }
        finally
        {
            game.BackToCity();
        }
    }
}
