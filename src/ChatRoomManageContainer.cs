/*
 * Shows a collapsible group of a room's members who share one title. Setup stores the room id and
 * takes the inspector-set title as the group filter. Refresh then reads the room from the
 * database, records the local player's title, collects the matching members, grows a pool of bar
 * rows by cloning a template, fills one row per member, hides the extra rows and sizes the
 * container. isExpanded drives a scale tween and a rotation tween, and Reset finds the widgets by
 * child path and configures those tweens.
 */
using System;
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;
using DB;
using UI;


public class ChatRoomManageContainer : MonoBehaviour
{

    public class Parameter
    {
        public Int64 roomId;
    }
    public class Data
    {
        public Int64 roomId;
        public List<DB.ChatRoomMember> members;
        /// <summary>
        /// The local player's title in this room, recorded by Refresh.
        /// </summary>
        public ChatRoomMember.Title selfTitle;
        public ChatRoomMember.Title containerTitle;
        public void SetData(Parameter param)
        {
            this.roomId = param.roomId;
        }
    }

    [Serializable]
    public class Panel
    {
        public UISprite baseInfoIcon;
        public UILabel baseInfoTitle;
        public UILabel baseInfoCount;
        public UIButton BT_Expand;

        public UIWidget memberContainer;
        public ChatRoomManageBar memberBarOrg;
        [HideInInspector]
        public List<ChatRoomManageBar> memberSlots = new List<ChatRoomManageBar>();
        public TweenRotation Tween_ExpandRotate;
        public TweenScale Tween_DetailScale;

    }

    #region Variables
    /// <summary>
    /// The title this group shows, set in the inspector; Setup copies it into data.containerTitle
    /// as the filter.
    /// </summary>
    public DB.ChatRoomMember.Title title;
    [SerializeField]
    private Panel panel;
    private bool _isExpanded;
    #endregion

    #region Public Fields
    public static Parameter param = new ChatRoomManageContainer.Parameter();
    public string titleText { set { panel.baseInfoTitle.text = value; } }
    public string titleIconName { set { panel.baseInfoIcon.spriteName = value; } }

    /// <summary>
    /// The setter plays the tweens only when the value really changes: true plays them forward,
    /// which expands, and false plays them back.
    /// </summary>
    public bool isExpanded
    {
        get { return _isExpanded; }
        set
        {
            if (value != _isExpanded)
            {
                _isExpanded = value;
                panel.Tween_DetailScale.Play(value);
                panel.Tween_ExpandRotate.Play(value);
            }
        }
    }
    #endregion

    #region Private Fields
    private Data data = new Data();
    #endregion

    #region Public Functions
    public void Setup(Parameter param)
    {
        data.SetData(param);
        data.containerTitle = title;
        Refresh();
    }

    public void Refresh()
    {
        ChatRoomData roomData = DBManager.inst.DB_room.Get(data.roomId);
        // Every Refresh collapses the group.
        isExpanded = false;
        List<ChatRoomMember> members = new List<ChatRoomMember>();
        foreach (ChatRoomMember m in roomData.members.Values) {
            if (m.uid == PlayerData.inst.uid) {
                data.selfTitle = m.title;
            }
            if (m.title == data.containerTitle) {
                members.Add(m);
            }
        }
        // The pool only grows and rows are never destroyed. For example, 2 slots and 5 members
        // adds 3 clones named member102 to member104 at y -500, -700 and -900.
        for (int i = panel.memberSlots.Count; i < members.Count; i++)
        {
            GameObject go = NGUITools.AddChild(panel.memberContainer.gameObject, panel.memberBarOrg.gameObject);
            go.SetActive(true);
            go.name = "member" + (100 + i);
            go.transform.localPosition = new Vector3(0, i * -200 - 100, 0);
            panel.memberSlots.Add(go.GetComponent<ChatRoomManageBar>());
        }

        // The count is shown in brackets, such as "(5)".
        panel.baseInfoCount.text = string.Format("({0})", members.Count);
        for (int i = 0; i < members.Count; i++)
        {
            // Setup copies the member out of the shared static parameter, so overwriting it for
            // the next row leaves earlier rows unchanged.
            ChatRoomManageBar.param.member = members[i];
            panel.memberSlots[i].gameObject.SetActive(true);
            panel.memberSlots[i].Setup(ChatRoomManageBar.param);
        }
        for (int i = members.Count; i < panel.memberSlots.Count; i++)
        {
            panel.memberSlots[i].gameObject.SetActive(false);
        }
        // The height is 200 per member, the same as the row spacing, so 0 members gives a height
        // of 0.
        panel.memberContainer.height = members.Count * 200;
    }

    public void OnExpandClick()
    {
        isExpanded = !isExpanded;
    }

    public void Reset()
    {
        GameObject go = null;
        go = transform.Find("BaseInfoContainer/BaseInfoIcon").gameObject;
        panel.baseInfoIcon = go.GetComponent<UISprite>();

        go = transform.Find("BaseInfoContainer/BaseInfoTitle").gameObject;
        panel.baseInfoTitle = go.GetComponent<UILabel>();

        go = transform.Find("BaseInfoContainer/BaseInfoCount").gameObject;
        panel.baseInfoCount = go.GetComponent<UILabel>();

        go = transform.Find("BaseInfoContainer/Btn_expand").gameObject;
        panel.BT_Expand = go.GetComponent<UIButton>();
        // The arrow starts unrotated and the container starts at zero vertical scale, which
        // matches the collapsed default of _isExpanded.
        panel.BT_Expand.transform.localRotation = Quaternion.identity;

        go = transform.Find("MemberContainer").gameObject;
        panel.memberContainer = go.GetComponent<UIWidget>();
        panel.memberContainer.transform.localScale = new Vector3(1, 0, 1);
        panel.Tween_DetailScale = go.GetComponent<TweenScale>();
        panel.Tween_DetailScale.updateTable = true;
        panel.Tween_DetailScale.from = new Vector3(1f, 0f, 1f);
        panel.Tween_DetailScale.to = new Vector3(1f, 1f, 1f);
        panel.Tween_DetailScale.duration = 0.1f;
        // The tween stays disabled so nothing animates until isExpanded changes.
        panel.Tween_DetailScale.enabled = false;

        go = transform.Find("MemberContainer/MemberBarOrg").gameObject;
        panel.memberBarOrg = go.GetComponent<ChatRoomManageBar>();
        // The template sets up its own widgets and is then hidden, so only its clones are shown.
        panel.memberBarOrg.Reset();
        panel.memberBarOrg.gameObject.SetActive(false);

        // The same Btn_expand object is looked up again to get its rotation tween, which turns the
        // arrow by -90 degrees on expand.
        go = transform.Find("BaseInfoContainer/Btn_expand").gameObject;
        panel.Tween_ExpandRotate = go.GetComponent<TweenRotation>();
        panel.Tween_ExpandRotate.from = Vector3.zero;
        panel.Tween_ExpandRotate.to = new Vector3(0f, 0f, -90f);
        panel.Tween_ExpandRotate.duration = 0.1f;
        panel.Tween_ExpandRotate.enabled = false;
    }
    #endregion
}
