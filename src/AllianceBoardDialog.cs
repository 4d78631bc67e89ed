/*
 * Shows an alliance's comment board. On the first show it requests the stored comments for the
 * alliance in the dialog parameter, decodes each reply entry into a payload and creates a row for
 * it. The send action posts new text to the server and adds a local row at once, without waiting
 * for a reply. Rows use one prefab for the local player's own comments and another for everyone
 * else's. Layout is deferred: every addition calls Reposition, and Update later sorts the table
 * newest-first and resets the scroll view.
 */
using System;
using UI;
using System.Collections;
using System.Collections.Generic;
using DB;
using UnityEngine;
using System.Globalization;

public class AllianceBoardDialog : Dialog
{
    public class Parameter : UI.Dialog.DialogParameter
    {
        public AllianceData allianceData;
    }

    public UIInput m_Input;
    public UITable m_Table;
    public UIScrollView m_ScrollView;
    public GameObject m_OtherPrefab;
    public GameObject m_SelfPrefab;

    private Parameter m_Parameter;
    /// <summary>
    /// Renderers of every row added, in the order they were added; the order shown on screen comes
    /// from the table sort instead.
    /// </summary>
    private List<AllianceBoardItemRenderer> m_ItemList = new List<AllianceBoardItemRenderer>();
    /// <summary>
    /// Frames left to wait before the deferred layout runs; 0 means no layout is pending.
    /// </summary>
    private int m_NeedReposition = 0;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // UIInput runs this for each typed character, and a '\0' result drops that character.
        m_Input.onValidate = new UIInput.OnValidate(InputValidator);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // m_Parameter is only assigned below, so comments are requested and rows built on the
        // first show only; later shows keep the rows that already exist.
        if (m_Parameter != null)
        {
            return;
        }
        m_Parameter = orgParam as Parameter;
        System.Collections.Hashtable query = new System.Collections.Hashtable();
        query["alliance_id"] = m_Parameter.allianceData.allianceId;
        // The reply is read as an ArrayList of encoded comments; each becomes a row, and then one
        // layout is scheduled for the whole batch.
        MessageHub.inst.GetPortByAction("Alliance:loadComments").SendRequest(query, (bool ret, object data) =>
        {
            ArrayList list = data as ArrayList;
            for (int i = 0; i < list.Count; i++)
            {
                AllianceBoardPayload payload = new AllianceBoardPayload();
                payload.Decode(list[i]);
                AddItem(payload);
            }
            Reposition();
        });
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    char InputValidator(string text, int charIndex, char addedChar)
    {
        if (isValidateCharacter(addedChar))
            return addedChar;
        else
            return '\0';
    }

    private bool isValidateCharacter(char codePoint)
    {
        UnicodeCategory c_ = char.GetUnicodeCategory(codePoint);
        // Characters outside the Basic Multilingual Plane, such as emoji, arrive as UTF-16
        // surrogate halves, so rejecting surrogates blocks them while every other category passes.
        if (c_ == UnicodeCategory.Surrogate)
            return false; // 2 bytes char
        else
            return true;
    }

    public void OnSendMessage()
    {
        if (string.IsNullOrEmpty(m_Input.value))
        {
            return;
        }
        System.Collections.Hashtable postData = new System.Collections.Hashtable();
        postData["alliance_id"] = m_Parameter.allianceData.allianceId;
        postData["content"] = m_Input.value;
        // The request is sent without a callback. The row below is added locally right away with
        // word-filtered content, while the raw input text is what gets posted.
        MessageHub.inst.GetPortByAction("Alliance:addComment").SendLoader(postData);
        AllianceBoardPayload payload = new AllianceBoardPayload();
        payload.uid = PlayerData.inst.uid;
        payload.portrait = PlayerData.inst.userData.portrait;
        payload.name = PlayerData.inst.userData.userName;
        payload.content = IllegalWordsUtils.Filter(m_Input.value);
        // Stamped with the current server time so the local row sorts as the newest entry.
        payload.ctime = NetServerTime.inst.ServerTimestamp;
        payload.icon = PlayerData.inst.userData.Icon;
        this.AddItem(payload);
        m_Input.value = string.Empty;
        this.Reposition();
    }

    void Reposition()
    {
        // Update decrements this once per frame, so the layout runs on the second Update after the
        // call. Calling again before then restarts the count, so several additions share one
        // layout.
        m_NeedReposition = 2;
    }

    void Update()
    {
        if (m_NeedReposition > 0)
        {
            m_NeedReposition--;
            if (m_NeedReposition == 0)
            {
                m_Table.sorting = UITable.Sorting.Custom;
                m_Table.onCustomSort = (Comparison<Transform>)Compare;
                m_Table.Reposition();
                m_ScrollView.ResetPosition();
            }
        }
    }

    private static int Compare(Transform x, Transform y)
    {
        AllianceBoardItemRenderer left = x.GetComponent<AllianceBoardItemRenderer>();
        AllianceBoardItemRenderer right = y.GetComponent<AllianceBoardItemRenderer>();
        // Returns the later ctime minus the earlier one, so newer comments sort first: x at 100
        // and y at 200 gives 100, which places x after y.
        return (int)(right.Payload.ctime - left.Payload.ctime);
    }

    void AddItem(AllianceBoardPayload payload)
    {
        GameObject go = null;
        // Comments whose uid matches the local player get the self prefab and the rest get the
        // other prefab; both are created under the table so it lays them out.
        if (payload.uid == PlayerData.inst.uid)
        {
            go = Utils.DuplicateGOB(m_SelfPrefab, m_Table.transform);
        }
        else
        {
            go = Utils.DuplicateGOB(m_OtherPrefab, m_Table.transform);
        }
        go.SetActive(true);
        AllianceBoardItemRenderer item = go.GetComponent<AllianceBoardItemRenderer>();
        item.SetData(payload);
        m_ItemList.Add(item);
    }
}
