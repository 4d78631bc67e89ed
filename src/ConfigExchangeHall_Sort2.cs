/*
 * Loads the second-level exchange hall category table. ConfigParse fills maps by string id and
 * internal id, and BuildDB keeps a priority-sorted list of the rows with a non-empty id.
 * ConfigExchangeHall looks rows up through Get(int) to order second-level category ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;


public class ExchangeHallSort2Info {

    public int internalId;
    [Config(Name = "id")]
    public string id;
    [Config(Name = "priority")]
    public int priority;
    [Config(Name = "name")]
    public string name;
    /// <summary>
    /// Filled from the parent_id column; nothing in this class reads it.
    /// </summary>
    [Config(Name = "parent_id")]
    public int parentSortId;
    [Config(Name = "icon")]
    public string icon;

    public string Name {
        get {
            // Passes the raw name through Utils.XLAT on each read.
            return Utils.XLAT(name);
        }
    }
    public string SpriteName {
        get {
            return icon;
        }
    }

};

public class ConfigExchangeHallSort2 {
    private Dictionary<string, ExchangeHallSort2Info> _datas;
    private Dictionary<int, ExchangeHallSort2Info> _dicByUniqueId;

    private List<ExchangeHallSort2Info> _exchangeHallSort2InfoList = new List<ExchangeHallSort2Info>();

    public ConfigExchangeHallSort2() {
    }

    public void BuildDB(object res) {
        ConfigParse parse = new ConfigParse();
        parse.Parse<ExchangeHallSort2Info, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);

        // 简化数据
        using (Dictionary<string, ExchangeHallSort2Info>.ValueCollection.Enumerator etor
               = _datas.Values.GetEnumerator()) {
            while (etor.MoveNext()) {
                if (etor.Current == null)
                    continue;

                if (string.IsNullOrEmpty(etor.Current.id))
                    continue;

                _exchangeHallSort2InfoList.Add(etor.Current);
            }
        }

        // Sorts by ascending priority; List.Sort is not stable, so equal priorities have no fixed
        // order.
        _exchangeHallSort2InfoList.Sort((ExchangeHallSort2Info a, ExchangeHallSort2Info b) => {
            return a.priority.CompareTo(b.priority);
        });
    }

    public ExchangeHallSort2Info Get(int interalId) {
        if (_dicByUniqueId.ContainsKey(interalId)) {
            return _dicByUniqueId[interalId];
        }
        return null;
    }

    public ExchangeHallSort2Info Get(string id) {
        if (_datas.ContainsKey(id)) {
            return _datas[id];
        }
        return null;
    }

    /// <summary>
    /// Returns the shared sorted list itself, so a caller's changes affect later callers.
    /// </summary>
    public List<ExchangeHallSort2Info> GetExchangeHallSort2InfoList() {
        return _exchangeHallSort2InfoList;
    }
};
