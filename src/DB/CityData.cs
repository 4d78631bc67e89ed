/*
 * Decodes the server's "city" rows into one CityData per city. Decode reads each known key a row
 * carries and ORs together whether anything changed, turning nested values into Buildings,
 * MarchSetData and the resource, troop and artifact objects. A row that fails to parse, or whose
 * update time CheckAndResetUpdateTime refuses, is dropped whole. Keys absent from a row leave
 * their fields untouched, while collection keys such as presets, artifacts and king skills replace
 * the whole collection when present. The getters afterwards read the decoded state, and the
 * artifact checks join it with the artifact config table and the player's artifact rows.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// A city on the map, the player's own or another's: where it stands, its level, the levels
    /// of the buildings others see, and for the player's own city its resources, troops,
    /// wounded, march presets, artifacts and shields. Rows of "city", by "city_id".
    /// </summary>
    public class CityData : BaseData
    {
        /// <summary>
        /// Field names of a city row: KEY names the table itself, and the rest are the keys Decode
        /// looks up in each row.
        /// </summary>
        public struct Params
        {
            public const string KEY = "city";
            public const string CITY_ID = "city_id";
            public const string UID = "uid";
            public const string NAME = "name";
            public const string LEVEL = "level";
            public const string WORLD_ID = "world_id";
            public const string MAP_X = "map_x";
            public const string MAP_Y = "map_y";
            public const string CURRENT_WORLD_ID = "current_world_id";
            public const string RESOURCES = "resources";
            public const string TROOPS = "troops";
            public const string TOTAL_TROOPS = "total_troops";
            public const string HOSPITAL_TROOPS = "hospital_troops";
            public const string KINGDOM_HOSPITAL_TROOPS = "kingdom_hospital_troops";
            public const string KINGDOM_HOSPITAL_HEAL_JOB_ID = "kingdom_hospital_heal_job_id";
            public const string MARCH_SLOT = "march_slot";
            public const string TROOP_MARSHALLING = "troop_marshalling";
            public const string TROOP_MARSHALLING_SLOT = "troop_marshalling_slot";
            public const string BUILDINGS = "buildings";
            public const string DECORATION = "decoration";
            public const string ARTIFACTS = "artifacts";
            public const string ARTIFACT_LIMITED = "artifact_limited";
            public const string CITY_DEFENSE = "city_defense";
            public const string LAST_CITY_DEFENSE_TIME = "last_city_defense_time";
            public const string PEACE_SHIELD_JOB_ID = "peace_shield_job_id";
            public const string PEACE_SHIELD_CD_TIME = "peace_shield_cd_time";
            public const string BLOCK = "block";
            public const string STATE = "state";
            public const string TELEPORTING = "teleporting";
            public const string IN_FORTRESS_ID = "in_fortress_id";
            public const string KING_SKILL = "king_skill";
            public const string CLEAR_AWAY = "clear_away";
            public const string TRIGGER_CLEAR_AWAY = "trigger_clear_away";
        }

        /// <summary>
        /// How the city looks on the map: burning walls, or smoke after the fire.
        /// </summary>
        public enum State
        {
            normal = 0,
            onfire = 1,
            smoke = 2,
        }

        /// <summary>
        /// The levels of the buildings that others' dialogs show ({"stronghold", "war_rally",
        /// "embassy"}).
        /// </summary>
        public class Buildings
        {
            public int level_stronghold;
            public int level_hallOfWar;
            public int level_embassy;

            /// <summary>
            /// Returns false when the value does not parse as a row; otherwise true only if one of
            /// the three UpdateData calls reports a change. The row key "war_rally" fills
            /// level_hallOfWar.
            /// </summary>
            public bool Decode(object orgData)
            {
                Hashtable data;
                if (!CheckAndParseOrgData(orgData, out data))
                    return false;
                bool changed = false;
                changed |= DatabaseTools.UpdateData(data, "stronghold", ref level_stronghold);
                changed |= DatabaseTools.UpdateData(data, "war_rally", ref level_hallOfWar);
                changed |= DatabaseTools.UpdateData(data, "embassy", ref level_embassy);
                return changed;
            }
        }

        /// <summary>
        /// A saved army ({"is_dragon_in", "troops": {troop id: count}}), kept as sent so that it
        /// can be sent back unchanged when another preset is saved.
        /// </summary>
        public class MarchSetData
        {
            public bool isDragonIn;
            public Dictionary<string, int> troops = new Dictionary<string, int>();
            /// <summary>
            /// The parsed row as last decoded, handed back as is by GetOrginData.
            /// </summary>
            private Hashtable _orgData;

            /// <summary>
            /// Returns true for any row that parses, whether or not a value changed.
            /// </summary>
            public bool Decode(object orgData)
            {
                Hashtable data;
                if (!CheckAndParseOrgData(orgData, out data))
                    return false;
                _orgData = data;
                DatabaseTools.UpdateData(data, "is_dragon_in", ref isDragonIn);
                // Troops are rebuilt from scratch, so a troop missing from the new row disappears
                // from the preset.
                troops.Clear();
                Hashtable troopData = data["troops"] as Hashtable;
                if (troopData != null)
                {
                    foreach (DictionaryEntry entry in troopData)
                    {
                        int count;
                        // Only counts that parse as positive integers are kept: {"101": "5",
                        // "102": 0} yields just 101 with 5.
                        if (entry.Value != null && int.TryParse(entry.Value.ToString(), out count) && count > 0)
                            troops[entry.Key.ToString()] = count;
                    }
                }
                return true;
            }

            /// <summary>
            /// Returns the stored Hashtable itself, so a caller that changes it changes what later
            /// calls return.
            /// </summary>
            public Hashtable GetOrginData()
            {
                return _orgData;
            }
        }

        public long cityId;
        public long uid;
        public string cityName;
        public int level;
        public Coordinate cityLocation;
        public int current_world_id;
        public CityResourceInfo resources = new CityResourceInfo();
        public CityTroopsInfo cityTroops = new CityTroopsInfo();
        public CityTroopsInfo totalTroops = new CityTroopsInfo();
        public CityHealingTroopsInfo hospitalTroops;
        public CityHealingTroopsInfo kingdomTroops;
        public long kingdomHospitalHealJob;
        public int marchSlot;
        public Buildings buildings = new Buildings();
        public string decoration;
        public List<int> Artifacts = new List<int>();
        public Dictionary<int, ArtifactLimitedData> ArtifactsLimited = new Dictionary<int, ArtifactLimitedData>();
        public double defenseValue;
        public int lastCityDefenseTime;
        public long peaceShieldJobId;
        public Hashtable blockInfo;
        public State state;
        public bool teleporting;
        public long in_fortress_id;
        /// <summary>
        /// King skill ids with their end times, from the row's "king_skill" table.
        /// </summary>
        public Dictionary<int, long> KillSkillEndTime = new Dictionary<int, long>();
        public ClearAwayType clearAway;
        public bool triggerClearAway;

        /// <summary>
        /// A server timestamp read from "peace_shield_cd_time"; LeftPeaceShieldCdTime subtracts the
        /// current server time from it.
        /// </summary>
        private int _peaceShieldCdTime;
        /// <summary>
        /// Read from "troop_marshalling_slot" and returned by GetSetMarchSlot.
        /// </summary>
        private int _marchSetSlot;
        /// <summary>
        /// Presets keyed by the integer parsed from each key of "troop_marshalling".
        /// </summary>
        private Dictionary<int, MarchSetData> _marchSets = new Dictionary<int, MarchSetData>();

        /// <summary>
        /// Seconds until a new peace shield may be raised.
        /// </summary>
        public int LeftPeaceShieldCdTime
        {
            get
            {
                // Example: a cooldown stamp of 1000 at server time 940 leaves 60; at 1100 the
                // difference of -100 is clamped to 0.
                int left = _peaceShieldCdTime - NetServerTime.inst.ServerTimestamp;
                return left > 0 ? left : 0;
            }
        }

        /// <summary>
        /// True when the row's troops changed, for onCityTroopChanged.
        /// </summary>
        public bool troopsChanged { get; private set; }

        /// <summary>
        /// Reads one city row and returns true when any field or collection changed. The parse
        /// check runs before the update-time check, so an unparsable row never calls
        /// CheckAndResetUpdateTime.
        /// </summary>
        public bool Decode(object orgData, long updateTime)
        {
            Hashtable data;
            if (!CheckAndParseOrgData(orgData, out data) || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, Params.CITY_ID, ref cityId);
            changed |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
            changed |= DatabaseTools.UpdateData(data, Params.NAME, ref cityName);
            changed |= DatabaseTools.UpdateData(data, Params.LEVEL, ref level);
            // Any one of the three position keys triggers the decode; the keys that are absent
            // arrive as null, because the Hashtable indexer returns null for a missing key.
            if (data.ContainsKey(Params.WORLD_ID) || data.ContainsKey(Params.MAP_X) || data.ContainsKey(Params.MAP_Y))
                changed |= cityLocation.Decode(data[Params.WORLD_ID], data[Params.MAP_X], data[Params.MAP_Y]);
            changed |= DatabaseTools.UpdateData(data, Params.CURRENT_WORLD_ID, ref current_world_id);
            if (data.ContainsKey(Params.RESOURCES))
                changed |= resources.Decode(data[Params.RESOURCES], updateTime);

            // Reset for every row, then set by the mere presence of any troop key, even when the
            // decoded counts are identical; a row without troop keys leaves it false.
            troopsChanged = false;
            if (data.ContainsKey(Params.TROOPS))
            {
                cityTroops.Decode(data[Params.TROOPS]);
                troopsChanged = true;
            }
            if (data.ContainsKey(Params.TOTAL_TROOPS))
            {
                totalTroops.Decode(data[Params.TOTAL_TROOPS]);
                troopsChanged = true;
            }
            if (data.ContainsKey(Params.HOSPITAL_TROOPS))
            {
                hospitalTroops.Decode(data[Params.HOSPITAL_TROOPS]);
                troopsChanged = true;
            }
            if (data.ContainsKey(Params.KINGDOM_HOSPITAL_TROOPS))
            {
                kingdomTroops.Decode(data[Params.KINGDOM_HOSPITAL_TROOPS]);
                troopsChanged = true;
            }
            // A present troop key therefore also marks the whole row as changed.
            changed |= troopsChanged;
            changed |= DatabaseTools.UpdateData(data, Params.KINGDOM_HOSPITAL_HEAL_JOB_ID, ref kingdomHospitalHealJob);

            changed |= DatabaseTools.UpdateData(data, Params.MARCH_SLOT, ref marchSlot);
            changed |= DatabaseTools.UpdateData(data, Params.TROOP_MARSHALLING_SLOT, ref _marchSetSlot);
            // A present preset key replaces every stored preset. Keys that are not integers and
            // values that MarchSetData rejects are dropped, and changed is forced true even if the
            // presets equal the old ones.
            if (data.ContainsKey(Params.TROOP_MARSHALLING))
            {
                _marchSets.Clear();
                Hashtable sets = data[Params.TROOP_MARSHALLING] as Hashtable;
                if (sets != null)
                {
                    foreach (DictionaryEntry entry in sets)
                    {
                        int index;
                        MarchSetData set = new MarchSetData();
                        if (int.TryParse(entry.Key.ToString(), out index) && set.Decode(entry.Value))
                            _marchSets[index] = set;
                    }
                }
                changed = true;
            }

            if (data.ContainsKey(Params.BUILDINGS))
                changed |= buildings.Decode(data[Params.BUILDINGS]);
            changed |= DatabaseTools.UpdateData(data, Params.DECORATION, ref decoration);
            // A present artifact list replaces the old one. A value that is not an ArrayList
            // leaves the list empty, and entries that do not parse as integers are skipped.
            if (data.ContainsKey(Params.ARTIFACTS))
            {
                Artifacts.Clear();
                ArrayList list = data[Params.ARTIFACTS] as ArrayList;
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        int artifactId;
                        if (list[i] != null && int.TryParse(list[i].ToString(), out artifactId))
                            Artifacts.Add(artifactId);
                    }
                }
                changed = true;
            }
            // Limited artifacts are keyed by their PurchasedIndex, so when two rows share an index
            // the later one in the list wins. Entries that are not tables are skipped.
            if (data.ContainsKey(Params.ARTIFACT_LIMITED))
            {
                ArtifactsLimited.Clear();
                ArrayList list = data[Params.ARTIFACT_LIMITED] as ArrayList;
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        Hashtable row = list[i] as Hashtable;
                        if (row == null)
                            continue;
                        ArtifactLimitedData limited = new ArtifactLimitedData();
                        limited.Decode(row);
                        ArtifactsLimited[limited.PurchasedIndex] = limited;
                    }
                }
                changed = true;
            }
            changed |= DatabaseTools.UpdateData(data, Params.CITY_DEFENSE, ref defenseValue);
            changed |= DatabaseTools.UpdateData(data, Params.LAST_CITY_DEFENSE_TIME, ref lastCityDefenseTime);
            changed |= DatabaseTools.UpdateData(data, Params.PEACE_SHIELD_JOB_ID, ref peaceShieldJobId);
            changed |= DatabaseTools.UpdateData(data, Params.PEACE_SHIELD_CD_TIME, ref _peaceShieldCdTime);
            changed |= DatabaseTools.UpdateData(data, Params.BLOCK, ref blockInfo);
            changed |= DatabaseTools.UpdateData(data, Params.STATE, ref state);
            changed |= DatabaseTools.UpdateData(data, Params.TELEPORTING, ref teleporting);
            changed |= DatabaseTools.UpdateData(data, Params.IN_FORTRESS_ID, ref in_fortress_id);
            // King skill end times are rebuilt whole; an entry is kept only when its key parses as
            // an int and its value as a long.
            if (data.ContainsKey(Params.KING_SKILL))
            {
                KillSkillEndTime.Clear();
                Hashtable skills = data[Params.KING_SKILL] as Hashtable;
                if (skills != null)
                {
                    foreach (DictionaryEntry entry in skills)
                    {
                        int skillId;
                        long endTime;
                        if (int.TryParse(entry.Key.ToString(), out skillId) && entry.Value != null && long.TryParse(entry.Value.ToString(), out endTime))
                            KillSkillEndTime[skillId] = endTime;
                    }
                }
                changed = true;
            }
            changed |= DatabaseTools.UpdateData(data, Params.CLEAR_AWAY, ref clearAway);
            changed |= DatabaseTools.UpdateData(data, Params.TRIGGER_CLEAR_AWAY, ref triggerClearAway);
            return changed;
        }

        /// <summary>
        /// How many march presets the player has unlocked.
        /// </summary>
        public int GetSetMarchSlot()
        {
            return _marchSetSlot;
        }

        /// <summary>
        /// The preset saved in the slot (counted from 1), or null.
        /// </summary>
        public MarchSetData GetMarchSetData(int index)
        {
            // A slot with no preset, or one whose entry was dropped while decoding, gives null.
            MarchSetData set;
            return _marchSets.TryGetValue(index, out set) ? set : null;
        }

        /// <summary>
        /// Returns null when no limited artifact was decoded under that purchased index.
        /// </summary>
        public ArtifactLimitedData GetArtifactLimitedDataByPurchasedId(int purchasedIndex)
        {
            ArtifactLimitedData limited;
            return ArtifactsLimited.TryGetValue(purchasedIndex, out limited) ? limited : null;
        }

        /// <summary>
        /// The id of the city's artifact whose active effect is the one named, or 0.
        /// </summary>
        public int GetSpecificArtifact(string activeEffect)
        {
            // Scans in the order the row listed the artifacts and returns the first whose config
            // entry matches; ids with no config entry are passed over.
            for (int i = 0; i < Artifacts.Count; i++)
            {
                ArtifactInfo info = ConfigManager.inst.DB_Artifact.Get(Artifacts[i]);
                if (info != null && info.activeEffect == activeEffect)
                    return Artifacts[i];
            }
            return 0;
        }

        /// <summary>
        /// True when the city holds the artifact and it is not cooling down.
        /// </summary>
        public bool HasAvailableArtifact(int artifactId)
        {
            // Zero is rejected first, which also covers the 0 that GetSpecificArtifact returns
            // when nothing matched.
            if (artifactId == 0 || !Artifacts.Contains(artifactId))
                return false;
            // Looks up the artifact row in the current player's world; when no such row exists,
            // the artifact counts as available.
            ArtifactData artifact = DBManager.inst.DB_Artifact.GetArtifactData(PlayerData.inst.userData.world_id, artifactId);
            return artifact == null || artifact.CooldownLeftTime <= 0;
        }
    }
}
