// Stand-in for the FunPlus platform SDK (namespace Funplus): its analytics (BI events, network
// monitoring), and its Facebook and Adjust relays. They record the calls and do nothing else.
using Funplus.Internal;

namespace Funplus
{
    public class FunplusBi
    {
        static readonly FunplusBi instance = new FunplusBi();
        public static FunplusBi Instance { get { return instance; } }

        public void TraceEvent(string eventName, string properties)
        {
            FunplusCallLog.Record("FunplusBi.TraceEvent", eventName, properties);
        }
    }

    public class FunplusRum
    {
        static readonly FunplusRum instance = new FunplusRum();

        public static FunplusRum GetIntance()
        {
            return instance;
        }

        public void TraceServiceMonitoring(string action, string httpUrl, string httpStatus, int httpLatency, int requestSize, int responseSize)
        {
            FunplusCallLog.Record("FunplusRum.TraceServiceMonitoring", action, httpUrl, httpStatus, httpLatency, requestSize, responseSize);
        }

        public void TraceServiceMonitoring(string action, string httpUrl, string httpStatus, int httpLatency, int requestSize, int responseSize,
            string targetUserId, string requestId, string gameserverId, long sendTime, long receiveTime)
        {
            FunplusCallLog.Record("FunplusRum.TraceServiceMonitoring", action, httpUrl, httpStatus, httpLatency, requestSize, responseSize,
                targetUserId, requestId, gameserverId, sendTime, receiveTime);
        }
    }

    public class FunplusFacebook
    {
        static readonly FunplusFacebook instance = new FunplusFacebook();
        public static FunplusFacebook Instance { get { return instance; } }

        public void LogEvent(string eventName)
        {
            FunplusCallLog.Record("FunplusFacebook.LogEvent", eventName);
        }
    }

    public class FunplusAdjust
    {
        static readonly FunplusAdjust instance = new FunplusAdjust();
        public static FunplusAdjust Instance { get { return instance; } }

        public void trackEvent(string token)
        {
            FunplusCallLog.Record("FunplusAdjust.trackEvent", token);
        }
    }
}
