/*
 * Base item-use handler and factory. Create picks a handler subclass from the item's Type. UseItem
 * runs NormalUse, which asks Check how the item is used and then consumes one item, opens the
 * batch popup or calls the overridable CustomUse. An instance is keyed by an item or a shop entry,
 * as a string or an integer id. Info and ShopInfo resolve the configs lazily from whichever key is
 * set, each falling back on the other.
 */
using UI;
using System;

public class ItemBaseUse
{
    /// <summary>
    /// The constructors set one key and leave the others empty or 0.
    /// </summary>
    protected string item_id;
    protected string shop_id;
    protected int item_internal;
    protected int shop_internal;
    /// <summary>
    /// Caches filled on first access to Info and ShopInfo; a null lookup is not cached, so it is
    /// retried on every access.
    /// </summary>
    protected ItemStaticInfo _info;
    protected ShopStaticInfo _shopInfo;

    /// <summary>
    /// How NormalUse handles an item, as decided by Check: DirectlyUse consumes one, BatchUse may
    /// let the player choose a count, and both NotUse and Custom reach CustomUse.
    /// </summary>
    public enum UseType : int
    {
        NotUse,
        DirectlyUse,
        BatchUse,
        Custom
    }

    public ItemBaseUse(int id, bool isShopItem = false)
    {
        item_internal = id;

        // For a shop item the id names a shop entry, so it moves to shop_internal and
        // item_internal is cleared to 0.
        if (isShopItem)
        {
            shop_internal = id;
            item_internal = 0;
        }
    }

    public ItemBaseUse(string id, bool isShopItem = false)
    {
        item_id = id;
        if (isShopItem)
        {
            shop_id = id;
            item_id = string.Empty;
        }
    }

    public ItemStaticInfo Info
    {
        get {
            if (_info == null)
            {
                // The item key is tried first; a non-empty item_id would win over item_internal,
                // but the constructors never set both.
                if (item_internal > 0)
                {
                    _info = ConfigManager.inst.DB_Items.GetItem(item_internal);
                }
                if (string.IsNullOrEmpty(item_id) == false)
                {
                    _info = ConfigManager.inst.DB_Items.GetItem(item_id);
                }

                // Falls back on the item named by the shop entry; for a shop-keyed instance this
                // is the only way the item is found.
                if (_info == null)
                {
                    if (ShopInfo != null)
                    {
                        _info = ConfigManager.inst.DB_Items.GetItem(ShopInfo.Item_InternalId);
                    }
                }
            }
            return _info;
        }
    }

    public ShopStaticInfo ShopInfo
    {
        get {
            if (_shopInfo == null)
            {
                if (string.IsNullOrEmpty(shop_id) == false)
                {
                    _shopInfo = ConfigManager.inst.DB_Shop.GetShopData(shop_id);
                }
                if (shop_internal > 0)
                {
                    _shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shop_internal);
                }

                // Without a shop key the shop entry is looked up from the item; the string path
                // first loads the item config to get its internal id.
                if (_shopInfo == null)
                {
                    if (item_internal > 0)
                    {
                        _shopInfo = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(item_internal);
                    }
                    if (string.IsNullOrEmpty(item_id) == false)
                    {
                        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(item_id);
                        _shopInfo = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(info.internalId);
                    }
                }
            }
            return _shopInfo;
        }
    }

    public virtual void UseItem(Action<bool, object> resultHandler = null)
    {
        NormalUse(resultHandler);
    }

    /// <summary>
    /// Worked example: a food item with an empty CDGroup is BatchUse. With 3 in the bag the
    /// ItemUseOrBuyPopup opens for that item; with 1, a single item is used and resultHandler is
    /// passed to ItemBag.UseItem.
    /// </summary>
    protected void NormalUse(Action<bool, object> resultHandler = null)
    {
        UseType type = Check(Info.internalId);
        switch (type)
        {
            case UseType.DirectlyUse:
                DirectlyUse(resultHandler);
                break;
            case UseType.BatchUse:
                // The popup path receives only the item id, not resultHandler.
                if (Count > 1)
                {
                    ItemUseOrBuyPopup.Parameter parameter = new ItemUseOrBuyPopup.Parameter();
                    parameter.item_id = Info.internalId;
                    UIManager.inst.OpenPopup("ItemUseOrBuyPopup", parameter);
                }
                else
                {
                    ItemBag.Instance.UseItem(Info.internalId, 1, null, resultHandler);
                }
                break;
            // The default branch covers both Custom and NotUse, so items that Check marks as
            // unusable still reach CustomUse, which does nothing in this base class.
            default:
                CustomUse(resultHandler);
                break;
        }
    }

    protected void DirectlyUse(Action<bool, object> resultHandler = null)
    {
        ItemBag.Instance.UseItem(Info.internalId, 1, null, resultHandler);
    }

    /// <summary>
    /// Current bag count for the resolved item, read again on every access.
    /// </summary>
    protected int Count
    {
        get
        {
            return ItemBag.Instance.GetItemCount(Info.internalId);
        }
    }

    protected virtual void CustomUse(Action<bool, object> resultHandler = null)
    {
        
    }

    /// <summary>
    /// With isShopItem the id is a shop internal id, and the item comes from that shop entry,
    /// replacing the first lookup by id.
    /// </summary>
    public static ItemBaseUse Create(int id, bool isShopItem = false)
    {
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(id);
        if (isShopItem)
        {
            ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(id);
            itemInfo = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
        }

        ItemBaseUse baseUse = null;
        // Each handler is built from the resolved item internal id and never as a shop item, so
        // its Info resolves through the item key; types without a case get a plain ItemBaseUse.
        switch (itemInfo.Type)
        {
            case ItemBag.ItemType.peaceshield:
            case ItemBag.ItemType.antiscout:
            case ItemBag.ItemType.gatherspeed:
            case ItemBag.ItemType.marchsize:
            case ItemBag.ItemType.attack:
            case ItemBag.ItemType.defense:
            case ItemBag.ItemType.upkeepreduction:
                baseUse = new CityBuffUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.randomteleport:
                baseUse = new RandomTeleportUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.player_rename:
                baseUse = new PlayerRenameUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.alliance_rename:
                baseUse = new AllianceRenameUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.dragonrename:
                baseUse = new DragonRenameUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.allianceteleport:
                baseUse = new AllianceTeleportUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.fortress_teleport:
                baseUse = new FortressTeleportUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.dragon_knight_rename:
                baseUse = new DragonKnightRenameUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.castle_display:
                baseUse = new CityDecorationUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.wish_well_gem:
                baseUse = new WishWellGemUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.megaphone:
                baseUse = new MegaphoneUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.boss_summoner:
                baseUse = new WorldBossUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.treasure_map:
                baseUse = new TreasureMapUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.item_postman:
                baseUse = new ItemPostManUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.equipment_gem:
                baseUse = new ItemGemUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.parliament_hero_card:
                baseUse = new HeroCardUse(itemInfo.internalId);
                break;
            case ItemBag.ItemType.altar_summon:
                baseUse = new ItemAltarSummonUse(itemInfo.internalId);
                break;
            default:
                baseUse = new ItemBaseUse(itemInfo.internalId);
                break;
        }
        return baseUse;
    }

    /// <summary>
    /// Items whose config has CanUse false are NotUse, and so is any type not listed below.
    /// </summary>
    public static UseType Check(int item_id)
    {
        var info = ConfigManager.inst.DB_Items.GetItem(item_id);
        var type = UseType.NotUse;
        if (!info.CanUse)
        {
            return type;
        }
        switch (info.Type)
        {
            case ItemBag.ItemType.upkeepreduction:
            case ItemBag.ItemType.peaceshield:
            case ItemBag.ItemType.antiscout:
            case ItemBag.ItemType.gatherspeed:
            case ItemBag.ItemType.player_rename:
            case ItemBag.ItemType.alliance_rename:
            case ItemBag.ItemType.dragonrename:
            case ItemBag.ItemType.wish_well_gem:
            case ItemBag.ItemType.allianceteleport:
            case ItemBag.ItemType.megaphone:
            case ItemBag.ItemType.boss_summoner:
            case ItemBag.ItemType.castle_display:
            case ItemBag.ItemType.treasure_map:
            case ItemBag.ItemType.dragon_knight_rename:
            case ItemBag.ItemType.item_postman:
            case ItemBag.ItemType.fortress_teleport:
            case ItemBag.ItemType.parliament_hero_card:
            case ItemBag.ItemType.altar_summon:
            case ItemBag.ItemType.marchsize:
            case ItemBag.ItemType.attack:
            case ItemBag.ItemType.defense:
            case ItemBag.ItemType.randomteleport:
                type = UseType.Custom;
                break;
            case ItemBag.ItemType.vip:
                type = UseType.DirectlyUse;
                break;
            case ItemBag.ItemType.energy:
            case ItemBag.ItemType.vippoint:
            case ItemBag.ItemType.lordexp:
            case ItemBag.ItemType.dragonexp:
            case ItemBag.ItemType.dragondark:
            case ItemBag.ItemType.dragonlight:
            case ItemBag.ItemType.gold:
            case ItemBag.ItemType.buildqueue:
            case ItemBag.ItemType.steel:
            case ItemBag.ItemType.casino1:
            case ItemBag.ItemType.casino2:
            case ItemBag.ItemType.alliance_boss_energy:
            case ItemBag.ItemType.dragon_knight_xp:
            case ItemBag.ItemType.buytroop:
            case ItemBag.ItemType.equipment_gem:
            case ItemBag.ItemType.food:
            case ItemBag.ItemType.wood:
            case ItemBag.ItemType.ore:
            case ItemBag.ItemType.silver:
            case ItemBag.ItemType.chest:
            case ItemBag.ItemType.casino:
                // Resource-like types with a non-empty CDGroup are used one at a time; without one
                // they take the batch path, so a chest with an empty CDGroup is BatchUse.
                if (!string.IsNullOrEmpty(info.CDGroup))
                {
                    type = UseType.DirectlyUse;
                }
                else
                {
                    type = UseType.BatchUse;
                }
                break;
        }
        return type;
    }
}
