/*
 * Shows one title group of the alliance member list, with a header bar and a grid of member rows
 * that can be expanded or collapsed. On its first draw it builds a row for each member with that
 * title and status 0, keyed by uid. After that it follows the alliance member container's create,
 * update and remove events to add or drop rows. Listeners are registered and removed with OnEnable
 * and OnDisable and when SetData swaps the alliance. Online updates and layout changes are passed
 * to the rows and to the onChanged callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllianceMemberRankHeader : MonoBehaviour, IAllianceRankHeader, IOnlineUpdateable {

	public UILabel m_RankName;
	public UILabel m_RankLevel;
	public UILabel m_Members;
	public UISprite m_Collapsed;
	public UISprite m_Expanded;
	public UIGrid m_Grid;
	public GameObject m_ItemPrefab;

	private DB.AllianceData m_AllianceData;
	private int m_Title;
	private bool m_IsExpanded;
	private System.Action m_OnChanged;
	private bool m_Initialized;
	/// <summary>
	/// Is given only to rows created after it is set, because AddItem reads it. Rows built during
	/// SetData keep the earlier value.
	/// </summary>
	private bool m_Nominate;

	/// <summary>
	/// Holds one row per member uid, so a member has at most one row. Its count is the member
	/// number shown on the header.
	/// </summary>
	private Dictionary<long, IMemberItemRenderer> m_ItemDict = new Dictionary<long, IMemberItemRenderer>();

	public void SetData(DB.AllianceData allianceData, int title, bool expand, System.Action onChanged) {
		// Unsubscribes from the previous alliance data before the field is replaced, so no
		// handlers stay attached to the old container.
		UnregisterListeners();
		m_AllianceData = allianceData;
		m_Title = title;
		m_IsExpanded = expand;
		m_OnChanged = onChanged;
		// Registers here only while enabled; OnEnable registers once the header is enabled later.
		if (enabled && gameObject.activeInHierarchy)
			RegisterListeners();
		UpdateUI();
	}

	public void SetNominate(bool nominate) {
		m_Nominate = nominate;
	}

	public void OnHeaderClick() {
		m_IsExpanded = !m_IsExpanded;
		UpdateUI();
		if (m_OnChanged != null)
			m_OnChanged();
	}

	public void UpdateOnlineStatus(List<long> status) {
		Dictionary<long, IMemberItemRenderer>.Enumerator iter = m_ItemDict.GetEnumerator();
		while (iter.MoveNext()) {
			IMemberItemRenderer renderer = iter.Current.Value;
			renderer.UpdateOnlineStatus(status);
		}
	}

	private void UpdateUI() {
		// Builds the rows on the first call only, so SetData must have set m_AllianceData before
		// the first draw.
		InitOnce();
		m_Grid.gameObject.SetActive(m_IsExpanded);
		// Lays out the grid again after its visibility changes.
		m_Grid.Reposition();

		m_RankName.text = m_AllianceData.GetTitleName(m_Title);
		m_RankLevel.text = DB.AllianceTitle.TitleToRank(m_Title);
		m_Collapsed.gameObject.SetActive(!m_IsExpanded);
		m_Expanded.gameObject.SetActive(m_IsExpanded);
		m_Members.text = m_ItemDict.Count.ToString();
	}

	private void ClearList() {
		foreach (IMemberItemRenderer renderer in m_ItemDict.Values) {
			renderer.gameObject.transform.parent = null;
			GameObject.Destroy(renderer.gameObject);
		}
		m_ItemDict.Clear();
	}

	private void InitOnce() {
		if (!m_Initialized) {
			m_Initialized = true;
			ClearList();
			foreach (DB.AllianceMemberData item in m_AllianceData.members.datas.Values) {
				// Takes only status-0 members with this header's title.
				if (item.status == 0 && item.title == m_Title) {
					DB.UserData user = DB.DBManager.inst.DB_User.Get(item.uid);
					AddItem(user);
				}
			}
		}
	}

	private void AddItem(DB.UserData user) {
		GameObject go = Utils.DuplicateGOB(m_ItemPrefab);
		go.SetActive(true);
		IMemberItemRenderer item = go.GetComponent<IMemberItemRenderer>();
		item.SetData(m_AllianceData, user, m_Title);
		item.SetNominate(m_Nominate);
		// Dictionary.Add throws on a duplicate uid. CreateMember checks ContainsKey first, and
		// InitOnce clears the dictionary before filling it.
		m_ItemDict.Add(user.uid, item);
	}

	private void OnEnable() {
		RegisterListeners();
	}

	private void OnDisable() {
		UnregisterListeners();
	}

	private void RegisterListeners() {
		if (m_AllianceData != null) {
			m_AllianceData.members.onDataCreate += OnMemberCreate;
			m_AllianceData.members.onDataUpdate += OnMemberUpdate;
			m_AllianceData.members.onDataRemoved += OnMemberRemoved;
		}
	}

	private void UnregisterListeners() {
		if (m_AllianceData != null) {
			m_AllianceData.members.onDataCreate -= OnMemberCreate;
			m_AllianceData.members.onDataUpdate -= OnMemberUpdate;
			m_AllianceData.members.onDataRemoved -= OnMemberRemoved;
		}
	}

	private void OnMemberCreate(DB.AllianceMemberData member) {
		if (member.title == m_Title)
			CreateMember(member);
		m_Members.text = m_ItemDict.Count.ToString();
	}

	private void OnMemberUpdate(DB.AllianceMemberData member) {
		// A member whose title changed to this one gets a row, and a member whose title moved away
		// loses theirs. Updates within the same title leave the row alone.
		if (member.title == m_Title) {
			CreateMember(member);
		} else {
			RemoveMember(member);
		}
		m_Members.text = m_ItemDict.Count.ToString();
	}

	private void OnMemberRemoved(DB.AllianceMemberData member) {
		RemoveMember(member);
		m_Members.text = m_ItemDict.Count.ToString();
	}

	private void CreateMember(DB.AllianceMemberData member) {
		// Already-listed members are skipped, so repeated create or update events do not add a
		// second row.
		if (!m_ItemDict.ContainsKey(member.uid)) {
			DB.UserData user = DB.DBManager.inst.DB_User.Get(member.uid);
			AddItem(user);
			m_Grid.Reposition();
			if (m_OnChanged != null)
				m_OnChanged();
		}
	}

	private void RemoveMember(DB.AllianceMemberData member) {
		if (m_ItemDict.ContainsKey(member.uid)) {
			IMemberItemRenderer item = m_ItemDict[member.uid];
			// Deactivates and detaches the row before the delayed Destroy, so the grid Reposition
			// right after it leaves the row out.
			item.gameObject.SetActive(false);
			item.gameObject.transform.parent = null;
			GameObject.Destroy(item.gameObject);
			m_ItemDict.Remove(member.uid);
			m_Grid.Reposition();
			if (m_OnChanged != null)
				m_OnChanged();
		}
	}

	GameObject IOnlineUpdateable.gameObject {
		get {
			return this.gameObject;
		}
	}
}
