/*
 * On Awake, this shrinks the object uniformly when the screen is narrower than 16:9 and keeps a
 * scale of 1 otherwise.
 */
using UnityEngine;

public class DesignResolution: MonoBehaviour
{
    private const float DEFAULT_DESIGN_RATIO = 16f/9f;

    private float m_DesignResolutionRatio = DEFAULT_DESIGN_RATIO;

    void Awake()
    {
        AdjustResolution();
    }

    //分辨率适配
    private void AdjustResolution()
    {
        var currentRatio = Screen.width * 1.0f/ Screen.height;
        // For example, a 4:3 screen gives 1.333 / 1.778 = 0.75. The scale is written only when it
        // differs from the current x or y.
        float scale = currentRatio / m_DesignResolutionRatio;
        if (currentRatio >= m_DesignResolutionRatio)
        {
            scale = 1.0f;
        }
        if (scale != transform.localScale.x || scale != transform.localScale.y)
        {
            gameObject.transform.localScale = new Vector3(scale, scale, scale);
        }
    }
}
