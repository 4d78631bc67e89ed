/*
 * Renders one row of a past-round ranking. It shows the name with an optional alliance tag, the
 * home kingdom, the floored score with thousands separators, and either a medal or a numbered
 * label with an alternating frame.
 */
using UnityEngine;


public class PitExploreRankSlot : MonoBehaviour {
    [SerializeField] UILabel _labelRank;
    [SerializeField] UILabel _labelRankName;
    [SerializeField] UILabel _labelKingdomFrom;
    [SerializeField] UILabel _labelRankScore;
    [SerializeField] UISprite[] _normalFrameArray;
    [SerializeField] UISprite[] _rankTopThreeArray;
    [SerializeField] UITexture _rankTopThreeTexture;
    private int _rank;
    private PitExplorePayload.PitRankDataWithTime _pitRankDataWithTime;
    /// <summary>
    /// Stores the rank and entry and redraws at once. A null entry leaves the row as it was.
    /// </summary>
    public void SetData(int rank, PitExplorePayload.PitRankDataWithTime pitRankDataWithTime)
    {
        _rank = rank;
        _pitRankDataWithTime = pitRankDataWithTime;
        UpdateUI();
    }

    private void UpdateUI()
    {
        if(_pitRankDataWithTime == null)
        {
            return;
        }
        // All frames are hidden first, so a reused row never keeps the frame from its previous
        // rank.
        ResetBackgroundFrame();
        // An empty acronym gives just the name. Otherwise, e.g., acronym ABC and name Bob give
        // [ABC]Bob.
        _labelRankName.text = string.Format(string.IsNullOrEmpty(_pitRankDataWithTime.pitRankData.Acronym) ? "{1}" : "[{0}]{1}", _pitRankDataWithTime.pitRankData.Acronym, _pitRankDataWithTime.pitRankData.Name);
        _labelKingdomFrom.text = string.Format("{0} #{1}", Utils.XLAT("id_kingdom"), _pitRankDataWithTime.pitRankData.WorldId);
        _labelRankScore.text = Utils.FormatThousands(_pitRankDataWithTime.pitRankData.Score.ToString());
        // Ranks 1 to 3 use the medal texture icon_no1 to icon_no3 and the top-three frame at index
        // rank minus 1. The frame is only set when the array has exactly three items.
        if(_rank <= 3)
        {
            BuilderFactory.Instance.HandyBuild(_rankTopThreeTexture, "Texture/LeaderboardIcons/icon_no" + _rank, null, true, false, string.Empty);
            NGUITools.SetActive(_labelRank.gameObject, false);
            NGUITools.SetActive(_rankTopThreeTexture.gameObject, true);
            if(_rank > 0  && _rankTopThreeArray != null && _rankTopThreeArray.Length == 3)
            {
                NGUITools.SetActive(_rankTopThreeArray[_rank -1].gameObject, true);
            }
        }
        else
        {
            _labelRank.text = string.Format("NO.{0}", _rank);
            NGUITools.SetActive(_labelRank.gameObject, true);
            NGUITools.SetActive(_rankTopThreeTexture.gameObject, false);
            if(_normalFrameArray != null && _normalFrameArray.Length == 2)
            {
                // Alternates the two normal frames: rank 4 uses index 0 and rank 5 uses index 1.
                NGUITools.SetActive(_normalFrameArray[_rank % 2].gameObject, true);
            }
        }
    }

    private void ResetBackgroundFrame()
    {
        foreach(var backFrame in _normalFrameArray)
        {
            NGUITools.SetActive(backFrame.gameObject, false);
        }
        foreach(var rankBackFrmae in _rankTopThreeArray)
        {
            NGUITools.SetActive(rankBackFrmae.gameObject, false);
        }
    }

}
