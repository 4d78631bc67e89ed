using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// One benefit (a property such as "prop_food_generation_percent") of the player, split by
    /// where it comes from: VIP, research, buildings, hero talents and gear, legends, artifacts,
    /// the dragon knight's gear, items. total is the sum of every source.
    /// </summary>
    public class BenefitInfo
    {
        public class Source
        {
            public float value;
        }

        public readonly Source vip = new Source();
        public readonly Source research = new Source();
        public readonly Source building = new Source();
        public readonly Source hero = new Source();
        public readonly Source equipment = new Source();
        public readonly Source equipmentSuit = new Source();
        public readonly Source equipmentSuitEnhance = new Source();
        public readonly Source gem = new Source();
        public readonly Source legend = new Source();
        public readonly Source legendSuit = new Source();
        public readonly Source artifact = new Source();
        public readonly Source title = new Source();
        public readonly Source dkEquipment = new Source();
        public readonly Source dkEquipmentSuit = new Source();
        public readonly Source dkEquipmentSuitEnhance = new Source();
        public readonly Source dkGem = new Source();
        public readonly Source item = new Source();

        private readonly Dictionary<string, Source> _sources = new Dictionary<string, Source>();

        public BenefitInfo()
        {
            _sources.Add("vip", vip);
            _sources.Add("research", research);
            _sources.Add("building", building);
            _sources.Add("hero", hero);
            _sources.Add("equipment", equipment);
            _sources.Add("equipment_suit", equipmentSuit);
            _sources.Add("equipment_suit_enhance", equipmentSuitEnhance);
            _sources.Add("gem", gem);
            _sources.Add("legend", legend);
            _sources.Add("legend_suit", legendSuit);
            _sources.Add("artifact", artifact);
            _sources.Add("title", title);
            _sources.Add("dk_equipment", dkEquipment);
            _sources.Add("dk_equipment_suit", dkEquipmentSuit);
            _sources.Add("dk_equipment_suit_enhance", dkEquipmentSuitEnhance);
            _sources.Add("dk_gem", dkGem);
            _sources.Add("item", item);
        }

        public float total
        {
            get
            {
                float sum = 0;
                foreach (var source in _sources.Values)
                    sum += source.value;
                return sum;
            }
        }

        /// <summary>
        /// What the hero brings: talents, gear and gems.
        /// </summary>
        public float GetHeroBenefit()
        {
            return hero.value + equipment.value + equipmentSuit.value + equipmentSuitEnhance.value + gem.value;
        }

        /// <summary>
        /// What boost items bring.
        /// </summary>
        public float GetItemBenefit()
        {
            return item.value;
        }

        /// <summary>
        /// Takes the sources given ({"building": 0.2, ...}); the others keep their values.
        /// </summary>
        public bool Decode(Hashtable data)
        {
            if (data == null)
                return false;
            bool changed = false;
            foreach (var kv in _sources)
                changed |= DatabaseTools.UpdateData(data, kv.Key, ref kv.Value.value);
            return changed;
        }
    }
}
