/*
 * Defines an artifact shop row (artifact id, prices, priority, limit window and count) and a table
 * that loads rows through ConfigParse into lookups by "id" string and by integer unique id. The
 * table also keeps a list of rows with non-empty ids, sorted numerically by id.
 * GetArtifactShopInfoList exposes only the entries that are not special-price.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ArtifactShopInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name = "artifact_id")]
    public int artifactId;
    [Config(Name = "price")]
    public long price;
    [Config(Name = "priority")]
    public int priority;
    [Config(Name = "limit_start")]
    public float limitStartTime;

    [Config(Name = "limit_end")]
    public float limitEndTime;

    [Config(Name = "limit_num")]
    public int limitNum;

    [Config(Name = "initial_price")]
    public long initialPrice;

    [Config(Name = "is_limit")]
    public int isLimit;

    public ArtifactShopInfo()
    { 
    }


    /// <summary>
    /// 是否是特殊折扣神器
    /// </summary>
    /// <value><c>true</c> if is special price artifact; otherwise, <c>false</c>.</value>
    public bool IsSpecialPriceArtifact
    {
        get
        {
            // Any isLimit of 1 or more counts as special price; 0 and negative values do not.
            return this.isLimit >= 1;
        }
    }
}

public class ConfigArtifactShop
{
    private Dictionary<string, ArtifactShopInfo> datas;
    private Dictionary<int, ArtifactShopInfo> dicByUniqueId;


    private List<ArtifactShopInfo> artifactShopInfoList = new List<ArtifactShopInfo>();

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<ArtifactShopInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);
        var e = datas.Values.GetEnumerator();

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

            artifactShopInfoList.Add(e.Current);
        }

        // Integer comparison orders "9" before "10". A non-integer id throws FormatException here,
        // and repeated BuildDB calls append duplicate entries.
        artifactShopInfoList.Sort((a, b) => int.Parse(a.id).CompareTo(int.Parse(b.id)));
    }

    public List<ArtifactShopInfo> GetArtifactShopInfoList()
    {
        // FindAll returns a new filtered list on each call, in id order, so callers may change it
        // without touching the stored list.
        return artifactShopInfoList.FindAll(x => !x.IsSpecialPriceArtifact);
    }

    public ArtifactShopInfo Get(int interalId)
    {
        if (dicByUniqueId.ContainsKey(interalId))
        {
            return dicByUniqueId[interalId];
        }
        return null;
    }

    public ArtifactShopInfo Get(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }
}
