/// <summary>
/// Pairs a unit count with its stats row from the configuration database and a class string. The
/// definition-based constructor tests ID substrings in order, so the defense_vs names get their own
/// class before the plain infantry, cavalry or ranged words they contain. An ID matching no listed
/// word leaves the class null. EnterCity and LeaveCity add or subtract the count in the city's
/// tier-one troop totals, but only for basic units. GatherCapacity multiplies the count by the
/// load-adjusted gather value and truncates to int. Null or non-basic definitions give 0.
/// </summary>
public class Unit
{
    private string _class;
    private int _count;
    private Unit_StatisticsInfo _definition;

    public Unit(string className, int level, int count)
    {
        _class = className;
        _count = count;
        _definition = ConfigManager.inst.DB_Unit_Statistics.GetData(_class, level);
    }

    public Unit(string id, int count) : this(ConfigManager.inst.DB_Unit_Statistics.GetData(id), count)
    {
        
    }

    public Unit(Unit_StatisticsInfo unitDef, int count)
    {
        if (unitDef.ID.Contains("defense_vsinfantry"))
            _class = "defense_vsinfantry";
        else if (unitDef.ID.Contains("defense_vscavalry"))
            _class = "defense_vscavalry";
        else if (unitDef.ID.Contains("defense_vsranged"))
            _class = "defense_vsranged";
        else if (unitDef.ID.Contains("defense_vsartilleryclose"))
            _class = "defense_vsartilleryclose";
        else if (unitDef.ID.Contains("infantry"))
            _class = "infantry";
        else if (unitDef.ID.Contains("cavalry"))
            _class = "cavalry";
        else if (unitDef.ID.Contains("ranged"))
            _class = "ranged";
        else if (unitDef.ID.Contains("mage"))
            _class = "mage";
        else if (unitDef.ID.Contains("siege"))
            _class = "siege";
        else if (unitDef.ID.Contains("hero"))
            _class = "hero";
        else if (unitDef.ID.Contains("boss"))
            _class = "boss";
            
        _count = count;
        _definition = unitDef;
    }

    public string Class
    {
        get {
            return _class;
        }
    }

    public Unit_StatisticsInfo Definition
    {
        get {
            return _definition;
        }
    }

    public int Count
    {
        get {
            return _count;
        }
        set {
            _count = value;
        }
    }

    public void EnterCity()
    {
        UpdateGarrison(_count);
    }

    public void LeaveCity()
    {
        UpdateGarrison(-_count);
    }

    public void UpdateGarrison(int amount)
    {
        if (_definition.Type.Equals("basic"))
        {
            if (_definition.ID.Contains("infantry"))
                GameEngine.Instance.PlayerData.CityData.OffsetTroopTypeCount("infantry_t1", amount);
            else if (_definition.ID.Contains("cavalry"))
                GameEngine.Instance.PlayerData.CityData.OffsetTroopTypeCount("cavalry_t1", amount);
            else if (_definition.ID.Contains("ranged"))
                GameEngine.Instance.PlayerData.CityData.OffsetTroopTypeCount("ranged_t1", amount);
            else if (_definition.ID.Contains("mage"))
                GameEngine.Instance.PlayerData.CityData.OffsetTroopTypeCount("mage_t1", amount);
            else if (_definition.ID.Contains("siege"))
                GameEngine.Instance.PlayerData.CityData.OffsetTroopTypeCount("siege_t1", amount);
        }
    }

    public int GatherCapacity(int heroID = 0)
    {
        return GatherCapacity(_definition, _count, heroID);
    }
    
    public static int GatherCapacity(Unit_StatisticsInfo unitDef, int unitCount, int heroID)
    {
        if (unitDef != null && unitDef.Type.Equals("basic"))
        {
            if (unitDef.ID.Contains("infantry"))
                return (int)(unitCount * Property.EffectiveValue(unitDef.GatherCapacity, Property.INFANTRY_LOAD, heroID, Effect.ConditionType.all));
            else if (unitDef.ID.Contains("cavalry"))
                return (int)(unitCount * Property.EffectiveValue(unitDef.GatherCapacity, Property.CAVALRY_LOAD, heroID, Effect.ConditionType.all));
            else if (unitDef.ID.Contains("ranged"))
                return (int)(unitCount * Property.EffectiveValue(unitDef.GatherCapacity, Property.RANGED_LOAD, heroID, Effect.ConditionType.all));
            else if (unitDef.ID.Contains("mage"))
                return (int)(unitCount * Property.EffectiveValue(unitDef.GatherCapacity, Property.ARTYCLOSE_LOAD, heroID, Effect.ConditionType.all));
            else if (unitDef.ID.Contains("siege"))
                return (int)(unitCount * Property.EffectiveValue(unitDef.GatherCapacity, Property.ARTYFAR_LOAD, heroID, Effect.ConditionType.all));
        }
        
        return 0;
    }
        
}
