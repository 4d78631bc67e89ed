// Stand-in for the Unity engine (UnityEngine): Input (no keyboard, mouse or touch headless; the loop's commands stand in for them) and SystemInfo.
using System;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        A = 97, D = 100, F = 102, Q = 113, R = 114, S = 115, T = 116, W = 119,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        F2 = 283, F3 = 284, F4 = 285, F5 = 286
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index", "Index out of bounds."); }
        public static bool multiTouchEnabled { get; set; } = true;
    }

    public static class SystemInfo
    {
        private static string deviceId;

        /// <summary>A device id made once and kept in the working folder, so the same machine stays the same device.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId != null) return deviceId;
                string file = Path.Combine(Paths.DataFolder, "device-id.txt");
                try
                {
                    if (File.Exists(file)) deviceId = File.ReadAllText(file).Trim();
                    if (string.IsNullOrEmpty(deviceId))
                    {
                        deviceId = Guid.NewGuid().ToString("N");
                        File.WriteAllText(file, deviceId);
                    }
                }
                catch (IOException)
                {
                    // On a read or write failure the id lives only in memory, so each run of the
                    // process gets a new one, unlike Unity's id, which stays fixed for the device.
                    deviceId = Guid.NewGuid().ToString("N");
                }
                return deviceId;
            }
        }

        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        /// <summary>
        /// A fixed text here, not the hardware model Unity reports.
        /// </summary>
        public static string deviceModel { get { return "Headless"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static bool supportsRenderTextures { get { return true; } }
        /// <summary>
        /// Memory the .NET garbage collector may use, in megabytes, not the physical RAM Unity
        /// reports.
        /// </summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }
}
