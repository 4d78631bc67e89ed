/*
 * Shows the current round's progress, score and target scores, then passes the data to the reward
 * container. This happens only on the first call; later calls to UpdateUI return without any
 * change.
 */
using UnityEngine;

public class AllianceActivityCurrentStepDetail : MonoBehaviour
{

    public UILabel title;
    public UISlider progressSlider;
    public UILabel[] scores;
    public UILabel currentScore;
    private bool init;
    public AllianceActivityRewardContainer containter;
    private ActivityBaseData data;

    public void Clear()
    {
        containter.Clear();
    }

    public void UpdateUI(ActivityBaseData data)
    {
        if (init)
        {
            return;
        }
        RoundActivityData roundData = null;
        // data must be a RoundActivityData for the progress, score and targets to be read.
        roundData = data as RoundActivityData;
        progressSlider.value = roundData.ProgressValue;
        currentScore.text = roundData.CurrentRoundScore.ToString();
        // There is one label per target; labels without a matching entry in CurrentRoundTargetScores
        // are left empty.
        var targets = roundData.CurrentRoundTargetScores;
        for (int i = 0; i < scores.Length; ++i)
        {
            scores[i].text = i < targets.Count ? targets[i].ToString() : string.Empty;
        }
        // The container receives the original data object.
        containter.Refresh(data);
        init = true;
    }

    public void OnViewPlayerScore()
    {
    }
    public void OnHowToGetPoints()
    {
    }
}
