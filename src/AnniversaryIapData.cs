/*
 * Keeps one player's anniversary top-up state, decoded from a server Hashtable: total gold paid,
 * the number of exchange items already taken, and a map from package id to a number. Decode
 * overwrites the two counters through DB.DatabaseTools.UpdateData and rebuilds the package map on
 * each call. CanReceivePropsNum combines the counters with the top-up rate in
 * AnniversaryIapPayload to give the items still open to claim.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 周年庆充值礼包数据类
/// </summary>
public class AnniversaryIapData
{
    /// <summary>
    /// Keys that Decode reads from the incoming Hashtable.
    /// </summary>
    public class Param
    {
        /// <summary>
        /// 领取列表
        /// </summary>
        public const string PACKAGE_LIST = "package_list";

        /// <summary>
        /// 充值的金币总数
        /// </summary>
        public const string PAY_GOLD_NUM = "pay_gold";

        /// <summary>
        /// 已领取的金币兑换物品数量
        /// </summary>
        public const string HAVE_RECEIVED_PROPS_NUM = "have_to_receive";
    }

    private long _payGoldNum;
    private long _haveReceivedPropsNum;
    /// <summary>
    /// Package id mapped to the number read with it; Decode clears and refills it.
    /// </summary>
    private Dictionary<int, int> _packageDict = new Dictionary<int, int>();

    public long PayGoldNum
    {
        get
        {
            return _payGoldNum;
        }
    }

    public long HaveReceivedPropsNum
    {
        get
        {
            return _haveReceivedPropsNum;
        }
    }

    public long CanReceivePropsNum
    {
        get
        {
            long num = 0;
            // A zero rate would divide by zero, so the result stays 0 in that case.
            if (AnniversaryIapPayload.Instance.TopupGoldNumber != 0)
            {
                // Integer division counts only whole top-up blocks: with TopupGoldNumber 100,
                // TopupGoldReturnNumber 5, 250 gold paid and 3 received, 250/100=2, 2*5=10,
                // 10-3=7.
                num = _payGoldNum / AnniversaryIapPayload.Instance.TopupGoldNumber * AnniversaryIapPayload.Instance.TopupGoldReturnNumber - _haveReceivedPropsNum;
            }
            return num;
        }
    }

    public Dictionary<int, int> PackageDict
    {
        get
        {
            return _packageDict;
        }
    }

    public void Decode(Hashtable data)
    {
        // A null table leaves every existing value untouched, the package map included.
        if (data == null)
        {
            return;
        }

        DB.DatabaseTools.UpdateData(data, Param.PAY_GOLD_NUM, ref _payGoldNum);
        DB.DatabaseTools.UpdateData(data, Param.HAVE_RECEIVED_PROPS_NUM, ref _haveReceivedPropsNum);

        // Cleared first so packages missing from this payload do not linger, even when the list
        // key is absent.
        _packageDict.Clear();
        if (data.ContainsKey(Param.PACKAGE_LIST))
        {
            ArrayList list = data[Param.PACKAGE_LIST] as ArrayList;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    Hashtable table = list[i] as Hashtable;
                    if (table != null)
                    {
                        int packageId = 0;
                        int num = 0;
                        // int.TryParse leaves 0 on a missing or unparsable value, so such entries
                        // fall under package id 0 or number 0.
                        if (table.ContainsKey("pid"))
                        {
                            int.TryParse(table["pid"].ToString(), out packageId);
                        }
                        if (table.ContainsKey("number"))
                        {
                            int.TryParse(table["number"].ToString(), out num);
                        }
                        // For a repeated package id the first entry's number is kept and later
                        // ones are skipped.
                        if (!_packageDict.ContainsKey(packageId))
                        {
                            _packageDict.Add(packageId, num);
                        }
                    }
                }
            }
        }
    }
}
