// Stand-in for the publisher's Android sign-in SDK (the 37 SDK behind the Java class
// com.ixnelix.kingofavalon.TorlaZoFacade), answering the game's calls through the engine's Android
// bridge. There is no publisher account server here, so the only account is a guest account: after
// init37sdk, login and changeAccount sign it in with a session token new at each sign-in and the ids
// of the environment variables TORLAZO_GUEST_ID (default "1000001"), TORLAZO_GID (default "1"),
// TORLAZO_PID (default "1") and TORLAZO_REFER (default "guest"). Answers go, as the SDK's do, by
// UnitySendMessage to the game object the game named at registerContext/init37sdk, on the engine's
// main loop. A payment always answers OnPayFailure: no purchase succeeds. The other calls (role info,
// statistics, app config, listeners, dialogs) have nothing to answer here.
using System;
using System.Runtime.CompilerServices;
using UnityEngine.Headless;

namespace TorlaZo
{
    public static class TorlaZoFacade
    {
        public const string JavaClass = "com.ixnelix.kingofavalon.TorlaZoFacade";

        /// <summary>Environment variables naming the guest account's ids, and their defaults.</summary>
        public const string GuestIdSetting = "TORLAZO_GUEST_ID";
        public const string DefaultGuestId = "1000001";
        public const string GidSetting = "TORLAZO_GID";
        public const string DefaultGid = "1";
        public const string PidSetting = "TORLAZO_PID";
        public const string DefaultPid = "1";
        public const string ReferSetting = "TORLAZO_REFER";
        public const string DefaultRefer = "guest";

        static readonly object gate = new object();
        static string callbackTarget;
        static bool inited;

        [ModuleInitializer]
        internal static void Register()
        {
            AndroidJavaStandIns.Register(JavaClass, Answer);
        }

        static object Answer(string method, object[] args)
        {
            switch (method)
            {
                case "registerContext":
                    SetTarget(args);
                    break;
                case "init37sdk":
                    SetTarget(args);
                    lock (gate) inited = true;
                    Send("OnInitSuccess", "");
                    break;
                case "login":
                case "changeAccount":
                    if (IsInited()) Send("OnLoginSuccess", GuestAccount());
                    else Send("OnLoginFailure", "the SDK is not initialised");
                    break;
                case "pay":
                    Send("OnPayFailure", "payment is not available");
                    break;
            }
            return null;
        }

        // registerContext(activity, gameObjectName), init37sdk(activity, gameObjectName).
        static void SetTarget(object[] args)
        {
            string target = args.Length > 1 ? args[1] as string : null;
            if (!string.IsNullOrEmpty(target)) lock (gate) callbackTarget = target;
        }

        static bool IsInited()
        {
            lock (gate) return inited;
        }

        static void Send(string method, string message)
        {
            string target;
            lock (gate) target = callbackTarget;
            if (target != null) AndroidJavaStandIns.UnitySendMessage(target, method, message);
        }

        /// <summary>The sign-in's answer: {"token","gid","pid","refer"}, all non-empty.</summary>
        static string GuestAccount()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                token = Setting(GuestIdSetting, DefaultGuestId) + "-" + Guid.NewGuid().ToString("N"),
                gid = Setting(GidSetting, DefaultGid),
                pid = Setting(PidSetting, DefaultPid),
                refer = Setting(ReferSetting, DefaultRefer),
            });
        }

        static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
