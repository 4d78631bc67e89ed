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

    /// <summary>Opens a dialog by the game's own link that quests use, as the loop's `send /LinkerHub
    /// LHGotoDialog {"dType":...}` does; the link waits while the city camera zooms.</summary>
    internal static void Link(GameFixture game, string dialog)
    {
        Send(game, "/LinkerHub", "LHGotoDialog", "{\"dType\":\"" + dialog + "\"}");
    }

    /// <summary>Opens the lord's profile by the game's own link (the HUD has no profile button) and waits
    /// for it and its achievement reply.</summary>
    internal static PlayerProfileDlg OpenProfile(GameFixture game)
    {
        int sent = game.Received("Player:loadUserAchievement").Length;
        Link(game, "PlayerProfile/PlayerProfileDlg");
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
        Send(game, "/UIManager/ui2DCamera/PlayerProfileDlg(Clone)", "OnSettingBtPress");
        game.RunFrames(1);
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
            Send(game, "/UIManager/ui2DCamera/TermsOfServiceDialog(Clone)", "OnBackButtonPress");
            game.RunFrames(1);
            Assert.True(settings.gameObject.activeSelf);

            // The settings tab shows its switches alone: the player turns the equipment display off; the server takes setting 1 = 0.
            Assert.True(game.Click(Settings + "/menu/buttonsGrid/settings"));
            Assert.True(settings.tabSettingContent.activeInHierarchy);
            Assert.False(settings.tabSettingMenuContent.activeInHierarchy);
            Assert.True(settings.equipmentOn.gameObject.activeInHierarchy && settings.musicOff.gameObject.activeInHierarchy);
            Assert.True(settings.equipmentOn.value);
            var sent = game.RunUntilReceived("Player:setSetting", () => Assert.True(game.Click(Settings + "/settings/scrollView/equipmentOn")));
            Assert.Equal(0, (int)sent["setting"]["1"]);
        }
        finally
        {
            game.CloseAll();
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
            game.CloseAll();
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
            Send(game, "/UIManager/ui2DCamera/PlayerProfileDlg(Clone)", "OnMoreInfoClick");
            Assert.True(game.RunUntil(() => game.Received("player:loadUserProfile").Length > loads, 300));
            game.RunFrames(5);
            var details = Object.FindObjectOfType<PlayerProfileDlgDetail>();
            Assert.Equal(12, details.detailTableSelf.transform.childCount);
            Assert.Equal("0", details.info.killValue.text);

            // Its portrait button opens the gallery: one entry a hero_profile row (portraits 1 and 2).
            Send(game, EngineLoop.PathOf(details.gameObject), "OnChangePortraitClick");
            game.RunFrames(1);
            var dialog = Object.FindObjectOfType<PlayerProfileChangePortraitDlg>();
            Assert.Equal(new[] { "1", "2" }, dialog.galleryGrid.GetComponentsInChildren<PlayerProfilePortaitRender>().Select(r => r.name).ToArray());
            // The player holds no change item: buying one costs the shop item's 200 gold.
            Assert.Equal("200", dialog.mGetAndUseBtnValue.text);
            Assert.False(dialog.mGetAndUseBtn.isEnabled);

            // The player swipes portrait 2 to the centre.
            dialog.uiCenterOnChild.CenterOn(dialog.galleryGrid.transform.Find("2"));
            game.RunFrames(60);
            Assert.True(dialog.mGetAndUseBtn.isEnabled);
            Send(game, EngineLoop.PathOf(dialog.gameObject), "OnGetAndUseBtnPressed");
            game.RunFrames(1);
            var confirm = Object.FindObjectOfType<GoldConsumePopup>();
            var request = game.RunUntilReceived("Item:buyAndUseConsumableGoods", () => Send(game, EngineLoop.PathOf(confirm.gameObject), "OnButtonClick"));
            Assert.Equal(100003, (int)request["goods_id"]);
            Assert.Equal(2, (int)request["portrait"]);
            // On the reply the dialog goes back to the details, and the item's use is toasted.
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<PlayerProfileChangePortraitDlg>() == null, 300));
            Assert.True(details.gameObject.activeSelf);
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<StandardToast>() != null, 300));
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void ATypedNameIsCheckedWithTheServerAndAnEmptyOneIsNot()
    {
        try
        {
            OpenProfile(game);
            Send(game, "/UIManager/ui2DCamera/PlayerProfileDlg(Clone)", "OnRenameBtnClick");
            game.RunFrames(5);
            var popup = Object.FindObjectOfType<PlayerProfileRenamePopup>();
            // No rename item held: the popup offers to buy one for the shop row's 300 gold.
            Assert.Equal("0", popup.mPropsOwnedValue.text);
            Assert.True(popup.mGetAndUseBtn.gameObject.activeSelf);
            string input = EngineLoop.PathOf(popup.mPlayerNameInput.gameObject);

            var check = game.RunUntilReceived("City:checkCityNameAvailable",
                () => Assert.Null(EngineLoop.Execute("type " + input + " Lancelot", TextWriter.Null)), 90);

            Assert.Equal("Lancelot", (string)check["name"]);
            Assert.True(game.RunUntil(() => popup.mGetAndUseBtn.isEnabled, 60));

            // The player erases the name: nothing is asked and the buttons go off.
            Assert.Null(game.RunUntilReceived("City:checkCityNameAvailable", () => popup.mPlayerNameInput.value = "", 90));
            Assert.False(popup.mGetAndUseBtn.isEnabled);
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheTalentTreeShowsTheLordsTalentsAndASlotsEnhanceSpendsAPoint()
    {
        try
        {
            OpenProfile(game);
            Send(game, "/UIManager/ui2DCamera/PlayerProfileDlg(Clone)", "OnSkillBtnClick");
            var tree = Object.FindObjectOfType<TalentTreeDlg>();
            // Tree 1 of the skill table: food (learned at level 1 of 2) and wood, which requires it.
            const string Slots = "/UIManager/ui2DCamera/TalentTreeDlg(Clone)/slotsParent/";
            UILabel food = game.Find(Slots + "Talent_slot_21101").GetComponent<TalentSlot>().panel.talentLevel;
            Assert.Equal("1/2", food.text);
            Assert.Equal(1f, food.color.a);   // shown, as a learnt talent's
            Assert.Equal("0/2", game.Find(Slots + "Talent_slot_21102").GetComponent<TalentSlot>().panel.talentLevel.text);
            Assert.EndsWith(": 2", tree.talentLeftPoint.text);

            // The wood slot's tap opens its enhance dialog at level 0 to 1; a point goes to wood level 1.
            Assert.True(game.Click(Slots + "Talent_slot_21102/icon"));
            var enhance = Object.FindObjectOfType<TalentEnhanceDlg>();
            Assert.True(enhance.lvluppart.activeSelf);
            Assert.True(enhance.addPointBtn.GetComponent<UIButton>().isEnabled);
            var spend = game.RunUntilReceived("Hero:activeSkill", () => Send(game, EngineLoop.PathOf(enhance.gameObject), "OnSpendPoint"));
            Assert.Equal(21121, (int)spend["skill_list"][0]);
            // The reply owns wood level 1 and the dialog rebuilds on it: level 1 to 2, one point left.
            Assert.True(game.RunUntil(() => enhance.curLevel.text == "1", 300));
            Assert.Equal("2", enhance.nextLevel.text);
        }
        finally
        {
            game.CloseAll();
        }
    }

    [Fact]
    public void TheProfilesLevelBarShowsTheLordsXpTowardTheNextLevel()
    {
        try
        {
            PlayerProfileDlg profile = OpenProfile(game);
            Assert.Equal("Player10001", profile.info.nameValue.text);
            // The lord is the user_hero row of the player's uid (not the city's id): level 1 with 0 xp,
            // 0 of the 100 xp to level 2, and full stamina.
            Assert.Equal("0/100", profile.expSlider.contextLable.text);
            Assert.Equal("100/100", profile.vitSlider.contextLable.text);
        }
        finally
        {
            game.CloseAll();
        }
    }
}
