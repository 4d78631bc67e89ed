// Stand-in for the machine translation SDK (namespace NLPTrans): builds the translation service's
// requests the game posts itself (PrepareRequest), and answers the SDK's own translate and
// report calls. No translation service can be reached here, so those calls fail, as the SDK's do
// without a network; every call is recorded for a test to read.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace NLPTrans
{
    /// <summary>A request for the translation service: where it goes, its body and headers.</summary>
    public class NLPParam
    {
        public string url;
        public byte[] requestContent;
        public Dictionary<string, string> configHeaders;
    }

    public class NLPUtils
    {
        const int Kept = 1000;
        static readonly List<string> calls = new List<string>();
        static readonly NLPUtils instance = new NLPUtils();

        public static NLPUtils Instance { get { return instance; } }

        /// <summary>The most recent calls, oldest first, as "Method(arg, arg)".</summary>
        public static IList<string> Calls
        {
            get { lock (calls) return calls.ToArray(); }
        }

        /// <summary>
        /// The query as a JSON body for url. The service signs requests by their path with the
        /// game's key; there is no key here, so the request goes unsigned.
        /// </summary>
        public static NLPParam PrepareRequest(IDictionary<string, string> queryParams, string path, string url)
        {
            Record("PrepareRequest", path, url);
            NLPParam param = new NLPParam();
            param.url = url;
            string body = JsonConvert.SerializeObject(queryParams ?? new Dictionary<string, string>());
            param.requestContent = Encoding.UTF8.GetBytes(body);
            param.configHeaders = new Dictionary<string, string>();
            param.configHeaders["Content-Type"] = "application/json; charset=utf-8";
            return param;
        }

        /// <summary>
        /// Translates text; the callback gets success, the translation and the language found.
        /// </summary>
        public void TranslateAsyc(string text, string targetLanguage, string sourceLanguage, string uid, string usingCase, Action<bool, string, string> callback)
        {
            Record("TranslateAsyc", targetLanguage, sourceLanguage, uid, usingCase);
            if (callback != null) callback(false, string.Empty, string.Empty);
        }

        /// <summary>Reports a bad machine translation with the player's correction.</summary>
        public void ReportTranslateAsyc(string machineText, string sourceText, string targetLanguage, string sourceLanguage, string uid, Action<bool> callback)
        {
            Record("ReportTranslateAsyc", targetLanguage, sourceLanguage, uid);
            if (callback != null) callback(false);
        }

        static void Record(string call, params object[] args)
        {
            string line = call + "(" + string.Join(", ", args) + ")";
            lock (calls)
            {
                if (calls.Count == Kept) calls.RemoveAt(0);
                calls.Add(line);
            }
        }
    }
}
