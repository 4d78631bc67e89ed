using System.Collections.Generic;
using DB;

namespace DunplayManagement
{
    /// <summary>
    /// Makes the combatants of a dragon knight battle, in their first round's order: the player's
    /// knight first (PlayerId 1), then the enemies (2, 3, ...): the monsters of a dungeon monster
    /// group, or the opposing knight of a duel. In the arena both knights come in with full health
    /// and mana; in the dungeon the player's knight keeps the run's.
    /// </summary>
    public class RoundPlayerCreater
    {
        public const long MY_PLAYER_ID = 1;

        public List<RoundPlayer> CreateData(int groupId)
        {
            List<RoundPlayer> players = new List<RoundPlayer>();
            RoundPlayer me = CreateKnight(new RoundPlayer(MY_PLAYER_ID), PlayerData.inst.uid, GetAssignedSkills());
            if (me != null)
                players.Add(me);

            DungeonMonsterGroupStaticInfo group = ConfigManager.inst.DB_DungeonMonsterGroup.GetData(groupId);
            if (group == null)
                return players;

            int[] monsters = new int[] { group.MonsterID1, group.MonsterID2, group.MonsterID3 };
            long playerId = MY_PLAYER_ID + 1;
            for (int i = 0; i < monsters.Length; i++)
            {
                if (monsters[i] <= 0)
                    continue;
                DungeonMonsterMainStaticInfo info = ConfigManager.inst.DB_DungeonMonsterMain.GetData(monsters[i]);
                if (info == null)
                    continue;
                RoundPlayerEvil monster = new RoundPlayerEvil(playerId++);
                monster.SetupMonster(info);
                monster.Startup();
                players.Add(monster);
            }
            return players;
        }

        /// <summary>
        /// A duel: uids[0] is the player, uids[1] the opponent; playerSkill holds each one's skill
        /// bar.
        /// </summary>
        public List<RoundPlayer> CreateData(List<long> uids, List<List<int>> playerSkill)
        {
            List<RoundPlayer> players = new List<RoundPlayer>();
            for (int i = 0; i < uids.Count; i++)
            {
                List<int> skills = playerSkill != null && i < playerSkill.Count ? playerSkill[i] : null;
                RoundPlayer player = i == 0 ? new RoundPlayer(MY_PLAYER_ID) : new RoundPlayerEvil(MY_PLAYER_ID + i);
                player = CreateKnight(player, uids[i], skills);
                if (player != null)
                    players.Add(player);
            }
            return players;
        }

        private RoundPlayer CreateKnight(RoundPlayer player, long uid, List<int> skills)
        {
            DragonKnightData data = DBManager.inst.DB_DragonKnight.Get(uid);
            if (data == null)
                return null;
            player.SetupKnight(data, skills, IsFullHealthAndMana(uid));
            player.Startup();
            return player;
        }

        /// <summary>
        /// Only the player's knight in a dungeon run carries its health and mana from room to room.
        /// </summary>
        private static bool IsFullHealthAndMana(long uid)
        {
            if (uid != PlayerData.inst.uid)
                return true;
            if (DragonKnightSystem.Instance.RoomManager != null && DragonKnightSystem.Instance.RoomManager.CurrentRoom != null
                && DragonKnightSystem.Instance.RoomManager.CurrentRoom.RoomType == RoomManager.ROOM_TYPE_ARENA)
                return true;
            return DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData() == null;
        }

        /// <summary>
        /// The run's skill bar, as far as the knight has slots.
        /// </summary>
        private static List<int> GetAssignedSkills()
        {
            List<int> skills = new List<int>();
            DragonKnightDungeonData dungeon = DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData();
            if (dungeon == null)
                return skills;
            int count = DragonKnightUtils.GetActiveSkillSlotCount();
            for (int slot = 1; slot <= count; slot++)
            {
                skills.Add(dungeon.AssignedSkill.GetTalentSkill(slot));
            }
            return skills;
        }
    }
}
