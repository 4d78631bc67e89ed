/*
 * Shows a score and hides the divider image when this is the last marker.
 */
using UnityEngine;

public class TargetScoreDividerItem : MonoBehaviour
{
    public UILabel label;
    public UISprite image;

    public void SetData(int score, bool isLast)
    {
        label.text = score.ToString();
        image.gameObject.SetActive(!isLast);
    }
}
