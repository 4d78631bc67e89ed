using UnityEngine;

/// <summary>
/// Plain debug log lines, written whatever D's level.
/// </summary>
public static class DebugEx
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}
