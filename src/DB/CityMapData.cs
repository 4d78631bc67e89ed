/*
 * Holds one building row and decodes updates into it. Decode is refused for a null row or when
 * CheckAndResetUpdateTime rejects the update time; otherwise it reads each field present and
 * reports whether any changed. CityMapDB builds its key from the same uid, city id and building id
 * fields.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// A building of a city (rows of "city_map": {"uid", "city_id", "building_id", "type_id",
    /// "level", "slot_id", "job_id", "train_job_id", "glory_level", "in_building"}). job_id is
    /// the building's own construction or deconstruction job, train_job_id the job running
    /// inside it (training, healing, forging); in_building what it holds.
    /// </summary>
    public class CityMapData : BaseData
    {
        public struct Params
        {
            public const string KEY = "city_map";
            public const string UID = "uid";
            public const string CITY_ID = "city_id";
            public const string BUILDING_ID = "building_id";
            public const string TYPE_ID = "type_id";
            public const string LEVEL = "level";
            public const string SLOT_ID = "slot_id";
            public const string JOB_ID = "job_id";
            public const string TRAIN_JOB_ID = "train_job_id";
            public const string GLORY_LEVEL = "glory_level";
            public const string IN_BUILDING = "in_building";
        }

        public long uid;
        public long cityId;
        public long buildingId;
        public string type;
        public int level;
        public int slotId;
        public long jobId;
        public long trainJobId;
        public int gloryLevel;
        /// <summary>
        /// Replaced whole whenever a row carries "in_building".
        /// </summary>
        public List<InBuildingData> inBuildingData = new List<InBuildingData>();

        public bool Decode(Hashtable data, long updateTime)
        {
            // The null check comes first, so a null row never touches the stored update time.
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
            changed |= DatabaseTools.UpdateData(data, Params.CITY_ID, ref cityId);
            changed |= DatabaseTools.UpdateData(data, Params.BUILDING_ID, ref buildingId);
            changed |= DatabaseTools.UpdateData(data, Params.TYPE_ID, ref type);
            changed |= DatabaseTools.UpdateData(data, Params.LEVEL, ref level);
            changed |= DatabaseTools.UpdateData(data, Params.SLOT_ID, ref slotId);
            changed |= DatabaseTools.UpdateData(data, Params.JOB_ID, ref jobId);
            changed |= DatabaseTools.UpdateData(data, Params.TRAIN_JOB_ID, ref trainJobId);
            changed |= DatabaseTools.UpdateData(data, Params.GLORY_LEVEL, ref gloryLevel);
            // Each entry of the in_building table becomes one InBuildingData holding its key and
            // value as text, and a null value becomes an empty string. Hashtable order is not
            // fixed, so neither is the list order. changed is forced true whenever the key is
            // present.
            if (data.ContainsKey(Params.IN_BUILDING))
            {
                inBuildingData.Clear();
                Hashtable held = data[Params.IN_BUILDING] as Hashtable;
                if (held != null)
                {
                    foreach (DictionaryEntry entry in held)
                        inBuildingData.Add(new InBuildingData(entry.Key.ToString(), entry.Value == null ? string.Empty : entry.Value.ToString()));
                }
                changed = true;
            }
            return changed;
        }
    }
}
