/// <summary>
/// Parameterless, void-returning delegate for plain notifications that carry no data.
/// </summary>
public delegate void Callback();
