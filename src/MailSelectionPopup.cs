/*
 * Lets the player pick mail recipients from friends (first toggle) or alliance members (second
 * toggle). Each tab change destroys the old rows, asks the server for fresh data and, on success,
 * builds one MailSelectionRenderer per person from the local DB. All rows share m_TargetNames,
 * which is the caller's targets list itself when one is given, so toggling a row edits that list
 * in place. Confirm closes the popup and hands the list to the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;
using System;

public class MailSelectionPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public Action<List<string>> callback;
        public List<string> targets;
    }
    public GameObject m_ItemPrefab;
    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;
    public GameObject m_NoContacts;
    public UIToggle[] m_Toggles;
    public UILabel m_Tip;

    private Parameter m_Parameter;
	/// <summary>
	/// Stays -1 until a tab is loaded, so the first active toggle always triggers a load.
	/// </summary>
	private int m_SelectedIndex = -1;
    private List<MailSelectionRenderer> m_ItemList = new List<MailSelectionRenderer>();
    private List<string> m_TargetNames = new List<string>();

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        m_Parameter = orgParam as Parameter;
        if (m_Parameter != null && m_Parameter.targets != null)
        {
            m_TargetNames = m_Parameter.targets;
        }
		m_Toggles[0].Set(true);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        ClearData();
    }

    public void OnToggleChanged()
    {
		int index = GetSelectedIndex();
		// Ignores a repeat of the current tab and the moment when no toggle is on.
		if (m_SelectedIndex != index && index != -1)
		{
			m_SelectedIndex = index;
			switch (m_SelectedIndex)
			{
			case 0:
				GotoContacts();
				break;
			case 1:
				GotoMembers();
				break;
			}
		}
    }

	public void OnClosePressed()
	{
        UIManager.inst.ClosePopup(ID);
	}

	public void OnConfirm()
	{
        // Closing first is fine because ClearData destroys rows but leaves m_TargetNames for the
        // callback.
        OnClosePressed();
        if (m_Parameter != null && m_Parameter.callback != null)
        {
            m_Parameter.callback(m_TargetNames);
        }
    }

	private int GetSelectedIndex()
	{
		for (int i = 0; i < m_Toggles.Length; i++)
		{
			if (m_Toggles[i].value)
			{
				return i;
			}
		}
		return -1;
	}

	private void GotoContacts()
	{
		ClearData();
		// The placeholder text is set for this tab; rows are built only if the request succeeds.
		m_Tip.text = Utils.XLAT("placeholder_no_contacts_description");
		MessageHub.inst.GetPortByAction("Player:loadContacts").SendRequest(null, (bool ret, object data) => 
   		{
   			if(ret)
			{
				UpdateContacts();
			}		
   		}, true);
	}

	private void GotoMembers()
	{
        ClearData();
        m_Tip.text = Utils.XLAT("placeholder_no_alliance_description");
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = PlayerData.inst.allianceId;
        MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(postData, delegate (bool ret, object data)
        {
            if (ret)
            {
                UpdateMembers();
            }
        }, true);

    }

	private void UpdateContacts()
	{
		List<long> contacts = DB.DBManager.inst.DB_Contacts.friends;
		for (int i = 0; i < contacts.Count; i++)
		{
			DB.UserData userData = DB.DBManager.inst.DB_User.Get(contacts[i]);
			
			GameObject go = Utils.DuplicateGOB(m_ItemPrefab, m_Grid.transform);
            go.SetActive(true);
			MailSelectionRenderer render = go.GetComponent<MailSelectionRenderer>();
			render.SetData(userData.PortraitIconPath, userData.Icon, userData.userName_Kingdom_Alliance_Name, userData.userName, m_TargetNames);
            m_ItemList.Add(render);			
		}
        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
        m_NoContacts.SetActive(m_ItemList.Count == 0);
    }

    private void UpdateMembers()
    {
        AllianceData allianceData = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        if (allianceData != null)
        {
            AllianceMembersContainer members = allianceData.members;
            foreach (var pair in members.datas)
            {
                AllianceMemberData member = pair.Value;
                // Only members with status 0 are listed and the player is left out; the label
                // shows rank and name, while the plain name is what gets selected.
                if (member.status == 0)
                {
                    UserData userData = DBManager.inst.DB_User.Get(member.uid);
                    if (userData.uid != PlayerData.inst.uid)
                    {
                        string title = AllianceTitle.TitleToRank(member.title);
                        GameObject go = Utils.DuplicateGOB(m_ItemPrefab, m_Grid.transform);
                        go.SetActive(true);
                        MailSelectionRenderer render = go.GetComponent<MailSelectionRenderer>();
                        render.SetData(userData.PortraitIconPath, userData.Icon, string.Format("{0} - {1}", title, userData.userName), userData.userName, m_TargetNames);
                        m_ItemList.Add(render);
                    }
                }
            }
        }

        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
        m_NoContacts.SetActive(m_ItemList.Count == 0);
	}

    private void ClearData()
    {
        foreach (MailSelectionRenderer render in m_ItemList)
        {
            render.gameObject.SetActive(false);
            // Detaching first matters because Destroy takes effect only at the end of the frame,
            // and a Reposition in the same frame would otherwise still lay out the old rows.
            render.transform.parent = null;
            Destroy(render.gameObject);
        }
        m_ItemList.Clear();
    }
}
