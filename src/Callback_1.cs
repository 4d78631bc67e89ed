/// <summary>
/// Void delegate that carries a single argument of type T.
/// </summary>
public delegate void Callback<T>(T arg1);
