/*
 * Draws one row of the current expedition score ranking from a PitScoreRankData passed in through
 * its component data. It also defines the data wrapper and the entry type. Init fills kingdom,
 * name, score and portrait, and SetRankBg picks the background and rank marker.
 */
using DB;
using UnityEngine;

public class PitExploreScoreRankItemComponent : ComponentRenderBase
{
    
    [SerializeField] private GameObject _BgGameObject;
    [SerializeField] private UITexture _RankTop3;
    [SerializeField] private UILabel _Rank;
    [SerializeField] private UILabel _Kingdom;
    [SerializeField] private UILabel _Name;
    [SerializeField] private UILabel _Score;
    [SerializeField] private UITexture _PlayerIcon;
    
    public override void Init()
    {
        base.Init();
        // Init returns early, leaving the labels untouched, when the data is not this type or
        // holds no entry.
        PitExploreScoreRankItemComponentData realData = (this.data as PitExploreScoreRankItemComponentData);
        if (realData == null)
            return;
        PitScoreRankData rankData = realData.rankData;
        if (rankData == null)
            return;
        SetRankBg(rankData.rank);
        _Kingdom.text = rankData.world_id.ToString();
        // The acronym may be null or empty; the popup stores whatever the server sends for it.
        if (!string.IsNullOrEmpty(rankData.acronym))
            _Name.text = string.Format("[{0}]{1}", rankData.acronym, rankData.name);
        else
            _Name.text = rankData.name;
        _Score.text = rankData.score.ToString();
        CustomIconLoader.Instance.requestCustomIcon(this._PlayerIcon, UserData.BuildPortraitPath(rankData.portrait), rankData.icon, false);
    }
    
    private void SetRankBg(int rank)
    {
        // The child backgrounds are found by name under _BgGameObject, and exactly one of them is
        // shown for any rank of 1 or more.
        GameObject firstObj = _BgGameObject.transform.Find("firstBg").gameObject;
        GameObject secondObj = _BgGameObject.transform.Find("secondBg").gameObject;
        GameObject thirdObj = _BgGameObject.transform.Find("thirdBg").gameObject;
        GameObject normalObj = _BgGameObject.transform.Find("normalBg").gameObject;
        NGUITools.SetActive(firstObj, rank == 1);
        NGUITools.SetActive(secondObj, rank == 2);
        NGUITools.SetActive(thirdObj, rank == 3);
        NGUITools.SetActive(normalObj, rank > 3);
        NGUITools.SetActive(_RankTop3.gameObject, rank <= 3);
        // The medal path is built from the rank for any rank, but its object is visible only for
        // ranks 1 to 3. The numeric label takes over from rank 4.
        BuilderFactory.Instance.HandyBuild(this._RankTop3, string.Format("Texture/LeaderboardIcons/icon_no{0}", rank), null, true, false, string.Empty);
        NGUITools.SetActive(_Rank.gameObject, rank > 3);
        _Rank.text = rank.ToString();
    }

    public override void Dispose()
    {
        base.Dispose();
    }
}

/// <summary>
/// Carries a single PitScoreRankData into FeedData.
/// </summary>
public class PitExploreScoreRankItemComponentData : IComponentData
{
    public PitScoreRankData rankData;
}

/// <summary>
/// Most field names match the server keys read by the score rank popup. The popup assigns rank from
/// list position.
/// </summary>
[System.Serializable]
public class PitScoreRankData
{
    public int world_id;
    public string name;
    public int portrait;
    public string icon;
    public string acronym;
    public long score;
    public int rank;
}
