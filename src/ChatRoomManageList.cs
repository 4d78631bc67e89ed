/*
 * Builds the chat-room management panel: Setup looks up the room and the local player's
 * membership, then picks one of three label and visibility layouts by the player's title. It wires
 * the leave, disband and settings buttons to confirmation popups and server requests. The nested
 * InvitePanel runs the player search, keeping a growing pool of invite bars cloned from a template
 * row. Pool size, shown rows and the expander height are capped by a configured limit. Reset
 * rebinds the widget references by hierarchy path and runs at the start of each Setup, so the
 * labels written afterwards land on the right objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class ChatRoomManageList : MonoBehaviour
{
    /// <summary>
    /// Per-room state filled by Setup; userMemberData stays null when the local player is not
    /// listed among the room's members.
    /// </summary>
    public class Data
    {
        public long roomId;
        public DB.ChatRoomData roomData;
        public DB.ChatRoomMember userMemberData;
    }

    [System.Serializable]
    public class Panel
    {
        public UILabel                  messageTitle;
        public UILabel                  messageButtonText;
        public UIButton                 BT_view;
        public UILabel                  leaveRoomTitle;
        public UILabel                  leaveRoomButtonText;
        public UIButton                 BT_leave;
        public ChatRoomManageContainer  applicantContainer;
        public InvitePanel              invitePanel;
    }

    [System.Serializable]
    public class InvitePanel
    {
        public GameObject                   panel;
        public Transform                    inviteList;
        public ContactExpendTool            inviteExpander;
        public UITable                      listTable;
        public ChatRoomInviteBar            detailBarOrg;
        public UIInput                      input;
        public UIButton                     BT_search;
        public UIWidget                     SearchContainer;
        public UIWidget                     noResultContainer;
        /// <summary>
        /// Room passed to every invite bar's Setup so each invite targets this room.
        /// </summary>
        public long                         roomID;

        /// <summary>
        /// Pool of cloned invite rows; rows are only added or hidden here, never removed, so a
        /// later search with fewer results reuses the first rows and hides the rest.
        /// </summary>
        private List<ChatRoomInviteBar>     inviteBarList = new List<ChatRoomInviteBar>();

        public bool searchEnable
        {
            set
            {
                BT_search.isEnabled = value;
            }
        }

        /// <summary>
        /// Enables search only when the query is at least 3 bytes in UTF-8, so "ab" (2 bytes) stays
        /// disabled while a single three-byte character such as one CJK character is enough.
        /// </summary>
        public void FreshSearchButtonState()
        {
            bool isEnable = true;

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(input.value);
            if (bytes.Length < 3)
            {
                isEnable = false;
            }
            BT_search.isEnabled = isEnable;
        }

        public void SearchUserCallback(bool result, object orgData)
        {
            // A failed request leaves the current list and expander exactly as they were.
            if (!result)
            {
                return;
            }

            ArrayList orgArray;
            if (!DB.DatabaseTools.CheckAndParseOrgData(orgData, out orgArray))
            {
                for (int i = 0; i < inviteBarList.Count; i++)
                {
                    inviteBarList[i].gameObject.SetActive(false);
                }
                noResultContainer.gameObject.SetActive(false);
                noResultContainer.gameObject.SetActive(true);
                inviteExpander.ResetExpandArea(SearchContainer.height + noResultContainer.height);
                inviteExpander.isExpanded = true;
                return;
            }

            // Highest number of rows ever created or shown, read from game config and cast to int.
            int limit = (int)ConfigManager.inst.DB_GameConfig.GetData("contact_search_limit_value").Value;
            // The pool only grows: new rows are cloned from the template for indices from the
            // current pool size up to the result count, stopping at the limit.
            if (inviteBarList.Count < orgArray.Count)
            {
                int height = detailBarOrg.GetComponent<UIWidget>().height;
                // add delta invite players expend
                for (int i = inviteBarList.Count; i < orgArray.Count && i < limit; ++i)
                {
                    GameObject newObj = NGUITools.AddChild(listTable.gameObject, detailBarOrg.gameObject);
                    newObj.SetActive(true);
                    newObj.name = string.Format("invited_{0}", (100 + i));
                    // Stacks rows by index, centring each on its slot; with a row height of 80 and
                    // i = 2 the row sits at -40 - 160 = -200.
                    newObj.transform.localPosition = new Vector3(0, -(height >> 1) - height * i, 0);
                    inviteBarList.Add(newObj.GetComponent<ChatRoomInviteBar>());
                }
                listTable.repositionNow = true;
            }

            // A parsed but empty result changes nothing, so rows from the previous search stay
            // visible.
            if (orgArray.Count > 0)
            {
                // show detail
                for (int i = 0; i < orgArray.Count && i < limit; ++i)
                {
                    Hashtable playerData = orgArray[i] as Hashtable;
                    var playerAllianceTag = string.Empty;
                    // The tag is added in parentheses only when the key exists and holds a
                    // non-empty value; otherwise it is left out.
                    if (playerData.Contains("alliance_tag") && playerData["alliance_tag"] != null && !string.IsNullOrEmpty(playerData["alliance_tag"].ToString()))
                    {
                        playerAllianceTag = "(" + playerData["alliance_tag"].ToString() + ")";
                    }
                    inviteBarList[i].gameObject.SetActive(true);
                    // Row text is "K" + world id + " - " + tag + name, e.g. world 12, tag ABC and
                    // name Bob give "K12 - (ABC)Bob"; uid must parse as a long.
                    inviteBarList[i].Setup(long.Parse(playerData["uid"].ToString()), "K" + playerData["world_id"].ToString() + " - " + playerAllianceTag + playerData["name"].ToString(), playerData["icon"].ToString(), playerData["portrait"].ToString(), roomID);
                    inviteBarList[i].invitedEnable = true;
                }

                // hide deletable player info bar
                for (int i = orgArray.Count; i < inviteBarList.Count; ++i)
                {
                    inviteBarList[i].gameObject.SetActive(false);
                }

                noResultContainer.gameObject.SetActive(false);
                // Height covers min(result count, limit) rows; e.g. 7 results, a limit of 5,
                // 80-pixel rows and a 100-pixel search box give 100 + 5 * 80 = 500.
                inviteExpander.ResetExpandArea(SearchContainer.height + (orgArray.Count < limit ? orgArray.Count : limit) * detailBarOrg.GetComponent<UIWidget>().height);
                inviteExpander.isExpanded = true;
            }
        }

        /// <summary>
        /// Returns the invite area to its initial state: the cleared input disables search, every
        /// row is hidden and the expander is collapsed to the search box plus the no-result height.
        /// </summary>
        public void RefreshList()
        {
            noResultContainer.gameObject.SetActive(false);
            input.value = string.Empty;
            FreshSearchButtonState();
            for (int i = 0; i < inviteBarList.Count; ++i)
            {
                inviteBarList[i].gameObject.SetActive(false);
            }
            inviteExpander.ResetExpandArea(SearchContainer.height + noResultContainer.height);
            inviteExpander.isExpanded = false;
        }
    }
    
    [SerializeField]
    Panel                               panel;

    /// <summary>
    /// Search port, fetched on the first search click and reused after that.
    /// </summary>
    private HubPort                     searchHub;
    private Data                        data = new Data();
	public void OnSearchValueChanged()
    {
        panel.invitePanel.FreshSearchButtonState();
    }

    /// <summary>
    /// Reset runs first so the labels written below go to freshly bound widgets; a missing room
    /// returns after the ids are stored, leaving the labels as they were.
    /// </summary>
    public void Setup(long roomId)
    {
        Reset();
        data.roomId = roomId;
        data.roomData = DB.DBManager.inst.DB_room.Get(data.roomId);
        panel.invitePanel.roomID = roomId;

        if (data.roomData == null)
        {
            return;
        }

        // The caller must be listed among the members. Otherwise userMemberData stays null and the
        // plain member's view is shown.
        data.userMemberData = null;
        foreach (var d in data.roomData.members.Values)
        {
            if (d.uid == PlayerData.inst.uid)
            {
                data.userMemberData = d;
                break;
            }
        }

        // Titles are compared by rank: a title above admin gets the edit and disband layout, a
        // title above member gets edit and leave, and anyone else, including a non-member, gets
        // the view-only layout with the applicant and invite sections hidden.
        if (data.userMemberData != null && data.userMemberData.title > DB.ChatRoomMember.Title.admin)
        {
            panel.messageTitle.text = Utils.XLAT("chat_edit_welcome_message_subtitle");
            panel.messageButtonText.text = Utils.XLAT("chat_uppercase_edit_button");
            panel.leaveRoomTitle.text = Utils.XLAT("chat_disband_room_subtitle");
            panel.leaveRoomButtonText.text = Utils.XLAT("chat_uppercase_disband_button");
            panel.applicantContainer.gameObject.SetActive(true);
            // The shared static parameter gets this room id just before the container's Setup
            // reads it.
            ChatRoomManageContainer.param.roomId = data.roomId;
            panel.applicantContainer.Setup(ChatRoomManageContainer.param);
            panel.invitePanel.panel.SetActive(true);
        }
        else if(data.userMemberData != null && data.userMemberData.title > DB.ChatRoomMember.Title.member)
        {
            panel.messageTitle.text = Utils.XLAT("chat_edit_welcome_message_subtitle");
            panel.messageButtonText.text = Utils.XLAT("chat_uppercase_edit_button");
            panel.leaveRoomTitle.text = Utils.XLAT("chat_leave_room_subtitle");
            panel.leaveRoomButtonText.text = Utils.XLAT("chat_uppercase_leave_button");
            panel.applicantContainer.gameObject.SetActive(true);
            ChatRoomManageContainer.param.roomId = data.roomId;
            panel.applicantContainer.Setup(ChatRoomManageContainer.param);
            panel.invitePanel.panel.SetActive(true);
        }
        else
        {
            panel.messageTitle.text = Utils.XLAT("chat_view_welcome_message_subtitle");
            panel.messageButtonText.text = Utils.XLAT("chat_uppercase_view_button");
            panel.leaveRoomTitle.text = Utils.XLAT("chat_leave_room_subtitle");
            panel.leaveRoomButtonText.text = Utils.XLAT("chat_uppercase_leave_button");
            panel.applicantContainer.gameObject.SetActive(false);
            panel.invitePanel.panel.SetActive(false);
        }
    }

    /// <summary>
    /// Reads userMemberData, which Setup fills only when the player is found in the room; a title
    /// above member opens the editable settings popup, any other title opens the read-only one.
    /// </summary>
    public void OnViewButtonClick()
    {
        if (data.userMemberData.title > DB.ChatRoomMember.Title.member)
        {
            UIManager.inst.OpenPopup(
                "Chat/ChatRoomSettingPopup",
                new ChatRoomSettingPopup.Parameter()
                {
                    roomData = data.roomData
                });
        }
        else
        {
            UIManager.inst.OpenPopup(
                "Chat/ChatRoomSettingViewPopup",
                new ChatRoomSettingViewPopup.Parameter()
                {
                    roomData = data.roomData
                });
        }
    }

    public void OnLeaveButtonClick()
    {
        MessageBoxWith2Buttons.Parameter param = new MessageBoxWith2Buttons.Parameter();
        param.title = ScriptLocalization.Get("id_uppercase_warning", true);
        // The owner is asked to confirm disbanding; everyone else is asked to confirm leaving.
        param.content = data.userMemberData.title == DB.ChatRoomMember.Title.owner ? ScriptLocalization.Get("chat_room_disband_confirm_description", true) : ScriptLocalization.Get("chat_room_leave_confirm_description", true);
        param.yes = ScriptLocalization.Get("id_uppercase_yes", true);
        param.no = ScriptLocalization.Get("id_uppercase_no", true);
        param.yesCallback = () =>
        {
            // The owner deletes the room; any other member first posts a leave notice to the
            // room's channel and then sends the leave request. On success both paths close every
            // popup.
            if (data.userMemberData.title == DB.ChatRoomMember.Title.owner)
            {
                MessageHub.inst.GetPortByAction("Chat:deleteRoom").SendRequest(Utils.Hash(
                    "room_id", data.roomId
                ),
                (bool result, object orgSrc) => {
                    if (result)
                    {
                        UIManager.inst.CloseAllPopup();
                    }
                }
                , true);
            }
            else
            {
                ChatMessageManager.SendChatMemberMessage(data.userMemberData.userName, "chat_room_leave_notice", data.roomData.channelId);
                MessageHub.inst.GetPortByAction("Chat:leaveRoom").SendRequest(Utils.Hash(
                    "room_id", data.roomId
                ),
                (bool result, object orgSrc) => {
                    if (result)
                    {
                        UIManager.inst.CloseAllPopup();
                    }
                }
                , true);
            }
        };
        param.noCallback = () =>
        {
        };
        UIManager.inst.OpenPopup("MessageBoxWith2Buttons", param);
    }

    /// <summary>
    /// Rebinds every Panel widget by fixed child path under this object, so renaming a child in the
    /// hierarchy breaks this lookup. The applicant container is given the application title around
    /// its own Reset.
    /// </summary>
    public void Reset()
    {
        var go   = transform.Find("Table/0_WelcomMessageContainer/BaseInfoTitle").gameObject;
        panel.messageTitle = go.GetComponent<UILabel>();
        go = transform.Find("Table/0_WelcomMessageContainer/Btn_Message").gameObject;
        panel.BT_view = go.GetComponent<UIButton>();
        go = transform.Find("Table/0_WelcomMessageContainer/Btn_Message/Label").gameObject;
        panel.messageButtonText = go.GetComponent<UILabel>();

        go = transform.Find("Table/1_LeaveContainer/BaseInfoTitle").gameObject;
        panel.leaveRoomTitle = go.GetComponent<UILabel>();
        go = transform.Find("Table/1_LeaveContainer/Btn_Leave").gameObject;
        panel.BT_leave = go.GetComponent<UIButton>();
        go   = transform.Find("Table/1_LeaveContainer/Btn_Leave/Label").gameObject;
        panel.leaveRoomButtonText = go.GetComponent<UILabel>();

        go   = transform.Find("Table/2_ApplicationContainer").gameObject;
        panel.applicantContainer = go.GetComponent<ChatRoomManageContainer>();
        panel.applicantContainer.title = DB.ChatRoomMember.Title.application;
        panel.applicantContainer.Reset();
        panel.applicantContainer.title = DB.ChatRoomMember.Title.application;
    }

    /// <summary>
    /// Sends the current input text as the name to search; results go to
    /// InvitePanel.SearchUserCallback.
    /// </summary>
    public void OnSearchUserClick()
    {
        if (searchHub == null)
        {
            searchHub = MessageHub.inst.GetPortByAction("Player:searchUser");
        }
        searchHub.SendRequest(Utils.Hash(
            "name", panel.invitePanel.input.value
        ),
        panel.invitePanel.SearchUserCallback
        , true);
    }
}
