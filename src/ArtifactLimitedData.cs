/*
 * Holds the state of one purchased limited artifact, decoded from a server Hashtable: its purchase
 * index, artifact id, timers and release count. IsTimesLimited looks the artifact up in the config
 * table every time it is read.
 */
using System.Collections;


public class ArtifactLimitedData
{
    private int _purchasedIndex;
    private int _artifactId;
    private int _cdTime;
    private int _endTime;
    private int _releaseCount;

    public int PurchasedIndex { get { return _purchasedIndex; } }
    public int ArtifactId { get { return _artifactId; } }
    public int CDTime { get { return _cdTime; } }
    public int EndTime { get { return _endTime; } }
    public int ReleaseCount { get { return _releaseCount; } }

    /// <summary>
    /// 数量是否被限制了，是否可以反复的使用
    /// </summary>
    public bool IsTimesLimited
    {
        get
        {
            // True only when the config entry exists and its activeEffect is exactly
            // "magic_source_stone"; a missing config entry gives false.
            var _artifact = ConfigManager.inst.DB_Artifact.Get(_artifactId);
            if (_artifact != null && _artifact.activeEffect == "magic_source_stone")
                return true;

            return false;
        }
    }

    /// <summary>
    /// Key names shared with the server payload.
    /// </summary>
    public struct Params
    {
        public const string PURCHASED_INDEX = "purchased_index";
        public const string ARTIFACT_ID = "artifact_id";
        public const string CD_TIME = "cd_time";
        public const string END_TIME = "end_time";
        public const string RELEASE_COUNT = "release_count";
    }

    /// <summary>
    /// A null table returns early and keeps earlier values; the fields persist between calls, so
    /// each Decode updates the same object in place.
    /// </summary>
    public void Decode(Hashtable data)
    {
        if (data == null)
            return;

        DB.DatabaseTools.UpdateData(data, Params.PURCHASED_INDEX, ref _purchasedIndex);
        DB.DatabaseTools.UpdateData(data, Params.ARTIFACT_ID, ref _artifactId);
        DB.DatabaseTools.UpdateData(data, Params.CD_TIME, ref _cdTime);
        DB.DatabaseTools.UpdateData(data, Params.END_TIME, ref _endTime);
        DB.DatabaseTools.UpdateData(data, Params.RELEASE_COUNT, ref _releaseCount);
    }
}
