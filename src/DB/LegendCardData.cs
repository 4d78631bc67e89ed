using System.Collections;

namespace DB
{
    /// <summary>
    /// A hero card of a player's council (rows {"uid", "legend_id", "level", "star", "xp",
    /// "score", "position"}): its level, stars and experience (a running total from level 1),
    /// its score, and the council post it holds (0 when it holds none). Its own post and names
    /// come from its config (ParliamentHeroInfo).
    /// </summary>
    public class LegendCardData : BaseData
    {
        public long Uid;

        /// <summary>
        /// Internal id of the hero's config (ParliamentHeroInfo).
        /// </summary>
        public int LegendId;

        public int Level;
        public int Star;
        public long XP;
        public long Score;

        /// <summary>
        /// The council post the hero holds, 0 when none.
        /// </summary>
        public int Position;

        public bool PositionAssigned
        {
            get { return Position > 0; }
        }

        /// <summary>
        /// The council post the hero can be appointed to.
        /// </summary>
        public int OriginPosition
        {
            get
            {
                ParliamentHeroInfo info = ConfigManager.inst.DB_ParliamentHero.Get(LegendId);
                return info == null ? 0 : info.ParliamentPosition;
            }
        }

        public string HeroName
        {
            get
            {
                ParliamentHeroInfo info = ConfigManager.inst.DB_ParliamentHero.Get(LegendId);
                return info == null ? string.Empty : info.Name;
            }
        }

        /// <summary>
        /// The name of the hero's fragment (its chip item).
        /// </summary>
        public string HeroFragmentName
        {
            get
            {
                ParliamentHeroInfo info = ConfigManager.inst.DB_ParliamentHero.Get(LegendId);
                ItemStaticInfo item = info == null ? null : ConfigManager.inst.DB_Items.GetItem(info.chipItem);
                return item == null ? string.Empty : item.LocName;
            }
        }

        public bool IsMaxLevel
        {
            get { return Level >= HeroCardUtils.GetHeroMaxLevel(LegendId); }
        }

        /// <summary>
        /// Experience gathered since the current level was reached.
        /// </summary>
        public long CurrentLevelXP
        {
            get
            {
                long xp = XP;
                for (int level = 1; level < Level; level++)
                    xp -= HeroCardUtils.GetRequiredExpToNextLevel(LegendId, level);
                return xp > 0 ? xp : 0;
            }
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "uid", ref Uid);
            changed |= DatabaseTools.UpdateData(data, "legend_id", ref LegendId);
            changed |= DatabaseTools.UpdateData(data, "level", ref Level);
            changed |= DatabaseTools.UpdateData(data, "star", ref Star);
            changed |= DatabaseTools.UpdateData(data, "xp", ref XP);
            changed |= DatabaseTools.UpdateData(data, "score", ref Score);
            changed |= DatabaseTools.UpdateData(data, "position", ref Position);
            return changed;
        }
    }
}
