/*
 * Holds one setting as its raw string and parses it again on every read: Value as a double,
 * ValueInt as an int, and ValueString unchanged.
 */
using System.Globalization;

public class GameConfigInfo : IGameData
{
	private int _internalID;
	public int InternalID { get { return _internalID; } }
	
	/// <summary>
	/// Configuration setting ID
	/// </summary>
	private string _id;
	public string ID { get { return _id; } }
	
	private string _value;
	public double Value
    {
        get
        {
            return GetDoublValue();
        }
    }

    public string ValueString
    {
        get
        {
            return _value;
        }
    }
    
    public int ValueInt
    {
        get
        {
            return GetIntValue();
        }
    }

    public GameConfigInfo(int internalID, string id, string value)
    {
        _internalID = internalID;
		_id = id;
		_value = value;
    }

    public GameConfigInfo()
	{
	}
	
	public string Name { get { return "Configuration setting"; } }

    /// <summary>
    /// Uses the default integer style and the current culture, so "1.5" or "1,000" fails and yields
    /// 0.
    /// </summary>
    private int GetIntValue()
    {
        int value = 0;
        int.TryParse(_value, out value);
        return value;
    }

    /// <summary>
    /// Uses the invariant culture with thousands separators allowed, so "1,234.5" gives 1234.5 on
    /// any device; text that cannot be parsed gives 0.
    /// </summary>
    private double GetDoublValue()
    {
        double value = 0;
        double.TryParse(_value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
        return value;
    }

}
