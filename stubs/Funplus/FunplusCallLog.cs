// Stand-in for the FunPlus platform SDK (namespaces Funplus, Funplus.Internal): the record of the
// calls the game made into the SDK. The analytics, attribution and alert calls do nothing else;
// a test may read the record.
using System.Collections.Generic;

namespace Funplus.Internal
{
    public static class FunplusCallLog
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
