using System.Collections;
using System.Runtime.InteropServices;

namespace DB
{
    /// <summary>
    /// Base of the data rows the server sends: keeps the time of the update that last wrote the
    /// row, so an older packet that arrives late cannot overwrite or remove newer data.
    /// Laid out sequentially, as its sequential subclasses (QuestData2) need.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class BaseData
    {
        protected long _updateTime;

        public long updateTime
        {
            get { return _updateTime; }
        }

        /// <summary>
        /// True when an update stamped updateTime is not older than the row.
        /// </summary>
        public bool CheckUpdateTime(long updateTime)
        {
            return updateTime >= _updateTime;
        }

        /// <summary>
        /// Accepts an update that is not older than the row and takes its time as the row's.
        /// </summary>
        public bool CheckAndResetUpdateTime(long updateTime)
        {
            if (!CheckUpdateTime(updateTime))
                return false;
            _updateTime = updateTime;
            return true;
        }

        /// <summary>
        /// Gives the row data as a Hashtable or an ArrayList: either the object itself or the JSON text of one.
        /// </summary>
        public static bool CheckAndParseOrgData<T>(object orgData, out T data) where T : class
        {
            return DatabaseTools.CheckAndParseOrgData(orgData, out data);
        }
    }
}
