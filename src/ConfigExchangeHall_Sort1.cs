/*
 * Loads the first-level exchange hall category table through ConfigParse. It keeps maps by string
 * id and internal id, plus a list of rows with a non-empty id sorted by ascending priority.
 * ConfigExchangeHall reads priorities from this table through Get(int) to order category ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ExchangeHallSort1Info {

    public int internalId;
    [Config(Name = "id")]
    public string id;
    [Config(Name = "priority")]
    public int priority;
    [Config(Name = "name")]
    public string name;
    [Config(Name = "icon")]
    public string icon;

    public string Name {
        get {
            // Passes the raw name through Utils.XLAT on each read; SpriteName returns the icon
            // column unchanged.
            return Utils.XLAT(name);
        }
    }
    public string SpriteName {
        get {
            return icon;
        }
    }
};
public class ConfigExchangeHallSort1 {
    private Dictionary<string, ExchangeHallSort1Info> _datas;
    private Dictionary<int, ExchangeHallSort1Info> _dicByUniqueId;

    private List<ExchangeHallSort1Info> _exchangeHallSort1InfoList = new List<ExchangeHallSort1Info>();

    public ConfigExchangeHallSort1() {
    }

    public void BuildDB(object res) {
        ConfigParse parse = new ConfigParse();
        parse.Parse<ExchangeHallSort1Info, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);

        // 简化数据
        using (Dictionary<string, ExchangeHallSort1Info>.ValueCollection.Enumerator etor
               = _datas.Values.GetEnumerator()) {
            while (etor.MoveNext()) {
                if (etor.Current == null)
                    continue;

                if (string.IsNullOrEmpty(etor.Current.id))
                    continue;

                _exchangeHallSort1InfoList.Add(etor.Current);
            }
        }

        // Sorts by ascending priority; List.Sort is not stable, so rows with equal priority can
        // come out in any order.
        _exchangeHallSort1InfoList.Sort((ExchangeHallSort1Info a, ExchangeHallSort1Info b) => {
            return a.priority.CompareTo(b.priority);
        });
    }

    public ExchangeHallSort1Info Get(int interalId) {
        if (_dicByUniqueId.ContainsKey(interalId)) {
            return _dicByUniqueId[interalId];
        }
        return null;
    }

    public ExchangeHallSort1Info Get(string id) {
        if (_datas.ContainsKey(id)) {
            return _datas[id];
        }
        return null;
    }

    /// <summary>
    /// Returns the shared sorted list itself, not a copy.
    /// </summary>
    public List<ExchangeHallSort1Info> GetExchangeHallSort1InfoList() {
        return _exchangeHallSort1InfoList;
    }
};
