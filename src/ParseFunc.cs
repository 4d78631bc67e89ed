/// <summary>
/// Converts an untyped resource into an untyped parsed result.
/// </summary>
public delegate object ParseFunc(object res);
