/// <summary>
/// Void delegate that carries three arguments, of types T, U and V.
/// </summary>
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
