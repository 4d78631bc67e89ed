/*
 * Holds settable values for one march slot: its kind (Rally, DarkKnight or None), defense, owner
 * and target roles, a dragon skill type, and whether speed-up is allowed.
 */
using System;
using DB;
using UnityEngine;

public class MarchSlotControlData
{
    public enum DataType
    {
        Rally,
        DarkKnight,
        None
    }

    public MarchSlotControlData()
    {
        
    }

    public DataType Type
    {
        get;
        set;
    }

    public bool IsDefense
    {
        set;
        get;
    }

    public bool IsOwner
    {
        set;
        get;
    }

    public bool IsTarget
    {
        set;
        get;
    }

    public string DragonSkillType
    {
        get;
        set;
    }

    public bool CanSpeedUp
    {
        get;
        set;
    }
}
