/*
 * Routes log messages to a log file, to an in-memory list for the on-screen console, to both or to
 * neither, depending on the LogTarget flags given to Startup. Startup must run before Log: it
 * stores the target, creates the list in console mode, and in file mode opens a timestamped file
 * under persistentDataPath, clearing the File bit if the file cannot be opened. Log writes and
 * flushes one formatted line per message and appends a LogItem. Terminate closes the writer, drops
 * the list and resets the target to None, and all of this state is static and shared by every
 * caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;

/// <summary>
/// 日志管线
/// </summary>
public class LogPipeline {
    /// <summary>
    /// 日志文件目录
    /// </summary>
    public const string FileFolder = "/log_pipeline";

    /// <summary>
    /// 日志文件流
    /// </summary>
    private static StreamWriter fileWrite;
    /// <summary>
    /// 日志对象缓存
    /// </summary>
    private static StringBuilder consoleWrite;

    /// <summary>
    /// 日志对象缓存
    /// </summary>
    public static List<LogItem> logs;

    /// <summary>
    /// 日志目标
    /// </summary>
    [Flags]
    public enum LogTarget {
        /// <summary>
        /// 不输出
        /// </summary>
        None = 0x0,
        /// <summary>
        /// 仅仅刷屏
        /// </summary>
        Console = 0x1,
        /// <summary>
        /// 仅仅日志文件
        /// </summary>
        File = 0x2,
        /// <summary>
        /// 日志文件和刷屏
        /// </summary>
        All = 0x3,
    }

    /// <summary>
    /// Starts as None, so Log does nothing until Startup runs.
    /// </summary>
    private static LogTarget _target;
    /// <summary>
    /// 是否是文件输出模式
    /// </summary>
    public static bool IsFileMode {
        get {
            // A bit test, so All (0x3) reports both file mode and console mode.
            return (_target & LogTarget.File) > 0;
        }
    }
    /// <summary>
    /// 是否是GUI输出模式
    /// </summary>
    public static bool IsConsoleMode {
        get {
            return (_target & LogTarget.Console) > 0;
        }
    }
    /// <summary>
    /// 启动
    /// </summary>
    /// <param name="target">文件模式，日志会被记录到日志文件中，GUI模式针对低端机器调试，直接在游戏中显示调试GUI不需要依赖通过日志文件查看日志</param>
    public static void Startup(LogTarget target) {
        _target = target;

        if (IsConsoleMode) {
            // A new list replaces any earlier one, so calling Startup again discards the items
            // already collected.
            logs = new List<LogItem>();
        }

        // 文件模式
        if (IsFileMode) {
            // 产生新日志文件路径
            string filePath = GenerateFilePath();
            // 创建日志文件流
            try {
                fileWrite = new StreamWriter(filePath);
            } catch {
                // Clearing the File bit stops Log from writing to a writer that was never created;
                // console mode, if it was requested, keeps working.
                _target &= ~LogTarget.File;
            }
        }
    }
    /// <summary>
    /// 结束
    /// </summary>
    public static void Terminate() {
        // Checked before _target is reset below, because IsFileMode reads _target.
        if (IsFileMode && fileWrite != null) {
            fileWrite.Close();
            fileWrite = null;
        }

        if (IsConsoleMode) {
            logs = null;
        }
        _target = LogTarget.None;
    }
    /// <summary>
    /// 日志管线输出
    /// </summary>
    /// <param name="logString">日志内容</param>
    /// <param name="stackTrace">调用堆栈</param>
    /// <param name="type">日志类型</param>
    public static void Log(string logString, string stackTrace, LogType type) {
        // 文件模式，直接写到文件流里
        if (IsFileMode) {
            // 写成文件流
            fileWrite.WriteLine(LogFormat(logString, stackTrace, type));
            // Flushing after every line keeps the file complete up to the last message if the
            // process dies, at the cost of one flush per log call.
            fileWrite.Flush();
        }

        if (IsConsoleMode) {
            logs.Add(new LogItem(logString, stackTrace, type));
        }
    }

    /// <summary>
    /// 格式解析
    /// </summary>
    /// <param name="logString">日志内容</param>
    /// <param name="stackTrace">调用堆栈</param>
    /// <param name="type">日志类型</param>
    /// <returns>解析结果</returns>
    public static string LogFormat(string logString, string stackTrace, LogType type) {
        if (type == LogType.Exception) {
            // Only exceptions carry the stack trace, on a new line after "[Exception]message".
            return string.Format("[{0}]{1}\n{2}", type, logString, stackTrace);
        }
        return string.Format("[{0}]{1}", type, logString);
    }
    /// <summary>
    /// 根据当前时间生成日志文件名
    /// </summary>
    /// <returns>日志文件名</returns>
    public static string GenerateFileName() {
        DateTime currentTime = DateTime.Now;
        // Month and day have no leading zeros and the time is 24-hour HHmmss, so names are unique
        // only to the second; StreamWriter(path) overwrites an existing file with the same name.
        return string.Format("dw_{0}.log", currentTime.ToString("yyyy_M_d_HHmmss"));
    }
    /// <summary>
    /// 根据当前时间生成日志文件路径
    /// </summary>
    /// <returns>日志文件路径</returns>
    public static string GenerateFilePath() {
        string folder = GenerateFolder();
        string fileName = GenerateFileName();

        return string.Format("{0}/{1}", folder, fileName);
    }
    /// <summary>
    /// 生成日志文件目录
    /// </summary>
    /// <returns>生成日志文件目录</returns>
    public static string GenerateFolder() {
        string folder = Application.persistentDataPath + FileFolder;
        // If the folder cannot be checked or created, the error goes to D.error and the log file
        // is placed directly in persistentDataPath.
        try {
            // 操作之前进行存在性检查
            if (!Directory.Exists(folder)) {
                Directory.CreateDirectory(folder);
            }
            return folder;
        } catch {
            // 可能不支持文件操作，直接内部使用原始D.error
            D.error("[Log Pipeline]Create log folder error.");
        }

        // 其他情形直接返回缓存路径
        return Application.persistentDataPath;
    }

    /// <summary>
    /// 日志条目
    /// </summary>
    public class LogItem {
        public string logTitle;
        public string logString;
        public string stackTrace;
        public LogType type;
        public bool isExpand;
        public LogItem(string logString, string stackTrace, LogType type) {
            // 剔除过长的日志输出，否则卡死只能干掉进程
            if (logString.Length > 100) {
                // Only the label is capped at 100 characters; logString keeps the full text for
                // the expanded view.
                this.logTitle = logString.Substring(0, 100);
            } else {
                this.logTitle = logString;
            }

            this.logString = logString;
            this.stackTrace = stackTrace;
            this.type = type;

            // Items start collapsed, and LogConsole toggles this flag when the title is clicked.
            this.isExpand = false;
        }
    }
}
