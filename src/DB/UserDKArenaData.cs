using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// A player's record in the dragon knight arena (rows {"uid", "score", "max_score",
    /// "stage_join_times", "stage_win_times", "stage_lose_times", "total_join_times",
    /// "total_win_times", "total_lose_times", "today_pvp_times", "opp_uid", "claimed"}): the
    /// score and the best score, the fights of the season and of all time, the fights of today,
    /// the opponent found and the titles whose rewards were claimed (their ids).
    /// </summary>
    public class UserDKArenaData : BaseData
    {
        public long uid;
        public long score;

        /// <summary>
        /// The score before its last change; the result of a fight shows the step.
        /// </summary>
        public long oldSocre;

        public long maxScore;
        public int stageJoinTimes;
        public int stageWinTimes;
        public int stageLoseTimes;
        public int totalJoinTimes;
        public int totalWinTimes;
        public int totalLoseTimes;
        public int todayPvpTimes;

        /// <summary>
        /// The opponent found for the next fight; 0 when none.
        /// </summary>
        public long oppUid;

        private List<string> _claimed = new List<string>();
        private bool _decoded;

        /// <summary>
        /// Share of the season's fights won (0 to 1).
        /// </summary>
        public float StageWinPrecent
        {
            get { return stageJoinTimes > 0 ? stageWinTimes / (float)stageJoinTimes : 0f; }
        }

        public float TotalWinPrecent
        {
            get { return totalJoinTimes > 0 ? totalWinTimes / (float)totalJoinTimes : 0f; }
        }

        /// <summary>
        /// Whether the reward of the title (its string id) was claimed.
        /// </summary>
        public bool IsClaim(string titleId)
        {
            return titleId != null && _claimed.Contains(titleId);
        }

        /// <summary>
        /// Titles with rewards that the best score has reached and that are not claimed yet.
        /// </summary>
        public int GetRewardCount()
        {
            int count = 0;
            List<DKArenaTitleReward> titles = ConfigManager.inst.DB_DKArenaTitleReward.GetTotals();
            for (int i = 0; i < titles.Count; i++)
            {
                DKArenaTitleReward title = titles[i];
                if (title.Rewards != null && title.Rewards.rewards.Count > 0 && maxScore >= title.ScoreMin && !IsClaim(title.ID))
                    count++;
            }
            return count;
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            long previousScore = score;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "uid", ref uid);
            bool scoreChanged = DatabaseTools.UpdateData(data, "score", ref score);
            changed |= scoreChanged;
            changed |= DatabaseTools.UpdateData(data, "max_score", ref maxScore);
            changed |= DatabaseTools.UpdateData(data, "stage_join_times", ref stageJoinTimes);
            changed |= DatabaseTools.UpdateData(data, "stage_win_times", ref stageWinTimes);
            changed |= DatabaseTools.UpdateData(data, "stage_lose_times", ref stageLoseTimes);
            changed |= DatabaseTools.UpdateData(data, "total_join_times", ref totalJoinTimes);
            changed |= DatabaseTools.UpdateData(data, "total_win_times", ref totalWinTimes);
            changed |= DatabaseTools.UpdateData(data, "total_lose_times", ref totalLoseTimes);
            changed |= DatabaseTools.UpdateData(data, "today_pvp_times", ref todayPvpTimes);
            changed |= DatabaseTools.UpdateData(data, "opp_uid", ref oppUid);
            changed |= DatabaseTools.UpdateData(data, "claimed", ref _claimed);
            if (scoreChanged || !_decoded)
                oldSocre = _decoded ? previousScore : score;
            _decoded = true;
            return changed;
        }
    }
}
