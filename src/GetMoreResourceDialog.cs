/*
 * Dialog offering ways to get more of the four city resources. A row of category toggles selects
 * food, wood, ore or silver, and the base GetMoreDialog lists the shop entries whose item type
 * matches. The selected index comes from the Parameter on open and on show; it is written to the
 * toggles and then read back from them to choose the type. Labels show the player's city resources
 * and refresh on city data changes while the dialog is open.
 */
using System;
using UnityEngine;
using UI;
using DB;

public class GetMoreResourceDialog : GetMoreDialog
{
	public class Parameter : Dialog.DialogParameter
	{
		public int index;
	}
	
	[SerializeField]
	private UILabel m_Food;
	[SerializeField]
	private UILabel m_Wood;
	[SerializeField]
	private UILabel m_Ore;
	[SerializeField]
	private UILabel m_Silver;
	[SerializeField]
	private UIToggle[] m_Categories;
	
	/// <summary>
	/// Indexed the same as m_Categories: toggle 0 is food, 1 is wood, 2 is ore and 3 is silver.
	/// </summary>
	private ItemBag.ItemType[] m_Types = new ItemBag.ItemType[]{
		ItemBag.ItemType.food,
		ItemBag.ItemType.wood,
		ItemBag.ItemType.ore,
		ItemBag.ItemType.silver,
	};
	
	public void OnCategoryClicked()
	{
		int index = GetCategoryIndex();
		SetSelectedIndex(index);
	}
	
	private void OnResourcesUpdated(long cityId)
	{
		// Changes to other cities are ignored. Amounts are cast to long and shown in short
		// thousands form.
		if (cityId == PlayerData.inst.cityId)
		{
			CityData city = PlayerData.inst.playerCityData;
			long food = (long)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD);
			long wood = (long)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD);
			long ore = (long)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE);
			long silver = (long)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER);
		
			m_Food.text = Utils.FormatShortThousandsLong(food);
			m_Wood.text = Utils.FormatShortThousandsLong(wood);
			m_Ore.text = Utils.FormatShortThousandsLong(ore);
			m_Silver.text = Utils.FormatShortThousandsLong(silver);
		}
	}
	
	private void SwitchCategory()
	{
		int index = GetCategoryIndex();
		ItemBag.ItemType type = m_Types[index];
		UpdateData(Compare, type);
	}
	
	/// <summary>
	/// extra carries the ItemType boxed by SwitchCategory, and an entry passes when its item's
	/// configured type equals it.
	/// </summary>
	private static bool Compare(ShopStaticInfo shopInfo, object extra)
	{
		var itemInfo = ConfigManager.inst.DB_Items.GetItem (shopInfo.Item_InternalId);
		return itemInfo.Type == (ItemBag.ItemType)extra;
	}

	private void SetSelectedIndex(int index)
	{
		// All toggles are cleared first so that only the chosen one is on when SwitchCategory
		// reads the index back.
		foreach (UIToggle toggle in m_Categories)
		{
			toggle.Set(false);
		}
		
		m_Categories[index].Set(true);
		SwitchCategory();
	}
	
	/// <summary>
	/// Returns the first toggle that is on, or 0 (food) when none is.
	/// </summary>
	private int GetCategoryIndex()
	{
		for (int i = 0; i < m_Categories.Length; i++)
		{
			if (m_Categories[i].value)
			{
				return i;
			}
		}
		
		return 0;
	}

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);
		Parameter param = orgParam as Parameter;
		SetSelectedIndex(param.index);
		
		DBManager.inst.DB_City.onDataChanged += OnResourcesUpdated;
		OnResourcesUpdated(PlayerData.inst.cityId);
	}
	
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		Parameter param = orgParam as Parameter;
		// OnShow reapplies the passed index and refreshes the labels without adding another
		// listener.
		SetSelectedIndex(param.index);
		OnResourcesUpdated(PlayerData.inst.cityId);
	}
	
	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);		
		DBManager.inst.DB_City.onDataChanged -= OnResourcesUpdated;
	}
}
