/*
 * Draws an auction item icon for plain items, hero or dragon knight equipment, and equipment
 * scrolls. SetData first hides the equipment frames and restores the texture scale, then looks up
 * the item by auction type. Equipment gets a quality frame from its level-0 property row. A scroll
 * also shows the scroll frame and its own image at 0.72 scale. Press, release and click handlers
 * show or hide the item tip for the current id.
 */
using UnityEngine;
using DB;

/// <summary>
/// 拍卖游戏道具显示-支持:物品、装备、装备碎片
/// </summary>
public class ItemIconRenderer : MonoBehaviour
{
    public UITexture itemTexture;
    public UISprite normalItemFrame;
    public UISprite equipmentScrollItemFrame;
    public UITexture equipmentItemFrame;

    private int _itemId;
    private AuctionHelper.AuctionItemType _itemType;
    private bool _useWidgetSetting;
    private string _frameImagePrefix;
    /// <summary>
    /// Saved once, from the first scroll shown, and written back by HideItemFrames on every later
    /// redraw.
    /// </summary>
    private Vector3 _textureScale = Vector3.one;
    private bool _textureScaleSaved;

    public int ItemId
    {
        get
        {
            return _itemId;
        }
        set
        {
            _itemId = value;
            // The setter passes only the id, so the frame prefix goes back to empty and the widget
            // setting to false.
            SetData( _itemId );
        }
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="frameImagePrefix">装备背景框图片前缀</param>
    public void SetData( int itemId, string frameImagePrefix = "", bool useWidgetSetting = false )
    {
        // Hiding first undoes the previous item's frames and scroll scale before the new item is
        // drawn.
        HideItemFrames();

        _frameImagePrefix = frameImagePrefix;
        _useWidgetSetting = useWidgetSetting;

        ItemStaticInfo itemStaticInfo = null;
        _itemType = AuctionHelper.Instance.GetAuctionItemType( itemId );
        _itemId = itemId;

        switch ( _itemType )
        {
            case AuctionHelper.AuctionItemType.PROPS:
            case AuctionHelper.AuctionItemType.EQUIPMENT:
            case AuctionHelper.AuctionItemType.EQUIPMENT_SCROLL:
            case AuctionHelper.AuctionItemType.DK_EQUIPMENT:
            case AuctionHelper.AuctionItemType.DK_EQUIPMENT_SCROLL:
                // Other auction types find no static info, so the texture stays as it was and only
                // the background step below can run.
                itemStaticInfo = ConfigManager.inst.DB_Items.GetItem( itemId );
                break;
            default:
                break;
        }

        if ( itemStaticInfo != null )
        {
            // The texture is rebuilt only when the current texture's name differs from the item's
            // image name, which avoids a reload for the same item.
            if ( itemTexture.mainTexture == null || itemTexture.mainTexture.name != itemStaticInfo.Image )
            {
                BuilderFactory.Instance.HandyBuild( itemTexture, itemStaticInfo.ImagePath, null, true, _useWidgetSetting, string.Empty );
            }

            // Props keep the default bag, which the branches below never use.
            BagType bagType = BagType.Hero;
            switch ( _itemType )
            {
                case AuctionHelper.AuctionItemType.EQUIPMENT:
                case AuctionHelper.AuctionItemType.EQUIPMENT_SCROLL:
                    bagType = BagType.Hero;
                    break;
                case AuctionHelper.AuctionItemType.DK_EQUIPMENT:
                case AuctionHelper.AuctionItemType.DK_EQUIPMENT_SCROLL:
                    bagType = BagType.DragonKnight;
                    break;
                default:
                    break;
            }

            if ( _itemType == AuctionHelper.AuctionItemType.EQUIPMENT || _itemType == AuctionHelper.AuctionItemType.DK_EQUIPMENT )
            {
                // The equipment's own id plus "_0" is the property row key that FeedEquipmentData
                // looks up, for example 1234 gives "1234_0".
                FeedEquipmentData( itemStaticInfo.ID + "_0", bagType );
            }
            else if ( _itemType == AuctionHelper.AuctionItemType.EQUIPMENT_SCROLL || _itemType == AuctionHelper.AuctionItemType.DK_EQUIPMENT_SCROLL )
            {
                // The scroll row is found by the item's internal id, and its target equipment
                // supplies the frame quality.
                ConfigEquipmentScrollInfo equipScrollInfo = ConfigManager.inst.GetEquipmentScroll( bagType ).GetDataByItemID( itemStaticInfo.internalId );
                if ( equipScrollInfo != null )
                {
                    ConfigEquipmentMainInfo mainInfo = ConfigManager.inst.GetEquipmentMain( bagType ).GetData( equipScrollInfo.equipmenID );
                    if ( mainInfo != null )
                    {
                        FeedEquipmentData( mainInfo.ID + "_0", bagType );
                        NGUITools.SetActive( equipmentScrollItemFrame.gameObject, true );
                        BuilderFactory.Instance.HandyBuild( itemTexture, equipScrollInfo.ImagePath( bagType ), null, true, _useWidgetSetting, string.Empty );
                        // The scroll image is drawn at 0.72 scale inside the scroll frame. The
                        // original scale is restored when the frames are hidden for the next item.
                        if ( !_textureScaleSaved )
                        {
                            _textureScale = itemTexture.transform.localScale;
                            _textureScaleSaved = true;
                        }
                        itemTexture.transform.localScale = new Vector3( 0.72f, 0.72f, 1f );
                    }
                }
            }
        }

        // With an empty prefix, the quality frame set by FeedEquipmentData is replaced right away
        // by Utils.SetItemBackground on the same widget, and that frame is shown for every item
        // type.
        if ( string.IsNullOrEmpty( _frameImagePrefix ) )
        {
            NGUITools.SetActive( normalItemFrame.gameObject, false );
            NGUITools.SetActive( equipmentItemFrame.gameObject, true );
            Utils.SetItemBackground( equipmentItemFrame, _itemId );
        }
    }

    /// <summary>
    /// Draws an image from a path with the widget setting on. _itemId is left unchanged, so the tip
    /// handlers still use the last id.
    /// </summary>
    public void SetData( string texturePath )
    {
        HideItemFrames();
        BuilderFactory.Instance.HandyBuild( itemTexture, texturePath, null, true, true, string.Empty );
    }

    private void FeedEquipmentData( string equipmentId, BagType bagType )
    {
        // An unknown property row leaves the equipment frame hidden.
        ConfigEquipmentPropertyInfo equipInfo = ConfigManager.inst.GetEquipmentProperty( bagType ).GetData( equipmentId );
        if ( equipInfo != null )
        {
            EquipmentComponentData equipmentData = new EquipmentComponentData( equipInfo.equipID, 0, bagType );
            if ( equipmentData != null )
            {
                BuilderFactory.Instance.HandyBuild( equipmentItemFrame, equipmentData.equipmentInfo.GetQualityImagePathByPrefix( _frameImagePrefix ), null, true, false, string.Empty );
                NGUITools.SetActive( equipmentItemFrame.gameObject, true );
            }
        }
    }

    /// <summary>
    /// 显示物品或装备的详细面板
    /// </summary>
    public void OnPressHandler()
    {
        Utils.DelayShowTip( _itemId, transform );
    }

    public void OnReleaseHandler()
    {
        Utils.StopShowItemTip();
    }

    public void OnClickHandler()
    {
        Utils.ShowItemTip( _itemId, transform );
    }

    private void HideItemFrames()
    {
        NGUITools.SetActive( equipmentItemFrame.gameObject, false );
        NGUITools.SetActive( equipmentScrollItemFrame.gameObject, false );
        // Before any scroll has been shown there is no saved scale, so the scale is left alone.
        if ( _textureScaleSaved )
        {
            itemTexture.transform.localScale = _textureScale;
        }
    }
}
