using UnityEngine;

/// <summary>
/// The game's log. Level sets how much is written (0 nothing, 1 errors, 2 warnings too; the
/// GameEngine object sets it); with a Filter only messages holding that text are written.
/// Messages go to the engine's log, where LogPipeline and the log handlers pick them up.
/// </summary>
public static class D
{
    public const int LEVEL_ERROR = 1;
    public const int LEVEL_WARN = 2;

    public static int Level = 4;
    public static string Filter;
    /// <summary>
    /// The signed-in account, written in front of every message once known.
    /// </summary>
    public static string UserId;

    public static void error(string format, params object[] args)
    {
        string msg = Format(LEVEL_ERROR, format, args);
        if (msg != null)
        {
            Debug.LogError(msg);
        }
    }

    public static void warn(string format, params object[] args)
    {
        string msg = Format(LEVEL_WARN, format, args);
        if (msg != null)
        {
            Debug.LogWarning(msg);
        }
    }

    /// <summary>
    /// The message to write, or null when the level or the filter drops it.
    /// </summary>
    static string Format(int level, string format, object[] args)
    {
        if (Level < level || format == null)
        {
            return null;
        }
        string msg = (args == null || args.Length == 0) ? format : string.Format(format, args);
        if (!string.IsNullOrEmpty(Filter) && !msg.Contains(Filter))
        {
            return null;
        }
        if (!string.IsNullOrEmpty(UserId))
        {
            msg = "[" + UserId + "] " + msg;
        }
        return msg;
    }
}
