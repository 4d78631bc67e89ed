// Jobs 32-34, social: the realm chat from the HUD's mini chat (a line sent, another player's received
// through the messaging service, an empty line not sent, the megaphone), a mail written to two players,
// and the leaderboards, as the player reaches them, against the server stand-in.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

[Collection(GameCollection.Name)]
public class SocialTests
{
    readonly GameFixture game;

    public SocialTests(GameFixture game)
    {
        this.game = game;
    }

    const string ChatPath = "/UIManager/ui2DCamera/ChatDlg(Clone)";

    /// <summary>A tap on the HUD's mini chat opens the chat on the realm's channel.</summary>
    Chat.ChatDlg OpenChat()
    {
        Assert.True(game.Click("/UIManager/ui2DCamera/PublicHUD(Clone)/chatMiniDlg/bg"));
        return UI.UIManager.inst.GetDlg<Chat.ChatDlg>("ChatDlg");
    }

    [Fact]
    public void TheRealmChatSendsWhatThePlayerTypesAndShowsWhatOthersSay()
    {
        // Another player of the realm, signed in to the messaging service.
        var other = new Rtm.Rpc.TRtmClient(new Rtm.Connection.TSocketClient("rtm"), null, 0, 0, 0);
        try
        {
            var dlg = OpenChat();
            Chat.ChatChannel realm = GameEngine.Instance.ChatManager.kingdomChannel;
            Assert.Same(realm, dlg.chatScrollView.channel);
            // The megaphone is off until the player turns it on: the line goes out as a plain one.
            Assert.False(dlg.inputContainer.megaphoneActive.activeSelf);
            // The realm's tab shows none of the alliance's input parts.
            Assert.False(dlg.inputContainer.allianceSendBt.gameObject.activeInHierarchy || dlg.inputContainer.allianDefaultText.gameObject.activeInHierarchy || dlg.inputContainer.allianceInput.gameObject.activeInHierarchy);
            Assert.True(PushManager.inst.IsConnected);
            other.AsyncConnect(null);
            game.RunFrames(2);
            other.client.Auth(NetApi.inst.PushSystemId, 104701, "chat-104701", null);
            game.RunFrames(2);

            Assert.True(WarSocialParts.Type(dlg.inputContainer.normalInput.gameObject, "hello realm"));
            Assert.True(game.Click(ChatPath + "/inputContainer/normalSendBt"));
            Assert.Equal("", dlg.inputContainer.normalInput.value);

            var line = new Chat.ChatMessage { senderUid = 104701, senderName = "Bard104701", chatText = "hail from afar", receiveChannelId = realm.channelId };
            other.client.SendGroup(realm.channelId, (byte)RtmPushSystem.MTYPE_NORMAL, Utils.Object2Json(line.Encode()), null);
            Assert.True(game.RunUntil(() => realm.messages.Any(m => m.chatText == "hail from afar"), 30));

            Assert.Equal(new[] { "Player10001:hello realm", "Bard104701:hail from afar" },
                realm.messages.Skip(realm.messages.Count - 2).Select(m => m.senderName + ":" + m.chatText));
            game.RunFrames(2);
            Assert.Contains(dlg.chatScrollView.GetComponentsInChildren<UILabel>(), l => l.text.Contains("hail from afar"));
            // Back in the city, the HUD's mini chat shows the realm's last line.
            Assert.True(game.Click(ChatPath + "/BT_Close"));
            Assert.Equal("hail from afar", game.Find("/UIManager/ui2DCamera/PublicHUD(Clone)/chatMiniDlg/msg1").GetComponent<UILabel>().text);
        }
        finally
        {
            other.Close();
            WarSocialParts.Done(game);
        }
    }

    [Fact]
    public void AnEmptyChatLineIsNotSent()
    {
        try
        {
            OpenChat();
            Chat.ChatChannel realm = GameEngine.Instance.ChatManager.kingdomChannel;
            int before = realm.messages.Count;
            // The send button is disabled while the input is empty, and the send itself sends nothing.
            Assert.False(game.Click(ChatPath + "/inputContainer/normalSendBt"));
            WarSocialParts.Send(game.Find(ChatPath), "OnSendClick");
            game.RunFrames(5);
            Assert.Equal(before, realm.messages.Count);
        }
        finally
        {
            WarSocialParts.Done(game);
        }
    }

    [Fact]
    public void ThePlayerCreatesAChatRoomAndJoinsAFoundOne()
    {
        const string create = "/UIManager/ui2DCamera/ChatCreateRoomPopup(Clone)";
        const string join = "/UIManager/ui2DCamera/ChatJoinRoomPopup(Clone)/joinRoomDlg";
        try
        {
            // The rooms' tab; its create button: a typed name, checked with the server, then a title.
            OpenChat();
            Assert.True(game.Click(ChatPath + "/tabs/room"));
            Assert.True(game.Click(ChatPath + "/roomViewController/content/createRoom"));
            Assert.True(WarSocialParts.Type(game.Find(create + "/createDlg1/input"), "Wolves"));
            Assert.True(game.RunUntil(() => game.Find(create + "/createDlg1/BT_Next").GetComponent<UIButton>().isEnabled, 300));
            Assert.Equal("Wolves", (string)game.Received("Chat:checkRoomName").Last()["name"]);
            Assert.True(game.Click(create + "/createDlg1/BT_Next"));
            Assert.True(WarSocialParts.Type(game.Find(create + "/createDlg2/input"), "our den"));
            var made = game.RunUntilReceived("Chat:createRoom", () => Assert.True(game.Click(create + "/createDlg2/done")));
            Assert.Equal("Wolves", (string)made["name"]);
            Assert.Equal("our den", (string)made["title"]);
            // The join button: a search by name lists Bards' room; picked, done joins it.
            Assert.True(game.Click(ChatPath + "/roomViewController/content/joinRoom"));
            Assert.True(WarSocialParts.Type(game.Find(join + "/input"), "Bar"));
            Assert.True(game.Click(join + "/search"));
            Assert.True(game.RunUntil(() => game.Find(join + "/roomListTable/room_100") != null, 60));
            Assert.True(game.Click(join + "/roomListTable/room_100"));
            var joined = game.RunUntilReceived("Chat:joinRoom", () => Assert.True(game.Click(join + "/done")));
            Assert.Equal(104602, (long)joined["room_id"]);
            // The joined room lists; its channel's manager, on its management tab, leaves it (Chat:leaveRoom), and the list loses it.
            const string rooms = ChatPath + "/roomViewController";
            System.Func<ChannelBar> bards = () => UnityEngine.Object.FindObjectsOfType<ChannelBar>().FirstOrDefault(b => b.roomName.text == "Bards");
            Assert.True(game.RunUntil(() => bards() != null, 30));
            ChannelBar bardsBar = bards();
            Assert.True(game.Click(EngineLoop.PathOf(bardsBar.gameObject)));
            // The opened room hides the room list.
            Assert.False(bardsBar.gameObject.activeInHierarchy);
            Assert.True(game.Click(rooms + "/BT_ChannelManager"));
            const string manage = "/UIManager/ui2DCamera/ChatRoomControllerPopUp(Clone)/chatRoomController";
            Assert.True(game.Click(manage + "/TAG_ManageUnSelected"));
            Assert.True(game.Click(manage + "/manageList/Table/1_LeaveContainer/Btn_Leave"));
            Assert.NotNull(game.RunUntilReceived("Chat:leaveRoom", () => Assert.True(game.Click("/UIManager/ui2DCamera/MessageBoxWith2Buttons(Clone)/yesButton"))));
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_room.Get(104602) == null, 30));
            OpenChat();
            // The player's own room's manager lists its applicant (Bard104701), whose accept makes him a member.
            Assert.True(game.Click(ChatPath + "/tabs/room"));
            Assert.True(game.Click(EngineLoop.PathOf(UnityEngine.Object.FindObjectsOfType<ChannelBar>().First(b => b.roomName.text == "Wolves").gameObject)));
            Assert.True(game.Click(rooms + "/BT_ChannelManager"));
            // The player's own row, the owner's, shows no silence or ban: their labels are hidden with their buttons.
            string own = game.Screen(manage + "/memberList/owner/memberContainer/member100");
            Assert.Contains("Player10001", own);
            Assert.DoesNotContain("SilenceTitle", own);
            Assert.DoesNotContain("BanTitle", own);
            Assert.True(game.Click(manage + "/TAG_ManageUnSelected"));
            const string applications = manage + "/manageList/Table/2_ApplicationContainer";
            Assert.True(game.Click(applications + "/BaseInfoContainer/Btn_expand"));
            game.RunFrames(30);
            var accepted = game.RunUntilReceived("Chat:acceptOrDenyApply", () => Assert.True(game.Click(applications + "/MemberContainer/member100/Btn_Accept")));
            Assert.Equal(104701, (long)accepted["be_uid"]);
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_room.Get(104601).members[104701].title == DB.ChatRoomMember.Title.member, 30));
            // The members' tab shows again: his row, a member's, shows the owner's silence and ban with their labels.
            string his = game.Screen(manage + "/memberList/member/memberContainer/member100");
            Assert.Contains("Bard104701", his);
            Assert.Contains("BT_Silence/SilenceTitle", his);
            Assert.Contains("BT_Ban/BanTitle", his);
            Assert.True(game.Click("/UIManager/ui2DCamera/ChatRoomControllerPopUp(Clone)/chatRoomController/OnCloseClick"));
            // The realm input's emoji button opens the emoji picker; an emoji picked goes into the line sent.
            Assert.True(game.Click(ChatPath + "/tabs/kingdom"));
            Assert.True(game.Click(ChatPath + "/inputContainer/normalEmoji"));
            Assert.True(UI.UIManager.inst.IsPopupExist("Emoji/EmojiInputPopup"));
            Assert.True(game.Click("/UIManager/ui2DCamera/EmojiInputPopup(Clone)/grid/0/grid/3"));
            Assert.True(game.Click(ChatPath + "/inputContainer/normalSendBt"));
            Assert.Equal("#003", GameEngine.Instance.ChatManager.kingdomChannel.GetLastMessage(0).chatText);
            // The picker has no close of its own: a close of all popups (the create-room popup's first step's) takes it.
            Assert.True(game.Click(ChatPath + "/tabs/room"));
            Assert.True(game.Click(rooms + "/content/createRoom"));
            Assert.True(game.Click("/UIManager/ui2DCamera/ChatCreateRoomPopup(Clone)/createDlg1/close"));
            Assert.True(UI.UIManager.inst.IsPopupClear);
        }
        finally
        {
            WarSocialParts.Done(game);
        }
    }

    /// <summary>A tap on the portrait of a line the player of that name said, which opens his menu.</summary>
    void OpenSendersMenu(string name)
    {
        Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ChatBar>().Any(b => b.nameLabel.text == name), 30));
        Assert.True(game.Click(EngineLoop.PathOf(UnityEngine.Object.FindObjectsOfType<ChatBar>().First(b => b.nameLabel.text == name).portrait.gameObject)));
        Assert.True(UI.UIManager.inst.IsPopupExist(ChatMenuPopup.POP_TYPE));
    }

    const string Menu = "/UIManager/ui2DCamera/ChatMenuPopup(Clone)/buttonContainer/";

    [Fact]
    public void AnotherPlayersLineOpensHisMenuWhoseProfileMailAndBlockServeHim()
    {
        try
        {
            // The realm's lines said before the player came (the messaging service's history): Strong104002's
            // portrait opens his menu; its profile shows him.
            OpenChat();
            OpenSendersMenu("Strong104002");
            Assert.Equal(104002, (long)game.RunUntilReceived("Player:loadUserBasicInfo", () => Assert.True(game.Click(Menu + "profile")))["target_uid"]);
            Assert.True(game.RunUntil(() => game.Find("/UIManager/ui2DCamera/PlayerProfileDlgDetail(Clone)/nameValue")?.GetComponent<UILabel>().text == "Strong104002", 30));
            Assert.True(game.Click("/UIManager/ui2DCamera/PlayerProfileDlgDetail(Clone)/BT_Back"));
            // Its mail writes to him.
            OpenSendersMenu("Strong104002");
            Assert.True(game.Click(Menu + "sendMail"));
            Assert.Equal("Strong104002", game.Find("/UIManager/ui2DCamera/MailComposeDlg(Clone)/recipientParent/0/recipient").GetComponent<UILabel>().text);
            Assert.True(game.Click("/UIManager/ui2DCamera/MailComposeDlg(Clone)/BT_Back"));
            // Its block blocks him: his menu then offers the unblock, which lifts it.
            OpenSendersMenu("Strong104002");
            Assert.Equal("block", (string)game.RunUntilReceived("Player:blockOrUnblockContacts", () => Assert.True(game.Click(Menu + "blockBtn")))["operate"]);
            Assert.True(game.RunUntil(() => DB.DBManager.inst.DB_Contacts.blocking.Contains(104002), 30));
            OpenSendersMenu("Strong104002");
            Assert.Null(game.Find(Menu + "blockBtn"));
            Assert.Equal("unblock", (string)game.RunUntilReceived("Player:blockOrUnblockContacts", () => Assert.True(game.Click(Menu + "unblockBtn")))["operate"]);
            Assert.True(game.RunUntil(() => !DB.DBManager.inst.DB_Contacts.blocking.Contains(104002), 30));
        }
        finally
        {
            WarSocialParts.Done(game);
        }
    }

    [Fact]
    public void AnotherPlayersMenuReportsHisAvatarAndMutesHimAndAnAdminsReportsTheAdmin()
    {
        const string U = "/UIManager/ui2DCamera/";
        var other = new Rtm.Rpc.TRtmClient(new Rtm.Connection.TSocketClient("rtm"), null, 0, 0, 0);
        try
        {
            // Strong104002 has an avatar of his own: the menu's report, confirmed, reports it.
            OpenChat();
            OpenSendersMenu("Strong104002");
            Assert.True(game.Click(Menu + "buttonReportIcon"));
            Assert.Equal(104002, (long)game.RunUntilReceived("Player:reportIcon", () => Assert.True(game.Click(U + "MessageBoxWith1Button(Clone)/okayButton")))["report_uid"]);
            // The player is a chat admin: the menu's mute shows the player's mute, whose unmute lifts it.
            OpenSendersMenu("Strong104002");
            Assert.NotNull(game.RunUntilReceived("Player:loadUserBasicInfo", () => Assert.True(game.Click(Menu + "muteBtn"))));
            Assert.True(game.RunUntil(() => game.Find(U + "ChatMutePopup(Clone)") != null, 30));
            Assert.Equal("Strong104002", game.Find(U + "ChatMutePopup(Clone)/nameLabel").GetComponent<UILabel>().text);
            Assert.Equal(104002, (long)game.RunUntilReceived("Player:unmute", () => Assert.True(game.Click(U + "ChatMutePopup(Clone)/OnUnBanBtnClicked")))["target_uid"]);
            // A ban mutes him for its minutes.
            OpenSendersMenu("Strong104002");
            Assert.True(game.Click(Menu + "muteBtn"));
            Assert.True(game.RunUntil(() => game.Find(U + "ChatMutePopup(Clone)") != null, 30));
            Assert.Equal(3600, (long)game.RunUntilReceived("Player:mute", () => Assert.True(game.Click(U + "ChatMutePopup(Clone)/ban60")))["time"]);
            // Swift104003 is an admin: his menu offers his report alone, which sends the typed reason.
            OpenSendersMenu("Swift104003");
            Assert.Null(game.Find(Menu + "profile"));
            Assert.True(game.Click(Menu + "reportAdminBtn"));
            Assert.True(WarSocialParts.Type(game.Find(U + "ChatReportAdminPopup(Clone)/contentInputLabel"), "mutes me for nothing"));
            var report = game.RunUntilReceived("Player:reportAdmin", () => Assert.True(game.Click(U + "ChatReportAdminPopup(Clone)/OnReportAdminBtnClicked")));
            Assert.Equal(104003, (long)report["target_uid"]);
            Assert.Equal("mutes me for nothing", (string)report["content"]);
            // With the chat closed, another player (one no other test hears) says a line; in the chat opened again,
            // his menu's mod takes his lines away.
            Assert.True(game.Click(ChatPath + "/BT_Close"));
            other.AsyncConnect(null);
            game.RunFrames(2);
            other.client.Auth(NetApi.inst.PushSystemId, 104801, "chat-104801", null);
            game.RunFrames(2);
            Chat.ChatChannel realm = GameEngine.Instance.ChatManager.kingdomChannel;
            var line = new Chat.ChatMessage { senderUid = 104801, senderName = "Rude104801", chatText = "you all stink", receiveChannelId = realm.channelId };
            other.client.SendGroup(realm.channelId, (byte)RtmPushSystem.MTYPE_NORMAL, Utils.Object2Json(line.Encode()), null);
            Assert.True(game.RunUntil(() => realm.messages.Any(m => m.chatText == "you all stink"), 30));
            OpenChat();
            OpenSendersMenu("Rude104801");
            Assert.Equal(104801, (long)game.RunUntilReceived("Player:mod", () => Assert.True(game.Click(Menu + "modButton")))["opp_uid"]);
            Assert.True(game.RunUntil(() => !UnityEngine.Object.FindObjectsOfType<ChatBar>().Any(b => b.nameLabel.text == "Rude104801"), 30));
        }
        finally
        {
            other.Close();
            WarSocialParts.Done(game);
        }
    }

    [Fact]
    public void TheNewFriendMarkOpensTheChatWhoseRoomsInvitationIsAcceptedAndApplicationCancelled()
    {
        const string popup = "/UIManager/ui2DCamera/ChatRoomApplyOrInvitePopup(Clone)";
        try
        {
            // Hunters invited the player: the mini chat's mark opens the chat; the rooms' invitations list it.
            Assert.True(game.Click("/UIManager/ui2DCamera/PublicHUD(Clone)/chatMiniDlg/newFriendContainer"));
            Assert.True(UI.UIManager.inst.IsTheCurrentDialog("ChatDlg"));
            Assert.True(game.Click(ChatPath + "/tabs/room"));
            Assert.True(game.Click(ChatPath + "/roomViewController/content/OnInviteOrApplyClick"));
            Assert.Equal("Hunters", game.Find(popup + "/contentGrid/inviteRender(Clone)/roomIcon/labels0").GetComponent<UILabel>().text);
            // A tab switch while the list has a row: the new tab's row takes the grid's first cell, where the old one stood.
            UnityEngine.Vector3 firstCell = game.Find(popup + "/contentGrid/inviteRender(Clone)").transform.localPosition;
            Assert.True(game.Click(popup + "/tabs/mTabs1/mNormal"));
            Assert.Equal(firstCell, game.Find(popup + "/contentGrid/applyRender(Clone)").transform.localPosition);
            Assert.True(game.Click(popup + "/tabs/mTabs0/mNormal"));
            Assert.Equal(firstCell, game.Find(popup + "/contentGrid/inviteRender(Clone)").transform.localPosition);
            // Its accept makes the player a member: the room lists.
            var accepted = game.RunUntilReceived("Chat:acceptOrDenyInvite", () => Assert.True(game.Click(popup + "/contentGrid/inviteRender(Clone)/acceptBtn")));
            Assert.Equal("accept", (string)accepted["cmd"]);
            Assert.True(game.RunUntil(() => ChatRoomManager.ChattingRooms().Any(r => r.roomName == "Hunters"), 30));
            // The applications' tab lists the player's own to Scribes; its cancel takes it back.
            Assert.True(game.Click(popup + "/tabs/mTabs1/mNormal"));
            Assert.NotNull(game.RunUntilReceived("Chat:cancelApply", () => Assert.True(game.Click(popup + "/contentGrid/applyRender(Clone)/cancelApplyBtn"))));
            Assert.True(game.RunUntil(() => !ChatRoomManager.HasApplying(), 30));
        }
        finally
        {
            WarSocialParts.Done(game);
        }
    }

    [Fact]
    public void TheChatsMegaphoneCallsTheLineToTheRealm()
    {
        try
        {
            // The player holds 3 megaphones; the realm chat's megaphone button turns the megaphone on.
            var dlg = OpenChat();
            Assert.Equal("3", dlg.inputContainer.megaphoneCount.text);
            Assert.True(game.Click(ChatPath + "/inputContainer/normalMegaphone"));
            Assert.True(dlg.inputContainer.megaphoneActive.activeSelf);
            Assert.True(WarSocialParts.Type(dlg.inputContainer.normalInput.gameObject, "hear me all"));
            var used = game.RunUntilReceived("Item:useConsumableItem", () => Assert.True(game.Click(ChatPath + "/inputContainer/normalSendBt")));
            Assert.Equal(25001, (int)used["item_id"]);
            Chat.ChatChannel realm = GameEngine.Instance.ChatManager.kingdomChannel;
            Assert.True(game.RunUntil(() => realm.messages.Any(m => m.chatText == "hear me all"), 30));
            Assert.True(game.RunUntil(() => dlg.inputContainer.megaphoneCount.text == "2", 30));
        }
        finally
        {
            WarSocialParts.Done(game);
        }
    }

    [Fact]
    public void AMailToTwoPlayersGoesToTheUidsTheServerNamesAndShowsInTheMessages()
    {
        const string compose = "/UIManager/ui2DCamera/MailComposeDlg(Clone)";
        try
        {
            // The mail (on its messages by its Message toggle); its compose button opens the compose dialog.
            game.OpenMail();
            Assert.True(game.Click("/UIManager/ui2DCamera/MailMainDlg(Clone)/Message"));
            var main = UI.UIManager.inst.GetDlg<MailMainDlg>("Mail/MailMainDlg");
            Assert.True(game.Click(EngineLoop.PathOf(main.composeBtn.gameObject)));
            // A contact picked in the contacts' selection joins the recipients, and so does each name typed and submitted.
            const string friend = "/UIManager/ui2DCamera/MailSelectContactPopup(Clone)/m_Grid/m_ItemPrefab/m_Toggle";
            Assert.True(game.Click(compose + "/selectContactButton"));
            Assert.True(game.RunUntil(() => game.Find(friend) != null, 60));
            // With a contact listed the empty list's tip stays hidden, and so do the compose's row templates.
            var composeDlg = UI.UIManager.inst.GetDlg<MailComposeDlg>("Mail/MailComposeDlg");
            Assert.Equal(new[] { false, false, false }, new[] { UnityEngine.Object.FindObjectOfType<MailSelectionPopup>().m_Tip.gameObject.activeInHierarchy,
                composeDlg.recipientEntry.gameObject.activeInHierarchy, composeDlg.suggestionRecipientEntry.gameObject.activeInHierarchy });
            Assert.True(game.Click(friend));
            Assert.True(game.Click("/UIManager/ui2DCamera/MailSelectContactPopup(Clone)/OnConfirm"));
            Assert.Equal("Friend104001", game.Find(compose + "/recipientParent/0/recipient").GetComponent<UILabel>().text);
            Assert.True(WarSocialParts.Type(game.Find(compose + "/inputLabel"), "Bard104701"));
            Assert.True(WarSocialParts.Type(game.Find(compose + "/mailContentInputLabel"), "see you"));
            game.RunFrames(2);
            // The names are checked with the server first; the mail goes to the uids it answers.
            var sent = game.RunUntilReceived("Mail:sendMail", () => Assert.True(game.Click(compose + "/sendBtn")));
            Assert.Equal(new[] { "Friend104001", "Bard104701" }, game.Received("Mail:validateRecipient").Last()["names"].AsArray().Select(n => (string)n));
            Assert.Equal(new long[] { 104001, 104701 }, sent["to_uids"].AsArray().Select(u => (long)u));
            Assert.Equal("see you", (string)sent["content"]);
            // Back in the mail, the sent mail is listed with the messages.
            Assert.True(game.RunUntil(() => UI.UIManager.inst.IsTheCurrentDialog("Mail/MailMainDlg"), 60));
            game.RunFrames(2);
            Assert.Contains(main.wc.GetComponentsInChildren<MailListRender>(), r => r.contentLable.text == "see you");
        }
        finally
        {
            WarSocialParts.Done(game);
        }
    }

    [Fact]
    public void AMailRowOpensItsConversation()
    {
        try
        {
            // The mail opens on its battle reports; its Message toggle shows the players' messages.
            game.OpenMail();
            Assert.True(game.Click("/UIManager/ui2DCamera/MailMainDlg(Clone)/Message"));
            var main = UI.UIManager.inst.GetDlg<MailMainDlg>("Mail/MailMainDlg");
            MailListRender row = null;
            // A row's tick shows the editor; its delete, confirmed, deletes the pedlar's mail (Mail:deleteMail): it leaves the list.
            const string Mail = "/UIManager/ui2DCamera/MailMainDlg(Clone)";
            Assert.True(game.RunUntil(() => (row = main.wc.GetComponentsInChildren<MailListRender>().FirstOrDefault(r => r.contentLable.text == "fine silks, cheap")) != null, 60));
            Assert.True(game.Click(EngineLoop.PathOf(row.gameObject) + "/OnSelectChange"));
            Assert.True(main.editor.activeInHierarchy && row.select.gameObject.activeSelf);
            Assert.True(game.Click(Mail + "/editor/OnDeleteBtnClicked"));
            int lists = game.Received("Mail:getList").Length;
            var deleted = game.RunUntilReceived("Mail:deleteMail", () => Assert.True(game.Click("/UIManager/ui2DCamera/DoubleButtonPopup(Clone)/BTN_rightButton")));
            Assert.Equal(new long[] { 104504 }, deleted["mail_ids"].AsArray().Select(u => (long)u));
            Assert.True(game.RunUntil(() => game.Received("Mail:getList").Length > lists, 60));
            game.RunFrames(5);
            Assert.DoesNotContain(main.wc.GetComponentsInChildren<MailListRender>(), r => r.contentLable.text == "fine silks, cheap");
            Assert.DoesNotContain(PlayerData.inst.mail.GetMailListOfType(MailCategory.Message).GetMail(), m => m.mailID == 104504);
            Assert.False(main.editor.activeInHierarchy);
            // Another tick shows the editor again; its hide hides it and takes the tick off.
            var first = game.Find(Mail + "/scrollView/wc/0").GetComponent<MailListRender>();
            Assert.True(game.Click(Mail + "/scrollView/wc/0/OnSelectChange"));
            Assert.True(main.editor.activeInHierarchy && first.select.gameObject.activeSelf);
            Assert.True(game.Click(Mail + "/editor/OnHideEditorBtnClicked"));
            Assert.False(main.editor.activeInHierarchy || first.select.gameObject.activeSelf);
            Assert.True(game.RunUntil(() => (row = main.wc.GetComponentsInChildren<MailListRender>().FirstOrDefault(r => r.contentLable.text == "a song for the feast?")) != null, 60));
            // A tap on Bard104701's mail marks it read and opens the talk with him.
            var read = game.RunUntilReceived("Mail:tagRead", () => Assert.True(game.Click(EngineLoop.PathOf(row.gameObject))));
            Assert.NotNull(read);
            var talk = UI.UIManager.inst.GetDlg<MailHistrotyDlg>("Mail/MailHistroryDlg");
            Assert.True(UI.UIManager.inst.IsTheCurrentDialog("Mail/MailHistroryDlg"));
            Assert.Equal("Bard104701", talk.titleLabel.text);
            // A typed reply enables the send, goes to him and is listed in the talk.
            const string history = "/UIManager/ui2DCamera/MailHistroryDlg(Clone)";
            Assert.False(talk.sendBtn.isEnabled);
            Assert.True(WarSocialParts.Type(game.Find(history + "/inputLabel"), "gladly, at dusk"));
            var sent = game.RunUntilReceived("Mail:sendMail", () => Assert.True(game.Click(history + "/sendBtn")));
            Assert.Equal(new long[] { 104701 }, sent["to_uids"].AsArray().Select(u => (long)u));
            Assert.True(game.RunUntil(() => talk.contentTable.GetComponentsInChildren<MailEntryView>().Select(e => e.contentLabel.text).SequenceEqual(new[] { "a song for the feast?", "gladly, at dusk" }), 60));
        }
        finally
        {
            WarSocialParts.Done(game);
        }
    }

    [Fact]
    public void TheLeaderboardsShowEachCategorysLeaderAndListItsRanks()
    {
        try
        {
            // The player's profile (from his city on the map) and its leaderboard button.
            AccountTests.OpenProfile(game);
            RankBoardDlg dlg = null;
            Assert.NotNull(game.RunUntilReceived("player:loadAllLeaderboard", () =>
                Assert.True(game.Click("/UIManager/ui2DCamera/PlayerProfileDlg(Clone)/buttonContainer/leaderBoradBt"))));
            dlg = UI.UIManager.inst.GetDlg<RankBoardDlg>("LeaderBoard/LeaderRankBoardDlg");
            Assert.True(game.RunUntil(() => dlg.grid.GetComponentsInChildren<UILabel>().Any(l => l.text == "Strong104002"), 100));
            RankEntranceItem[] rows = dlg.grid.GetComponentsInChildren<RankEntranceItem>();
            Assert.Equal(RankEntranceItem.CATEGORY_MAX, rows.Length);
            Assert.Equal("[LNS]Lions", rows[RankEntranceItem.CATEGORY_ALLIANCE_POWER].nameText.text);
            Assert.Equal("Strong104002", rows[RankEntranceItem.CATEGORY_PLAYER_POWER].nameText.text);
            Assert.Equal("K1", rows[RankEntranceItem.CATEGORY_PLAYER_POWER].kingdomText.text);
            // The row template stays hidden: no blank row beside the categories.
            Assert.False(dlg.itemTemplate.activeInHierarchy);

            // The player power row lists its ranks, the player's own last with his rank.
            var list = game.RunUntilReceived("Player:loadUserLeaderboard", () => Assert.True(game.Click(EngineLoop.PathOf(rows[RankEntranceItem.CATEGORY_PLAYER_POWER].gameObject))));
            Assert.Equal("power", (string)list["category"]);
            var detail = UI.UIManager.inst.GetDlg<LeaderBoardDetailDlg>("LeaderBoard/LeaderBoardDetailDlg");
            Assert.True(game.RunUntil(() => detail.tabel.GetComponentsInChildren<LeaderDetailItem>().Length == 3, 100));
            Assert.Equal(new[] { "Strong104002", "Swift104003", "Player10001" }, detail.tabel.GetComponentsInChildren<LeaderDetailItem>().Select(i => i.Name.text));
            Assert.Equal("57", detail.myRank.text);
            // A row opens its player's info, whose look-up opens his profile.
            Assert.True(game.Click("/UIManager/ui2DCamera/LeaderBoardDetailDlg(Clone)/tabel/index=1"));
            Assert.Equal("Swift104003.K1", game.Find("/UIManager/ui2DCamera/LeaderBoardPlayerInfo(Clone)/playerName").GetComponent<UILabel>().text);
            var info = game.RunUntilReceived("Player:loadUserBasicInfo", () => Assert.True(game.Click("/UIManager/ui2DCamera/LeaderBoardPlayerInfo(Clone)/lookupBtn")));
            Assert.Equal(104003, (long)info["target_uid"]);
            Assert.True(UI.UIManager.inst.IsTheCurrentDialog("PlayerProfile/PlayerProfileDlgDetail"));
            Assert.True(game.Click("/UIManager/ui2DCamera/PlayerProfileDlgDetail(Clone)/BT_Back"));

            // Back on the leaderboards, the individual kills, where the player himself is second, list him once.
            Assert.True(game.Click("/UIManager/ui2DCamera/LeaderBoardDetailDlg(Clone)/BT_Back"));
            Assert.True(game.RunUntil(() => dlg.grid.GetComponentsInChildren<RankEntranceItem>().Length == RankEntranceItem.CATEGORY_MAX, 100));
            RankEntranceItem kills = dlg.grid.GetComponentsInChildren<RankEntranceItem>()[RankEntranceItem.CATEGORY_PLAYER_TROOPS_KILLED];
            Assert.Equal("troops_killed", (string)game.RunUntilReceived("Player:loadUserLeaderboard", () => Assert.True(game.Click(EngineLoop.PathOf(kills.gameObject))))["category"]);
            detail = UI.UIManager.inst.GetDlg<LeaderBoardDetailDlg>("LeaderBoard/LeaderBoardDetailDlg");
            Assert.True(game.RunUntil(() => detail.tabel.GetComponentsInChildren<LeaderDetailItem>().Length > 0, 100));
            Assert.Equal(new[] { "Strong104002", "Player10001" }, detail.tabel.GetComponentsInChildren<LeaderDetailItem>().Select(i => i.Name.text));

            // Back again, an alliance row lists the alliances.
            Assert.True(game.Click("/UIManager/ui2DCamera/LeaderBoardDetailDlg(Clone)/BT_Back"));
            Assert.True(game.RunUntil(() => dlg.grid.GetComponentsInChildren<RankEntranceItem>().Length == RankEntranceItem.CATEGORY_MAX, 100));
            RankEntranceItem allianceRow = dlg.grid.GetComponentsInChildren<RankEntranceItem>().First(r => r.isAllianceItem);
            Assert.NotNull(game.RunUntilReceived("Alliance:loadAllianceLeaderboard", () => Assert.True(game.Click(EngineLoop.PathOf(allianceRow.gameObject)))));
            detail = UI.UIManager.inst.GetDlg<LeaderBoardDetailDlg>("LeaderBoard/LeaderBoardDetailDlg");
            Assert.True(game.RunUntil(() => detail.tabel.GetComponentsInChildren<LeaderDetailItem>().Length == 2, 100));
            Assert.Equal(new[] { "[IWF]Iron Wolves", "[SHK]Silver Hawks" }, detail.tabel.GetComponentsInChildren<LeaderDetailItem>().Select(i => i.Name.text));
            // A row opens its alliance's details (Alliance:getAllianceDetailInfo), its leader named.
            Assert.Equal(105002, (long)game.RunUntilReceived("Alliance:getAllianceDetailInfo", () => Assert.True(game.Click("/UIManager/ui2DCamera/LeaderBoardDetailDlg(Clone)/tabel/index=1")))["alliance_id"]);
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<AllianceJoinAndApplyDialog>() != null, 60));
            Assert.Equal("HawkLord", game.Find("/UIManager/ui2DCamera/AllianceJoinAndApplyDialog(Clone)/m_LeaderName").GetComponent<UILabel>().text);
            Assert.True(game.Click("/UIManager/ui2DCamera/AllianceJoinAndApplyDialog(Clone)/BT_Back"));
            // The world button opens the world's leaderboards.
            Assert.True(game.Click("/UIManager/ui2DCamera/LeaderBoardDetailDlg(Clone)/BT_Back"));
            Assert.NotNull(game.RunUntilReceived("player:loadAllLeaderboardForGlobal", () => Assert.True(game.Click("/UIManager/ui2DCamera/LeaderRankBoardDlg(Clone)/OnButtonWorldRankClicked"))));
            var world = UI.UIManager.inst.GetDlg<RankBoardDlg>("LeaderBoard/WorldLeaderRankBoardDlg");
            Assert.True(game.RunUntil(() => world.grid.GetComponentsInChildren<RankEntranceItem>()[RankEntranceItem.CATEGORY_PLAYER_POWER].nameText.text == "Titan204001", 100));
            Assert.False(world.itemTemplate.activeInHierarchy);
        }
        finally
        {
            game.BackToCity();
        }
    }
}

/// <summary>
/// What the tests of this part share: typing and handler calls as the loop's commands do them, and the
/// clean-up back to the city.
/// </summary>
static class WarSocialParts
{
    public static bool Type(GameObject input, string text)
    {
        return EngineLoop.Execute("type " + EngineLoop.PathOf(input) + " " + text, TextWriter.Null) == null;
    }

    public static void Send(GameObject go, string method, string arg = null)
    {
        string error = EngineLoop.Execute("send " + EngineLoop.PathOf(go) + " " + method + (arg != null ? " " + arg : ""), TextWriter.Null);
        Assert.Null(error);
        EngineLoop.RunFrame();
    }

    /// <summary>Back in the city, no dialog or popup open.</summary>
    public static void Done(GameFixture game)
    {
        game.CloseAll();
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
        {
            GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.CityMode;
            game.RunUntil(GameFixture.InCity, 600);
        }
    }
}

