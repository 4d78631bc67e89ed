/*
 * Holds one alliance's state as decoded from server rows. Params lists the row keys, and Decode
 * copies each key present in a row into its matching field; title names come in as a separate map.
 * The member, diplomacy, help and trade containers sit beside the profile, and Decode never
 * touches them. Readers can format the full name, look up a title's name with a localized
 * fallback, find the member holding the high lord or temporary high lord title, and test whether a
 * coordinate lies in one of the alliance's fortress zones, which come from DBManager's zone border
 * table.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// An alliance: its profile (name, acronym, symbol, language, slogan), size and strength, join
    /// limits, treasury and the titles' custom names; with the alliance's members, relations,
    /// help requests and trades, which arrive in their own tables.
    /// </summary>
    public class AllianceData : BaseData
    {
        public static class Params
        {
            public const string KEY = "alliance";
            public const string ALLIANCE_ID = "alliance_id";
            public const string WORLD_ID = "world_id";
            public const string NAME = "name";
            public const string ACRONYM = "acronym";
            public const string SYMBOL_CODE = "symbol_code";
            public const string LANGUAGE = "language";
            public const string LEVEL = "level";
            public const string XP = "xp";
            public const string POWER = "power";
            public const string MEMBER_COUNT = "member_count";
            public const string MEMBER_MAX = "member_max";
            public const string GIFT_POINTS = "gift_points";
            public const string CREATOR_ID = "creator_id";
            public const string IS_PRIVATE = "is_private";
            public const string POWER_LIMIT = "power_limit";
            public const string LEVEL_LIMIT = "level_limit";
            public const string PUBLIC_MESSAGE = "public_message";
            public const string ANNOUNCEMENT = "announcement";
            public const string FUND = "fund";
            public const string MANA_POINT = "mana_point";
            public const string ELIXIR_LIMIT = "elixir_limit";
            public const string TECH_MARK = "tech_mark";
            public const string TREASURE_CHEST_AMOUNT = "treasure_chest_amount";
            public const string CAN_SEND_TREASURE_CHEST = "can_send_treasure_chest";
            /// <summary>
            /// The custom names of the titles: {"&lt;title&gt;": name}.
            /// </summary>
            public const string TITLE_NAMES = "title_names";
        }

        /// <summary>
        /// Decode fills this from alliance_id; FortressContainsCoordinate uses it to fetch this
        /// alliance's zone borders.
        /// </summary>
        public long allianceId;

        public int worldId;

        /// <summary>
        /// The string fields start as string.Empty rather than null, so allianceFullName and other
        /// readers never see null before the first Decode.
        /// </summary>
        public string allianceName = string.Empty;

        public string allianceAcronym = string.Empty;

        public int allianceSymbolCode;

        public string language = string.Empty;

        public int allianceLevel;

        public int xp;

        public long power;

        public int memberCount;

        public int memberMax;

        public long giftPoints;

        public long creatorId;

        /// <summary>
        /// Filled from the is_private key.
        /// </summary>
        public bool isPirvate;

        public long powerLimit;

        public long levelLimit;

        public string publicMessage = string.Empty;

        public string announcement = string.Empty;

        public long allianceFund;

        public int manaPoint;

        public int elixirLimit;

        /// <summary>
        /// The research the leaders marked for the members to donate to.
        /// </summary>
        public int techMark;

        public int TreasureChestAmount;

        public bool CanSendTreasureChest;

        /// <summary>
        /// The containers are created with the object and never replaced here, so references to
        /// them stay valid across Decode calls.
        /// </summary>
        public AllianceMembersContainer members = new AllianceMembersContainer();

        public AllianceDiplomacyContainer diplomacy = new AllianceDiplomacyContainer();

        public AllianceHelpContainer helps = new AllianceHelpContainer();

        public AllianceTradeContainer trades = new AllianceTradeContainer();

        /// <summary>
        /// Maps title number to custom name. The whole map is replaced whenever a row carries
        /// title_names, so a title left out of that map falls back to its default name.
        /// </summary>
        private Dictionary<int, string> _titleNames = new Dictionary<int, string>();

        /// <summary>
        /// "(ACRONYM) Name".
        /// </summary>
        public string allianceFullName
        {
            // An acronym "ABC" and a name "Knights" give "(ABC) Knights".
            get { return string.Format("({0}) {1}", allianceAcronym, allianceName); }
        }

        /// <summary>
        /// The alliance's own name for the title, or the title's default name.
        /// </summary>
        public string GetTitleName(int title)
        {
            // An empty custom name counts as none, so clearing a name brings back the default,
            // which is the localization term alliance_title_name_ followed by the title number,
            // such as alliance_title_name_3.
            string name;
            if (_titleNames.TryGetValue(title, out name) && !string.IsNullOrEmpty(name))
                return name;
            return I2.Loc.ScriptLocalization.Get("alliance_title_name_" + title, true);
        }

        public AllianceMemberData GetHighLord()
        {
            return GetMemberByTitle(AllianceMemberData.TITLE_HIGH_LORD);
        }

        public AllianceMemberData GetTempHighLord()
        {
            return GetMemberByTitle(AllianceMemberData.TITLE_TEMP_HIGH_LORD);
        }

        private AllianceMemberData GetMemberByTitle(int title)
        {
            // Scans the members in dictionary order and returns the first holder of the title, or
            // null when no member holds it.
            foreach (AllianceMemberData member in members.datas.Values)
            {
                if (member.title == title)
                    return member;
            }
            return null;
        }

        /// <summary>
        /// True when the location lies in the zone of one of the alliance's fortresses.
        /// </summary>
        public bool FortressContainsCoordinate(Coordinate location)
        {
            // The zone list is fetched from DBManager on every call; an alliance with no zones
            // gives false.
            List<ZoneBorderData> zones = DBManager.inst.DB_ZoneBorder.GetZoneBordersByAllianceID(allianceId);
            for (int i = 0; i < zones.Count; i++)
            {
                if (zones[i].Contains(location))
                    return true;
            }
            return false;
        }

        public bool Decode(object orgData, long updateTime)
        {
            // The update time is checked before the row is read; when CheckAndResetUpdateTime
            // returns false, the row is ignored and no field changes.
            if (!CheckAndResetUpdateTime(updateTime))
                return false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            // ret records whether any field changed. It uses |= so that every UpdateData call
            // still runs after one returns true; with || the remaining fields would be skipped.
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
            ret |= DatabaseTools.UpdateData(data, Params.WORLD_ID, ref worldId);
            ret |= DatabaseTools.UpdateData(data, Params.NAME, ref allianceName);
            ret |= DatabaseTools.UpdateData(data, Params.ACRONYM, ref allianceAcronym);
            ret |= DatabaseTools.UpdateData(data, Params.SYMBOL_CODE, ref allianceSymbolCode);
            ret |= DatabaseTools.UpdateData(data, Params.LANGUAGE, ref language);
            ret |= DatabaseTools.UpdateData(data, Params.LEVEL, ref allianceLevel);
            ret |= DatabaseTools.UpdateData(data, Params.XP, ref xp);
            ret |= DatabaseTools.UpdateData(data, Params.POWER, ref power);
            ret |= DatabaseTools.UpdateData(data, Params.MEMBER_COUNT, ref memberCount);
            ret |= DatabaseTools.UpdateData(data, Params.MEMBER_MAX, ref memberMax);
            ret |= DatabaseTools.UpdateData(data, Params.GIFT_POINTS, ref giftPoints);
            ret |= DatabaseTools.UpdateData(data, Params.CREATOR_ID, ref creatorId);
            ret |= DatabaseTools.UpdateData(data, Params.IS_PRIVATE, ref isPirvate);
            ret |= DatabaseTools.UpdateData(data, Params.POWER_LIMIT, ref powerLimit);
            ret |= DatabaseTools.UpdateData(data, Params.LEVEL_LIMIT, ref levelLimit);
            ret |= DatabaseTools.UpdateData(data, Params.PUBLIC_MESSAGE, ref publicMessage);
            ret |= DatabaseTools.UpdateData(data, Params.ANNOUNCEMENT, ref announcement);
            ret |= DatabaseTools.UpdateData(data, Params.FUND, ref allianceFund);
            ret |= DatabaseTools.UpdateData(data, Params.MANA_POINT, ref manaPoint);
            ret |= DatabaseTools.UpdateData(data, Params.ELIXIR_LIMIT, ref elixirLimit);
            ret |= DatabaseTools.UpdateData(data, Params.TECH_MARK, ref techMark);
            ret |= DatabaseTools.UpdateData(data, Params.TREASURE_CHEST_AMOUNT, ref TreasureChestAmount);
            ret |= DatabaseTools.UpdateData(data, Params.CAN_SEND_TREASURE_CHEST, ref CanSendTreasureChest);
            // A missing or non-Hashtable title_names keeps the old names. A present map clears
            // them first and then keeps only entries with an int key and a non-null value; {"3":
            // "Marshal", "x": "Bad"} keeps title 3 only.
            Hashtable titleNames = data[Params.TITLE_NAMES] as Hashtable;
            if (titleNames != null)
            {
                _titleNames.Clear();
                foreach (DictionaryEntry entry in titleNames)
                {
                    int title;
                    if (int.TryParse(entry.Key.ToString(), out title) && entry.Value != null)
                        _titleNames[title] = entry.Value.ToString();
                }
                // A present title_names map counts as a change even when its names match the ones
                // already held.
                ret = true;
            }
            return ret;
        }
    }
}
