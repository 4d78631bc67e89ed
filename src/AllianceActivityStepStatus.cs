/*
 * Shows a tier's score text; below the target it is red with normal active, and at or above it
 * (target 500, score 500) green with achieved active.
 */
using UnityEngine;

public class AllianceActivityStepStatus : MonoBehaviour
{
    public UILabel score;
    public GameObject normal;
    public GameObject achieved;


    public void SetData(int targetScore, long currentScore, string content)
    {
        score.text = content;

        if (currentScore < targetScore)
        {
            score.color = Color.red;
            NGUITools.SetActive(normal, true);
            NGUITools.SetActive(achieved, false);
        }
        else
        {
            score.color = Color.green;
            NGUITools.SetActive(normal, false);
            NGUITools.SetActive(achieved, true);
        }
    }
}
