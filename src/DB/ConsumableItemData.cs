using System.Collections;
using System.Collections.Generic;
using I2.Loc;

namespace DB
{
    /// <summary>
    /// A stack of one consumable item the player holds (rows {"uid", "item_id", "quantity",
    /// "properties", "freeze"}): how many, the ids the item carries (a treasure map item lists the
    /// maps already opened), and the lots that are frozen after a trading hall purchase ("freeze":
    /// {end time in seconds: quantity}) and cannot be sold before their end time.
    /// </summary>
    public class ConsumableItemData : BaseData
    {
        public static class Params
        {
            public const string KEY = "consumable_item";
            public const string UID = "uid";
            public const string ITEM_ID = "item_id";
            public const string QUANTITY = "quantity";
            public const string PROPERTIES = "properties";
            public const string FREEZE = "freeze";
        }

        public int internalId;
        public int quantity;
        public List<long> properties = new List<long>();

        /// <summary>
        /// The frozen lots: end time (server seconds) and quantity, earliest first.
        /// </summary>
        public List<KeyValuePair<long, int>> SellCooldownTimeList = new List<KeyValuePair<long, int>>();

        /// <summary>
        /// Set on an entry that stands for one frozen lot (the store lists each lot beside the
        /// stack): the lot's end time.
        /// </summary>
        public long CurCooldownTime;

        /// <summary>
        /// The bag's "new" mark, kept on the client only.
        /// </summary>
        public bool isNew;

        private int _previousQuantity;

        public ConsumableItemData()
        {
        }

        /// <summary>
        /// A copy of the player's stack of that item (quantity, properties and frozen lots), or an
        /// empty stack when the player holds none.
        /// </summary>
        public ConsumableItemData(int internalId)
        {
            this.internalId = internalId;
            ConsumableItemData held = DBManager.inst != null && DBManager.inst.DB_Item != null ? DBManager.inst.DB_Item.Get(internalId) : null;
            if (held != null)
            {
                quantity = held.quantity;
                _previousQuantity = held._previousQuantity;
                properties.AddRange(held.properties);
                SellCooldownTimeList.AddRange(held.SellCooldownTimeList);
                isNew = held.isNew;
            }
        }

        /// <summary>
        /// True when the last update raised the quantity.
        /// </summary>
        public bool IsIncrease
        {
            get { return quantity > _previousQuantity; }
        }

        /// <summary>
        /// How many of the stack are still frozen now.
        /// </summary>
        public int FreezeQuantity
        {
            get
            {
                int now = NetServerTime.inst.ServerTimestamp;
                int frozen = 0;
                for (int i = 0; i < SellCooldownTimeList.Count; i++)
                {
                    if (SellCooldownTimeList[i].Key >= now)
                        frozen += SellCooldownTimeList[i].Value;
                }
                return frozen;
            }
        }

        /// <summary>
        /// True for an entry standing for a frozen lot whose end time has not come.
        /// </summary>
        public bool IsFreeze
        {
            get { return CurCooldownTime > NetServerTime.inst.ServerTimestamp; }
        }

        /// <summary>
        /// The frozen-time text of the trading hall, with the days left (rounded up) as "0".
        /// </summary>
        public string FreezeHint
        {
            get
            {
                long left = CurCooldownTime - NetServerTime.inst.ServerTimestamp;
                if (left < 0)
                    left = 0;
                Dictionary<string, string> para = new Dictionary<string, string>();
                para.Add("0", ((left + 86399) / 86400).ToString());
                return ScriptLocalization.GetWithPara("exchange_hall_item_frozen_time_description", para, true);
            }
        }

        public static int GetInternalId(Hashtable data)
        {
            int internalId = 0;
            if (data == null || !DatabaseTools.UpdateData(data, Params.ITEM_ID, ref internalId))
                return 0;
            return internalId;
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            int oldQuantity = quantity;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, Params.ITEM_ID, ref internalId);
            changed |= DatabaseTools.UpdateData(data, Params.QUANTITY, ref quantity);
            if (data.ContainsKey(Params.PROPERTIES))
                changed |= DecodeProperties(data[Params.PROPERTIES] as ArrayList);
            if (data.ContainsKey(Params.FREEZE))
                changed |= DecodeFreeze(data[Params.FREEZE] as Hashtable);
            _previousQuantity = oldQuantity;
            return changed;
        }

        private bool DecodeProperties(ArrayList list)
        {
            List<long> values = new List<long>();
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    long value;
                    if (list[i] != null && long.TryParse(list[i].ToString(), out value))
                        values.Add(value);
                }
            }
            bool same = values.Count == properties.Count;
            for (int i = 0; same && i < values.Count; i++)
                same = values[i] == properties[i];
            if (same)
                return false;
            properties = values;
            return true;
        }

        private bool DecodeFreeze(Hashtable lots)
        {
            List<KeyValuePair<long, int>> values = new List<KeyValuePair<long, int>>();
            if (lots != null)
            {
                foreach (DictionaryEntry entry in lots)
                {
                    long endTime;
                    double count;
                    if (entry.Value == null || !long.TryParse(entry.Key.ToString(), out endTime)
                        || !double.TryParse(entry.Value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out count))
                        continue;
                    values.Add(new KeyValuePair<long, int>(endTime, (int)count));
                }
            }
            values.Sort((x, y) => x.Key.CompareTo(y.Key));
            bool same = values.Count == SellCooldownTimeList.Count;
            for (int i = 0; same && i < values.Count; i++)
                same = values[i].Key == SellCooldownTimeList[i].Key && values[i].Value == SellCooldownTimeList[i].Value;
            if (same)
                return false;
            SellCooldownTimeList = values;
            return true;
        }
    }
}
