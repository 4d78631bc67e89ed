/*
 * Equipment record filled by ConfigHero_Equipment.BuildDB and registered with ConfigManager as
 * IGameData. Name asks the I2 localization for LOC_Name_ID on every access. uniqueId reads and
 * writes the same field as ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hero_EquipmentData : IGameData
{
    private int _internalID;

    public int InternalID
    {
        get { return _internalID; }
        set { _internalID = value; }
    }
    private string _id;

    public string ID
    {
        get { return _id; }
        set { _id = value; }
    }
    public string uniqueId
    {
        get
        {
            return ID;
        }
        set
        {
            ID = value;
        }
    }
    public string Name
    {
        get
        {
            return I2.Loc.ScriptLocalization.Get(LOC_Name_ID, true);
        }
    }
 
    public int Essence;

    /// <summary>
    /// BuildDB appends 1 to MAX_BENEFIT_COUNT to these prefixes, so "benefit_max_4" is the last
    /// column read. Only slots with a non-empty id end up in benefits.
    /// </summary>
    public class Benefit
    { 
        public const int MAX_BENEFIT_COUNT = 4;
        public const string BENEFIT_ID_NAME_PRE = "benefit_id_";
        public const string BENEFIT_MIN_NAME_PRE = "benefit_min_";
        public const string BENEFIT_MAX_NAME_PRE = "benefit_max_";
        public int benefitId;
        public float maxValue;
        public float minValue;
    }
    public List<Benefit> benefits = new List<Benefit>();

    public int SetInternalID = 0;//ID of the set the item belongs to.

    public string LOC_Name_ID;
    public string LOC_Description_ID;
    public string Asset_Filename;
    public string Asset_AlterName;
    public string Prefab1;
    public string Prefab2;

    public float GetBenefitValueByLevel(int benefitIndex, int level)
    {
        return 0;
    }
    public static readonly int MAX_MATERIAL_REQUIREMENT = 3;
    public static readonly int InvalidID = 0;
}
