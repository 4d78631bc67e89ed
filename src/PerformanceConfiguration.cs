using UnityEngine;

/// <summary>
/// How strong the device is. Rating starts at DEFAULT_RATING and is measured by Initialize as the
/// device's memory in MB; below 2000 the game lowers its resolution (GameEngine).
/// </summary>
public class PerformanceConfiguration
{
    public const int DEFAULT_RATING = 2000;

    private static PerformanceConfiguration _instance;

    public static PerformanceConfiguration Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PerformanceConfiguration();
            }
            return _instance;
        }
    }

    public int Rating { get; private set; }

    public void InitializeDefault()
    {
        Rating = DEFAULT_RATING;
    }

    public void Initialize()
    {
        int memory = SystemInfo.systemMemorySize;
        if (memory > 0)
        {
            Rating = memory;
        }
    }
}
