// Stand-in for the Adjust attribution SDK (namespace com.adjust.sdk): it records the calls and
// does nothing else. Nothing is tracked here, so there is no Adjust device id.
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production,
    }

    /// <summary>Where an install came from, as the SDK hands it to the attribution callback.</summary>
    public class AdjustAttribution
    {
        public string trackerName { get; set; }
        public string clickLabel { get; set; }
    }

    /// <summary>What the SDK hands to the event-success callback.</summary>
    public class AdjustEventSuccess
    {
    }

    /// <summary>What the SDK hands to the event-failure callback.</summary>
    public class AdjustEventFailure
    {
    }

    public static class Adjust
    {
        static readonly List<string> calls = new List<string>();

        /// <summary>The calls made, oldest first.</summary>
        public static IList<string> Calls
        {
            get { lock (calls) return calls.ToArray(); }
        }

        /// <summary>The Adjust device id: none, since nothing is tracked.</summary>
        public static string getAdid()
        {
            lock (calls) calls.Add("getAdid()");
            return null;
        }
    }
}
