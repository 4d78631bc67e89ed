/*
 * Panel listing the honor items of the alliance store along with the player's honor. Show destroys
 * old rows, subscribes to user and store table events, empties the local store table and requests
 * the store items. The response rebuilds one row per entry in DB_AllianceStore. After that, the
 * create, change and remove events keep the rows in m_ItemDict, keyed by store data key, in step
 * with the table. Hide unsubscribes and destroys the rows, and m_EmptyTip is shown whenever no
 * rows exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public class AllianceStoreHonorPanel :MonoBehaviour 
{
	public UILabel m_Honor;
	public UIScrollView m_ScrollView;
	public UIGrid m_Grid;
	public GameObject m_ItemPrefab;
	public UITexture m_HonorIcon;
	public GameObject m_EmptyTip;
	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so each store key may have only one row.
	/// </summary>
	private Dictionary<DB.AllianceStoreDataKey, AllianceStoreHonorItem> m_ItemDict = new Dictionary<DB.AllianceStoreDataKey, AllianceStoreHonorItem>();
	public void Show()
	{
		gameObject.SetActive(true);
        ClearData();
        UpdateHonor();
        BuilderFactory.Instance.HandyBuild(m_HonorIcon, "Texture/Alliance/alliance_honor", null, true, false, string.Empty);
        DB.DBManager.inst.DB_User.onDataChanged += OnUserDataChanged;
		DB.DBManager.inst.DB_AllianceStore.onDataCreate += OnAllianceStoreCreate;
		DB.DBManager.inst.DB_AllianceStore.onDataChanged += OnAllianceStoreChanged;
		DB.DBManager.inst.DB_AllianceStore.onDataRemove += OnAllianceStoreRemove;

		// Emptied before the request so that the rebuilt list reflects only data that arrives
		// afterwards.
		DB.DBManager.inst.DB_AllianceStore.Clear();
		MessageHub.inst.GetPortByAction("AllianceStore:getAllianceStoreItems").SendRequest((Hashtable)null, OnGetStoreItems, true);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
        ClearData();
        DB.DBManager.inst.DB_User.onDataChanged -= OnUserDataChanged;
        DB.DBManager.inst.DB_AllianceStore.onDataCreate -= OnAllianceStoreCreate;
		DB.DBManager.inst.DB_AllianceStore.onDataChanged -= OnAllianceStoreChanged;
		DB.DBManager.inst.DB_AllianceStore.onDataRemove -= OnAllianceStoreRemove;
    }

    public void OnShowRecord()
    {
        Hashtable postData = new Hashtable();
        postData["type"] = (int)DB.AllianceRecordResourceType.HONOR;
        MessageHub.inst.GetPortByAction("allianceStore:getStoreHistory").SendRequest(postData, (bool ret, object data) =>
        {
            if (ret)
            {
                AllianceStoreHistoryPopup.Parameter param = new AllianceStoreHistoryPopup.Parameter();
                param.payload = data;
                param.type = AllianceStoreType.Honor;
                UIManager.inst.OpenPopup("Alliance/AllianceStoreRecordPopup", param);
            }
        }, true);
    }

    void OnGetStoreItems(bool ret, object data)
    {
        if (ret)
        {
            System.Collections.ArrayList itemsList = data as System.Collections.ArrayList;
            UpdateData(itemsList);
        }
    }

	/// <summary>
	/// The payload is not read. Rows are built from DB_AllianceStore's list for the player's
	/// alliance.
	/// </summary>
	private void UpdateData(System.Collections.ArrayList payload)
	{
		ClearData();
		List<DB.AllianceStoreData> allDataList = DB.DBManager.inst.DB_AllianceStore.GetMyAllianceStoreDataList();
		for(int i = 0;i<allDataList.Count;i++)
		{
			DB.AllianceStoreData _data = allDataList[i];
			AllianceStoreHonorItem _item = CreateItemRenderer(_data);
			m_ItemDict.Add(_data.dataKey,_item);
		}
		m_Grid.Reposition();
		m_EmptyTip.SetActive(m_ItemDict.Count == 0);
		this.m_ScrollView.ResetPosition();
	}

	private void ClearData()
	{
		var enumerator = m_ItemDict.GetEnumerator();
		while (enumerator.MoveNext())
		{
			AllianceStoreHonorItem renderer = enumerator.Current.Value;
			// Destroy takes effect only at the end of the frame. Unparenting first keeps a
			// following Reposition from laying out rows that are about to disappear.
			renderer.transform.parent = null;
			GameObject.Destroy(renderer.gameObject);
		}
		m_ItemDict.Clear();
	} 

	private AllianceStoreHonorItem CreateItemRenderer(DB.AllianceStoreData allianceStoreData)
	{
		GameObject itemObj = GameObject.Instantiate(m_ItemPrefab) as GameObject;
		itemObj.SetActive(true);
		itemObj.transform.parent = m_Grid.transform;
		itemObj.transform.localPosition = Vector3.zero;
		itemObj.transform.localRotation = Quaternion.identity;
		itemObj.transform.localScale = Vector3.one;

		AllianceStoreHonorItem item = itemObj.GetComponent<AllianceStoreHonorItem>();
		item.SetData(allianceStoreData);
		
		return item;
	}

	/// <summary>
	/// Only changes to the current player update the honor label.
	/// </summary>
	private void OnUserDataChanged(long uid)
	{
		if (uid == PlayerData.inst.uid)
		{
			UpdateHonor();
		}
	}
	
	private void OnAllianceStoreCreate(DB.AllianceStoreDataKey dataKey)
	{
		DB.AllianceStoreData _data = DB.DBManager.inst.DB_AllianceStore.Get(dataKey);
		AllianceStoreHonorItem _item = CreateItemRenderer(_data);
		m_ItemDict.Add(_data.dataKey,_item);
		m_Grid.Reposition();
		m_EmptyTip.SetActive(m_ItemDict.Count == 0);
	}
	
	/// <summary>
	/// Every row redraws, whichever key changed.
	/// </summary>
	private void OnAllianceStoreChanged(DB.AllianceStoreDataKey dataKey)
	{
		var enumerator = m_ItemDict.GetEnumerator();
		while (enumerator.MoveNext())
		{
			AllianceStoreHonorItem renderer = enumerator.Current.Value;
			renderer.UpdateUI();
		}
	}
	
	/// <summary>
	/// Keys without a row are ignored.
	/// </summary>
	private void OnAllianceStoreRemove(DB.AllianceStoreDataKey dataKey)
	{
		AllianceStoreHonorItem _item = null;
		m_ItemDict.TryGetValue(dataKey,out _item);
		if(_item != null)
		{
			_item.transform.parent = null;
			GameObject.Destroy(_item.gameObject);
			m_ItemDict.Remove(dataKey);
			m_Grid.Reposition();
			m_EmptyTip.SetActive(m_ItemDict.Count == 0);
		}
	}

	private void UpdateHonor()
	{
		m_Honor.text = Utils.FormatThousands(PlayerData.inst.userData.currency.honor.ToString());
	}
}
