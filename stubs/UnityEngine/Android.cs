// Stand-in for the Unity engine (UnityEngine): the Android Java bridge. A Java class that a stand-in
// registered (UnityEngine.Headless.AndroidJavaStandIns) answers through it; any other answers as on a
// machine without those services (nothing found, defaults back).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    /// <summary>A Java object: calls go to the stand-in registered for its class, else do nothing and answer the type's default.</summary>
    public class AndroidJavaObject : IDisposable
    {
        private readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args) { Headless.AndroidJavaStandIns.Call(className, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public void CallStatic(string methodName, params object[] args) { Headless.AndroidJavaStandIns.Call(className, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public T Get<T>(string fieldName) { return default(T); }
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void SetStatic<T>(string fieldName, T val) { }
        public void Dispose() { }

        public override string ToString() { return className; }

        private T Answer<T>(string methodName, object[] args)
        {
            object answer = Headless.AndroidJavaStandIns.Call(className, methodName, args);
            return answer is T ? (T)answer : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Headless
{
    /// <summary>Answers a call into one Java class (static or on an object of it): the result, or null for none.</summary>
    public delegate object AndroidJavaCall(string methodName, object[] args);

    /// <summary>
    /// The Java classes that stand-ins answer for, by class name, and the way back from Java:
    /// <see cref="UnitySendMessage"/>, delivered on the engine's main loop as the Android player does.
    /// </summary>
    public static class AndroidJavaStandIns
    {
        private static readonly Dictionary<string, AndroidJavaCall> standIns = new Dictionary<string, AndroidJavaCall>();

        /// <summary>Lets the handler answer every call into the Java class of that name (the last one registered wins).</summary>
        public static void Register(string className, AndroidJavaCall handler)
        {
            lock (standIns) standIns[className] = handler;
        }

        internal static object Call(string className, string methodName, object[] args)
        {
            AndroidJavaCall handler;
            lock (standIns)
            {
                if (className == null || !standIns.TryGetValue(className, out handler)) return null;
            }
            return handler(methodName, args ?? new object[0]);
        }

        /// <summary>
        /// What Java's UnityPlayer.UnitySendMessage does: between frames on the main loop, the method of that
        /// name, with the one string argument, on the scripts of the active game object of that name.
        /// </summary>
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            MainThread.Post(() =>
            {
                GameObject target = GameObject.Find(gameObjectName);
                if (target == null)
                {
                    Debug.LogWarning("UnitySendMessage: no object " + gameObjectName + " for " + methodName);
                    return;
                }
                target.SendMessage(methodName, message ?? "", SendMessageOptions.DontRequireReceiver);
            });
        }
    }
}
