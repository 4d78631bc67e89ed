/*
 * Shows the time-limited artifact that a player's hero has equipped, and counts its remaining time
 * down once per second. RefreshForPlayer finds the artifact through the hero's equipped purchase
 * index and the city's purchased artifacts, then looks up its display row in config. It shows
 * either the empty node or the icon, frame and timer. While an artifact is shown, OnSecond is
 * attached to the Oscillator second event, and ClearData detaches it. The _artifactLimitedData
 * field links these methods: OnSecond does nothing while it is null.
 */
using DB;
using UnityEngine;

/// <summary>
/// The time-limited artifact a player's hero wears, in the profile: its icon and the time it has
/// left, counted down each second. The player's own slot leads to the limited artifacts.
/// </summary>
public class ArtifactTimeLimitedSlot : MonoBehaviour
{
    public UITexture artifactIcon;
    public UITexture artifactFrame;
    public UILabel leftTime;
    public GameObject emptyNode;

    private ArtifactLimitedData _artifactLimitedData;
    private bool _isSelf;

    public void RefreshForPlayer(long uid, bool isSelf)
    {
        // Clears first so that a repeated refresh detaches the old second handler; without this,
        // each refresh would add one more subscription.
        ClearData();
        _isSelf = isSelf;
        DB.HeroData heroData = DBManager.inst.DB_hero.Get(uid);
        CityData cityData = DBManager.inst.DB_City.GetByUid(uid);
        // A missing hero or city leaves the data null, which ends in the empty state.
        if (heroData != null && cityData != null)
            _artifactLimitedData = cityData.GetArtifactLimitedDataByPurchasedId(heroData.GetEquippedArtifactLimitedBuyIndex());
        ArtifactInfo artifactInfo = _artifactLimitedData != null ? ConfigManager.inst.DB_Artifact.Get(_artifactLimitedData.ArtifactId) : null;
        // Purchased data with no matching artifact row is dropped, so OnSecond stays inactive.
        if (artifactInfo == null)
            _artifactLimitedData = null;
        NGUITools.SetActive(emptyNode, artifactInfo == null);
        NGUITools.SetActive(artifactIcon.gameObject, artifactInfo != null);
        NGUITools.SetActive(artifactFrame.gameObject, artifactInfo != null);
        NGUITools.SetActive(leftTime.gameObject, artifactInfo != null);
        if (artifactInfo == null)
            return;
        BuilderFactory.Instance.HandyBuild(artifactIcon, artifactInfo.ImagePath, null);
        BuilderFactory.Instance.HandyBuild(artifactFrame, artifactInfo.TimeLimitedArtifactFramePath, null);
        // Fills the timer at once, so the label is not blank until the next tick.
        OnSecond(NetServerTime.inst.ServerTimestamp);
        Oscillator.Instance.secondEvent += OnSecond;
    }

    public void ClearData()
    {
        // The IsAvailable check means the handler is only detached while an Oscillator exists, so
        // clearing also works when there is none.
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= OnSecond;
        _artifactLimitedData = null;
    }

    public void OnSlotClick()
    {
        if (_isSelf)
            Utils.ShowArtifactBuyInventory();
    }

    /// <summary>
    /// Ignores its argument and reads the server timestamp again.
    /// </summary>
    private void OnSecond(int serverTime)
    {
        if (_artifactLimitedData == null)
            return;
        int left = _artifactLimitedData.EndTime - NetServerTime.inst.ServerTimestamp;
        // A negative remainder shows as zero; for example, EndTime 1000 at server time 1010 gives
        // -10, which is shown as 0.
        leftTime.text = Utils.FormatTime(left > 0 ? left : 0);
    }
}
