/*
 * Stores, for each rally slot number, the item ID and item count it requires, in two parallel
 * arrays of 101 entries. The arrays are filled from rows whose "id" is "rally_slot_" followed by
 * the slot number. The getters read those arrays and return 0 for levels of 100 or more.
 */
using System;
using System.Collections;


public class ConfigRallySlot
{
    public const int MAX_SLOT_NUM = 101;
    public const int INVALID_ID = 0;
    const string PRE_ID = "rally_slot_";
    private int[] itemRequireInternal = new int[MAX_SLOT_NUM];
    private int[] itemRequireCount = new int[MAX_SLOT_NUM];


    public ConfigRallySlot() { }


    public void BuildDB(System.Object res)
    {
        Hashtable table = res as Hashtable;
        if (null == table)
        {
            D.error("{0} load error: res is not a hashtable", this.GetType());
            return;
        }

        ArrayList headers = table["headers"] as ArrayList;
        if (null == headers)
        {
            D.error("{0} load error: headers not a hashtable", this.GetType());
            return;
        }

        int id_index = ConfigManager.GetIndex(headers, "id");
        int req_id_index = ConfigManager.GetIndex(headers, "req_id_1");
        int req_count_index = ConfigManager.GetIndex(headers, "req_value_1");

        table.Remove("headers");
        foreach (System.Object json in table.Keys)
        {
            ArrayList val = table[json] as ArrayList;
            if (null == val)
            {
                continue;
            }
            string id = ConfigManager.GetString(val, id_index);
            int slot;
            // Remove drops the first 11 characters without checking them, so "rally_slot_7"
            // becomes "7" and fills index 7; the parsed slot must lie in 0 to 100 to fit the
            // arrays.
            if (int.TryParse(id.Remove(0, PRE_ID.Length), out slot))
            {
                itemRequireInternal[slot] = ConfigManager.GetInt(val, req_id_index);
                itemRequireCount[slot] = ConfigManager.GetInt(val, req_count_index);
            }
        }
    }

    public int GetItemRequrieInternal(int level)
    {
        // Level 99 reads index 99, but 100 or more returns 0 even though index 100 exists; slots
        // with no row read 0 as well.
        return level >= MAX_SLOT_NUM - 1 ? 0 : itemRequireInternal[level];
    }

    public int GetItemRequireCount(int level)
    {
        return level >= MAX_SLOT_NUM - 1 ? 0 : itemRequireCount[level];
    }
}
