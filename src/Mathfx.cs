using UnityEngine;

/// <summary>
/// Small maths of positions and ranges the cameras and scaled widgets use.
/// </summary>
public static class Mathfx
{
    /// <summary>
    /// Maps value from the range [fromMin, fromMax] onto [toMin, toMax]: ScaleFloat(5, 0, 10, 1, 0)
    /// gives 0.5.
    /// </summary>
    public static float ScaleFloat(float value, float fromMin, float fromMax, float toMin, float toMax)
    {
        if (fromMax == fromMin)
        {
            return toMin;
        }
        return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
    }

    /// <summary>
    /// Whether the position's x and y lie inside the rectangle, edges included.
    /// </summary>
    public static bool IsInRect(Vector3 position, Rect rect)
    {
        return position.x >= rect.xMin && position.x <= rect.xMax && position.y >= rect.yMin && position.y <= rect.yMax;
    }

    /// <summary>
    /// The position with x and y moved inside the rectangle; z kept.
    /// </summary>
    public static Vector3 ClampWithRect(Vector3 position, Rect rect)
    {
        position.x = Mathf.Clamp(position.x, rect.xMin, rect.xMax);
        position.y = Mathf.Clamp(position.y, rect.yMin, rect.yMax);
        return position;
    }
}
