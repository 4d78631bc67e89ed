using System.Collections.Generic;

namespace DunplayManagement
{
    /// <summary>
    /// What one small round does to one combatant: the damage it takes, the health it gets back,
    /// the buffs put on it and the share of damage it returns to attackers from now on (a guard
    /// skill's rebound, for the skill's buff rounds). Made by SmallRoundResultCreater, applied by
    /// the round's playback (or at once in a quick battle).
    /// </summary>
    public class RoundResult
    {
        public RoundPlayer Target;

        public int Damage;
        public int Heal;

        /// <summary>
        /// The talent's magic type (DragonKnightTalentInfo.MagicType); physics for a plain attack.
        /// </summary>
        public string MagicType = DragonKnightTalentInfo.MagicType.PHYSICS;

        public List<BattleBuff> Buffs;

        public float ReboundRate;
        public int ReboundRounds;
    }
}
