/// <summary>
/// What a research level or a VIP level gives: a bonus to a property (by its internal id) of
/// Modifier, or a privilege (by its internal id), with where it comes from.
/// </summary>
public class Effect
{
    public enum SourceType
    {
        Research,
        VIP,
    }

    /// <summary>
    /// When the bonus counts; all means always.
    /// </summary>
    public enum ConditionType
    {
        all,
    }

    private readonly int _propertyInternalID;
    private readonly int _privilegeInternalID;
    private readonly float _modifier;
    private readonly SourceType _source;
    private readonly long _sourceID;

    /// <summary>
    /// sourceID is the research or VIP level that gives the effect; target what it applies to
    /// (0: the player) and condition when it counts.
    /// </summary>
    public Effect(int propertyInternalID, int privilegeInternalID, float modifier, SourceType source, long sourceID, long target = 0, ConditionType condition = ConditionType.all)
    {
        _propertyInternalID = propertyInternalID;
        _privilegeInternalID = privilegeInternalID;
        _modifier = modifier;
        _source = source;
        _sourceID = sourceID;
    }

    public int PropertyInternalID
    {
        get { return _propertyInternalID; }
    }

    public int PrivilegeInternalID
    {
        get { return _privilegeInternalID; }
    }

    public float Modifier
    {
        get { return _modifier; }
    }

    public SourceType Source
    {
        get { return _source; }
    }

    public long SourceID
    {
        get { return _sourceID; }
    }

    /// <summary>
    /// The property the effect raises, or null for a privilege.
    /// </summary>
    public PropertyDefinition Property
    {
        get { return _propertyInternalID != 0 ? ConfigManager.inst.DB_Properties[_propertyInternalID] : null; }
    }

    /// <summary>
    /// The privilege the effect unlocks, or null for a property.
    /// </summary>
    public PrivilegeInfo Privilege
    {
        get { return _privilegeInternalID != 0 ? ConfigManager.inst.DB_Privilege.GetData(_privilegeInternalID) : null; }
    }

    /// <summary>
    /// The name of the property or of the privilege.
    /// </summary>
    public string Name
    {
        get
        {
            PropertyDefinition property = Property;
            if (property != null)
                return property.Name;
            PrivilegeInfo privilege = Privilege;
            return privilege != null ? privilege.Name : string.Empty;
        }
    }

    /// <summary>
    /// The modifier as its property shows values (a percent, seconds, a number).
    /// </summary>
    public string FormattedModifier
    {
        get
        {
            PropertyDefinition property = Property;
            return property != null ? property.ConvertToDisplayString(_modifier, false) : _modifier.ToString();
        }
    }
}
