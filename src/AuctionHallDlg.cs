/*
 * Shows the listings of one auction kind (public, world or non-public) in a scrolling table, plus
 * a detail panel for the item the player presses. OnOpen takes the kind from its parameter,
 * selects the matching tab, points the item pool at that kind's prefab and parent, subscribes to
 * the helper's data event and two server push ports, then builds the header and list. Each list
 * refresh returns every renderer to the pool and builds one per unexpired item, so nothing is
 * updated in place. The tabs switch _auctionType between public and world and reload from the
 * server. Bidding end and server pushes rebuild the list and then reset the detail panel to its
 * placeholder. OnClose releases the renderers and drops the subscriptions that AddEventHandler
 * added.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class AuctionHallDlg : Dialog
{
	/// <summary>
	/// If the opening parameter is not of this type, _auctionType keeps whatever value the field
	/// already held.
	/// </summary>
	public class Parameter : Dialog.DialogParameter
	{
		public AuctionHelper.AuctionType auctionType;
	}

	[SerializeField]
	private UIToggle[] _tabCategories;

	[SerializeField]
	private GameObject _objPanelTitle;

	[SerializeField]
	private GameObject _objTabTitle;

	[SerializeField]
	private UILabel _labelWorldAuctionItemCount;

	[SerializeField]
	private GameObject _worldAuctionHasGold;

	[SerializeField]
	private GameObject _noWorldAuctionGoodsHint;

	[SerializeField]
	private UIScrollView _worldAuctionScrollView;

	[SerializeField]
	private UITable _worldAuctionTable;

	public UILabel panelTitle;

	public UILabel panelLeftHint;

	public UILabel curGoldAmount;

	public UILabel returnGoldAmount;

	public UITexture auctionNpcBkg;

	public UIButton returnGoldButton;

	public HelpBtnComponent helpBtnComponent;

	//Detail
	public GameObject noItemDetailObj;

	public GameObject auctionItemDetailObj;

	// Detail - Item
	public GameObject auctionEquipmentDetailObj;

	public GameObject auctionEquipmentScrollDetailObj;

	public GameObject auctionArtifactDetailObj;

	public UITexture auctionItemTexture;

	public UILabel auctionItemName;

	public UILabel auctionItemDesc;

	public UITexture normalBackground;

	// Detail - Equipment
	public Transform equipmentSuitItemContainerForEquipment;

	public Transform equipmentGemItemContainerForEquipment;

	public UITable equipmentInfoContainer;

	public EquipmentBenefits benefitContent;

	public EquipmentComponent equipComponent;

	// Detail - EquipmentScroll
	public Transform equipmentSuitItemContainerForScroll;

	public Transform equipmentGemItemContainerForScroll;

	public UITable scrollInfoContainer;

	public EquipmentBenefits benefitScrollContent;

	public EquipmentComponent equipScrollComponent;

	public ItemIconRenderer equipScrollItemRenderer;

	public UILabel equipScrollName;

	// Detail - Artifact
	public UITexture artifactTexture;

	public UILabel artifactName;

	public UILabel artifactProtectTime;

	public UILabel artifactDesc;

	public EquipmentBenefits artifactBenefitContent;

	public UIScrollView artifactDetailScrollView;

	public UITable artifactDetailTable;

	// Item List
	public UIScrollView scrollView;

	public UITable table;

	public GameObject itemAuctionPrefab;

	public GameObject itemDarkAuctionPrefab;

	public GameObject itemWorldAuctionPrefab;

	public GameObject itemRoot;

	public GameObject _auctionDragView;

	public GameObject _worldAuctionDragView;

	/// <summary>
	/// Keys are indexes into the helper's list, not positions in the table, so expired items leave
	/// gaps in the keys. Each renderer in here is subscribed to this dialog's three renderer events
	/// until ClearData removes them.
	/// </summary>
	private Dictionary<int, AuctionItemRenderer> _itemDict = new Dictionary<int, AuctionItemRenderer>();

	public UIScrollView equipmentScrollView;

	public UIScrollView equipmentScrollScrollView;

	/// <summary>
	/// The pool is initialized again each time the auction kind changes, using the prefab and
	/// parent for that kind.
	/// </summary>
	private GameObjectPool _itemPool = new GameObjectPool();

	/// <summary>
	/// -1 until OnOpen picks a tab. OnTabToggleUpdate compares against it, so a toggle report for
	/// the tab already shown does not reload.
	/// </summary>
	private int _curPickedTab = -1;

	private List<EquipmentSuitItem> allEquipmentSuitItem = new List<EquipmentSuitItem>();

	private List<EquipmentGemItem> _allEquipmentGemItem = new List<EquipmentGemItem>();

	/// <summary>
	/// Decides which list, prefab, titles, help ID and server type are used. Only OnOpen and the
	/// two tab methods change it.
	/// </summary>
	private AuctionHelper.AuctionType _auctionType;

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		Parameter parameter = orgParam as Parameter;
		if (parameter != null)
		{
			_auctionType = parameter.auctionType;
		}
		if (_auctionType == AuctionHelper.AuctionType.PUBLIC_AUCTION || _auctionType == AuctionHelper.AuctionType.WORLD_AUCTION)
		{
			// Public maps to tab 0 and world to tab 1. The index is stored before the toggle is
			// turned on, so a tab update that reports this same index counts as no change.
			_curPickedTab = ((_auctionType != AuctionHelper.AuctionType.PUBLIC_AUCTION) ? 1 : 0);
			if (_curPickedTab < 0)
			{
				_tabCategories[0].value = true;
			}
			else if (_curPickedTab >= 0 && _curPickedTab < _tabCategories.Length)
			{
				_tabCategories[_curPickedTab].value = true;
			}
		}
		switch (_auctionType)
		{
		case AuctionHelper.AuctionType.PUBLIC_AUCTION:
			// World items go under the world table. The other two kinds use itemRoot.
			_itemPool.Initialize(itemAuctionPrefab, itemRoot);
			break;
		case AuctionHelper.AuctionType.WORLD_AUCTION:
			_itemPool.Initialize(itemWorldAuctionPrefab, _worldAuctionTable.gameObject);
			break;
		case AuctionHelper.AuctionType.NON_PUBLIC_AUCTION:
			_itemPool.Initialize(itemDarkAuctionPrefab, itemRoot);
			break;
		}
		// Subscriptions are made before the first UpdateUI. Every one of them must be removed in
		// RemoveEventHandler, which OnClose calls.
		AddEventHandler();
		UpdateUI(true);
		if (AuctionHelper.Instance.IsWorldAuctionOpen && _auctionType == AuctionHelper.AuctionType.PUBLIC_AUCTION)
		{
			// Requests world data with no callback while the public list is shown. ShowAuctionInfo
			// reads that data for the world tab badge, and the header refreshes only if the helper
			// raises onAuctionItemDataUpdated with refresh set to true.
			AuctionHelper.Instance.LoadAuctionData(AuctionHelper.AuctionType.WORLD_AUCTION, null);
		}
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		ClearData();
		RemoveEventHandler();
	}

	public void OnDrawReturnPressed()
	{
		// Sends the player uid and the numeric auction type. On success it zeroes the cached
		// return gold for this kind and refreshes only the header, not the list.
		Hashtable postData = new Hashtable();
		postData.Add("uid", PlayerData.inst.uid);
		postData.Add("type", (int)_auctionType);
		MessageHub.inst.GetPortByAction("auction:returnGold").SendRequest(postData, delegate(bool ret, object data)
		{
			if (ret)
			{
				AuctionHelper.Instance.ResetReturnGold2Zero(_auctionType);
				ShowAuctionInfo();
			}
		}, true);
	}

	public void OnGoldBtnPressed()
	{
		Utils.ShowIAPStore(null);
	}

	public void OnAuctionHistoryBtnPressed()
	{
		AuctionHallHistoryPopup.Parameter parameter = new AuctionHallHistoryPopup.Parameter();
		parameter.auctionType = _auctionType;
		UIManager.inst.OpenPopup("Auction/AuctionHallHistoryPopup", parameter);
	}

	public void OnAuctionDailyRecordPressed()
	{
		// The record popup opens only when the fetch succeeds. A failed fetch shows nothing here.
		AuctionHelper.Instance.ShowAuctionRecord(_auctionType, delegate(bool ret, List<AuctionRecordItemInfo> itemInfoList)
		{
			if (ret)
			{
				AuctionHallRecordPopup.Paramter paramter = new AuctionHallRecordPopup.Paramter();
				paramter.auctionType = _auctionType;
				paramter.auctionRecordItemInfoList = itemInfoList;
				UIManager.inst.OpenPopup("Auction/AuctionHallRecordPopup", paramter);
			}
		});
	}

	/// <summary>
	/// Only OnOpen passes true, which also resets both scroll views' positions. Later refreshes
	/// keep the current scroll position.
	/// </summary>
	private void UpdateUI(bool forceRefreshScrollView = false)
	{
		ShowAuctionInfo();
		ShowAuctionContent(forceRefreshScrollView);
	}

	private void ShowAuctionInfo()
	{
		// Both title objects are hidden first, so each case turns on only the one it needs. The
		// world case leaves _objPanelTitle hidden and panelTitle unchanged.
		NGUITools.SetActive(_objPanelTitle, false);
		NGUITools.SetActive(_objTabTitle, false);
		switch (_auctionType)
		{
		case AuctionHelper.AuctionType.PUBLIC_AUCTION:
			NGUITools.SetActive(_objTabTitle, AuctionHelper.Instance.IsWorldAuctionOpen);
			NGUITools.SetActive(_objPanelTitle, !AuctionHelper.Instance.IsWorldAuctionOpen);
			panelTitle.text = Utils.XLAT("exchange_auction_title");
			panelLeftHint.text = Utils.XLAT("exchange_auction_description");
			helpBtnComponent.ID = "help_auction_normal";
			SetNpc("npc_store_character");
			break;
		case AuctionHelper.AuctionType.WORLD_AUCTION:
			NGUITools.SetActive(_objTabTitle, true);
			panelLeftHint.text = Utils.XLAT("event_world_auction_description");
			helpBtnComponent.ID = "help_world_auction";
			SetNpc("npc_auction");
			break;
		case AuctionHelper.AuctionType.NON_PUBLIC_AUCTION:
			NGUITools.SetActive(_objPanelTitle, true);
			panelTitle.text = Utils.XLAT("exchange_black_market_title");
			panelLeftHint.text = Utils.XLAT("exchange_black_market_description");
			helpBtnComponent.ID = "help_auction_hidden";
			SetNpc("npc_store_character");
			break;
		}
		// Badge count is 1 when world return gold is pending, plus the number of world items whose
		// end time has not passed. With 50 gold pending and 3 items, one of them ended before the
		// server time, the count is 1 + 2 = 3. At 0 the label is hidden.
		int worldAuctionItemCount = ((AuctionHelper.Instance.GetReturnGoldAmount(AuctionHelper.AuctionType.WORLD_AUCTION) > 0) ? 1 : 0);
		List<AuctionItemInfo> auctionItemInfoList = AuctionHelper.Instance.GetAuctionItemInfoList(AuctionHelper.AuctionType.WORLD_AUCTION);
		if (auctionItemInfoList != null)
		{
			auctionItemInfoList = auctionItemInfoList.FindAll((AuctionItemInfo x) => x.itemRemainedTime >= NetServerTime.inst.ServerTimestamp);
		}
		if (auctionItemInfoList != null)
		{
			worldAuctionItemCount += auctionItemInfoList.Count;
		}
		_labelWorldAuctionItemCount.text = worldAuctionItemCount.ToString();
		NGUITools.SetActive(_labelWorldAuctionItemCount.gameObject, worldAuctionItemCount > 0);
		// Unlike the badge, the gold marker, amount and button below use the current _auctionType.
		NGUITools.SetActive(_worldAuctionHasGold, AuctionHelper.Instance.GetReturnGoldAmount(_auctionType) > 0);
		curGoldAmount.text = Utils.FormatThousands(PlayerData.inst.userData.currency.gold.ToString());
		returnGoldAmount.text = Utils.FormatThousands(AuctionHelper.Instance.GetReturnGoldAmount(_auctionType).ToString());
		returnGoldButton.isEnabled = AuctionHelper.Instance.GetReturnGoldAmount(_auctionType) > 0;
	}

	private void SetNpc(string image)
	{
		// Reloads the portrait only when no texture is set or its name differs from the bare image
		// name. This avoids reloading it on every refresh.
		if (auctionNpcBkg.mainTexture == null || auctionNpcBkg.mainTexture.name != image)
		{
			Utils.SetPortrait(auctionNpcBkg, "Texture/GUI_Textures/" + image);
		}
	}

	private void ShowAuctionContent(bool forceRefreshScrollView = false)
	{
		// Returns all current renderers to the pool before building new ones, so every call starts
		// from an empty table.
		ClearData();
		NGUITools.SetActive(scrollView.gameObject, false);
		NGUITools.SetActive(_worldAuctionScrollView.gameObject, false);
		NGUITools.SetActive(_auctionDragView, false);
		NGUITools.SetActive(_worldAuctionDragView, false);
		switch (_auctionType)
		{
		case AuctionHelper.AuctionType.PUBLIC_AUCTION:
		case AuctionHelper.AuctionType.NON_PUBLIC_AUCTION:
			NGUITools.SetActive(scrollView.gameObject, true);
			NGUITools.SetActive(_auctionDragView, true);
			break;
		case AuctionHelper.AuctionType.WORLD_AUCTION:
			NGUITools.SetActive(_worldAuctionScrollView.gameObject, true);
			NGUITools.SetActive(_worldAuctionDragView, true);
			break;
		}
		List<AuctionItemInfo> auctionItemInfoList = AuctionHelper.Instance.GetAuctionItemInfoList(_auctionType);
		if (auctionItemInfoList != null)
		{
			for (int i = 0; i < auctionItemInfoList.Count; i++)
			{
				// An item is kept while its end time is at or after server time. With an end time
				// of 1000, a server time of 1000 keeps it and 1001 skips it. Its key stays i, so
				// if item 1 expired the keys are 0 and 2.
				if (auctionItemInfoList[i].itemRemainedTime - NetServerTime.inst.ServerTimestamp >= 0)
				{
					AuctionItemRenderer value = CreateItemRenderer(auctionItemInfoList[i]);
					_itemDict.Add(i, value);
				}
			}
		}
		if (auctionItemInfoList != null)
		{
			// Filtered again only to count live items for the empty hint, which appears only for
			// the world auction.
			auctionItemInfoList = auctionItemInfoList.FindAll((AuctionItemInfo x) => x.itemRemainedTime >= NetServerTime.inst.ServerTimestamp);
		}
		NGUITools.SetActive(_noWorldAuctionGoodsHint, _auctionType == AuctionHelper.AuctionType.WORLD_AUCTION && (auctionItemInfoList == null || !(auctionItemInfoList.Count > 0)));
		Reposition(forceRefreshScrollView);
	}

	private void ClearData()
	{
		// Handlers are removed before the object goes back to the pool. Otherwise a reused
		// renderer would keep the old subscriptions, and CreateItemRenderer's += would make each
		// handler fire twice.
		foreach (KeyValuePair<int, AuctionItemRenderer> item in _itemDict)
		{
			item.Value.onAuctionBiddingSuccessed -= OnAuctionBiddingSuccessed;
			item.Value.onAuctionBiddingFinished -= OnAuctionBiddingFinished;
			item.Value.onAuctionItemPressed -= OnAuctionItemPressed;
			item.Value.ClearData();
			GameObject go = item.Value.gameObject;
			go.SetActive(false);
			_itemPool.Release(go);
		}
		_itemDict.Clear();
		_itemPool.Clear();
	}

	private void Reposition(bool forceRefreshScrollView = false)
	{
		// Only the non-public table gets a negative vertical padding, which pulls its rows closer.
		// Both tables are repositioned whichever one is visible.
		if (_auctionType == AuctionHelper.AuctionType.NON_PUBLIC_AUCTION)
		{
			table.padding.y = -100f;
		}
		table.repositionNow = true;
		table.Reposition();
		_worldAuctionTable.repositionNow = true;
		_worldAuctionTable.Reposition();
		if (forceRefreshScrollView)
		{
			scrollView.ResetPosition();
			_worldAuctionScrollView.ResetPosition();
		}
	}

	private AuctionItemRenderer CreateItemRenderer(AuctionItemInfo itemInfo)
	{
		// The parent is picked from the kind again here. Public and non-public items go under
		// table, not under the itemRoot passed to Initialize.
		GameObject parent = ((_auctionType == AuctionHelper.AuctionType.WORLD_AUCTION) ? _worldAuctionTable.gameObject : table.gameObject);
		GameObject go = _itemPool.AddChild(parent);
		go.SetActive(true);
		AuctionItemRenderer itemRenderer = go.GetComponent<AuctionItemRenderer>();
		itemRenderer.SetData(_auctionType, itemInfo);
		itemRenderer.onAuctionBiddingSuccessed += OnAuctionBiddingSuccessed;
		itemRenderer.onAuctionBiddingFinished += OnAuctionBiddingFinished;
		itemRenderer.onAuctionItemPressed += OnAuctionItemPressed;
		return itemRenderer;
	}

	private void OnAuctionItemPressed(AuctionItemInfo itemInfo)
	{
		if (itemInfo == null)
		{
			return;
		}
		// Clears the selection effect on every renderer first. An item type with no case below
		// leaves the current detail panel as it is.
		HideAuctionItemSelectedEffects();
		AuctionHelper.AuctionItemType auctionItemType = AuctionHelper.Instance.GetAuctionItemType(itemInfo);
		switch (auctionItemType)
		{
		case AuctionHelper.AuctionItemType.PROPS:
			ShowAuctionPropsDetail(itemInfo);
			break;
		case AuctionHelper.AuctionItemType.EQUIPMENT:
		case AuctionHelper.AuctionItemType.DK_EQUIPMENT:
			ShowAuctionEquipmentDetail(itemInfo);
			break;
		case AuctionHelper.AuctionItemType.EQUIPMENT_SCROLL:
		case AuctionHelper.AuctionItemType.DK_EQUIPMENT_SCROLL:
			ShowAuctionEquipmentScrollDetail(itemInfo);
			break;
		case AuctionHelper.AuctionItemType.ARTIFACT:
			ShowAuctionArtifactDetail(itemInfo);
			break;
		}
	}

	private void HideAuctionItemSelectedEffects()
	{
		foreach (KeyValuePair<int, AuctionItemRenderer> item in _itemDict)
		{
			item.Value.HideItemSelectedEffects();
		}
	}

	private void HideAllAuctionDetail()
	{
		NGUITools.SetActive(noItemDetailObj, false);
		NGUITools.SetActive(auctionItemDetailObj, false);
		NGUITools.SetActive(auctionEquipmentDetailObj, false);
		NGUITools.SetActive(auctionEquipmentScrollDetailObj, false);
		NGUITools.SetActive(auctionArtifactDetailObj, false);
	}

	private void ShowAuctionPropsDetail(AuctionItemInfo itemInfo)
	{
		HideAllAuctionDetail();
		ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(itemInfo.itemId);
		if (item != null)
		{
			Utils.SetItemName(auctionItemName, item.internalId);
			auctionItemDesc.text = item.LocDescription;
			Utils.SetItemBackground(normalBackground, item.internalId);
			BuilderFactory.Instance.HandyBuild(auctionItemTexture, item.ImagePath);
		}
		// The panel is shown even when the item lookup fails.
		NGUITools.SetActive(auctionItemDetailObj, true);
	}

	private void ShowAuctionEquipmentDetail(AuctionItemInfo itemInfo)
	{
		HideAllAuctionDetail();
		AuctionHelper.AuctionItemType auctionItemType = AuctionHelper.Instance.GetAuctionItemType(itemInfo);
		// Hero is the default bag. Only DK_EQUIPMENT switches to the DragonKnight config tables.
		BagType bt = BagType.Hero;
		switch (auctionItemType)
		{
		case AuctionHelper.AuctionItemType.EQUIPMENT:
			bt = BagType.Hero;
			break;
		case AuctionHelper.AuctionItemType.DK_EQUIPMENT:
			bt = BagType.DragonKnight;
			break;
		}
		ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(itemInfo.itemId);
		if (item != null)
		{
			// The property key is the item ID plus "_0", so ID 1234 looks up "1234_0".
			ShowEquipmentDetails(item.ID + "_0", bt, false);
		}
	}

	private void ShowAuctionEquipmentScrollDetail(AuctionItemInfo itemInfo)
	{
		HideAllAuctionDetail();
		AuctionHelper.AuctionItemType auctionItemType = AuctionHelper.Instance.GetAuctionItemType(itemInfo);
		BagType bt = BagType.Hero;
		switch (auctionItemType)
		{
		case AuctionHelper.AuctionItemType.EQUIPMENT_SCROLL:
			bt = BagType.Hero;
			break;
		case AuctionHelper.AuctionItemType.DK_EQUIPMENT_SCROLL:
			bt = BagType.DragonKnight;
			break;
		}
		ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(itemInfo.itemId);
		if (item != null)
		{
			// A scroll reaches its equipment through the scroll config's equipmenID. If either
			// lookup fails, no detail panel is activated.
			ConfigEquipmentScrollInfo configEquipmentScrollInfo = ConfigManager.inst.GetEquipmentScroll(bt).GetDataByItemID(item.internalId);
			if (configEquipmentScrollInfo != null)
			{
				ConfigEquipmentMainInfo data = ConfigManager.inst.GetEquipmentMain(bt).GetData(configEquipmentScrollInfo.equipmenID);
				if (data != null)
				{
					ShowEquipmentDetails(data.ID + "_0", bt, true);
				}
				equipScrollItemRenderer.ItemId = itemInfo.itemId;
				equipScrollName.text = item.LocName;
				// Copies the color from the scroll component's name label, which
				// ShowEquipmentDetails has just fed when the main data was found.
				equipScrollName.color = equipScrollComponent.equipmentScrollName.color;
			}
		}
	}

	private void ShowEquipmentDetails(string equipmentId, BagType bagType, bool isEquipmentScroll = false)
	{
		// If no property data matches, nothing is shown, because the caller has already hidden
		// every detail panel.
		ConfigEquipmentPropertyInfo data = ConfigManager.inst.GetEquipmentProperty(bagType).GetData(equipmentId);
		if (data != null)
		{
			Transform parent = null;
			if (isEquipmentScroll)
			{
				NGUITools.SetActive(auctionEquipmentScrollDetailObj, true);
				parent = equipmentSuitItemContainerForScroll;
				equipScrollComponent.FeedData(new EquipmentComponentData(data.equipID, 0, bagType, 0L));
				UpdateEquipmentGem(bagType, data.equipID, equipmentGemItemContainerForScroll, equipmentScrollScrollView);
				UpdateEquipmentSuitBenefit(bagType, data.equipID, parent);
				// In the scroll layout, the benefit list is filled 0.01 seconds later. The
				// equipment layout below fills it at once.
				Utils.ExecuteInSecs(0.01f, delegate
				{
					benefitScrollContent.Init(data.benefits);
				});
			}
			else
			{
				NGUITools.SetActive(auctionEquipmentDetailObj, true);
				equipComponent.FeedData(new EquipmentComponentData(data.equipID, 0, bagType, 0L));
				parent = equipmentSuitItemContainerForEquipment;
				benefitContent.Init(data.benefits);
				UpdateEquipmentGem(bagType, data.equipID, equipmentGemItemContainerForEquipment, equipmentScrollView);
				UpdateEquipmentSuitBenefit(bagType, data.equipID, parent);
			}
			// Both branches end with this coroutine, which repositions the info table 0.05 seconds
			// later so the layout includes the gem, suit and benefit children just added.
			StartCoroutine(Delay2ShowEquipmentDetail(0.05f, isEquipmentScroll, bagType, data.equipID, parent));
		}
	}

	private void ShowAuctionArtifactDetail(AuctionItemInfo itemInfo)
	{
		HideAllAuctionDetail();
		ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(itemInfo.itemArtifactId);
		if (artifactInfo != null)
		{
			BuilderFactory.Instance.HandyBuild(artifactTexture, artifactInfo.ImagePath);
			artifactName.text = artifactInfo.Name;
			// The protection time is a fixed value here, not read from artifactInfo.
			artifactProtectTime.text = Utils.FormatTime(259200, false);
			artifactDesc.text = artifactInfo.Description;
			artifactBenefitContent.Init(artifactInfo.benefits);
			// Repositions the table and resets the scroll only after a short delay, once the
			// benefit rows from Init exist.
			Utils.ExecuteInSecs(0.01f, delegate
			{
				artifactDetailTable.repositionNow = true;
				artifactDetailTable.Reposition();
				artifactDetailScrollView.ResetPosition();
			});
		}
		NGUITools.SetActive(auctionArtifactDetailObj, true);
	}

	private IEnumerator Delay2ShowEquipmentDetail(float delayTime, bool isEquipmentScroll, BagType bagType, int equipmentId, Transform parent)
	{
		// Activates the panel again in case another detail panel was opened during the wait. The
		// remaining parameters do not affect what it does.
		yield return new WaitForSeconds(delayTime);
		if (isEquipmentScroll)
		{
			NGUITools.SetActive(auctionEquipmentScrollDetailObj, true);
			scrollInfoContainer.repositionNow = true;
			scrollInfoContainer.Reposition();
		}
		else
		{
			NGUITools.SetActive(auctionEquipmentDetailObj, true);
			equipmentInfoContainer.repositionNow = true;
			equipmentInfoContainer.Reposition();
		}
	}

	/// <summary>
	/// Every caller passes 0.01 seconds, so after a refresh the placeholder replaces any open
	/// detail almost at once.
	/// </summary>
	private IEnumerator HideAuctionItemDetail(float delay = 5f)
	{
		yield return new WaitForSeconds(delay);
		HideAllAuctionDetail();
		NGUITools.SetActive(noItemDetailObj, true);
	}

	/// <summary>
	/// A successful bid triggers no UI work here. Refreshes come from OnAuctionBiddingFinished or
	/// from server pushes.
	/// </summary>
	private void OnAuctionBiddingSuccessed()
	{
	}

	private void OnAuctionBiddingFinished()
	{
		// Rebuilds the list without resetting the scroll, then shows the placeholder in place of
		// the now stale detail.
		UpdateUI();
		StartCoroutine(HideAuctionItemDetail(0.01f));
	}

	private void OnAuctionDataUpdated(bool refresh)
	{
		// Only the header is refreshed. The list keeps its renderers.
		if (refresh)
		{
			ShowAuctionInfo();
		}
	}

	private void AddEventHandler()
	{
		AuctionHelper.Instance.onAuctionItemDataUpdated += OnAuctionDataUpdated;
		MessageHub.inst.GetPortByAction("auction_update").AddEvent(OnPushAuctionUpdate);
		MessageHub.inst.GetPortByAction("world_auction_update").AddEvent(OnPushWorldAuctionUpdate);
	}

	private void RemoveEventHandler()
	{
		AuctionHelper.Instance.onAuctionItemDataUpdated -= OnAuctionDataUpdated;
		MessageHub.inst.GetPortByAction("auction_update").RemoveEvent(OnPushAuctionUpdate);
		MessageHub.inst.GetPortByAction("world_auction_update").RemoveEvent(OnPushWorldAuctionUpdate);
	}

	private void OnPushAuctionUpdate(object orgData)
	{
		Hashtable data = orgData as Hashtable;
		// A push only counts when its "type" matches the kind on screen. If the type cannot be
		// parsed, TryParse leaves 0 and the push is compared as 0.
		if (data["type"] != null)
		{
			int auctionType = 0;
			int.TryParse(data["type"].ToString(), out auctionType);
			if (auctionType == (int)_auctionType)
			{
				// The helper applies the pushed data first, so UpdateUI reads the new list.
				AuctionHelper.Instance.UpdateData(_auctionType, data, false, true);
				UpdateUI();
				StartCoroutine(HideAuctionItemDetail(0.01f));
			}
		}
	}

	private void OnPushWorldAuctionUpdate(object orgData)
	{
		// The payload is ignored. The world list is reloaded from the server, and only while the
		// world kind is on screen.
		if (_auctionType == AuctionHelper.AuctionType.WORLD_AUCTION)
		{
			AuctionHelper.Instance.LoadAuctionData(_auctionType, delegate(bool ret, object data)
			{
				// Unity's overloaded == makes a destroyed component's gameObject compare equal to
				// null, so a reply that arrives after the dialog is gone changes nothing.
				if (ret && base.gameObject != null)
				{
					UpdateUI();
					StartCoroutine(HideAuctionItemDetail(0.01f));
				}
			});
		}
	}

	private void ClearEquipmentSuitItem()
	{
		foreach (EquipmentSuitItem item in allEquipmentSuitItem)
		{
			if (item != null)
			{
				// Destroy waits until the end of the frame, so the item is unparented first. That
				// way a table reposition in the same frame no longer counts it.
				item.transform.parent = null;
				Object.Destroy(item.gameObject);
			}
		}
		allEquipmentSuitItem.Clear();
	}

	private void UpdateEquipmentSuitBenefit(BagType bagType, int equipmentId, Transform parent)
	{
		ClearEquipmentSuitItem();
		ConfigEquipmentMainInfo data = ConfigManager.inst.GetEquipmentMain(bagType).GetData(equipmentId);
		// A suitGroup of 0 means the equipment has no suit, so no suit item is created.
		if (data != null && data.suitGroup != 0)
		{
			GameObject go = Object.Instantiate(AssetManager.Instance.HandyLoad("Prefab/UI/Common/EquipmentSuitItem")) as GameObject;
			// The parent is set while keeping world position, then the local scale and position
			// are reset so the item sits at the container's origin at unit scale.
			go.transform.SetParent(parent, true);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.SetActive(true);
			EquipmentSuitItem suitItem = go.GetComponent<EquipmentSuitItem>();
			suitItem.SetData(bagType, data.suitGroup);
			allEquipmentSuitItem.Add(suitItem);
		}
	}

	private void ClearEquipmentGemItem()
	{
		foreach (EquipmentGemItem item in _allEquipmentGemItem)
		{
			item.transform.parent = null;
			Object.Destroy(item.gameObject);
		}
		_allEquipmentGemItem.Clear();
	}

	private void UpdateEquipmentGem(BagType bagType, int equipmentInternalId, Transform parent, UIScrollView scrollView)
	{
		// Exactly one gem item is created per call, after the previous ones are destroyed.
		ClearEquipmentGemItem();
		GameObject go = Object.Instantiate(AssetManager.Instance.HandyLoad("Prefab/UI/Common/EquipmentGemItem")) as GameObject;
		go.transform.SetParent(parent, true);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.SetActive(true);
		EquipmentGemItem gemItem = go.GetComponent<EquipmentGemItem>();
		gemItem.SetData(bagType, equipmentInternalId, scrollView);
		_allEquipmentGemItem.Add(gemItem);
	}

	public void OnTabToggleUpdate()
	{
		int pickedTabIndex = GetPickedTabIndex();
		// Ignored when no tab is on (-1) or when the picked tab is already shown. Index 0 shows
		// public and any higher index shows world.
		if (pickedTabIndex != _curPickedTab && pickedTabIndex >= 0)
		{
			_curPickedTab = pickedTabIndex;
			if (_curPickedTab <= 0)
			{
				ShowTab0Content();
			}
			else
			{
				ShowTab1Content();
			}
			StartCoroutine(HideAuctionItemDetail(0.01f));
		}
	}

	private int GetPickedTabIndex()
	{
		// Returns the first toggle that is on, so if several are on the lowest index wins.
		for (int i = 0; i < _tabCategories.Length; i++)
		{
			if (_tabCategories[i].value)
			{
				return i;
			}
		}
		return -1;
	}

	private void ShowTab0Content()
	{
		_auctionType = AuctionHelper.AuctionType.PUBLIC_AUCTION;
		// The old renderers are released before the pool is re-pointed at the new prefab, so
		// pooled objects of the previous kind are not handed out. The list stays empty until the
		// load succeeds.
		ClearData();
		_itemPool.Initialize(itemAuctionPrefab, itemRoot);
		AuctionHelper.Instance.LoadAuctionData(_auctionType, delegate(bool ret, object data)
		{
			if (ret && base.gameObject != null)
			{
				UpdateUI();
			}
		}, true);
	}

	private void ShowTab1Content()
	{
		_auctionType = AuctionHelper.AuctionType.WORLD_AUCTION;
		ClearData();
		_itemPool.Initialize(itemWorldAuctionPrefab, _worldAuctionTable.gameObject);
		AuctionHelper.Instance.LoadAuctionData(_auctionType, delegate(bool ret, object data)
		{
			if (ret && base.gameObject != null)
			{
				UpdateUI();
			}
		}, true);
	}
}
