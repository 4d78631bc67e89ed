using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// What a lord or a dragon knight wears (the "equipments" of its row: {"&lt;slot&gt;": item id}):
    /// the item id of the bag's equipment in each equipment slot, 0 for an empty slot.
    /// </summary>
    public class HeroEquipments
    {
        private readonly SortedDictionary<int, int> _slots = new SortedDictionary<int, int>();

        /// <summary>
        /// The item id worn in the slot (an equipment type), 0 when none.
        /// </summary>
        public int GetSlotEquipID(int slot)
        {
            int itemId;
            return _slots.TryGetValue(slot, out itemId) ? itemId : 0;
        }

        /// <summary>
        /// The item ids of everything worn, by slot.
        /// </summary>
        public List<int> GetAllEquipments()
        {
            List<int> result = new List<int>();
            foreach (int itemId in _slots.Values)
            {
                if (itemId != 0)
                    result.Add(itemId);
            }
            return result;
        }

        public void Decode(Hashtable data)
        {
            _slots.Clear();
            if (data == null)
                return;
            foreach (DictionaryEntry entry in data)
            {
                int slot, itemId;
                if (entry.Value != null && int.TryParse(entry.Key.ToString(), out slot) && int.TryParse(entry.Value.ToString(), out itemId))
                    _slots[slot] = itemId;
            }
        }
    }
}
