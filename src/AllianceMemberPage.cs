/*
 * Shows the alliance member list as one collapsible header per title inside a scroll view. Opening
 * the page removes old headers, asks the server for member info and builds the headers in the
 * response callback. While the page is active, Update gathers every member's channel id every 5
 * seconds and asks PushManager which are online. The reply is stored and passed on to all headers
 * on the following frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public class AllianceMemberPage : MonoBehaviour {

	public UIScrollView m_ScrollView;
	public UITable m_Table;

	public GameObject m_HeaderPrefab;
	public GameObject m_CandidatePrefab;

	private List<IAllianceRankHeader> m_HeaderList = new List<IAllianceRankHeader>();
	private List<long> m_Result;
	private float m_OnlineUpdateTime;

	private List<long> m_ChannelList = new List<long>();

	public void ShowPage() {
		// Does nothing if the page is already showing, so a repeated call does not send a second
		// request or build headers twice.
		if (gameObject.activeSelf)
			return;

		gameObject.SetActive(true);
		ClearData();
		Hashtable param = new Hashtable();
		param["alliance_id"] = PlayerData.inst.allianceId;
		// Headers are built from PlayerData's alliance data only once this request answers. The
		// callback builds them whatever the result flag is.
		MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(param,
			delegate(bool ret, object data) {
			try {
				InitializePage();
			} catch {
			}
			},
			true
		);
	}

	public void HidePage() {
		gameObject.SetActive(false);
	}

	public void ShowRankView() {
		UIManager.inst.OpenPopup("Alliance/AllianceRankPrivilegePopup", null);
	}

	private void InitializePage() {
		DB.AllianceData allianceData = PlayerData.inst.allianceData;
		// Adds headers top to bottom for titles 6, 4, 3, 2, 1 and 0. Only the first header starts
		// expanded.
		AddRankHeader(allianceData, 6, true);
		AddRankHeader(allianceData, 4, false);
		AddRankHeader(allianceData, 3, false);
		AddRankHeader(allianceData, 2, false);
		AddRankHeader(allianceData, 1, false);
		AddRankHeader(allianceData, 0, false);
		
		m_Table.Reposition();
		m_ScrollView.ResetPosition();
	}
	
	private void AddRankHeader(DB.AllianceData allianceData, int title, bool expand) {
		GameObject sampleHeader = null;
		// Title 0 uses the candidate prefab, and every other title uses the regular header prefab.
		if (title == 0)
			sampleHeader = Utils.DuplicateGOB(m_CandidatePrefab, m_Table.transform);
		else
			sampleHeader = Utils.DuplicateGOB(m_HeaderPrefab, m_Table.transform);
		sampleHeader.SetActive(true);
		IAllianceRankHeader headerRanking = sampleHeader.GetComponent(typeof(IAllianceRankHeader)) as IAllianceRankHeader;
		// Passes OnHeaderClicked so the table lays out again whenever a header expands, collapses
		// or changes its member count.
		headerRanking.SetData(allianceData, title, expand, OnHeaderClicked);
		
		m_HeaderList.Add(headerRanking);
	}
	
	private void OnHeaderClicked() {
		m_Table.Reposition();
	}	

	private void ClearData() {
		foreach (IAllianceRankHeader item in m_HeaderList) {
			// Detaches each header before destroying it, so the table no longer counts it as a
			// child on the next Reposition.
			item.gameObject.transform.parent = null;
			GameObject.Destroy(item.gameObject);
		}
		m_HeaderList.Clear();
	}

	private void Update() {
		// A null result means no reply is waiting, so time accumulates toward the next poll.
		if (m_Result == null) {
			m_OnlineUpdateTime += Time.deltaTime;
			if (m_OnlineUpdateTime >= 5.0f) {
				m_OnlineUpdateTime = 0.0f;
				m_ChannelList.Clear();
				DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
				DB.AllianceMembersContainer members = allianceData.members;
				foreach (var item in members.datas) {
					// Looks up each member's user record to get the channel id that the online
					// list is matched against.
					DB.UserData user = DB.DBManager.inst.DB_User.Get(item.Value.uid);
					m_ChannelList.Add(user.channelId);
				}	
				PushManager.inst.GetOnlineUsers(m_ChannelList, GetOnlineUsersCallback);
			}
		} else {
			// Passes the stored reply to every header and then clears it, which starts the
			// 5-second timer counting again.
			int count = m_HeaderList.Count;
			for (int i = 0; i < count; ++i) {
				m_HeaderList[i].UpdateOnlineStatus(m_Result);
			}
			m_Result = null;
		}
	}

	private void GetOnlineUsersCallback(List<long> result) {
		// Only stores the list. Update passes it to the headers on a later frame.
		m_Result = result;
	}
}
