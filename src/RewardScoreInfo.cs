/*
 * Shows a score over a frame texture. The label is hidden when the score is 0, and the frame is
 * built from framePath through BuilderFactory.
 */
using UnityEngine;

public class RewardScoreInfo : MonoBehaviour
{
    public class Data
    {
        public string framePath;
        public int score;
    }

    public UITexture scoreFrameTexture;
    public UILabel scoreLabel;

    public void SeedData(Data d)
    {
        if (scoreLabel != null)
        {
            scoreLabel.text = d.score.ToString();
            // The text is set before the visibility check, so a later non-zero score shows the
            // current value again.
            scoreLabel.gameObject.SetActive(d.score != 0);
        }
        

        if (scoreFrameTexture != null)
        {
            BuilderFactory.Instance.HandyBuild(scoreFrameTexture, d.framePath, null, false, true);
        }
    }
}
