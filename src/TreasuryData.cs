using System.Collections;
using System.Collections.Generic;
using DB;

/// <summary>
/// The player's vault ("player:loadUserBank"): the slot that holds the deposit (0 when none),
/// when the deposit was made and when it can be taken out, the gold deposited, and which
/// slots are still locked ({"slot_id", "start_time", "end_time", "gold",
/// "lock_info": {slot id: 1 when locked}}).
/// </summary>
public class TreasuryData
{
    public struct Params
    {
        public const string SLOT_ID = "slot_id";
        public const string START_TIME = "start_time";
        public const string END_TIME = "end_time";
        public const string GOLD = "gold";
        public const string LOCK_INFO = "lock_info";
    }

    public int SlotId;
    public int StartTime;
    public int EndTime;
    public int GoldCount;
    public Dictionary<int, bool> VaultLockInfo = new Dictionary<int, bool>();

    public bool Decode(Hashtable data)
    {
        if (data == null)
            return false;
        bool changed = false;
        changed |= DatabaseTools.UpdateData(data, Params.SLOT_ID, ref SlotId);
        changed |= DatabaseTools.UpdateData(data, Params.START_TIME, ref StartTime);
        changed |= DatabaseTools.UpdateData(data, Params.END_TIME, ref EndTime);
        changed |= DatabaseTools.UpdateData(data, Params.GOLD, ref GoldCount);
        Hashtable locks = data[Params.LOCK_INFO] as Hashtable;
        if (locks != null)
        {
            VaultLockInfo.Clear();
            foreach (DictionaryEntry entry in locks)
            {
                int slotId;
                if (!int.TryParse(entry.Key.ToString(), out slotId))
                    continue;
                string locked = entry.Value == null ? "0" : entry.Value.ToString().ToLowerInvariant();
                VaultLockInfo[slotId] = locked != "0" && locked != "false";
            }
            changed = true;
        }
        return changed;
    }
}
