/*
 * Holds one purchasable package as sent by the server: its ids, sale window, and bought and
 * maximum counts. It also links to its package, group, price and payment-level config entries.
 * Decode fills the fields from a Hashtable and then resolves those config entries. The read-only
 * properties derive the remaining count, whether the package can be bought now, the remaining time
 * and the next package in the group.
 */
using System.Collections;
using Funplus;
using UnityEngine;

public class IAPStorePackage
{
    public string id = string.Empty;
    public string group_id = string.Empty;
    public long startTime;
    public long endTime;
    public int quantity;
    public int max_quantity;
    public int pay_quantity;

    public IAPPackageInfo package;
    public IAPPackageGroupInfo group;
    public ConfigIAPFakePriceInfo priceInfo;
    public int paymentLevel;

    /// <summary>
    /// The id of the package at the next position in the same group; it needs both package and
    /// group to be resolved by Decode.
    /// </summary>
    public int NextPackageId
    {
        get
        {
            int position = group.GetPackagePosition(package.internalId);
            return group.GetPackageIdByPosition(position + 1);
        }
    }

    public long PurchaseCount
    {
        get
        {
            return quantity;
        }
    }
    public long MaxPurchaseCount
    {
        get
        {
            return max_quantity;
        }
    }
    public long LeftPurchaseCount
    {
        get
        {
            // Example: max_quantity 3 and quantity 1 give 2.
            return max_quantity - quantity;
        }
    }

    public bool CanPurchase
    {
        get
        {
            // Packages that carry an alliance reward cannot be bought by a player with no
            // alliance, whatever the count or time.
            if (package.alliance_reward_group != 0 && PlayerData.inst.allianceId == 0)
            {
                return false;
            }

            int servertime = NetServerTime.inst.ServerTimestamp;
            // Both ends of the window are inclusive, and at least one purchase must be left.
            return LeftPurchaseCount > 0 &&
                startTime <= servertime &&
                servertime <= endTime;
        }
    }
    
    /// <summary>
    /// Keys missing from data are expected to leave the current field values. The config lookups
    /// must run after id and group_id are read, and package must resolve before its pay_id is used
    /// for the price and payment level.
    /// </summary>
    public void Decode(Hashtable data)
    {
        DB.DatabaseTools.UpdateData(data, "id", ref id);
        DB.DatabaseTools.UpdateData(data, "group_id", ref group_id);
        DB.DatabaseTools.UpdateData(data, "start_time", ref startTime);
        DB.DatabaseTools.UpdateData(data, "end_time", ref endTime);
        DB.DatabaseTools.UpdateData(data, "quantity", ref quantity);
        DB.DatabaseTools.UpdateData(data, "max_quantity", ref max_quantity);
        DB.DatabaseTools.UpdateData(data, "pay_quantity", ref pay_quantity);
        package = ConfigManager.inst.DB_IAPPackage.Get(id);
        group = ConfigManager.inst.DB_IAPPackageGroup.Get(group_id);
        priceInfo = ConfigManager.inst.DB_IAPPrice.Get(package.pay_id);
        paymentLevel = ConfigManager.inst.DB_IAPPaymentLevel.GetLevel(package.pay_id);
    }

    public long LeftTime
    {
        get
        {
            // Seconds left inside the inclusive window, otherwise 0. Example: start 100, end 500
            // and server time 300 give 200; before 100 or after 500 it gives 0.
            int serverTime = NetServerTime.inst.ServerTimestamp;

            if (startTime <= serverTime && serverTime <= endTime)
            {
                return endTime - serverTime;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Maps a type code to a rank: 5 gives 6, 3 gives 5, 4 gives 4, 0 gives 3, 1 gives 2, 2 gives
    /// 1, and any other code gives 0.
    /// </summary>
    public int CalculatePriority(int type)
    {
        switch (type)
        {
            case 5:
                return 6;
            case 3:
                return 5;
            case 4:
                return 4;
            case 0:
                return 3;
            case 1:
                return 2;
            case 2:
                return 1;
            default:
                return 0;
        }
    }
}
