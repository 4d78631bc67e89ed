/*
 * Loads the fallen knight difficulty table through ConfigParse into maps by string ID and internal
 * id. GetFallenKnightDifficultList builds a new list on each call, skips null rows and empty IDs,
 * and sorts the list numerically by ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;


public class FallenKnightDifficultInfo {

    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "require_score")]
    public long RequireScore;
    [Config(Name = "difficult_rate")]
    public float DifficultRate;
    [Config(Name = "score_rate")]
    public float ScoreRate;
};


public class ConfigFallenKnightDifficult {
    private Dictionary<string, FallenKnightDifficultInfo> datas;
    private Dictionary<int, FallenKnightDifficultInfo> dicByUniqueId;
    public ConfigFallenKnightDifficult() {
    }

    public void BuildDB(object res) {
        ConfigParse parse = new ConfigParse();
        parse.Parse<FallenKnightDifficultInfo, string>(res as Hashtable, "ID", out this.datas, out this.dicByUniqueId);
    }

    public List<FallenKnightDifficultInfo> GetFallenKnightDifficultList() {
        List<FallenKnightDifficultInfo> fallenKnightDifficultList = new List<FallenKnightDifficultInfo>();

        using (Dictionary<string, FallenKnightDifficultInfo>.ValueCollection.Enumerator etor = datas.Values.GetEnumerator()) {
            while (etor.MoveNext()) {
                if (etor.Current == null)
                    continue;

                if (string.IsNullOrEmpty(etor.Current.ID))
                    continue;

                fallenKnightDifficultList.Add(etor.Current);
            }
        }

        // Numeric order puts "10" after "9", which a plain string comparison would not do.
        fallenKnightDifficultList.Sort(this.SortByID);

        return fallenKnightDifficultList;
    }

    /// <summary>
    /// Every ID must parse as an int, because int.Parse throws FormatException otherwise.
    /// </summary>
    public int SortByID(FallenKnightDifficultInfo a, FallenKnightDifficultInfo b) {
        return int.Parse(a.ID).CompareTo(int.Parse(b.ID));
    }
};
