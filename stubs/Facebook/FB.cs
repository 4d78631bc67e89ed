// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity): its app-event logging. It
// records the calls and does nothing else.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        static readonly List<string> calls = new List<string>();

        /// <summary>The calls made, oldest first.</summary>
        public static IList<string> Calls
        {
            get { lock (calls) return calls.ToArray(); }
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Record("LogAppEvent", logEvent, valueToSum, parameters);
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Record("LogPurchase", logPurchase, currency, parameters);
        }

        static void Record(string call, object first, object second, Dictionary<string, object> parameters)
        {
            string args = first + ", " + second;
            if (parameters != null)
                foreach (KeyValuePair<string, object> p in parameters) args += ", " + p.Key + "=" + p.Value;
            lock (calls) calls.Add(call + "(" + args + ")");
        }
    }
}
