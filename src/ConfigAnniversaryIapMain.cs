/*
 * Defines an anniversary IAP package row and a table that loads rows through ConfigParse into
 * lookups by "id" string and by integer unique id, plus a list of rows with a non-empty id. Row
 * properties resolve display data on demand: the localized name, an icon path and the formatted
 * store price, which is looked up through the IAP package table and PaymentManager. Clear must run
 * before a second BuildDB, because the list is appended to rather than replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnniversaryIapMainInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name = "iap")]
    public int iapPackageId;

    [Config(Name = "type")]
    public int type;
    [Config(Name = "order")]
    public int order;

    [Config(Name = "buy_max")]
    public string buyMax;
    [Config(Name = "spend_number")]
    public int needPropsCount;

    [Config(Name = "name")]
    public string name;//	礼包名称

    [Config(Name = "icon")]
    public string icon;//	礼包图标

    [Config(Name = "is_hot")]
    public int isHot;
    



    public bool IsHot
    {
        get
        {
            return isHot == 1;
        }
    }

    public int BuyMax
    {
        get
        {
            // Returns -1 when buyMax is null, empty or not an integer: "5" gives 5, while "" and
            // "abc" give -1.
            int result = -1;
            if (int.TryParse(buyMax, out result))
            {
                return result;
            }
            return -1;
        }
    }

    public string Name
    {
        get
        {
            return Utils.XLAT(name);
        }
    }
    public string IconPath
    {
        get
        {
            return "Texture/IAP/" + icon;
        }
    }

    public string CatalogName
    {
        get
        {
            // Resolves the package on every read; an unknown iapPackageId yields an empty string
            // instead of a price.
            IAPPackageInfo package = ConfigManager.inst.DB_IAPPackage.Get(iapPackageId);

            if (package!=null)
            {
                return PaymentManager.Instance.GetFormattedPrice(package.productId, package.pay_id);
            }
            return string.Empty;
        }
    }

    public IAPPackageInfo IapPackageInfo
    {
        get
        {
            return ConfigManager.inst.DB_IAPPackage.Get(iapPackageId);
        }
    }
    public string IapGroupName
    {
        get
        {
            return "anniversary_package";
        }
    }
}

public class ConfigAnniversaryIapMain
{
    private Dictionary<string, AnniversaryIapMainInfo> _datas;
    private Dictionary<int, AnniversaryIapMainInfo> _dicByUniqueId;

    private List<AnniversaryIapMainInfo> _anniversaryIapMainInfoList = new List<AnniversaryIapMainInfo>();


    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<AnniversaryIapMainInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);
        // Collects non-null rows with a non-empty id into the list. Dictionary value order is not
        // sorted, so ordering is left to GetAnniversaryIapMainInfoList.
        var e = _datas.Values.GetEnumerator();

        while (e.MoveNext())
        {
            if (e.Current == null)
            {
                continue;
            }
            if (string.IsNullOrEmpty(e.Current.id))
            {
                continue;
            }

            _anniversaryIapMainInfoList.Add(e.Current);
        }
    }

    public AnniversaryIapMainInfo Get(int interalId)
    {
        if (_dicByUniqueId.ContainsKey(interalId))
        {
            return _dicByUniqueId[interalId];
        }
        return null;
    }

    public AnniversaryIapMainInfo Get(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }
        return null;
    }

    public List<AnniversaryIapMainInfo> GetAnniversaryIapMainInfoList()
    {
        if (_anniversaryIapMainInfoList != null)
        {
            // Sorts the shared list in place by type on every call and returns that same list, so
            // callers that modify it change this table's state. List.Sort is unstable, so rows
            // with equal type may swap places between calls.
            _anniversaryIapMainInfoList.Sort((a, b) => a.type.CompareTo(b.type));
        }

        return _anniversaryIapMainInfoList;
    }



    public void Clear()
    {
        if (_datas != null)
        {
            _datas.Clear();
        }
        if (_dicByUniqueId != null)
        {
            _dicByUniqueId.Clear();
        }
        if (_anniversaryIapMainInfoList!=null)
        {
            _anniversaryIapMainInfoList.Clear();
        }
    }
}
