/*
 * Loads the fallen knight main table through ConfigParse into maps by string ID and internal id.
 * BuildDB then builds one list of the rows with a non-empty ID, sorted numerically by ID, and
 * GetFallenKnightMainList hands out that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class FallenKnightMainInfo {

    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "type")]
    public int Type;
    [Config(Name = "name")]
    public string Name;
    [Config(Name = "image")]
    public string Image;
    [Config(Name = "level")]
    public int Level;
    [Config(Name = "invade_time")]
    public int InvadeTime;
    [Config(Name = "troop_count")]
    public int TroopCount;
    [Config(Name = "lord_count")]
    public int LordCount;
    [Config(Name = "score")]
    public long Score;
    [Config(Name = "speed_rate")]
    public float SpeedRate;
    [Config(Name = "win_kill_rate")]
    public float WinKillRate;
    /// <summary>
    /// ConfigParse fills Units through its custom parse path as a UnitGroup rather than as a plain
    /// column value.
    /// </summary>
    [Config(Name = "Units", CustomParse = true, CustomType = typeof(UnitGroup))]
    public UnitGroup Units;
    [Config(Name = "max_round")]
    public int MaxRound;
    [Config(Name = "npc_id")]
    public string NpcId;
};

public class ConfigFallenKnightMain {
    private Dictionary<string, FallenKnightMainInfo> datas;
    private Dictionary<int, FallenKnightMainInfo> dicByUniqueId;

    /// <summary>
    /// Filled by BuildDB, which appends to the list.
    /// </summary>
    private List<FallenKnightMainInfo> mainInfoList = new List<FallenKnightMainInfo>();

    public ConfigFallenKnightMain() {
    }

    public void BuildDB(object res) {
        ConfigParse parse = new ConfigParse();
        parse.Parse<FallenKnightMainInfo, string>(res as Hashtable, "ID", out this.datas, out this.dicByUniqueId);

        using (Dictionary<string, FallenKnightMainInfo>.ValueCollection.Enumerator etor = datas.Values.GetEnumerator()) {
            while (etor.MoveNext()) {
                if (etor.Current == null)
                    continue;

                if (string.IsNullOrEmpty(etor.Current.ID))
                    continue;

                mainInfoList.Add(etor.Current);
            }
        }

        mainInfoList.Sort(this.SortByID);
    }

    public List<FallenKnightMainInfo> GetFallenKnightMainList() {
        // Returns the shared sorted list itself, not a copy.
        return mainInfoList;
    }

    /// <summary>
    /// int.Parse throws FormatException for a non-numeric ID, so every kept ID must be numeric; the
    /// numeric comparison puts "10" after "9".
    /// </summary>
    public int SortByID(FallenKnightMainInfo a, FallenKnightMainInfo b) {
        return int.Parse(a.ID).CompareTo(int.Parse(b.ID));
    }
};
