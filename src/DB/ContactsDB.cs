/*
 * Keeps one update time per contact uid and files each contact into exactly one of four lists by
 * its status. Update parses a row, rejects stale times, moves the uid from whatever list held it
 * into the list for its status, and raises onDataChanged. RemoveDatas drops uids from all lists,
 * raising onDataRemove for each uid and onDataRemoved once at the end.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The player's contacts (rows {"uid", "contacts_uid", "contact_status"}, removed by contact
    /// uid), as lists of uids by relationship: friends, players asking to be friends, players the
    /// player blocks and players who block the player.
    /// </summary>
    public class ContactsDB
    {
        public const string KEY = "contacts";

        public List<long> friends = new List<long>();
        public List<long> beInvited = new List<long>();
        public List<long> blocking = new List<long>();
        public List<long> beBlocked = new List<long>();

        /// <summary>
        /// The latest update time seen for each contact uid; the entry is cleared when the uid is
        /// removed.
        /// </summary>
        private readonly Dictionary<long, long> _updateTimes = new Dictionary<long, long>();

        public event System.Action<long> onDataChanged;
        /// <summary>
        /// Raised for each contact dropped, before onDataRemoved.
        /// </summary>
        public event System.Action<long> onDataRemove;
        public event System.Action onDataRemoved;

        /// <summary>
        /// A status outside the four relationships gives null.
        /// </summary>
        private List<long> GetList(ContactsRelationship relationship)
        {
            switch (relationship)
            {
                case ContactsRelationship.ContactsRelationship_Friends:
                    return friends;
                case ContactsRelationship.ContactsRelationship_Requested:
                    return beInvited;
                case ContactsRelationship.ContactsRelationship_Blocked:
                    return blocking;
                case ContactsRelationship.ContactsRelationship_BlockedBy:
                    return beBlocked;
            }
            return null;
        }

        /// <summary>
        /// Only a strictly older time is refused: with 100 stored, 99 is rejected, while 100 or 101
        /// is accepted and stored.
        /// </summary>
        private bool CheckAndResetUpdateTime(long uid, long updateTime)
        {
            long last;
            if (_updateTimes.TryGetValue(uid, out last) && updateTime < last)
                return false;
            _updateTimes[uid] = updateTime;
            return true;
        }

        private bool RemoveFromLists(long uid)
        {
            bool removed = friends.Remove(uid);
            removed |= beInvited.Remove(uid);
            removed |= blocking.Remove(uid);
            removed |= beBlocked.Remove(uid);
            return removed;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            long uid = 0;
            int status = 0;
            DatabaseTools.UpdateData(hash, "contacts_uid", ref uid);
            DatabaseTools.UpdateData(hash, "contact_status", ref status);
            // The stored time is reset before the duplicate check below, so a repeated row still
            // advances it.
            if (uid == 0 || !CheckAndResetUpdateTime(uid, updateTime))
                return false;
            List<long> list = GetList((ContactsRelationship)status);
            // The uid is already in the right list, so nothing changes and no event is raised.
            if (list != null && list.Contains(uid))
                return false;
            // A contact stands in one relationship at a time.
            RemoveFromLists(uid);
            // For an unknown status the uid has just been dropped from every list and joins none,
            // yet onDataChanged still fires.
            if (list != null)
                list.Add(uid);
            if (onDataChanged != null)
                onDataChanged(uid);
            return true;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i], updateTime);
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            bool removed = false;
            for (int i = 0; i < rows.Count; i++)
            {
                long uid;
                // Entries are bare uids; values that do not parse as a long are skipped.
                if (rows[i] == null || !long.TryParse(rows[i].ToString(), out uid))
                    continue;
                long last;
                // A stale removal is ignored and leaves the contact where it is.
                if (_updateTimes.TryGetValue(uid, out last) && updateTime < last)
                    continue;
                // A uid found in no list keeps its stored update time and raises nothing.
                if (!RemoveFromLists(uid))
                    continue;
                _updateTimes.Remove(uid);
                removed = true;
                if (onDataRemove != null)
                    onDataRemove(uid);
            }
            if (removed && onDataRemoved != null)
                onDataRemoved();
        }
    }
}
