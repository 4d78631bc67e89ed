/*
 * Builds a grid of requirement buttons from a RequireComponentData. Init clears the grid, walks
 * each RequireElement, looks up how much the player has of the item, equipment scroll, steel or
 * forge queue, and passes the icon, have and need to AddRequirement. AddRequirement clones the
 * prefab for that requirement type into the grid, rewires its get-more button to the given
 * delegate, and fills the ConstructionRequirementBtn with a have/need string whose have part turns
 * red when short. The item case also stores shop info on the button, so GetMoreOfItemPressed can
 * open a buy popup, while the steel button opens the steel items dialog. The bag type carried by
 * the data selects the scroll config and the forge queue.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;

namespace UICompnent
{
    public class RequireComponent : ComponentRenderBase
    {
        public GameObject mQueueFullReqBtn;
        public GameObject mBuildingReqBtn;
        public GameObject mWoodReqBtn;
        public GameObject mFoodReqBtn;
        public GameObject mSilverReqBtn;
        public GameObject mOreReqBtn;
        public GameObject mItemReqBtn;
        public GameObject mBuildLimitReqBtn;
		public GameObject mSteelReqBtn;
        public GameObject mRewardHeader;
        public GameObject mRewardHeroXP;
        public GameObject mRewardPower;
		public GameObject mRewardDefault;
		public GameObject mScrollReqBtn;
		public UIGrid grid;

        public override void Init()
        {
            // data must be a RequireComponentData; the bag type and requirement list are read from
            // it below.
            RequireComponentData param = data as RequireComponentData;

            // The grid is cleared first, so running Init again rebuilds the buttons instead of
            // adding more.
            ClearGrid();

            List<RequireComponentData.RequireElement> reqs = param.GetRequires();
            for (int i = 0; i < reqs.Count; ++i)
            {
                // Only ITEM, SCROLL, STEEL and QUEUE are handled here; elements of any other type
                // add no button.
                switch (reqs[i].type)
                {
                    case RequireComponentData.Requirement.ITEM:
                        int itemId = reqs[i].internalID;
                        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(itemId);
                        // An item id with no config entry is skipped and adds no button.
                        if (item != null)
                        {
                            int have = ItemBag.Instance.GetItemCount(itemId);
                            int need = (int)reqs[i].need;

                            string icon = item.ImagePath;
                            // The item id is passed as a string in the name slot, and
                            // AddRequirement parses it back to look up the shop entry and the
                            // display name.
                            AddRequirement(RequireComponentData.Requirement.ITEM, icon, itemId.ToString(), (int)have, (int)need, new EventDelegate(GetMoreOfItemPressed), reqs[i].showOwnMessage);
                        }
                        break;
					
					case RequireComponentData.Requirement.SCROLL:
						int scrollInternalID = reqs[i].internalID;
						// Scroll config is per bag type. The have count uses the scroll's item id,
						// but the name slot carries the scroll's internal id, which AddRequirement
						// looks up again.
						ConfigEquipmentScrollInfo scrollInfo = ConfigManager.inst.GetEquipmentScroll(param.GetBagType()).GetData(scrollInternalID);
						if (scrollInfo != null)
						{
							ItemStaticInfo temItem = ConfigManager.inst.DB_Items.GetItem(scrollInfo.itemID);
							int have = ItemBag.Instance.GetItemCount(scrollInfo.itemID);
							int need = (int)reqs[i].need;
							string icon = scrollInfo.ImagePath(param.GetBagType());
							AddRequirement(RequireComponentData.Requirement.SCROLL, icon, scrollInternalID.ToString(), (int)have, (int)need, new EventDelegate(GetMoreOfItemPressed), reqs[i].showOwnMessage);
						}
						break;
					
					case RequireComponentData.Requirement.STEEL:
						string steelIconPath = "Texture/BuildingConstruction/steel_icon";
						// Steel comes from the player's currency, truncated to int. The need is
						// passed on as a long without a cast.
						int steelHave = (int)PlayerData.inst.userData.currency.steel;
						AddRequirement(RequireComponentData.Requirement.STEEL, steelIconPath, null, steelHave, reqs[i].need, new EventDelegate(OnGetMoreSteelBtnPressed), reqs[i].showOwnMessage);
						break;
					
					case RequireComponentData.Requirement.QUEUE:
						string queueIconPath = "Texture/BuildingConstruction/item_speed_ups";
						// The forge queue count for this bag type goes in as the amount;
						// AddRequirement's QUEUE case fills no details.
						int own = EquipmentManager.Instance.GetOwnForgeQueue(param.GetBagType());
						AddRequirement(RequireComponentData.Requirement.QUEUE, queueIconPath,null, own, (int)reqs[i].need, new EventDelegate(OnGetMoreSteelBtnPressed), reqs[i].showOwnMessage);
						break;
                }
            }
            
            // This asks the grid to lay out the new children on its next update.
            grid.repositionNow = true;
        }

        public override void Dispose()
        {

        }

        /// <summary>
        /// requirement must not be NONE, since only the ten other values select a prefab. For ITEM
        /// and SCROLL, name must be a numeric id string. amount and need are doubles, and they are
        /// cast to long for display.
        /// </summary>
        public GameObject AddRequirement(RequireComponentData.Requirement requirement, string icon, string name, double amount, double need, EventDelegate ed = null, bool showOwnMessage = true)
        {
			RequireComponentData param = data as RequireComponentData;

            GameObject requireBtn = null;
            switch (requirement)
            {
                case RequireComponentData.Requirement.FOOD:
                    requireBtn = NGUITools.AddChild(grid.gameObject, mFoodReqBtn);
                    break;
                case RequireComponentData.Requirement.WOOD:
                    requireBtn = NGUITools.AddChild(grid.gameObject, mWoodReqBtn);
                    break;
                case RequireComponentData.Requirement.SILVER:
                    requireBtn = NGUITools.AddChild(grid.gameObject, mSilverReqBtn);
                    break;
                case RequireComponentData.Requirement.ORE:
                    requireBtn = NGUITools.AddChild(grid.gameObject, mOreReqBtn);
                    break;
                case RequireComponentData.Requirement.QUEUE:
                    requireBtn = NGUITools.AddChild(grid.gameObject, mQueueFullReqBtn);
                    break;
                case RequireComponentData.Requirement.LIMIT:
                    requireBtn = NGUITools.AddChild(grid.gameObject, mBuildLimitReqBtn);
                    break;
                case RequireComponentData.Requirement.BUILDING:
                    requireBtn = NGUITools.AddChild(grid.gameObject, mBuildingReqBtn);
                    break;
                case RequireComponentData.Requirement.ITEM:
                    requireBtn = NGUITools.AddChild(grid.gameObject, mItemReqBtn);
                    break;
				case RequireComponentData.Requirement.STEEL:
                    requireBtn = NGUITools.AddChild(grid.gameObject, mSteelReqBtn);
                    break;
				case RequireComponentData.Requirement.SCROLL:
					requireBtn = NGUITools.AddChild(grid.gameObject, mScrollReqBtn);
					break;
            }
            requireBtn.SetActive(true);

            // consReq is null-checked only for wiring the button. The STEEL, ITEM and SCROLL
            // branches below call it directly, so those prefabs must carry a
            // ConstructionRequirementBtn.
            ConstructionRequirementBtn consReq = requireBtn.GetComponent<ConstructionRequirementBtn>();
            if (consReq != null)
            {
                UIButton uiButton = consReq.mGetMoreBtn.GetComponent<UIButton>();
                // Clearing removes any onClick entries the cloned prefab brought along; a null ed
                // leaves the button with no handler.
                uiButton.onClick.Clear();
                if (ed != null)
                {
                    uiButton.onClick.Add(ed);
                }
            }

            // NGUI color markup: when the player is short, only the have part is wrapped in this
            // tag and closed by end. For example, amount 3 with need 10 colors just the 3, while
            // amount 12 with need 10 stays plain.
            string red = "[e71200]";
            string end = "[-]";
            switch (requirement)
            {
				case RequireComponentData.Requirement.STEEL:
					string detail;
					// With showOwnMessage false, only the needed amount is shown through
					// SetDetails2, with no name and no have count.
					if (showOwnMessage)
					{
						if (amount < need)
						{
							detail = red + Utils.ConvertNumberToNormalString((long)amount) + end + "/" + Utils.ConvertNumberToNormalString((long)need);
						}
						else
						{
							detail = Utils.ConvertNumberToNormalString((long)amount) + "/" + Utils.ConvertNumberToNormalString((long)need);
						}
						consReq.SetDetails(icon, detail, null, amount >= need, true);
					}
					else
					{
						detail = Utils.ConvertNumberToNormalString((long)need);
						consReq.SetDetails2(icon, detail, string.Empty, false, false, false, string.Empty);
					}
					break;
              
                // Queue buttons only get the cloned prefab and the click wiring.
                case RequireComponentData.Requirement.QUEUE:
                    break;

                case RequireComponentData.Requirement.ITEM:
					string itemCountInfo;
					if(showOwnMessage)
					{
						if (amount < need)
	                    {
	                        itemCountInfo = red + Utils.ConvertNumberToNormalString((long)amount) + end + "/" + Utils.ConvertNumberToNormalString((long)need);
	                    }
	                    else
	                    {
	                        itemCountInfo = Utils.ConvertNumberToNormalString((long)amount) + "/" + Utils.ConvertNumberToNormalString((long)need);
	                    }
						// The id parsed from name drives both the shop lookup and the localized
						// name.
						int itemId = int.Parse(name);
						
						ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(itemId);
						ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
						
						consReq.SetDetails(icon, itemCountInfo, Utils.XLAT(itemInfo.Loc_Name_Id), amount >= need, true);
						// The shop info stored here is what GetMoreOfItemPressed later reads from
						// the button.
						consReq.SetShopInfo(shopInfo);
						consReq.SetRequirement(amount, need);
						
						// The get-more label is set only when the player is short; otherwise the
						// prefab's own label stays.
						if(amount < need)
						{
							consReq.SetLabel(Utils.XLAT("construction_requirements_get_more"));
						}
					}
					else
                    {
                        itemCountInfo = Utils.ConvertNumberToNormalString((long)need);
						consReq.SetDetails2(icon, itemCountInfo, string.Empty, false, false, false, string.Empty);
                    }
                    break;
					
					case RequireComponentData.Requirement.SCROLL:
						string scrollCountInfo;
						
						if(showOwnMessage)
						{
							if(amount < need)
							{
								scrollCountInfo = red + Utils.ConvertNumberToNormalString((long)amount) + end + "/" + Utils.ConvertNumberToNormalString((long)need);
							}
							else
							{
								scrollCountInfo = Utils.ConvertNumberToNormalString((long)amount) + "/" + Utils.ConvertNumberToNormalString((long)need);
							}
							
							// The scroll internal id is used to fetch the scroll config again, for
							// its item name and its quality back image.
							int scrollInternalID = int.Parse(name);
							ConfigEquipmentScrollInfo scrollData = ConfigManager.inst.GetEquipmentScroll(param.GetBagType()).GetData(scrollInternalID);
							ItemStaticInfo temItem = ConfigManager.inst.DB_Items.GetItem(scrollData.itemID);
							consReq.SetDetails(icon, scrollCountInfo, Utils.XLAT(temItem.Loc_Name_Id), amount >= need, false);
							consReq.SetRequirement(amount, need);
							consReq.SetBackImage(scrollData.QualityImagePath);
						}
						else
						{
							scrollCountInfo = Utils.ConvertNumberToNormalString((long)need);
							consReq.SetDetails2(icon, scrollCountInfo, string.Empty, false, false, false, string.Empty);
						}
						break;
            }
            return requireBtn;
        }

        /// <summary>
        /// The label depends on the first build queue in flux. For example, a job with 300 seconds
        /// left and 300 free seconds gives 0, which is not above 0, so "Free". With nothing in
        /// flux, the localized get-more text is returned.
        /// </summary>
        private string GetQueueRequireLabelString()
        {
            if (CityManager.inst.GetBuildingsInFlux() >= 1)
            {
                CityManager.BuildingItem item = CityManager.inst.FindFreeBuildQueueFluxBuilding();
                JobHandle job = JobManager.Instance.GetJob(item.mBuildingJobID);
                int time = job.LeftTime();
                int freeDuration = CityManager.inst.GetFreeSpeedUpTime();
                if (time - freeDuration > 0)
                {
					return "Speed Up";
                }
                else
                {
					return "Free";
                }
            }
            else
            {
                return Utils.XLAT("id_uppercase_get_more");
            }
        }

        /// <summary>
        /// Each resource button publishes the city HUD resource-click event for its resource type.
        /// </summary>
        public void OnGetMoreFoodBtnPressed()
        {
            GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.FOOD);
        }

        public void OnGetMoreWoodBtnPressed()
        {
            GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.WOOD);
        }

        public void OnGetMoreSilverBtnPressed()
        {
            GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.SILVER);
        }

        public void OnGetMoreOreBtnPressed()
        {
            GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.ORE);
        }

		public void OnGetMoreSteelBtnPressed()
		{
            // Opens the steel items dialog.
            UI.UIManager.inst.OpenDlg("Equipment/SteelItemsDlg", null, true, true, true);
		}

		public void GetMoreOfItemPressed()
		{
			// The clicked object must be a direct child of the ConstructionRequirementBtn, because
			// the button is found through the selected object's parent.
			ConstructionRequirementBtn reqBtn = UICamera.selectedObject.transform.parent.GetComponent<ConstructionRequirementBtn>();

            // Opens a buy popup for the shop entry that AddRequirement stored with SetShopInfo.
            ItemUseOrBuyPopup.Parameter param = new ItemUseOrBuyPopup.Parameter();
            param.shop_id = reqBtn.GetShopInfo().internalId;
            param.type = ItemUseOrBuyPopup.Parameter.Type.BuyItem;
            param.onUseOrBuyCallBack = OnBuyCallBack;
            UI.UIManager.inst.OpenPopup("ItemUseOrBuyPopup", param);
		}

        private void OnBuyCallBack(bool success, object data)
        {
            if (success)
            {
            }
        }

        private void ClearGrid()
        {
            UIUtils.CleanGrid(grid);
        }
    }
}

/// <summary>
/// The requirement list is kept by reference, so later changes the caller makes to it show up on
/// the next Init.
/// </summary>
public class RequireComponentData : IComponentData
{
    private List<RequireComponentData.RequireElement> requires;
    private BagType bagType;

    public RequireComponentData(BagType bagType, List<RequireComponentData.RequireElement> requires)
    {
        this.requires = requires;
        this.bagType = bagType;
    }

    public List<RequireComponentData.RequireElement> GetRequires()
    {
        return requires;
    }

    public BagType GetBagType()
    {
        return bagType;
    }

    public class RequireElement
    {
        public RequireComponentData.Requirement type;
        /// <summary>
        /// This is long here, but Init casts it to int for the item, scroll and queue cases.
        /// </summary>
        public long need;
        /// <summary>
        /// This holds the item id for ITEM and the scroll internal id for SCROLL; Init does not
        /// read it for STEEL or QUEUE.
        /// </summary>
        public int internalID;
        public bool showOwnMessage;

        public RequireElement(RequireComponentData.Requirement type, long need, int internalID, bool showOwnMessage = true)
        {
            this.type = type;
            this.need = need;
            this.internalID = internalID;
            this.showOwnMessage = showOwnMessage;
        }
    }

    /// <summary>
    /// Each value selects its own prefab in AddRequirement.
    /// </summary>
    public enum Requirement
    {
        NONE = 0,
        FOOD = 1,
        WOOD = 2,
        SILVER = 3,
        ORE = 4,
        BUILDING = 5,
        ITEM = 6,
        QUEUE = 7,
        LIMIT = 8,
        STEEL = 9,
        SCROLL = 10,
    }
}
