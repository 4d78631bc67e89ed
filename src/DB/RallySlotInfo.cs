using System.Collections;

namespace DB
{
    /// <summary>
    /// One member slot of a rally: a player who joined with a march, a slot unlocked for one
    /// player, or (made on the client) an empty or a locked slot.
    /// </summary>
    public class RallySlotInfo
    {
        public enum RallyState
        {
            locked,
            empty,
            unlockedForUser,
            joined,
        }

        public static class Params
        {
            public const string UID = "uid";
            public const string MARCH_ID = "march_id";
        }

        public long uid;

        public long marchId;

        public RallyState state;

        public RallySlotInfo(RallyState state)
        {
            this.state = state;
        }

        public static RallySlotInfo LockedSlot()
        {
            return new RallySlotInfo(RallyState.locked);
        }

        public static RallySlotInfo UnlockedSlot()
        {
            return new RallySlotInfo(RallyState.empty);
        }

        public bool Decode(Hashtable data)
        {
            if (data == null)
                return false;
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
            ret |= DatabaseTools.UpdateData(data, Params.MARCH_ID, ref marchId);
            return ret;
        }
    }
}
