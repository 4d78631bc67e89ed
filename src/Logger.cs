using UnityEngine;

/// <summary>
/// Tagged step lines (AndroidMonitorChecker marks each step of its check with one) and errors,
/// written to the engine's log.
/// </summary>
public static class Logger
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void Error(string message)
    {
        Debug.LogError(message);
    }
}
