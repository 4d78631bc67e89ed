/*
 * Holds a fallen knight battle report: where it took place, who won, the attacker's knight data,
 * the defender and the defender's troop details. It also has helpers that sum the figures of a
 * list of troop details. Every sum helper adds up one TroopDetail calculation over the list it is
 * given.
 */
using UnityEngine;
using System.Collections.Generic;

public class FallenKnightReport
{
    public FallenKnightReportContent data;
}


public class FallenKnightReportContent
{
    public string k;
    public string x;
    public string y;

    /// <summary>
    /// Defender troop details and score maps come straight from the report data and are not derived
    /// here.
    /// </summary>
    public bool is_attacker;

    public string winner_uid;

    public KnightData attacker;
    public TroopLeader defender;

    public List<TroopDetail> defender_troop_detail;

    public Dictionary<string, long> npc_score;

    public Dictionary<string, string> kill_rate;

    /// <summary>
    /// True when winner_uid equals the defender's uid, so this reports whether the defender won.
    /// </summary>
    public bool IsWinner()
    {
        if (winner_uid == defender.uid)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds one summary per troop detail to the caller's dictionary, keyed by the detail's name; a
    /// name already in the dictionary makes Dictionary.Add throw. A null list adds nothing.
    /// </summary>
    public void SummarizeAllTroopDetail(List<TroopDetail> tds, ref Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> allmytroopdetail)
    {
        if (tds == null)
        {
            return;
        }
        foreach (TroopDetail td in tds)
        {
            Dictionary<string, List<SoldierInfo.Data>> mytroopdetail = new Dictionary<string, List<SoldierInfo.Data>>();
            td.SummarizeTroopDetail(ref mytroopdetail);
            allmytroopdetail.Add(td.name, mytroopdetail);
        }
    }

    public long CalculateAllTroop(List<TroopDetail> tds)
    {
        long allTroop = 0;
        foreach (TroopDetail td in tds)
        {
            allTroop += td.CalculateTroop();
        }
        return allTroop;
    }

    public long CalculateAllTroopSurvive(List<TroopDetail> tds)
    {
        long allTroopSurvive = 0;
        foreach (TroopDetail td in tds)
        {
            allTroopSurvive += td.CalculateTroopSurvived();
        }
        return allTroopSurvive;
    }

    public long CalculateAllTroopWound(List<TroopDetail> tds)
    {
        long allTroopWound = 0;
        foreach (TroopDetail td in tds)
        {
            allTroopWound += td.CalculateTroopWounded();
        }
        return allTroopWound;
    }

    /// <summary>
    /// Counts both lost and wounded troops, e.g. 30 lost and 20 wounded in one detail add 50.
    /// </summary>
    public long CalculateAllTroopNotGood(List<TroopDetail> tds)
    {
        long allTroopNotGood = 0;
        foreach (TroopDetail td in tds)
        {
            allTroopNotGood += td.CalculateTroopLost();
            allTroopNotGood += td.CalculateTroopWounded();
        }
        return allTroopNotGood;
    }

    public long CalculateAllTroopLost(List<TroopDetail> tds)
    {
        long allTroopLost = 0;
        foreach (TroopDetail td in tds)
        {
            allTroopLost += td.CalculateTroopLost();
        }
        return allTroopLost;
    }

    public long CalculateAllTroopKill(List<TroopDetail> tds)
    {
        long allTroopKill = 0;
        foreach (TroopDetail td in tds)
        {
            allTroopKill += td.CalculateTroopKill();
        }
        return allTroopKill;
    }

    public long CalculateAllPowerLost(List<TroopDetail> tds)
    {
        long allPower = 0;
        foreach (TroopDetail td in tds)
        {
            allPower += td.CalculatePowerLost();
        }
        return allPower;
    }
}

/// <summary>
/// Knight side of the report, with its position, its uid and its troop totals at the start and end
/// of the battle.
/// </summary>
public class KnightData
{
    public string k;
    public string x;
    public string y;
    public long uid;

    public int start_total_troops;
    public int end_total_troops;
}
