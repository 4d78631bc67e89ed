/*
 * Shop panel that lists items for sale in rows of two inside a recycling UIWrapContent, with one
 * scroll view and one wrap content per category tab. CreateDatas groups the sorted shop entries
 * into datas, keyed by row index. The first time a tab is shown, UpdateUI builds up to five group
 * renderers, and after that the wrap content calls InitGroup to fill rows as they scroll.
 * Selecting an item in a group shows its detail icon in place of the normal tip and clears the
 * highlights in other groups.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;

public class ShopDlg : MonoBehaviour
{
	public UIButtonBar buttonBar;
	/// <summary>
	/// Indexed by the button bar's selection. Index 0 is sent as an empty category rather than as
	/// its label.
	/// </summary>
	private string[] SHOPITEM_CATEGORIES 	= {"all", "general", "resources", "speed up", "combat", "chest"};
	/// <summary>
	/// Tabs whose wrap content has already been set up. An entry is added once per tab and is never
	/// removed here.
	/// </summary>
	private Dictionary<int, bool> isInits = new Dictionary<int, bool>();
	private bool init;
	public IconGroup group;
	public UIScrollView[] scrollViews;
	public UIWrapContent[] contents;
	public ShopItemGroupRenderer groupPrefab;
	public Icon shopItemDetail;
	public UILabel normalTip;
	
	/// <summary>
	/// Maps a row index to up to two shop internal ids.
	/// </summary>
	Dictionary<int,List<int>> datas = new Dictionary<int,List<int>>();
	List<ShopItemGroupRenderer> groupList = new List<ShopItemGroupRenderer>();
	private GameObjectPool pools = new GameObjectPool();
	
	/// <summary>
	/// The wrap content runs rows downward with negative indices (maxIndex 0, minIndex negative),
	/// so realIndex -2 becomes row 2. A recycled renderer that was highlighted loses its highlight,
	/// and the detail panel goes back to the tip. Rows with no data keep whatever they showed
	/// before.
	/// </summary>
	private void InitGroup(GameObject go, int index,  int realIndex)
	{
		realIndex = Mathf.Abs(realIndex);
		ShopItemGroupRenderer renderer = go.GetComponent<ShopItemGroupRenderer>();

		if(renderer.Selected)
		{
			renderer.HideHightLight();
			NGUITools.SetActive(shopItemDetail.gameObject, false);
			NGUITools.SetActive(normalTip.gameObject, true);
		}
	
		if(datas.ContainsKey(realIndex))
		{
			List<int> data = datas[realIndex];
			renderer.SetData(data.ToArray());
		}
	}
	
	/// <summary>
	/// scrollViews and contents must line up one to one with the button bar tabs.
	/// </summary>
	private UIScrollView ScrollView
	{
		get{
			return scrollViews[buttonBar.SelectedIndex];		
		}																							   
	}
	
	private UIWrapContent Content
	{
		get
		{
			return contents[buttonBar.SelectedIndex];		
		}
	}
	
	private int SelectedIndex
    {
        get
        {
            return this.buttonBar.SelectedIndex;
        }
		set{buttonBar.SelectedIndex = value;}
    }
	
	void Start ()
	{
		Init();
	}
	
	/// <summary>
	/// Wires the button bar and the pool only once. Dispose resets the flag, so the next Refresh
	/// wires them again.
	/// </summary>
	private void Init()
	{
		if (!init)
		{
			init = true;
			buttonBar.OnSelectedHandler = OnSelectedHandler;
			pools.Initialize(groupPrefab.gameObject, gameObject);
		}
	}

	public void Dispose()
	{
		group.Dispose();
		shopItemDetail.Dispose();
		init = false;
		pools.Clear();
	}
	
	void OnSelectedHandler(int index)
	{
		UpdateUI();
	}

	private void Clear()
	{
		for(int i = 0; i < groupList.Count; i++)
		{
			groupList[i].Dispose();
		}
		groupList.Clear();

	}
	
	/// <summary>
	/// Falls back to the first tab when nothing is selected.
	/// </summary>
	public void Refresh()
	{
		Init();
		if(SelectedIndex == -1)
		{
			SelectedIndex = 0;
		}
	}
	
	private void SetView()
	{
		for(int i = 0; i < scrollViews.Length; i++)
		{
			NGUITools.SetActive(scrollViews[i].gameObject, false);
		}
		NGUITools.SetActive(ScrollView.gameObject, true);
	}

	/// <summary>
	/// Hides the detail panel, regroups the data for the current tab and shows only that tab's
	/// scroll view. The first time a tab is shown, the wrap range runs from 0 down to -(rows-1);
	/// for example, 5 items make 3 rows and minIndex -2, while 0 or 1 rows give minIndex -1. At
	/// most five groups (i from 0 to 4) are created and filled directly, and then onInitializeItem
	/// takes over.
	/// </summary>
	private void UpdateUI()
	{
		NGUITools.SetActive(shopItemDetail.gameObject, false);
		NGUITools.SetActive(normalTip.gameObject, true);
		CreateDatas();
		SetView();
		
		if(!isInits.ContainsKey(buttonBar.SelectedIndex))
		{
			isInits.Add(buttonBar.SelectedIndex, true);
			if(datas.Count > 1)
			{
				Content.minIndex = -(datas.Count -1);
				Content.maxIndex = 0;
			}
			else
			{
				Content.minIndex = -1;
				Content.maxIndex = 0;
			}
		
			for(int i = 0; i < datas.Count; i++)
			{
				if(datas.ContainsKey(i))
				{
					ShopItemGroupRenderer group = GetGroup();
					InitGroup(group.gameObject, 0, i);
				}
				
				//optimize time 
				//no need create more shotItemGroupRenderer
				if(i == 4)
					break;
			}
			Content.onInitializeItem += InitGroup;
			Content.enabled = true;
			Content.SortBasedOnScrollMovement();
			Content.WrapContent();
			Utils.ExecuteInSecs(0.001f, delegate() {
				ScrollView.ResetPosition();
			});
		}
		
		ScrollView.ResetPosition();

	}

	/// <summary>
	/// Adds a new group under the current tab's wrap content, sends its selections to
	/// OnViewShopItemDetail, and records it in groupList so Clear can dispose it.
	/// </summary>
	private ShopItemGroupRenderer GetGroup()
	{
		GameObject go =  NGUITools.AddChild(Content.gameObject, this.groupPrefab.gameObject);
		ShopItemGroupRenderer group = go.GetComponent<ShopItemGroupRenderer>();
		group.OnSelectedHandler = OnViewShopItemDetail;
		groupList.Add(group);
		NGUITools.SetActive(go, true);
		return group;
	}
	
	/// <summary>
	/// Deselects every icon in group except the one passed in.
	/// </summary>
	private void OnSelectedHandler(ShopItemRenderer selected)
	{
		for(int i = 0; i < group.TotalIcons.Count; i++)
		{
			ShopItemRenderer render = group.TotalIcons[i] as ShopItemRenderer;
			if(selected != render)
			{
				render.Selected = false;
			}
		}
	}

	/// <summary>
	/// Keeps a single highlight across groups by clearing every group that does not hold shopId.
	/// The detail icon is fed even when view is false.
	/// </summary>
	void OnViewShopItemDetail(bool view, int shopId)
	{
		NGUITools.SetActive(shopItemDetail.gameObject, view);
		NGUITools.SetActive(normalTip.gameObject, !view);
		shopItemDetail.FeedData(GetIconData(shopId));
		
		for(int i = 0; i < groupList.Count; i++ )
		{
			if(!groupList[i].Contains(shopId))
			{
				groupList[i].HideHightLight();
			}
		}
	}

	/// <summary>
	/// Here IconData.Data holds an item internal id (see GetIconData), which is used to place the
	/// tooltip at the icon border.
	/// </summary>
	private void OnIconClick(Icon icon)
	{
		IconData data = icon.data as IconData;
		if(data != null && data.Data != null)
		{
			int internalId = (int)data.Data;
			Utils.ShowItemTip(internalId, icon.mBorder);
		}
	}
	
	private void OnIconPress(Icon icon)
	{
		IconData data = icon.data as IconData;
		if(data != null && data.Data != null)
		{
			int internalId = (int)data.Data;
			Utils.DelayShowTip(internalId, icon.mBorder);
		}
	}
	
	private void OnIconRelease(Icon icon)
	{
		Utils.StopShowItemTip();
	}

	/// <summary>
	/// Takes a shop internal id but stores the item internal id in Data, whereas
	/// ShopItemGroupRenderer.GetIconData stores the shop id.
	/// </summary>
	private IconData GetIconData(int shopId)
	{
		ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopId);
		ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
		IconData iconData = new IconData();
		iconData.image = itemInfo.ImagePath;
		iconData.Data = shopInfo.Item_InternalId;
		iconData.contents = new string[2];
		iconData.contents[0] = itemInfo.LocName;
		iconData.contents[1] = itemInfo.LocDescription;
		return iconData;
	}
	
	/// <summary>
	/// Pairs the sorted entries into rows: entries a to e give {0:[a,b], 1:[c,d], 2:[e]}. With an
	/// even count, the trailing empty list is never added. With no entries, datas stays empty.
	/// </summary>
	private void CreateDatas()
	{
		datas.Clear();
		
		string category = SHOPITEM_CATEGORIES[SelectedIndex];
		if (SelectedIndex == 0)
			category = string.Empty;
		
		List<ShopStaticInfo> itemInfos = ItemBag.Instance.GetCurrentSaleShopItems("shop", category);
		itemInfos.Sort(this.CompareShopItem);
		
		List<int> subIds =  new List<int>();
		
		int index = 0;
		for(int i = 0; i < itemInfos.Count; i++)
		{
			if(subIds.Count < 2)
			{
				subIds.Add(itemInfos[i].internalId);
				if(subIds.Count == 2)
				{
					datas.Add(index, subIds);
					index++;
					subIds = new List<int>();
				}
			}
		}
		if(itemInfos.Count % 2 > 0)
		{
			datas.Add(index, subIds);
		}
	}
	
	/// <summary>
	/// Builds one IconData per current sale entry, in priority order and without grouping.
	/// </summary>
	private List<IconData> GetIconDatas()
	{
		string category = SHOPITEM_CATEGORIES[SelectedIndex];
		if (SelectedIndex == 0)
			category = string.Empty;
		
		List<ShopStaticInfo> itemInfos = ItemBag.Instance.GetCurrentSaleShopItems("shop", category);
		itemInfos.Sort(this.CompareShopItem);
		
		List<IconData> icons =  new List<IconData>();
		
		for(int i = 0; i < itemInfos.Count; i++)
		{
			icons.Add(GetIconData(itemInfos[i].internalId));
		}
		return icons;
	}
	
	/// <summary>
	/// Orders by ascending Priority.
	/// </summary>
	private int CompareShopItem(ShopStaticInfo a, ShopStaticInfo b)
	{
		return a.Priority.CompareTo(b.Priority);
	}
}
