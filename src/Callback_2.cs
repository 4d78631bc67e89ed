/// <summary>
/// Void delegate that carries two arguments, of types T and U.
/// </summary>
public delegate void Callback<T, U>(T arg1, U arg2);
