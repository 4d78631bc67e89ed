/*
 * Shows the details of one auction record. OnShow reads the record and chooses its kind: an
 * artifact if it has a positive artifact id, and otherwise the kind AuctionHelper gives for its
 * itemId. ShowRecordInfoContent hides all four detail nodes and then fills and shows one of them.
 * Equipment and equipment scrolls both pass through ShowEquipmentDetails. That method uses the
 * Hero or DragonKnight bag for the kind, fills either the equipment panel or the scroll panel, and
 * rebuilds the gem and suit child objects from prefabs. Those objects are kept in the two lists
 * and destroyed at the next rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

public class AuctionHallRecordInfoPopup : UI.Popup
{
    public GameObject normalItemNode;

    public GameObject equipmentItemNode;
    public GameObject equipmentScrollItemNode;
    public GameObject artifactItemNode;

    public UITexture auctionItemTexture;
    public UITexture auctionItemBg;
    public UILabel auctionItemName;
    public UILabel auctionItemDesc;

    public EquipmentBenefits benefitContent;
    public EquipmentComponent equipComponent;
    public EquipmentBenefits benefitScrollContent;
    public EquipmentComponent equipScrollComponent;
    public ItemIconRenderer equipScrollItemRenderer;
    public UILabel equipScrollName;

    public UITexture artifactTexture;
    public UILabel artifactName;
    public UILabel artifactProtectTime;
    public UILabel artifactDesc;
    public EquipmentBenefits artifactBenefitContent;
    public UIScrollView artifactDetailScrollView;
    public UITable artifactDetailTable;

    /// <summary>
    /// These are parents for the gem and suit objects. The scroll panel and the equipment panel
    /// each have their own pair.
    /// </summary>
    public Transform equipmentSuitConainerForScroll;
    public Transform equipmentGemConainerForScroll;
    public Transform equipmentSuitContainerForEquipment;
    public Transform equipmentGemContainerForEquipment;

    public UITable scrollInfoContainer;
    public UITable equipmentInfoContainer;

    private AuctionRecordItemInfo _itemInfo;
    private AuctionHelper.AuctionItemType _auctionItemType;

    /// <summary>
    /// Suit items created by UpdateEquipmentSuitBenefit. Each call destroys the previous ones
    /// first.
    /// </summary>
    private List<EquipmentSuitItem> allEquipmentSuitItem = new List<EquipmentSuitItem>();
    /// <summary>
    /// Gem items created by UpdateEquipmentGem, which also destroys the previous ones first.
    /// </summary>
    private List<EquipmentGemItem> _allEquipmentGemItem = new List<EquipmentGemItem>();

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // The first show must pass a Parameter, because _itemInfo is read on the next statement
        // whether or not one was passed.
        Parameter param = orgParam as Parameter;
        if (null != param)
        {
            _itemInfo = param.auctionRecordItemInfo;
        }

        // A positive artifact id takes precedence, and in that case itemId is not looked up.
        _auctionItemType = _itemInfo.IsArtifact ? AuctionHelper.AuctionItemType.ARTIFACT : AuctionHelper.Instance.GetAuctionItemType(_itemInfo.itemId);

        ShowRecordInfoContent();
    }

    public void OnCloseBtnPressed()
    {
        UI.UIManager.inst.ClosePopup(ID, null);
    }

    public class Parameter : UI.Popup.PopupParameter
    {
        public AuctionRecordItemInfo auctionRecordItemInfo;
    }

    private void ShowRecordInfoContent()
    {
        // Everything is hidden first, so only the branch chosen below becomes visible. A kind that
        // the switch does not list leaves every node hidden.
        HideAllAuctionDetail();

        switch (_auctionItemType)
        {
            case AuctionHelper.AuctionItemType.PROPS:
                {
                    ShowAuctionPropsDetail(_itemInfo.itemId);
                }
                break;

            case AuctionHelper.AuctionItemType.EQUIPMENT:
            case AuctionHelper.AuctionItemType.DK_EQUIPMENT:
                {
                    ShowAuctionEquipmentDetail(_itemInfo.itemId);
                }
                break;

            case AuctionHelper.AuctionItemType.EQUIPMENT_SCROLL:
            case AuctionHelper.AuctionItemType.DK_EQUIPMENT_SCROLL:
                {
                    ShowAuctionEquipmentScrollDetail(_itemInfo.itemId);
                }
                break;

            case AuctionHelper.AuctionItemType.ARTIFACT:
                {
                    // Artifacts are looked up by itemArtifactId, not by itemId.
                    ShowAuctionArtifactDetail(_itemInfo.itemArtifactId);
                }
                break;
        }
    }

    private void ShowAuctionPropsDetail(int itemId)
    {
        ItemStaticInfo ItemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
        if (ItemInfo != null)
        {
            // When the item lookup returns null, the labels and texture are left untouched, but
            // the node is still shown.
            auctionItemDesc.text = ItemInfo.LocDescription;
            Utils.SetItemBackground(auctionItemBg, ItemInfo.internalId);
            Utils.SetItemName(auctionItemName, ItemInfo.internalId);
            BuilderFactory.Instance.HandyBuild(auctionItemTexture, ItemInfo.ImagePath, null, true, false, string.Empty);
        }

        NGUITools.SetActive(normalItemNode, true);
    }

    private void ShowAuctionEquipmentDetail(int itemId)
    {
        // The kind is worked out again from itemId. Hero is used for any kind other than
        // DK_EQUIPMENT.
        AuctionHelper.AuctionItemType auctionItemType = AuctionHelper.Instance.GetAuctionItemType(itemId);
        BagType bagType = BagType.Hero;
        switch(auctionItemType)
        {
            case AuctionHelper.AuctionItemType.EQUIPMENT:
                bagType = BagType.Hero;
                break;

            case AuctionHelper.AuctionItemType.DK_EQUIPMENT:
                bagType = BagType.DragonKnight;
                break;
        }

        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
        if (itemInfo != null)
        {
            // The property key is the item ID with "_0" appended, so ID 5001 gives "5001_0".
            ShowEquipmentDetails(itemInfo.ID + "_0", bagType);
        }
    }

    private void ShowAuctionEquipmentScrollDetail(int itemId)
    {
        AuctionHelper.AuctionItemType auctionItemType = AuctionHelper.Instance.GetAuctionItemType(itemId);
        BagType bagType = BagType.Hero;
        switch (auctionItemType)
        {
            case AuctionHelper.AuctionItemType.EQUIPMENT_SCROLL:
                bagType = BagType.Hero;
                break;

            case AuctionHelper.AuctionItemType.DK_EQUIPMENT_SCROLL:
                bagType = BagType.DragonKnight;
                break;
        }

        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
        if (itemInfo != null)
        {
            // The lookup runs in three steps. The item's internalId finds the scroll config, its
            // equipmenID finds the main equipment entry, and that entry's ID plus "_0" keys the
            // property data.
            ConfigEquipmentScrollInfo scrollInfo = ConfigManager.inst.GetEquipmentScroll(bagType).GetDataByItemID(itemInfo.internalId);
            if (null != scrollInfo)
            {
                ConfigEquipmentMainInfo mainInfo = ConfigManager.inst.GetEquipmentMain(bagType).GetData(scrollInfo.equipmenID);
                if (null != mainInfo)
                {
                    ShowEquipmentDetails(mainInfo.ID + "_0", bagType, true);
                }

                equipScrollItemRenderer.ItemId = itemId;
                equipScrollName.text = itemInfo.LocName;
                // This runs after ShowEquipmentDetails has fed the scroll component, so the name
                // takes the colour that the component just gave its own scroll name label.
                equipScrollName.color = equipScrollComponent.equipmentScrollName.color;
            }
        }
    }
    private void ShowAuctionArtifactDetail(int itemId)
    {
        ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(itemId);
        if (artifactInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(artifactTexture, artifactInfo.ImagePath, null, true, false, string.Empty);
            artifactName.text = artifactInfo.Name;
            // A fixed 259200 seconds is formatted, so every artifact shows the same protection
            // time.
            artifactProtectTime.text = Utils.FormatTime(259200, false, false);
            artifactDesc.text = artifactInfo.Description;
            artifactBenefitContent.Init(artifactInfo.benefits);

            // Layout is delayed slightly so the benefits set up just above are included when the
            // table repositions and the scroll view resets.
            Utils.ExecuteInSecs(0.01f, () =>
                {
                    artifactDetailTable.repositionNow = true;
                    artifactDetailTable.Reposition();

                    artifactDetailScrollView.ResetPosition();
                });
        }

        NGUITools.SetActive(artifactItemNode, true);
    }

    /// <summary>
    /// Nothing is shown when no property data matches equipmentId. Apart from that, the two
    /// branches differ only in which node, component and containers they use.
    /// </summary>
    private void ShowEquipmentDetails(string equipmentId, BagType bagType, bool isEquipmentScroll = false)
    {
        ConfigEquipmentPropertyInfo equipmentProperty = ConfigManager.inst.GetEquipmentProperty(bagType).GetData(equipmentId);
        if (equipmentProperty != null)
        {
            if (isEquipmentScroll)
            {
                NGUITools.SetActive(equipmentScrollItemNode, true);
                equipScrollComponent.FeedData(new EquipmentComponentData(equipmentProperty.equipID, 0, bagType, 0));
                benefitScrollContent.Init(equipmentProperty.benefits);

                // Gem and suit objects are added before the table repositions, so the layout
                // includes them.
                UpdateEquipmentGem(bagType, equipmentProperty.equipID, equipmentGemConainerForScroll);
                UpdateEquipmentSuitBenefit(bagType, equipmentProperty.equipID, equipmentSuitConainerForScroll);

                scrollInfoContainer.repositionNow = true;
                scrollInfoContainer.Reposition();
            }
            else
            {
                NGUITools.SetActive(equipmentItemNode, true);
                equipComponent.FeedData(new EquipmentComponentData(equipmentProperty.equipID, 0, bagType, 0));
                benefitContent.Init(equipmentProperty.benefits);

                UpdateEquipmentGem(bagType, equipmentProperty.equipID, equipmentGemContainerForEquipment);
                UpdateEquipmentSuitBenefit(bagType, equipmentProperty.equipID, equipmentSuitContainerForEquipment);

                equipmentInfoContainer.repositionNow = true;
                equipmentInfoContainer.Reposition();
            }
        }
    }

    private void HideAllAuctionDetail()
    {
        NGUITools.SetActive(normalItemNode, false);
        NGUITools.SetActive(equipmentItemNode, false);
        NGUITools.SetActive(equipmentScrollItemNode, false);
        NGUITools.SetActive(artifactItemNode, false);
    }

    private void ClearEquipmentSuitItem()
    {
        foreach (var item in allEquipmentSuitItem)
        {
            // Unity's boolean check skips items whose objects have already been destroyed.
            if (item)
            {
                // Destroy only takes effect at the end of the frame. Detaching first takes the
                // item out of its container right away, so a reposition in the same frame leaves
                // it out.
                item.transform.parent = null;
                Destroy(item.gameObject);
            }
        }

        allEquipmentSuitItem.Clear();
    }

    private void UpdateEquipmentSuitBenefit(BagType bagType, int equipmentId, Transform parent)
    {
        ClearEquipmentSuitItem();

        ConfigEquipmentMainInfo mainInfo = ConfigManager.inst.GetEquipmentMain(bagType).GetData(equipmentId);
        if (mainInfo != null)
        {
            // A suit item is created only for a non-zero suitGroup. With zero, the container is
            // left empty.
            if (mainInfo.suitGroup != 0)
            {
                GameObject obj = Instantiate(AssetManager.Instance.HandyLoad("Prefab/UI/Common/EquipmentSuitItem", null)) as GameObject;
                // The object is parented keeping its world transform, so its local scale and
                // position are reset next to line it up with the parent.
                obj.transform.SetParent(parent, true);
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                obj.SetActive(true);
                EquipmentSuitItem item = obj.GetComponent<EquipmentSuitItem>();
                item.SetData(bagType, mainInfo.suitGroup);

                allEquipmentSuitItem.Add(item);
            }
        }
    }

    private void ClearEquipmentGemItem()
    {
        foreach (var item in _allEquipmentGemItem)
        {
            item.transform.parent = null;
            Destroy(item.gameObject);
        }

        _allEquipmentGemItem.Clear();
    }

    private void UpdateEquipmentGem(BagType bagType, int equipmentInternalId, Transform parent)
    {
        ClearEquipmentGemItem();

        // One gem item is always created under the given parent, whatever the equipment is.
        GameObject obj = Instantiate(AssetManager.Instance.HandyLoad("Prefab/UI/Common/EquipmentGemItem", null)) as GameObject;
        obj.transform.SetParent(parent, true);
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        obj.SetActive(true);
        EquipmentGemItem item = obj.GetComponent<EquipmentGemItem>();
        item.SetData(bagType, equipmentInternalId, null);

        _allEquipmentGemItem.Add(item);
    }
}
