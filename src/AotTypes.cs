using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Instances of the generic types that are only made through reflection (JSON decoding, config
/// parsing), named here so an ahead-of-time compiler keeps their code; GameEngine touches them once
/// at start.
/// </summary>
public static class AotTypes
{
    public static readonly object _unused1 = new Dictionary<string, object>();
    public static readonly object _unused2 = new Dictionary<string, string>();
    public static readonly object _unused3 = new Dictionary<int, object>();
    public static readonly object _unused4 = new List<object>();
    public static readonly object _unused5 = new List<Hashtable>();
    public static readonly object _unused6 = new Dictionary<long, object>();
}
