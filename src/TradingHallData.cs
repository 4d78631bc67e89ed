/*
 * Keeps two lists of trading hall goods, one of goods to buy and one of sell listings, rebuilt
 * from Hashtable payloads. Decode replaces one list at a time, chosen by ExchangeType, and builds
 * each entry with the nested classes' Hashtable constructors. Those constructors copy the payload
 * fields and then resolve the item id from the exchange hall config by exchange id. The
 * availability checks search these lists and use BuyGoodData.ThisGoodAvailable, which gets the bag
 * type from TradingHallPayload and then checks the equipment level or whether the item can be
 * used.
 */
using System.Collections;
using System.Collections.Generic;


public class TradingHallData
{
	public enum ExchangeType
	{
		BUY,
		SELL
	}

	List<BuyGoodData> _buyGoodDataList = new List<BuyGoodData>();
	List<SellGoodData> _sellGoodDataList = new List<SellGoodData>();

	public TradingHallData ()
	{
	}

	/// <summary>
	/// True only when an entry with this id exists, its id is positive and its price tiers sum to
	/// at least one unit. Find returns the first match, so with duplicate ids only the earliest
	/// entry is tested.
	/// </summary>
	public bool HasThisGood2Buy (int exchangeId)
	{
		var equip = BuyGoodDataList.Find (x=>x.ExchangeId == exchangeId);
		if (equip != null && equip.ExchangeId > 0 && equip.ItemTotalCount > 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same test as HasThisGood2Buy, but the search skips entries whose ThisGoodAvailable is false,
	/// so a later duplicate that passes can still be found.
	/// </summary>
	public bool HasThisGoodInBuyAvailable (int exchangeId)
	{
		var equip = BuyGoodDataList.Find (x=>x.ExchangeId == exchangeId && x.ThisGoodAvailable);
		if (equip != null && equip.ExchangeId > 0 && equip.ItemTotalCount > 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds a temporary entry from config alone, so the good does not need to be in
	/// BuyGoodDataList.
	/// </summary>
	public bool HasThisGoodAvailable (int exchangeId)
	{
		BuyGoodData info = new BuyGoodData (exchangeId);
		return info.ThisGoodAvailable;
	}

	public List<BuyGoodData> BuyGoodDataList {
		get {
			return _buyGoodDataList;
		}
	}

	public List<SellGoodData> SellGoodDataList {
		get {
			return _sellGoodDataList;
		}
	}

	/// <summary>
	/// A null payload only clears the list chosen by type. Otherwise that list is cleared and
	/// refilled in payload order, and the other list is left as it was. An element that is not a
	/// Hashtable is passed as null, which gives an entry with zeroed fields.
	/// </summary>
	public void Decode (ArrayList data, ExchangeType type)
	{
		if ((object)data == null) {
			if (type == ExchangeType.BUY) {
				_buyGoodDataList.Clear ();
			} else if (type == ExchangeType.SELL) {
				_sellGoodDataList.Clear ();
			}
			return;
		}

		if (type == ExchangeType.BUY) {
			_buyGoodDataList.Clear ();
			for (int i = 0; i < data.Count; i++) {
				_buyGoodDataList.Add (new BuyGoodData (data [i] as Hashtable));
			}
		} else if (type == ExchangeType.SELL) {
			_sellGoodDataList.Clear ();
			for (int i = 0; i < data.Count; i++) {
				_sellGoodDataList.Add (new SellGoodData (data [i] as Hashtable));
			}
		}
	}

    public class BuyGoodData
	{
		int _exchangeId;
		int _itemId;
		long _itemTotalCount;
		int _itemAveragePrice;
		/// <summary>
		/// Each pair holds a unit price as Key and the quantity offered at that price as Value.
		/// </summary>
		List<KeyValuePair<int, int>> _itemSaleUnitPrices = new List<KeyValuePair<int, int>> ();

		public BuyGoodData (int exchangeId)
		{
			_exchangeId = exchangeId;
			ExchangeHallInfo _exchgMain = ConfigManager.inst.DB_ExchangeHall.Get (_exchangeId);
			if (_exchgMain != null) {
				_itemId = _exchgMain.itemId;
			}
		}

		public BuyGoodData (Hashtable data)
		{
			if ((object)data == null) {
				return;
			}
			DB.DatabaseTools.UpdateData (data, "exchange_id", ref this._exchangeId);
			DB.DatabaseTools.UpdateData (data, "average_price", ref this._itemAveragePrice);
			if (data.ContainsKey ("price_and_quantity")) {
				this._itemSaleUnitPrices.Clear ();
				Hashtable unitPriceHash = data ["price_and_quantity"] as Hashtable;
				if ((object)unitPriceHash != null) {
					// Each key is parsed to an int, and the quantity is then looked up by the
					// parsed price's string. For example, key "120" with value 5 adds the pair
					// (120, 5).
					IEnumerator ie = unitPriceHash.Keys.GetEnumerator ();
					while (ie.MoveNext ()) {
						int price = 0;
						int quantity = 0;
						int.TryParse (ie.Current.ToString (), out price);
						int.TryParse (unitPriceHash [price.ToString ()].ToString (), out quantity);
						this._itemSaleUnitPrices.Add (new KeyValuePair<int, int> (price, quantity));
					}
				}
			}
			
			// Total is the sum of all tier quantities, kept in a long. For example, tiers (120,5)
			// and (130,2) give 7.
			this._itemTotalCount = 0;
			for (int i = 0; i < this._itemSaleUnitPrices.Count; i++) {
				this._itemTotalCount += this._itemSaleUnitPrices [i].Value;
			}
			// The item id always comes from config, never from the payload. It stays 0 when the
			// exchange id has no config row.
			ExchangeHallInfo _exchgMain = ConfigManager.inst.DB_ExchangeHall.Get (_exchangeId);
			if (_exchgMain != null) {
				_itemId = _exchgMain.itemId;
			}
		}

		public int ExchangeId {
			get {
				return _exchangeId;
			}
		}

		public int ItemId {
			get {
				return _itemId;
			}
		}

		public long ItemTotalCount {
			get {
				return _itemTotalCount;
			}
		}

		public int ItemAveragePrice {
			get {
				return _itemAveragePrice;
			}
		}

		public int EquipmentId {
			get {
				return TradingHallPayload.Instance.GetEquipmentId (ExchangeId, _itemId);
			}
		}

		public int EquipmentEnhanced {
			get {
				return TradingHallPayload.Instance.GetEquipmentEnhanced (ExchangeId);
			}
		}

		/// <summary>
		/// For Hero and DragonKnight bags, the good is available when the equipment's minimum hero
		/// level is at or below the player's hero level. A missing equipment row counts as
		/// unavailable. For every other bag type the answer comes from ItemBag.CheckCanUse on the
		/// item id.
		/// </summary>
		public bool ThisGoodAvailable {
			get {
				BagType bagType = TradingHallPayload.Instance.GetBagType (ExchangeId);
				if (bagType == BagType.Hero || bagType == BagType.DragonKnight) {
					ConfigEquipmentMainInfo equipData = ConfigManager.inst.GetEquipmentMain (bagType).GetData (EquipmentId);
					if (equipData != null) {
						if (equipData.heroLevelMin <= PlayerData.inst.heroData.level) {
							return true;
						}
					}
				} else {
					return ItemBag.Instance.CheckCanUse (_itemId);
				}
				return false;
			}
		}

		public List<KeyValuePair<int, int>> ItemSaleUnitPrices {
			get {
				return _itemSaleUnitPrices;
			}
		}

	}

	public class SellGoodData
	{
		int _exchangeId;
		int _itemId;
		int _equipmentId;
		int _price;
		int _amount;
		int _validTime;

		public SellGoodData (int itemId)
		{
			_itemId = itemId;
		}

		public SellGoodData (int exchangeId, int itemId, int price, int amount, int equipmentId = 0)
		{
			_exchangeId = exchangeId;
			_itemId = itemId;
			_price = price;
			_amount = amount;
			_equipmentId = equipmentId;
		}

		/// <summary>
		/// The item id is not read from the payload but resolved through the exchange config, as in
		/// BuyGoodData.
		/// </summary>
		public SellGoodData (Hashtable data)
		{
			if ((object)data == null) {
				return;
			}
			DB.DatabaseTools.UpdateData (data, "exchange_id", ref _exchangeId);
			DB.DatabaseTools.UpdateData (data, "equipment_id", ref _equipmentId);
			DB.DatabaseTools.UpdateData (data, "price", ref _price);
			DB.DatabaseTools.UpdateData (data, "quantity", ref _amount);
			DB.DatabaseTools.UpdateData (data, "ext_time", ref _validTime);
			ExchangeHallInfo _exchgMain = ConfigManager.inst.DB_ExchangeHall.Get (_exchangeId);
			if (_exchgMain != null) {
				_itemId = _exchgMain.itemId;
			}
		}
			
		public int ExchangeId {
			get {
				return _exchangeId;
			}
		}

		public int ItemId {
			get {
				return _itemId;
			}
		}

		public int EquipmentId {
			get {
				return _equipmentId;
			}
		}

		public int EquipmentEnhanced {
			get {
				return TradingHallPayload.Instance.GetEquipmentEnhanced (ExchangeId);
			}
		}

		public int Price {
			get {
				return _price;
			}
		}

		public int Amount {
			get {
				return _amount;
			}
		}

		public int ValidTime {
			get {
				return _validTime;
			}
		}

		/// <summary>
		/// Stays true up to and including the moment the server timestamp equals ext_time.
		/// </summary>
		public bool IsValid {
			get {
				return NetServerTime.inst.ServerTimestamp <= _validTime;
			}
		}
	}
}
