using System;

/// <summary>
/// Marks an enum member with the key the server names it by (e.g. ActivityType.TimeLimit is
/// "time_limit").
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class HashAttribute : Attribute
{
    public readonly string key;

    public HashAttribute(string key)
    {
        this.key = key;
    }
}
