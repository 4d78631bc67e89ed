using System.Collections.Generic;

namespace DunplayManagement
{
    /// <summary>
    /// One action of the dragon knight battle: a trigger acting on its targets with a skill (or a
    /// plain attack), with the results worked out beforehand. Start plays it back; AutoStep applies
    /// it at once.
    /// </summary>
    public interface IRound
    {
        /// <summary>
        /// Ties NextRound calls to this small round.
        /// </summary>
        int GUID { get; }

        /// <summary>
        /// The full round it belongs to.
        /// </summary>
        int RoundID { get; }

        int SkillId { get; }

        long MainTargetId { get; }

        bool IsNeedToValidate { get; }

        RoundPlayer Trigger { get; }

        List<RoundPlayer> Targets { get; }

        List<RoundResult> Results { get; }

        bool IsFinish { get; }

        void SetData(string key, object value);

        void Start();

        void AutoStep();

        void UnderAttack();

        void MarkFinish();
    }
}
