// Stand-in for the Ixnelix platform SDK (namespace Ixnelix.Internal): the SDK's settings, which
// the game fills from its settings file, and the record of the calls made into the SDK. A
// stand-in is never the production service, so the environment starts as "sandbox".
using System.Collections.Generic;

namespace Ixnelix.Internal
{
    public static class IxnelixSettings
    {
        public static string IxnelixGameId = string.Empty;
        public static string IxnelixGameKey = string.Empty;
        public static string Environment = "sandbox";
    }

    public static class IxnelixCallLog
    {
        const int Kept = 1000;
        static readonly List<string> calls = new List<string>();

        /// <summary>The most recent calls, oldest first, as "Class.Method(arg, arg)".</summary>
        public static IList<string> Calls
        {
            get { lock (calls) return calls.ToArray(); }
        }

        internal static void Record(string call, params object[] args)
        {
            string line = call + "(" + string.Join(", ", args) + ")";
            lock (calls)
            {
                if (calls.Count == Kept) calls.RemoveAt(0);
                calls.Add(line);
            }
        }
    }
}
