/*
 * Confirms a teleport of the player's city to a target coordinate and spends or buys the teleport
 * item needed for it. The dialog receives the target in OnOpen. OnShow then uses CanTeleport and
 * the shop's buy check to choose which button to show. On press the dialog closes at once,
 * warnings are raised for active marches, and the owned item is used or the targeted-teleport item
 * is bought with the target sent as kingdom_id, map_x and map_y.
 */
using System.Collections;
using UnityEngine;
using DB;
using UI;

public class PopupTeleportComfirmation : Dialog
{
    /// <summary>
    /// Shop IDs for the three teleport items. Cross-kingdom moves use the random one, and
    /// same-kingdom moves use the targeted one or the beginner one.
    /// </summary>
    private const string SHOPITEM_TELEPORT = "shopitem_targettele";
    private const string SHOPITEM_RANDOM = "shopitem_randomtele";
    private const string SHOPITEM_BEGINNER = "shopitem_beginnertele";

    private Coordinate _teleportTargetLocation;

    [SerializeField]
    private Panel panel;

    private static System.Action cfx = null;

    private static System.Action cfy = null;

    [System.Serializable]
    protected class Panel
    {
        public UILabel coordinateK;
        public UILabel coordinateX;
        public UILabel coordinateY;

        public UILabel ownNumber;
        public UIButton teleport;
        public UIButton buyAndTeleport;
        public UILabel goldPrice;
    }

    public void OnTeleportPressed()
    {
        // The confirmation closes before any check, so a blocking warning replaces it rather than
        // stacking on it.
        UIManager.inst.CloseDlg();

        // Any march the player owns blocks the teleport.
        if(DBManager.inst.DB_March.marchOwner.Count > 0)
        {
            UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter
            {
                title = Utils.XLAT("id_uppercase_warning"),
                description = Utils.XLAT("teleport_no_march"),
                buttonClickEvent = () =>
                {
                    UIManager.inst.CloseDlg();
                },

            });
            return;
        }

        // Reinforcement marches also block it.
        var marchList = DBManager.inst.DB_March.GetTargetListByType(DB.MarchData.MarchType.reinforce);
        if (marchList.Count > 0)
        {
            UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter
            {
                title = "Warning",
                description = "Can't teleport with reinforcement.",
                buttonClickEvent = () =>
                {
                    UIManager.inst.CloseDlg();
                },

            });
            return;
        }

        if (this.CanTeleport())
        {
            this.Teleport();
            return;
        }

        // With no usable item, only the targeted-teleport item can be bought. If it cannot be
        // bought either, the press does nothing beyond closing.
        if (ItemBag.Instance.CheckCanBuyShopItem(SHOPITEM_TELEPORT))
        {
            this.BuyAndTeleport();
            return;
        }

    }

    public void OnClosePressed()
    {
        UIManager.inst.CloseDlg();
    }

    private void ShowStoreGUI()
    {
        UIManager.inst.OpenDlg("ItemStore/ItemStoreDlg", null, true, true, true);
    }

    private bool CanTeleport()
    {
        CityData myCity = PlayerData.inst.CityData.MyCityData;
        // A different target kingdom requires a random-teleport item and a city of level 5 or
        // below.
        if (_teleportTargetLocation.K != myCity.cityLocation.K)
        {
            return (ItemBag.Instance.GetItemCountByShopID(SHOPITEM_RANDOM) > 0) && myCity.level <= 5;
        }
        else
        {
            // The beginner teleport item serves only cities of level 5 or below.
            return (ItemBag.Instance.GetItemCountByShopID(SHOPITEM_TELEPORT) > 0)
                || ((ItemBag.Instance.GetItemCountByShopID(SHOPITEM_BEGINNER) > 0) && myCity.level <= 5);
        }

    }

    private void Teleport()
    {
        int itemInternalID=0;
        if (_teleportTargetLocation.K != PlayerData.inst.CityData.Location.K)
        {
            Hashtable data = new Hashtable();
            data["kingdom_id"] = _teleportTargetLocation.K;
            data["map_x"] = _teleportTargetLocation.X;
            data["map_y"] = _teleportTargetLocation.Y;
            ShopStaticInfo shop = ConfigManager.inst.DB_Shop.GetShopData(SHOPITEM_RANDOM);
            itemInternalID = shop.Item_InternalId;

            ItemBag.Instance.UseItem(itemInternalID, 1, data, this.TeleportCallback);

        }
        else
        {
            Hashtable param = new Hashtable();
            param["kingdom_id"] = _teleportTargetLocation.K;
            param["map_x"] = _teleportTargetLocation.X;
            param["map_y"] = _teleportTargetLocation.Y;

            // An owned targeted-teleport item takes priority, so the beginner item is spent only
            // when no targeted one remains.
            string shopID = ItemBag.Instance.GetItemCountByShopID(SHOPITEM_TELEPORT) > 0 ? SHOPITEM_TELEPORT : SHOPITEM_BEGINNER;
            ShopStaticInfo shop = ConfigManager.inst.DB_Shop.GetShopData(shopID);
            itemInternalID = shop.Item_InternalId;

            ItemBag.Instance.UseItem(itemInternalID, 1, param, this.TeleportCallback);
        }        
    }

    private void BuyAndTeleport()
    {
        Hashtable param = new Hashtable();
        param["kingdom_id"] = _teleportTargetLocation.K;
        param["map_x"] = _teleportTargetLocation.X;
        param["map_y"] = _teleportTargetLocation.Y;

        // Buying always uses the targeted-teleport item, even when the target is in another
        // kingdom.
        ItemBag.Instance.BuyAndUseShopItem(SHOPITEM_TELEPORT, param, this.BuyAndTeleportCallback);
    }

    private void BuyAndTeleportCallback(bool ret, object data)
    {
    }

    private void TeleportCallback(bool ret, object data)
    {
       
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        Parameter param = (orgParam as Parameter);
        // If the parameter is missing or of another type, the previous target is kept.
        if (param == null) return;
        this._teleportTargetLocation = param.coordinate;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        this.panel.coordinateK.text = this._teleportTargetLocation.K.ToString();
        this.panel.coordinateX.text = this._teleportTargetLocation.X.ToString();
        this.panel.coordinateY.text = this._teleportTargetLocation.Y.ToString();
        // Only targeted-teleport items are counted here, not random or beginner ones.
        this.panel.ownNumber.text = string.Format("Own: {0}", ItemBag.Instance.GetItemCountByShopID(SHOPITEM_TELEPORT));

        // display buttons based on status
        if (this.CanTeleport())
        {
            this.panel.teleport.gameObject.SetActive(true);
            this.panel.buyAndTeleport.gameObject.SetActive(false);
        }
        else if (ItemBag.Instance.CheckCanBuyShopItem(SHOPITEM_TELEPORT))
        {
            ShopStaticInfo shop = ConfigManager.inst.DB_Shop.GetShopData(SHOPITEM_TELEPORT);
            ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(shop.Item_InternalId);

            this.panel.teleport.gameObject.SetActive(false);
            this.panel.buyAndTeleport.gameObject.SetActive(true);

            // preset gold value
            this.panel.buyAndTeleport.isEnabled = true;
            this.panel.goldPrice.text = ItemBag.Instance.GetShopItemPrice(SHOPITEM_TELEPORT).ToString();
        }
        else
        {
            this.panel.teleport.gameObject.SetActive(false);
            this.panel.buyAndTeleport.gameObject.SetActive(true);

            // preset gold value
            this.panel.buyAndTeleport.isEnabled = false;
            this.panel.goldPrice.text = ItemBag.Instance.GetShopItemPrice(SHOPITEM_TELEPORT).ToString();
        }

    }

    public class Parameter : Dialog.DialogParameter
    {
        public Coordinate coordinate;
    }
}
