/// <summary>
/// Keeps the raw A/B value from its constructor or Parse and returns it cast to string.
/// </summary>
public class StringABCondtion : IABCondition
{
    object data;
    public StringABCondtion(object source)
    {
        data = source;
    }

    public void Parse(object source)
    {
        data = source;
    }

    public string ConditionValue()
    {
        return (string)data;
    }
}
