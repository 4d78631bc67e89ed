/*
 * Reads the purchase count and last modified time for an id from the stats entry keyed "iap_" +
 * id, with both zero when no entry exists.
 */
using UnityEngine;
using DB;

public static class IAPStoreUtils
{
    public static void GetPurchaseStats(string id, out long count, out long date)
    {
        string key = "iap_" + id;
        count = 0;
        date = 0;

        StatsData statsData = DBManager.inst.DB_Stats.Get(key);
        if (statsData != null)
        {
            count = statsData.count;
            date = statsData.mtime;
        }
    }
}
