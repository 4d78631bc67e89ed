namespace DunplayManagement
{
    /// <summary>
    /// A message of the dragon knight battle's playback, handed to BattleManager.SendPacket: a
    /// combatant's take reaching its hit (Hit for a blow, SpellHit for a spell) or its end (Finish)
    /// goes to the current small round; the rest (Attack, Hurt) go to the combatant with PlayerId.
    /// </summary>
    public class DragonKnightPacket
    {
        public enum PacketType
        {
            /// <summary>The combatant starts its action's take.</summary>
            Attack,
            /// <summary>The trigger's blow lands: the round's results are shown.</summary>
            Hit,
            /// <summary>The trigger's spell lands: the round's results are shown.</summary>
            SpellHit,
            /// <summary>The combatant takes a result of the round (Result): damage, heal, buffs.</summary>
            Hurt,
            /// <summary>The trigger's take is over: the small round ends.</summary>
            Finish,
        }

        public PacketType Type;
        public long PlayerId;
        public RoundResult Result;

        public DragonKnightPacket(PacketType type, long playerId, RoundResult result = null)
        {
            Type = type;
            PlayerId = playerId;
            Result = result;
        }
    }
}
