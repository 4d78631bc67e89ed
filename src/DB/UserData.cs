/*
 * Holds one player's profile as decoded from server rows, plus properties the UI reads from it.
 * Decode reads every known column into its field through DatabaseTools.UpdateData, folds in the
 * nested currency and daily-streak tables, and reports whether anything changed. Set fills the
 * same core fields for players built locally instead. Derived properties such as the portrait
 * paths, the title icon, the chat-silence countdown and the display names are computed on each
 * read from the current fields, so they follow every Decode without caching.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// A player as the server sends it (rows of the "user" table): name, portrait, alliance,
    /// worlds, currencies and the counters the UI shows.
    /// </summary>
    public class UserData : BaseData
    {
        /// <summary>
        /// The portrait number is appended as text, so portrait 3 gives a path ending in
        /// "player_portrait_icon_3".
        /// </summary>
        public const string PORTRAIT_ICON_PATH = "Texture/Hero/Portrait_Icon/player_portrait_icon_";
        public const string PORTRAIT_PATH = "Texture/Hero/Portrait/player_portrait_";

        /// <summary>
        /// The player's currencies.
        /// </summary>
        public class CurrencyData
        {
            public long gold;
            public long honor;
            public long steel;

            /// <summary>
            /// Every column is read, since |= on bools does not short-circuit; the result is true
            /// when any read reported a change.
            /// </summary>
            public bool Decode(Hashtable data)
            {
                bool changed = false;
                changed |= DatabaseTools.UpdateData(data, "gold", ref gold);
                changed |= DatabaseTools.UpdateData(data, "honor", ref honor);
                changed |= DatabaseTools.UpdateData(data, "steel", ref steel);
                return changed;
            }
        }

        public long uid;
        public string userName = string.Empty;
        public int portrait;
        public string Icon = string.Empty;
        public long IconCd;
        public long power;
        public long allianceId;
        public string acronym = string.Empty;
        public long channelId;
        public int world_id;
        public int current_world_id;
        public int Title;
        public string language = string.Empty;
        public long vipPoint;
        public bool isMuteAdmin;
        public long lastLogin;
        public bool online;
        public string signature = string.Empty;
        public string groupName = string.Empty;
        public int monster_level;
        public long skillPoint;
        public long skillPointRecoverTime;
        public long copper_coin;
        public long dragon_coin;
        public long MerlinCoin;
        public long dragon_power;
        public long troopsKilled;
        public long shutUpTime;
        public long timeChestUpdateTime;
        public long CTime;
        public CurrencyData currency = new CurrencyData();
        /// <summary>
        /// The daily sign-in row ({"streak", "timestamp"}), read by the sign-in popup.
        /// </summary>
        public DailyStreak dailyStreak;
        public Hashtable setting = new Hashtable();
        public List<int> unlockedPortraits = new List<int>();
        public List<long> modList = new List<long>();

        public static string GetPortraitIconPath(int portrait)
        {
            return PORTRAIT_ICON_PATH + portrait;
        }

        public static string BuildPortraitPath(int portrait)
        {
            return GetPortraitIconPath(portrait);
        }

        public string PortraitIconPath
        {
            get { return GetPortraitIconPath(portrait); }
        }

        public string PortraitPath
        {
            get { return PORTRAIT_PATH + portrait; }
        }

        /// <summary>
        /// True while the player is away from the home world, e.g. world_id 12 and current_world_id
        /// 40.
        /// </summary>
        public bool IsForeigner
        {
            get { return world_id != current_world_id; }
        }

        public bool IsPit
        {
            get { return MapUtils.IsPitWorld(current_world_id); }
        }

        public bool IsKing
        {
            get { return Title == WonderTitleInfo.KING_ID; }
        }

        public string TitleIconPath
        {
            get
            {
                // Title 0 means no title and yields an empty path without a config lookup; an id
                // missing from the config also yields an empty path.
                WonderTitleInfo info = Title != 0 ? ConfigManager.inst.DB_WonderTitle.Get(Title.ToString()) : null;
                return info != null ? info.icon : string.Empty;
            }
        }

        public string TitleBgPath
        {
            // Empty when there is no title icon, otherwise the icon path with "_bg" appended.
            get { return string.IsNullOrEmpty(TitleIconPath) ? string.Empty : TitleIconPath + "_bg"; }
        }

        public bool IsShutUp
        {
            get { return ShutUpLeftTime > 0; }
        }

        /// <summary>
        /// Seconds left of the chat silence.
        /// </summary>
        public int ShutUpLeftTime
        {
            get
            {
                // Example: shutUpTime 1000 and server time 940 leave 60 seconds; once the server
                // time passes shutUpTime the result is clamped to 0, which makes IsShutUp false.
                long left = shutUpTime - NetServerTime.inst.ServerTimestamp;
                return left > 0 ? (int)left : 0;
            }
        }

        public string userName_Alliance_Name
        {
            // With acronym "ABC" and name "Bob" this gives "(ABC)Bob"; with no acronym it is just
            // "Bob".
            get { return string.IsNullOrEmpty(acronym) ? userName : string.Format("({0}){1}", acronym, userName); }
        }

        public string userName_Kingdom_Alliance_Name
        {
            // Prefixes the home world id, e.g. "#12 (ABC)Bob".
            get { return string.Format("#{0} {1}", world_id, userName_Alliance_Name); }
        }

        public bool IsSettingOn(int key)
        {
            // Settings are keyed by the decimal text of the key; a missing entry, a value whose
            // text does not parse as an int, or 0 all count as off.
            object value = setting[key.ToString()];
            int on = 0;
            return value != null && int.TryParse(value.ToString(), out on) && on != 0;
        }

        public bool IsPortraitUnlocked(int portraitId)
        {
            return unlockedPortraits.Contains(portraitId);
        }

        /// <summary>
        /// True when the given player is on this player's moderation list.
        /// </summary>
        public bool InMod(long otherUid)
        {
            return modList.Contains(otherUid);
        }

        /// <summary>
        /// Fills a player that does not come from the server (a monster or an NPC from the configs).
        /// </summary>
        public void Set(long uid, string userName, long allianceId, int portrait, int world_id)
        {
            this.uid = uid;
            this.userName = userName;
            this.allianceId = allianceId;
            this.portrait = portrait;
            this.world_id = world_id;
            // Home and current world are set equal, so IsForeigner is false for such players.
            this.current_world_id = world_id;
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            // A null table, or an updateTime rejected by CheckAndResetUpdateTime, leaves the
            // player unchanged and returns false.
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            // Each step uses |= rather than ||, so every column is read even after an earlier one
            // reports a change.
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "uid", ref uid);
            changed |= DatabaseTools.UpdateData(data, "name", ref userName);
            changed |= DatabaseTools.UpdateData(data, "portrait", ref portrait);
            changed |= DatabaseTools.UpdateData(data, "icon", ref Icon);
            changed |= DatabaseTools.UpdateData(data, "icon_cd", ref IconCd);
            changed |= DatabaseTools.UpdateData(data, "power", ref power);
            changed |= DatabaseTools.UpdateData(data, "alliance_id", ref allianceId);
            changed |= DatabaseTools.UpdateData(data, "acronym", ref acronym);
            changed |= DatabaseTools.UpdateData(data, "channel_id", ref channelId);
            changed |= DatabaseTools.UpdateData(data, "world_id", ref world_id);
            changed |= DatabaseTools.UpdateData(data, "current_world_id", ref current_world_id);
            changed |= DatabaseTools.UpdateData(data, "title", ref Title);
            changed |= DatabaseTools.UpdateData(data, "lang", ref language);
            changed |= DatabaseTools.UpdateData(data, "vip_point", ref vipPoint);
            changed |= DatabaseTools.UpdateData(data, "is_mute_admin", ref isMuteAdmin);
            changed |= DatabaseTools.UpdateData(data, "last_login", ref lastLogin);
            changed |= DatabaseTools.UpdateData(data, "online", ref online);
            changed |= DatabaseTools.UpdateData(data, "signature", ref signature);
            changed |= DatabaseTools.UpdateData(data, "group_name", ref groupName);
            changed |= DatabaseTools.UpdateData(data, "monster_level", ref monster_level);
            changed |= DatabaseTools.UpdateData(data, "skill_point", ref skillPoint);
            changed |= DatabaseTools.UpdateData(data, "skill_point_recover_time", ref skillPointRecoverTime);
            changed |= DatabaseTools.UpdateData(data, "copper_coin", ref copper_coin);
            changed |= DatabaseTools.UpdateData(data, "dragon_coin", ref dragon_coin);
            changed |= DatabaseTools.UpdateData(data, "merlin_coin", ref MerlinCoin);
            changed |= DatabaseTools.UpdateData(data, "dragon_power", ref dragon_power);
            changed |= DatabaseTools.UpdateData(data, "troops_killed", ref troopsKilled);
            changed |= DatabaseTools.UpdateData(data, "shut_up_time", ref shutUpTime);
            changed |= DatabaseTools.UpdateData(data, "time_chest_update_time", ref timeChestUpdateTime);
            changed |= DatabaseTools.UpdateData(data, "ctime", ref CTime);
            changed |= DatabaseTools.UpdateData(data, "setting", ref setting);
            changed |= DatabaseTools.UpdateData(data, "portraits", ref unlockedPortraits);
            changed |= DatabaseTools.UpdateData(data, "mod_list", ref modList);
            // Currency arrives as a nested table, and its change flag joins the player's.
            Hashtable currencyData = data["currency"] as Hashtable;
            if (currencyData != null)
                changed |= currency.Decode(currencyData);
            // Any daily_streak entry counts as a change, whatever its content.
            if (data.ContainsKey("daily_streak"))
            {
                dailyStreak.Decode(data["daily_streak"]);
                changed = true;
            }
            // setting is passed by ref to UpdateData, so it is re-created here if it ended up
            // null, which keeps IsSettingOn able to index it.
            if (setting == null)
                setting = new Hashtable();
            return changed;
        }
    }
}
