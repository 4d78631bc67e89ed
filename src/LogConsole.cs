/*
 * A MonoBehaviour that survives scene loads and draws log entries in-game as collapsible buttons
 * sized by width and itemHeight. Awake copies the level and filter from D. LogItemRenderer draws
 * one LogPipeline.LogItem and has to be called during an OnGUI pass, as GUILayout requires.
 */
using UnityEngine;

/// <summary>
/// 日志调试台
/// </summary>
public class LogConsole : MonoBehaviour {

    /// <summary>
    /// 日志总量
    /// </summary>
    public int maxCount = 200;
    /// <summary>
    /// 日志过滤器
    /// </summary>
    private string _logFilter;
    /// <summary>
    /// 独立Level
    /// </summary>
    private int _logLevel = 2;

    private Vector2 _scrollPosition;

    public float width = 500;
    public float height = 300;
    public float itemHeight = 30;

    void Awake() {
        _logLevel = D.Level;
        _logFilter = D.Filter;

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 日志子项渲染器
    /// </summary>
    /// <param name="item">日志项</param>
    void LogItemRenderer(LogPipeline.LogItem item) {
        // 仅仅显示日志标题
        if (GUILayout.Button(item.logTitle, new GUILayoutOption[2] {
                 GUILayout.Width(width),
                 GUILayout.Height(itemHeight)
            })) {
            // Clicking the title toggles the expanded flag stored on the item, so the state
            // carries over between frames.
            item.isExpand = !item.isExpand;
        }
        // 展开显示
        if (item.isExpand) {
            // 针对异常优化颜色
            if (item.type == LogType.Exception) {
                // Exceptions show the message plus stack trace in red through a rich-text color
                // tag; other types show only the message.
                GUILayout.Label(string.Format("<color=#FF0000>[Exception]{0}\n{1}</color>", item.logString, item.stackTrace), new GUILayoutOption[1] {
                     GUILayout.Width(width)
                });
            } else {
                GUILayout.Label(item.logString, new GUILayoutOption[1] {
                     GUILayout.Width(width)
                });
            }
        }
    }
}
