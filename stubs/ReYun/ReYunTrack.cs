// Stand-in for the ReYun analytics SDK (ReYunTrack): it records the calls and does nothing else.
using System.Collections.Generic;

public class ReYunTrack
{
    static readonly ReYunTrack instance = new ReYunTrack();
    public static ReYunTrack Instance { get { return instance; } }

    readonly List<string> calls = new List<string>();

    /// <summary>The calls made, oldest first.</summary>
    public IList<string> Calls
    {
        get { lock (calls) return calls.ToArray(); }
    }

    public void Track_Init(string appKey, string channelId)
    {
        lock (calls) calls.Add("Track_Init(" + appKey + ", " + channelId + ")");
    }
}
