using UnityEngine;

/// <summary>
/// First tab of the solo event dialog: the progress of the stronghold towards the stage's target
/// levels, the targets themselves and the rewards of the stages still ahead. Its contents are
/// built once.
/// </summary>
public class PersonalActivityCurrentStepDetail : MonoBehaviour
{
    public UISlider progressSlider;
    public UILabel[] scores;
    public UILabel currentScore;
    public PersonalActivityRewardContainer containter;

    private bool init;

    public void UpdateUI(ActivityBaseData data)
    {
        if (init)
            return;
        PersonalActivityData personalData = data as PersonalActivityData;
        if (personalData == null)
            return;
        progressSlider.value = personalData.Progress;
        currentScore.text = PlayerData.inst.CityData.mStronghold.mLevel.ToString();
        var targets = personalData.CurrentRoundTargetScores;
        for (int i = 0; i < scores.Length; ++i)
            scores[i].text = i < targets.Count ? targets[i].ToString() : string.Empty;
        containter.Refresh(data);
        init = true;
    }
}
