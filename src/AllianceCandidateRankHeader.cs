/*
 * Shows a collapsible header over a grid with one row per user whose invite/apply entry for one
 * alliance has status asking, plus a label with the row count. SetData stores the alliance and a
 * change callback, moves the event handlers to that alliance, and calls UpdateUI, whose first run
 * loads the rows from the invite/apply table. Later create and remove events add or drop rows, and
 * a user who becomes a member of this alliance loses their row. Each real add or remove
 * repositions the grid and invokes the change callback. Online status lists are passed on to every
 * row.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;

public class AllianceCandidateRankHeader : MonoBehaviour, IAllianceRankHeader, IOnlineUpdateable {

    public UILabel m_RankName;
	public UILabel m_RankLevel;
	public UILabel m_Members;
    public UISprite m_Collapsed;
    public UISprite m_Expanded;
    public UIGrid m_Grid;
    public GameObject m_ItemPrefab;

    private AllianceData m_AllianceData;
    private bool m_IsExpanded;
    private System.Action m_OnChanged;
    private bool m_Initialized;

    /// <summary>
    /// Keyed by user uid, so there is at most one row per applicant; AddItem uses Dictionary.Add,
    /// which throws on a repeated uid, so CreateMember checks the key first and InitOnce clears the
    /// dictionary before loading.
    /// </summary>
    private Dictionary<long, IMemberItemRenderer> m_ItemDict = new Dictionary<long, IMemberItemRenderer>();

    /// <summary>
    /// Only a null alliance skips listener registration; calling SetData again moves the
    /// handlers to the new alliance.
    /// </summary>
    public void SetData(AllianceData allianceData, int title, bool expand, System.Action onChanged)
    {
        // This runs before m_AllianceData is replaced, so the member handler comes off the old
        // alliance's members table; on the first call the field is still null and nothing is
        // removed.
        UnregisterListeners();
        m_AllianceData = allianceData;
        m_IsExpanded = expand;
        m_OnChanged = onChanged;

		// While inactive, registration is left to OnEnable, which runs when the component is next
		// enabled.
		if (enabled && gameObject.activeInHierarchy)
			RegisterListeners();

        // InitOnce sets m_Initialized and nothing resets it, so rows are loaded only on the first
        // call; later calls just redraw labels and the expanded state from the rows already held.
        UpdateUI();
    }

	public void SetNominate(bool nominate)
	{ }

    public void OnHeaderClick()
    {
        // The callback runs after the grid is shown or hidden, so the owner can lay out again
        // using the new size.
        m_IsExpanded = !m_IsExpanded;
        UpdateUI();
        if (m_OnChanged != null)
        {
            m_OnChanged();
        }
	}

	void OnEnable()
	{
		RegisterListeners();
	}

	void OnDisable()
	{
		UnregisterListeners();
	}
	
	private void RegisterListeners()
	{
		if (m_AllianceData == null)
			return;

		DBManager.inst.DB_AllianceInviteApply.onDataCreate += OnCandidateCreate;
		DBManager.inst.DB_AllianceInviteApply.onDataRemove += OnCandidateRemove;
		m_AllianceData.members.onDataCreate += OnMemberCreate;
	}

	private void UnregisterListeners()
	{
		if (m_AllianceData == null)
			return;

		// Once the engine is unavailable or shutting down, the handlers are left attached, so
		// DBManager.inst is not touched during teardown.
		if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown)
		{
			DBManager.inst.DB_AllianceInviteApply.onDataCreate -= OnCandidateCreate;
			DBManager.inst.DB_AllianceInviteApply.onDataRemove -= OnCandidateRemove;
			m_AllianceData.members.onDataCreate -= OnMemberCreate;
		}
	}
	
	private void OnMemberCreate(AllianceMemberData member)
	{
		// A new member of this alliance is no longer a candidate, so the row is dropped; the count
		// label is refreshed even when the member belongs to another alliance.
		if (m_AllianceData.allianceId == member.allianceId)
			RemoveMember(member.uid);

		m_Members.text = m_ItemDict.Count.ToString();
	}

	private void OnCandidateCreate(long uid, long allianceId)
	{
		if (m_AllianceData.allianceId == allianceId)
		{
			AllianceInvitedApplyData data = DBManager.inst.DB_AllianceInviteApply.Get(allianceId, uid);
			// Only entries with status asking become rows; entries with any other status are
			// ignored.
			if (data.status == AllianceInvitedApplyData.Status.asking)
			{
				UserData userData = DBManager.inst.DB_User.Get(uid);
				CreateMember(userData);
			}
		}

		m_Members.text = m_ItemDict.Count.ToString();	
	}

	private void OnCandidateRemove(long uid, long allianceId)
	{
		if (m_AllianceData.allianceId == allianceId)
		{
			AllianceInvitedApplyData data = DBManager.inst.DB_AllianceInviteApply.Get(allianceId, uid);
			// The record is read again after the remove event, and the row is dropped only if that
			// record still reads as asking.
			if (data.status == AllianceInvitedApplyData.Status.asking)
			{
				RemoveMember(uid);	
			}
		}

		m_Members.text = m_ItemDict.Count.ToString();
	}

	private void CreateMember(UserData user)
	{
		// Repeated create events for the same uid add no second row and do not fire the callback
		// again.
		if (!m_ItemDict.ContainsKey(user.uid))
		{
			AddItem(user);
			m_Grid.Reposition();

			if (m_OnChanged != null)
			{
				m_OnChanged();
			}
		}
	}

	private void RemoveMember(long uid)
	{
		if (m_ItemDict.ContainsKey(uid))
		{
			IMemberItemRenderer item = m_ItemDict[uid];
			item.gameObject.SetActive(false);
			// Destroy only takes effect at the end of the frame, so the row is hidden and detached
			// first; that way the Reposition below no longer lays it out.
			item.gameObject.transform.parent = null;
			Destroy(item.gameObject);
			m_ItemDict.Remove(uid);
			m_Grid.Reposition();

			if (m_OnChanged != null)
			{
				m_OnChanged();
			}
		}
	}

    private void UpdateUI()
    {
        InitOnce();
        // Collapsing only hides the grid; the rows and their count stay intact.
        m_Grid.gameObject.SetActive(m_IsExpanded);
        m_Grid.Reposition();
        // The name and rank come from title 0, not from the title argument of SetData.
        m_RankName.text = m_AllianceData.GetTitleName(0);
        m_RankLevel.text = AllianceTitle.TitleToRank(0);
        m_Collapsed.gameObject.SetActive(!m_IsExpanded);
        m_Expanded.gameObject.SetActive(m_IsExpanded);
        m_Members.text = m_ItemDict.Count.ToString();
    }

	private void ClearList()
    {
        foreach (var item in m_ItemDict.Values)
        {
            item.gameObject.transform.parent = null;
            Destroy(item.gameObject);
        }
        m_ItemDict.Clear();
    }

    private void InitOnce()
    {
        if (!m_Initialized)
        {
            m_Initialized = true;
            ClearList();
            // Rows are added here without repositioning; UpdateUI repositions the grid after
            // InitOnce returns.
            var asks = DBManager.inst.DB_AllianceInviteApply.GetDataByAllianceId(m_AllianceData.allianceId);
            for (int i = 0; i < asks.Count; ++i)
            {
                var item = asks[i];
                if(item.status == AllianceInvitedApplyData.Status.asking)
                {
                    var user = DBManager.inst.DB_User.Get(item.uid);
                    AddItem(user);
                }
            }
        }
    }

    private void AddItem(UserData user)
    {
        GameObject obj = Utils.DuplicateGOB(m_ItemPrefab);
        obj.SetActive(true);
        IMemberItemRenderer renderer = obj.GetComponent<IMemberItemRenderer>();
		renderer.SetData(m_AllianceData, user, 0);
        m_ItemDict.Add(user.uid, renderer);
    }

    #region Online Status Update

    /// <summary>
    /// Every row gets the same list and decides its own online state from it.
    /// </summary>
    public void UpdateOnlineStatus(List<long> status)
    {
        var itr = m_ItemDict.GetEnumerator();
        while (itr.MoveNext())
        {
            var item = itr.Current.Value;
            item.UpdateOnlineStatus(status);
        }
    }

    GameObject IOnlineUpdateable.gameObject
    {
        get { return gameObject; }
    }

    #endregion
}
