using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// A member's request for help with one of their jobs: how many helps it can still take, the
    /// job's trace (its "event_type" and the job's own fields) and who has helped already.
    /// </summary>
    public class AllianceHelpData : BaseData
    {
        public static class Params
        {
            public const string KEY = "alliance_help";
            public const string HELP_AVAILABLE = "help_available";
            public const string TRACE = "trace";
            /// <summary>
            /// The uids of the members who have helped.
            /// </summary>
            public const string LOG = "log";
        }

        public AllianceJobID identifier;

        public int helpAvailable;

        public Hashtable trace;

        private List<long> _log = new List<long>();

        public int GetLogCount()
        {
            return _log.Count;
        }

        public bool FindMyLog(long uid)
        {
            return _log.Contains(uid);
        }

        public bool Decode(object orgData, long updateTime)
        {
            if (!CheckAndResetUpdateTime(updateTime))
                return false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            bool ret = identifier.Decode(data);
            ret |= DatabaseTools.UpdateData(data, Params.HELP_AVAILABLE, ref helpAvailable);
            if (data.ContainsKey(Params.TRACE))
            {
                trace = data[Params.TRACE] as Hashtable;
                ret = true;
            }
            ArrayList log = data[Params.LOG] as ArrayList;
            if (log != null)
            {
                _log.Clear();
                for (int i = 0; i < log.Count; i++)
                {
                    long uid;
                    if (log[i] != null && long.TryParse(log[i].ToString(), out uid))
                        _log.Add(uid);
                }
                ret = true;
            }
            return ret;
        }
    }
}
