/*
 * Fills one member row with the name, the score with thousands separators, and the rank that the
 * score popup assigned.
 */
using UnityEngine;

public class AlliancMemeberScoreItem : MonoBehaviour
{
    public UILabel userName;
    public UILabel score;
    public UILabel index;

    public void SetData(AlliancePlayerScoreData data)
    {
        userName.text = data.Name;
        score.text = Utils.FormatThousands(data.Score.ToString());
        index.text = data.Rank.ToString();
    }

}
