/*
 * Builds a scrolling list of incoming march and rally rows from WatchtowerUtilities.Entities, plus
 * an optional fallen-knight notice row. A full rebuild destroys every row, asks the server for the
 * owners of non-NPC marches and rallies, and adds the rows once that request succeeds. While the
 * panel is enabled, add and remove events from WatchtowerUtilities insert or delete single rows.
 * Detail requests from any row are passed on through onMarchDetail.
 */
using WatchEntityType = WatchType;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WatchtowerMarchListPanel : MonoBehaviour {

	public Action<Hashtable> onMarchDetail;

	public GameObject m_ListPanel;
	public UILabel m_NoMarchLabel;
	public GameObject m_Renderer;
	public GameObject m_FallenKnightNotice;
	public GameObject ignoreAllArea;
	/// <summary>
	/// Holds one row per entity. Both AddItem and OnMarchAdded check this key, so the same entity
	/// never gets a second row.
	/// </summary>
	private Dictionary<WatchEntity, GameObject> m_RendererDict = new Dictionary<WatchEntity, GameObject>();
	/// <summary>
	/// Holds rows that are not tied to an entity, such as the fallen-knight notice, so ClearItems
	/// can destroy them as well.
	/// </summary>
	private List<GameObject> m_RenderList = new List<GameObject>();

    public void UpdateData()
    {
		UpdateMarchListData();

		// When IsAlive is false, the empty-list label is shown and the ignore-all area is hidden;
		// otherwise the reverse.
		if(WatchtowerUtilities.IsAlive() == false)
		{
			m_NoMarchLabel.gameObject.SetActive(true);
			ignoreAllArea.SetActive(false);
		}
		else
		{
			m_NoMarchLabel.gameObject.SetActive(false);
			ignoreAllArea.SetActive(true);
		}
	}

	public void Dispose()
	{
		ClearItems();
	}

	/// <summary>
	/// Callbacks are subscribed only while the panel is enabled, so a disabled panel ignores
	/// entities that are added or removed.
	/// </summary>
	void OnEnable()
	{
		WatchtowerUtilities.onAdded += OnMarchAdded;
		WatchtowerUtilities.onRemoved += OnMarchRemoved;
	}

	void OnDisable()
	{
		WatchtowerUtilities.onAdded -= OnMarchAdded;
		WatchtowerUtilities.onRemoved -= OnMarchRemoved;
	}

	void OnMarchAdded(WatchEntity entity)
	{
		if (entity.IsEmpty())
			return;

		// AddItem repeats this check, but this outer test also skips the reposition and the label
		// changes when the row already exists.
		if (!m_RendererDict.ContainsKey(entity))
		{
			AddItem(entity);
			Reposition();
			m_NoMarchLabel.gameObject.SetActive(false);
			ignoreAllArea.SetActive(true);
		}
	}

	void OnMarchRemoved(WatchEntity entity)
	{
		RemoveItem(entity);
		Reposition();
		// Only the empty case changes the labels here; a removal that leaves other entities keeps
		// the current state.
		if(WatchtowerUtilities.IsAlive() == false)
		{
			m_NoMarchLabel.gameObject.SetActive(true);
			ignoreAllArea.SetActive(false);
		}
	}

	void AddItem(WatchEntity entity)
	{
		if( !m_RendererDict.ContainsKey(entity) )
		{
			GameObject t_GameObj = Instantiate(m_Renderer) as GameObject;

			t_GameObj.SetActive(true);
			t_GameObj.transform.parent = m_ListPanel.transform;
			t_GameObj.transform.localPosition = Vector3.zero;
			t_GameObj.transform.localRotation = Quaternion.identity;
			t_GameObj.transform.localScale = Vector3.one;

			m_RendererDict.Add(entity, t_GameObj);

			// Stretch widgets in the new row, including inactive ones, size themselves against the
			// list panel.
			var stretches = t_GameObj.GetComponentsInChildren<UIStretch>(true);
			for (int i = 0, imax = stretches.Length; i < imax; ++i)
			{
				stretches[i].container = m_ListPanel;
			}

			WatchtowerMarchesItemRenderer t_MSC = t_GameObj.GetComponent<WatchtowerMarchesItemRenderer>();
			// The row calls OnMarchDetail, which reads onMarchDetail when the click happens rather
			// than when the row was made.
			t_MSC.SetData(entity, OnMarchDetail);
		}
	}

	void AddWatchtowerFallenKnightNotice()
	{
		// The notice is added only while the knight activity runs, and it is tracked in
		// m_RenderList, not the dictionary.
		if(ActivityManager.Intance.knightData.isActivity)
		{
			GameObject notice = NGUITools.AddChild(m_ListPanel, m_FallenKnightNotice);
			notice.SetActive(true);
			notice.GetComponent<WatchtowerFallenKnightNotice>().UpdateUI();
			m_RenderList.Add(notice);
		}
	}

	void RemoveItem(WatchEntity entity)
	{
		GameObject t_GameObj = null;
		// The row is destroyed and its entry removed from the dictionary, so a later add of the same
		// entity gets a new row.
		m_RendererDict.TryGetValue(entity, out t_GameObj);
		m_RendererDict.Remove(entity);
		if(t_GameObj != null)
		{
			// Destroy takes effect only at the end of the frame, so the row is detached first;
			// otherwise the Reposition that follows in OnMarchRemoved would still lay it out.
			t_GameObj.transform.parent = null;
			Destroy(t_GameObj);
		}
	}

	void OnMarchDetail(Hashtable detail)
	{
		if(onMarchDetail != null)
		{
			onMarchDetail(detail);
		}
	}

	void UpdateMarchListData()
	{
		// ClearItems runs first, so this rebuild never leaves duplicate rows from an earlier
		// build.
		ClearItems();
		AddWatchtowerFallenKnightNotice();
		Hashtable data = new Hashtable();
		List<long> uidList = GetMarchOwerIDList();
		if(uidList.Count > 0)
		{
			data["uids"] = uidList;
			// Rows are added shortly after the request succeeds; if it fails, the list keeps only
			// the notice row.
			MessageHub.inst.GetPortByAction("PVP:getIncomingMarchOwnerDefaultInfo").SendRequest(data, (bool arg1, object arg2) => 
			{
				if(arg1)
					Utils.ExecuteInSecs(0.01f, AddItems);
			}, true);
		}
		else
		{
			// When there are no owner uids to fetch, the rows are added at once.
			AddItems();
		}
	}

	void AddItems()
	{
		List<WatchEntity> entities = WatchtowerUtilities.Entities;
		for (int i = 0, imax = entities.Count; i < imax; ++i)
		{
			WatchEntity entity = entities[i];
			DB.MarchData marchData = null;
			DB.RallyData rallyData = null;
			// Any type other than March is looked up as a rally.
			if (entity.m_Type == WatchEntityType.March)
			{
				marchData = DB.DBManager.inst.DB_March.Get(entity.m_Id);
			}
			else
			{
				rallyData = DB.DBManager.inst.DB_Rally.Get(entity.m_Id);
			}
			// Entities whose record is missing from the local database get no row.
			if(rallyData != null || marchData != null)
			{
				AddItem(entity);
			}
		}
		Reposition();
	}

	/// <summary>
	/// Returns each owner uid only once. March owners found in the NPC table are left out, while
	/// rally owners are not checked against it; for example, two marches and one rally all owned by
	/// uid 5 give [5].
	/// </summary>
	List<long> GetMarchOwerIDList()
	{
		List<long> uidList = new List<long>();
		List<WatchEntity> entities = WatchtowerUtilities.Entities;
		foreach(WatchEntity entity in entities)
		{
			if (entity.m_Type == WatchEntityType.March)
			{
				DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(entity.m_Id);
				if (marchData != null)
				{
					if(!uidList.Contains(marchData.ownerUid))
					{
						if(ConfigManager.inst.DB_NPC.GetDataByUid(marchData.ownerUid) == null)
							uidList.Add(marchData.ownerUid);
					}
				}
			}
			else
			{
				// Rally records missing from the local database are skipped, as for marches.
				DB.RallyData rallyData = DB.DBManager.inst.DB_Rally.Get(entity.m_Id);
				if(rallyData != null && !uidList.Contains(rallyData.ownerUid))
				{
					uidList.Add(rallyData.ownerUid);
				}
			}
		}
		return uidList;
	}

	void Reposition()
	{
		UITable uiTable = m_ListPanel.GetComponent<UITable>();
		if (uiTable != null)
		{
			uiTable.Reposition();
			uiTable.sorting = UITable.Sorting.Custom;
			uiTable.onCustomSort = Compare;
		}

		UIScrollView scrollView = m_ListPanel.GetComponent<UIScrollView>();
		if(scrollView != null)
		{
			Utils.ExecuteInSecs(0.01f, delegate() 
				{
					scrollView.ResetPosition();
				});
		}
	}

	/// <summary>
	/// A transform without an item renderer, such as the notice row, sorts ahead of entity rows.
	/// Entity rows are ordered by WatchEntity.CompareTo.
	/// </summary>
	static int Compare(Transform a, Transform b)
	{
		WatchtowerMarchesItemRenderer ar = a.GetComponent<WatchtowerMarchesItemRenderer>();
		WatchtowerMarchesItemRenderer br = b.GetComponent<WatchtowerMarchesItemRenderer>();
		if (ar == null) return -1;
		if (br == null) return 1;
		return ar.entity.CompareTo(br.entity);
	}

	void ClearItems()
	{
		foreach (KeyValuePair<WatchEntity, GameObject> pair in m_RendererDict)
		{
			GameObject t_GameObj = pair.Value;
			if(t_GameObj != null)
			{
				// As in RemoveItem, the row is detached right away because Destroy is deferred.
				t_GameObj.transform.parent = null;
				Destroy(t_GameObj);
			}
		}
		m_RendererDict.Clear();

		foreach(GameObject t_RenderObj in m_RenderList)
		{
			Destroy(t_RenderObj);
		}
		m_RenderList.Clear();
	}

	/// <summary>
	/// Marks every current entity as ignored, then rebuilds the whole list through UpdateData.
	/// </summary>
	public void OnIgnoreAllBtnClick()
	{
		List<WatchEntity> entities = WatchtowerUtilities.Entities;
		for (int i = 0; i < entities.Count; i++)
		{
			WatchtowerUtilities.IgnorMap[entities[i]] = true;
		}
		UpdateData();
	}
}
