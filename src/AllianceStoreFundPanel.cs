/*
 * Fund tab of the alliance store. Show builds one grid cell for every entry in the alliance shop
 * config, sorted by required level. It also subscribes to alliance and alliance store database
 * changes, and both refresh every cell's state. Hide deactivates the panel, destroys the cells and
 * removes those handlers. Show and Hide must alternate, because each Show adds the handlers again.
 * It also requests the fund purchase history and opens it in a popup.
 */
using DB;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class AllianceStoreFundPanel : MonoBehaviour
{
	public UILabel m_Fund;
	public UIScrollView m_ScrollView;
	public UIGrid m_Grid;
	public GameObject m_ItemPrefab;
	public UITexture m_FundIcon;
	
	/// <summary>
	/// Cells keyed by shop internalId; a duplicate id in the config would make Dictionary.Add
	/// throw.
	/// </summary>
	private Dictionary<int, AllianceStoreFundItem> m_ItemDict = new Dictionary<int, AllianceStoreFundItem>();

	public void Show ()
	{
		gameObject.SetActive(true);

		UpdateData();
		UpdateFund();
		BuilderFactory.Instance.HandyBuild(m_FundIcon, "Texture/Alliance/alliance_fund", null);
		
		DBManager.inst.DB_Alliance.onDataChanged += OnAllianceDataChanged;
		DBManager.inst.DB_AllianceStore.onDataChanged += OnAllianceStoreChanged;
	}

	private void OnAllianceStoreChanged (AllianceStoreDataKey dataKey)
	{
		foreach (KeyValuePair<int, AllianceStoreFundItem> pair in m_ItemDict)
		{
			var tempItem = pair.Value;
			tempItem.UpdateUI();
		}
	}

	public void Hide ()
	{
		gameObject.SetActive(false);

		ClearData();

		DBManager.inst.DB_Alliance.onDataChanged -= OnAllianceDataChanged;
		DBManager.inst.DB_AllianceStore.onDataChanged -= OnAllianceStoreChanged;
	}

	public void OnShowRecord()
	{
		Hashtable postData = new Hashtable();
		postData["type"] = 1;
		// Requests history type 1 for the fund store. Nothing is shown if the request fails.
		MessageHub.inst.GetPortByAction("allianceStore:getStoreHistory").SendRequest(postData, delegate(bool ret, object data) {
			if (ret)
			{
				AllianceStoreHistoryPopup.Parameter parameter = new AllianceStoreHistoryPopup.Parameter();
				parameter.payload = data;
				parameter.type = AllianceStoreType.Fund;
				UIManager.inst.OpenPopup("Alliance/AllianceStoreRecordPopup", parameter);
			}
		});
	}
	
	private void UpdateData()
	{
		// Destroys previously built cells first, so repeated Show calls do not duplicate the grid.
		ClearData();
		
		int allianceShopCount = ConfigManager.inst.DB_AllianceShop.GetAllianceShopInfoCount();
		
		for (int i = 0; i < allianceShopCount; i++)
		{
			AllianceShopInfo shopInfo = ConfigManager.inst.DB_AllianceShop.GetAllianceShopInfoByIndex(i);
			GameObject itemObject = GameObject.Instantiate(m_ItemPrefab) as GameObject;
			itemObject.SetActive(true);
			itemObject.transform.parent = m_Grid.transform;
			itemObject.transform.localPosition = Vector3.zero;
			itemObject.transform.localRotation = Quaternion.identity;
			itemObject.transform.localScale = Vector3.one;
			
			AllianceStoreFundItem allianceFundItem = itemObject.GetComponent<AllianceStoreFundItem>();
			allianceFundItem.SetData(shopInfo);
			m_ItemDict.Add(shopInfo.internalId, allianceFundItem);
		}
		
		// Sorted by required alliance level instead of hierarchy order before the grid lays out.
		m_Grid.sorting = UIGrid.Sorting.Custom;
		m_Grid.onCustomSort = Compare;
		
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
	}
	
	private static int Compare(Transform x, Transform y)
	{
		AllianceStoreFundItem a = x.GetComponent<AllianceStoreFundItem>();
		AllianceStoreFundItem b = y.GetComponent<AllianceStoreFundItem>();
		// Ascending order: a level-2 entry comes before a level-5 one.
		return a.ShopInfo.AllianceLevel - b.ShopInfo.AllianceLevel;
	}
	
	private void ClearData()
	{
		foreach (KeyValuePair<int, AllianceStoreFundItem> pair in m_ItemDict)
		{
			var tempItem = pair.Value;
			// Unparented first, because Destroy only takes effect at the end of the frame and the
			// grid would otherwise still lay the cell out.
			tempItem.transform.parent = null;
			Destroy(tempItem.gameObject);
		}
		
		m_ItemDict.Clear();
	}
	
	private void OnAllianceDataChanged(long allianceId)
	{
		// Ignores updates for other alliances or when the player has no alliance data.
		if (allianceId != PlayerData.inst.allianceId || PlayerData.inst.allianceData == null)
		{
			return;
		}
		
		UpdateFund();
		foreach (KeyValuePair<int, AllianceStoreFundItem> pair in m_ItemDict)
		{
			var tempItem = pair.Value;
			tempItem.UpdateUI();
		}
	}
	
	void UpdateFund()
	{
		if (PlayerData.inst != null && PlayerData.inst.allianceData != null)
		{
			m_Fund.text = Utils.FormatThousands(PlayerData.inst.allianceData.allianceFund.ToString());
		}
	}
}
