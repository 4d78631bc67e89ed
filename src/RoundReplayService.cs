using System.Collections;
using UnityEngine;

namespace DunplayManagement
{
    /// <summary>
    /// Plays the small rounds of the dragon knight battle one after another: the round added last is
    /// the current one; once its playback is over, the next one is asked of BattleManager after a
    /// short pause. Keeps what the server checks of the battle: the skill and main target of every
    /// player-side action that needs validating, by round.
    /// </summary>
    public class RoundReplayService
    {
        /// <summary>
        /// Seconds between the end of one small round's playback and the next.
        /// </summary>
        private const float ROUND_INTERVAL = 0.3f;

        private IRound _currentRound;
        private bool _nextRequested = true;
        private float _finishTime;
        private Hashtable _validateData = new Hashtable();

        public IRound CurrentRound
        {
            get { return _currentRound; }
        }

        /// <summary>
        /// A round still playing when the next comes (a quick battle started mid-playback) is
        /// finished at once.
        /// </summary>
        public void AddRound(IRound round)
        {
            if (_currentRound != null && !_currentRound.IsFinish)
                _currentRound.MarkFinish();

            _currentRound = round;
            _nextRequested = false;
            _finishTime = -1f;

            if (round.IsNeedToValidate)
            {
                Hashtable op = new Hashtable();
                op.Add("skill", round.SkillId);
                op.Add("target", round.MainTargetId);
                _validateData[round.RoundID] = op;
            }
        }

        public void Start()
        {
            if (_currentRound != null)
                _currentRound.Start();
        }

        public void AutoStep()
        {
            if (_currentRound == null)
                return;
            _currentRound.AutoStep();
            _nextRequested = true;
        }

        /// <summary>
        /// Run every frame while the battle plays.
        /// </summary>
        public void Process()
        {
            if (_currentRound == null || _nextRequested || !_currentRound.IsFinish)
                return;

            if (_finishTime < 0f)
                _finishTime = Time.time;
            if (Time.time - _finishTime < ROUND_INTERVAL)
                return;

            _nextRequested = true;
            BattleManager.Instance.NextRound(_currentRound.GUID);
        }

        /// <summary>
        /// The player-side actions to validate, by round id: {"skill", "target"}.
        /// </summary>
        public Hashtable GetNeedValidateData()
        {
            return _validateData;
        }

        public void Clear()
        {
            _currentRound = null;
            _nextRequested = true;
            _finishTime = -1f;
            _validateData = new Hashtable();
        }
    }
}
