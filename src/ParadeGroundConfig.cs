/*
 * Static layout settings for the parade ground: grid sizes per troop class, two normalized axis
 * directions, formation width and length, and the cavalry step length.
 */
using UnityEngine;

public class ParadeGroundConfig {

    public static Vector2 FORMATION_INFANTRY_RANGED_ARTYCLOSE_TROOPS = new Vector2(4,5);
    public static Vector2 FORMATION_CAVARLY_TROOPS = new Vector2(2,4);
    public static Vector2 FORMATION_ARTYFAR = new Vector2(1,2);

    /// <summary>
    /// Normalized once at static initialization, so only the direction of these vectors matters.
    /// </summary>
    public static Vector3 FORMATION_DIR_X = new Vector3(293.6f, -154.8f , 0f).normalized;
    public static Vector3 FORMATION_DIR_Y = new Vector3(383f , 170f , 0f).normalized;
    public const float FORMATION_WIDTH = 100;
    public const float FORMATION_LENGTH = 100;
    public const float CAVALRY_STEP = 0.5f; //骑兵落脚点长度
}
