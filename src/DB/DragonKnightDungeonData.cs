using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace DB
{
    /// <summary>
    /// A dragon knight's dungeon run (rows {"uid", "level_id", "level", "force_quit_job_id",
    /// "assigned_skill", "bag", "temporary_items", "attributes", "maze"}), kept by its owner's
    /// uid: the floor it explores (its dungeon config and number), the job that ends the run, the
    /// skills on its battle bar, what its bag and its bag of dungeon items hold, its current
    /// health and mana, and the maze of the floor (RoomManager reads it). An arena duel is a run
    /// of one room made on the client (InitWithArenaData).
    /// </summary>
    public class DragonKnightDungeonData : BaseData
    {
        /// <summary>
        /// A stack of one item in a bag.
        /// </summary>
        public class BagInfo
        {
            public int itemId;
            public int count;
        }

        public long UserId;

        /// <summary>
        /// Internal id of the floor's dungeon config (DungeonMainStaticInfo).
        /// </summary>
        public int LevelId;

        /// <summary>
        /// The floor's number, from 1.
        /// </summary>
        public int CurrentLevel;

        /// <summary>
        /// The job that ends the run when its time is over.
        /// </summary>
        public long ForceQuitJobId;

        public DragonKnightAssignedSkill AssignedSkill = new DragonKnightAssignedSkill();

        /// <summary>
        /// What the run has found, by item internal id.
        /// </summary>
        public Dictionary<int, BagInfo> BagData = new Dictionary<int, BagInfo>();

        /// <summary>
        /// Items usable during the run (potions and the like), by item internal id.
        /// </summary>
        public Dictionary<int, BagInfo> TemporaryItems = new Dictionary<int, BagInfo>();

        /// <summary>
        /// The floor's maze as the server sent it; null for an arena duel.
        /// </summary>
        public Hashtable Maze;

        /// <summary>
        /// For an arena duel: the opponent, the talents on the opponent's skill bar and its
        /// talents.
        /// </summary>
        public bool IsArena;
        public long ArenaOpponentUid;
        public List<int> ArenaOpponentSkills = new List<int>();
        public Hashtable ArenaOpponentTalent;

        /// <summary>
        /// Current values by short attribute name ("hp", "mp").
        /// </summary>
        private readonly Dictionary<string, int> _attributes = new Dictionary<string, int>();

        /// <summary>
        /// Stacks in the bag; a new kind of item takes one more.
        /// </summary>
        public int CurrentBagCount
        {
            get
            {
                int count = 0;
                foreach (BagInfo info in BagData.Values)
                {
                    if (info.count > 0)
                        count++;
                }
                return count;
            }
        }

        /// <summary>
        /// The load the bag carries: each item's dungeon weight times its count.
        /// </summary>
        public int CurrentBagCapacity
        {
            get
            {
                int load = 0;
                foreach (BagInfo info in BagData.Values)
                {
                    ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(info.itemId);
                    if (item != null)
                        load += item.DungeonWeight * info.count;
                }
                return load;
            }
        }

        public int GetAttribute(string key)
        {
            int value;
            return key != null && _attributes.TryGetValue(key, out value) ? value : 0;
        }

        /// <summary>
        /// Whether the talent is on the run's skill bar.
        /// </summary>
        public bool IsSkillAssigned(int talentId)
        {
            return talentId != 0 && AssignedSkill.talentSkills.ContainsValue(talentId);
        }

        /// <summary>
        /// Makes an arena duel against a player: one room of the given dungeon config, with the
        /// player's own skill bar.
        /// </summary>
        public void InitWithArenaData(long opponentUid, ArrayList opponentSkills, Hashtable opponentTalent, int levelId)
        {
            UserId = PlayerData.inst.uid;
            IsArena = true;
            LevelId = levelId;
            CurrentLevel = 1;
            Maze = null;
            ArenaOpponentUid = opponentUid;
            ArenaOpponentTalent = opponentTalent;
            ArenaOpponentSkills.Clear();
            if (opponentSkills != null)
            {
                for (int i = 0; i < opponentSkills.Count; i++)
                {
                    int talentId;
                    if (opponentSkills[i] != null && int.TryParse(opponentSkills[i].ToString(), out talentId))
                        ArenaOpponentSkills.Add(talentId);
                }
            }
            DragonKnightDungeonData own = DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData();
            if (own != null)
                AssignedSkill.talentSkills = new Dictionary<int, int>(own.AssignedSkill.talentSkills);
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "uid", ref UserId);
            changed |= DatabaseTools.UpdateData(data, "level_id", ref LevelId);
            changed |= DatabaseTools.UpdateData(data, "level", ref CurrentLevel);
            changed |= DatabaseTools.UpdateData(data, "force_quit_job_id", ref ForceQuitJobId);
            Hashtable hash;
            if (DatabaseTools.CheckAndParseOrgData(data["assigned_skill"], out hash))
            {
                AssignedSkill.Decode(hash);
                changed = true;
            }
            if (DatabaseTools.CheckAndParseOrgData(data["bag"], out hash))
            {
                DecodeBag(hash, BagData);
                changed = true;
            }
            if (DatabaseTools.CheckAndParseOrgData(data["temporary_items"], out hash))
            {
                DecodeBag(hash, TemporaryItems);
                changed = true;
            }
            if (DatabaseTools.CheckAndParseOrgData(data["attributes"], out hash))
            {
                _attributes.Clear();
                foreach (DictionaryEntry entry in hash)
                {
                    double value;
                    if (entry.Value != null && double.TryParse(entry.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        _attributes[entry.Key.ToString()] = (int)value;
                }
                changed = true;
            }
            if (DatabaseTools.CheckAndParseOrgData(data["maze"], out hash))
            {
                Maze = hash;
                changed = true;
            }
            return changed;
        }

        private static void DecodeBag(Hashtable data, Dictionary<int, BagInfo> bag)
        {
            bag.Clear();
            foreach (DictionaryEntry entry in data)
            {
                int itemId, count;
                if (entry.Value != null && int.TryParse(entry.Key.ToString(), out itemId) && int.TryParse(entry.Value.ToString(), out count))
                    bag[itemId] = new BagInfo { itemId = itemId, count = count };
            }
        }
    }
}
