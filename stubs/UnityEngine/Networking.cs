// Stand-in for the Unity engine (UnityEngine): WWW, WWWForm and UnityWebRequest over HttpClient (file: URLs read files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>One HTTP exchange run on the thread pool; the loop's thread reads its result once it is done.</summary>
    internal sealed class HttpExchange
    {
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true });

        private volatile bool done;
        private static int inFlight;

        /// <summary>How many exchanges are not done yet.</summary>
        internal static int InFlight { get { return System.Threading.Volatile.Read(ref inFlight); } }
        internal byte[] body = new byte[0];
        internal string error;
        internal long status;
        internal readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        internal bool IsDone { get { return done; } }

        internal HttpExchange(string url, string method, byte[] data, IDictionary<string, string> requestHeaders, int timeoutSeconds)
        {
            System.Threading.Interlocked.Increment(ref inFlight);
            Task.Run(() => Run(url, method, data, requestHeaders, timeoutSeconds));
        }

        private async Task Run(string url, string method, byte[] data, IDictionary<string, string> requestHeaders, int timeoutSeconds)
        {
            try
            {
                Uri uri;
                if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
                {
                    if (File.Exists(uri.LocalPath)) { body = File.ReadAllBytes(uri.LocalPath); status = 200; }
                    else error = "Couldn't open file " + uri.LocalPath;
                    return;
                }
                using (var req = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (data != null)
                    {
                        req.Content = new ByteArrayContent(data);
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    if (requestHeaders != null)
                        foreach (KeyValuePair<string, string> h in requestHeaders)
                        {
                            if (h.Key == null || h.Value == null) continue;
                            if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                            {
                                req.Content.Headers.Remove(h.Key);
                                req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                            else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    using (var cts = new System.Threading.CancellationTokenSource())
                    {
                        if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                        using (HttpResponseMessage resp = await client.SendAsync(req, cts.Token).ConfigureAwait(false))
                        {
                            status = (long)resp.StatusCode;
                            headers["STATUS"] = "HTTP/" + resp.Version + " " + status + " " + resp.ReasonPhrase;
                            foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                            foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                            body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                            if (status >= 400) error = status + " " + resp.ReasonPhrase;
                        }
                    }
                }
            }
            catch (TaskCanceledException)
            {
                error = "Request timeout";
            }
            catch (Exception e)
            {
                error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
            }
            finally
            {
                done = true;
                System.Threading.Interlocked.Decrement(ref inFlight);
            }
        }

        internal static string Text(byte[] b)
        {
            if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
            return Encoding.UTF8.GetString(b);
        }
    }

    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
        private readonly string boundary = "----UnityBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);

        public WWWForm() { }

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { files.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0])); }

        /// <summary>Form-urlencoded fields, or multipart when binary data was added.</summary>
        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Content-Type", files.Count > 0 ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" }
                };
            }
        }

        public byte[] data
        {
            get
            {
                if (files.Count == 0)
                {
                    var parts = new List<string>();
                    foreach (KeyValuePair<string, string> f in fields) parts.Add(WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value));
                    return Encoding.UTF8.GetBytes(string.Join("&", parts));
                }
                using (var ms = new MemoryStream())
                {
                    Action<string> w = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
                    foreach (KeyValuePair<string, string> f in fields)
                        w("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f.Value + "\r\n");
                    foreach (KeyValuePair<string, byte[]> f in files)
                    {
                        w("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"; filename=\"" + f.Key + ".dat\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                        ms.Write(f.Value, 0, f.Value.Length);
                        w("\r\n");
                    }
                    w("--" + boundary + "--\r\n");
                    return ms.ToArray();
                }
            }
        }
    }

    /// <summary>A download or post; a coroutine may yield it to wait until it is done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly HttpExchange exchange;
        private readonly string m_Url;

        public WWW(string url) : this(url, null, (IDictionary<string, string>)null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, (IDictionary<string, string>)null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, (IDictionary<string, string>)headers) { }

        private WWW(string url, byte[] postData, IDictionary<string, string> headers)
        {
            m_Url = url;
            bool post = postData != null && postData.Length > 0;
            exchange = new HttpExchange(url, post ? "POST" : "GET", post ? postData : null, headers, 0);
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return exchange.IsDone; } }
        /// <summary>
        /// Only 0 until the exchange is done and 1 after it; Unity's WWW reports fractional
        /// progress as the data arrives.
        /// </summary>
        public float progress { get { return exchange.IsDone ? 1f : 0f; } }
        public override bool keepWaiting { get { return !exchange.IsDone; } }

        /// <summary>Null when it went well; "404 Not Found" or what stopped it otherwise.</summary>
        public string error { get { return exchange.IsDone ? exchange.error : null; } }
        public byte[] bytes { get { return exchange.IsDone ? exchange.body : new byte[0]; } }
        public string text { get { return exchange.IsDone ? HttpExchange.Text(exchange.body) : ""; } }
        /// <summary>
        /// Stays 0 until the exchange is done, because bytes is empty until then; Unity counts the
        /// bytes as they arrive.
        /// </summary>
        public int bytesDownloaded { get { return bytes.Length; } }

        /// <summary>The response's headers, names in capitals, the status line under "STATUS".</summary>
        public Dictionary<string, string> responseHeaders { get { return exchange.IsDone ? new Dictionary<string, string>(exchange.headers) : new Dictionary<string, string>(); } }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public void Dispose() { }

        public static string EscapeURL(string s) { return s == null ? null : System.Net.WebUtility.UrlEncode(s); }
        public static string UnEscapeURL(string s) { return s == null ? null : System.Net.WebUtility.UrlDecode(s); }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal HttpExchange exchange;

        public byte[] data { get { return exchange != null && exchange.IsDone ? exchange.body : null; } }
        public string text { get { return exchange != null && exchange.IsDone ? HttpExchange.Text(exchange.body) : null; } }
        public bool isDone { get { return exchange != null && exchange.IsDone; } }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public UnityWebRequest webRequest { get { return request; } }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        private byte[] uploadData;
        private HttpExchange exchange;
        private UnityWebRequestAsyncOperation operation;

        /// <summary>
        /// Always attaches a DownloadHandler; Unity's two-argument constructor attaches none, so
        /// there downloadHandler stays null until one is set.
        /// </summary>
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; downloadHandler = new DownloadHandler(); }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET); }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST) { uploadData = formData.data };
            foreach (KeyValuePair<string, string> h in formData.headers) r.requestHeaders[h.Key] = h.Value;
            return r;
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST) { uploadData = Encoding.UTF8.GetBytes(postData ?? "") };
            r.requestHeaders["Content-Type"] = "application/x-www-form-urlencoded";
            return r;
        }

        public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (exchange != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be sent again");
            exchange = new HttpExchange(url, method, uploadData, requestHeaders, timeout);
            if (downloadHandler != null) downloadHandler.exchange = exchange;
            operation = new UnityWebRequestAsyncOperation { request = this };
            Watch();
            return operation;
        }

        private async void Watch()
        {
            while (!exchange.IsDone) await Task.Delay(5).ConfigureAwait(false);
            MainThread.Post(operation.SetDone);
        }

        public bool isDone { get { return exchange != null && exchange.IsDone; } }
        public long responseCode { get { return isDone ? exchange.status : 0; } }
        public bool isNetworkError { get { return isDone && exchange.status == 0 && exchange.error != null; } }
        public bool isHttpError { get { return isDone && exchange.status >= 400; } }
        public string error { get { return isDone ? exchange.error : null; } }

        public string GetResponseHeader(string name)
        {
            string v;
            return isDone && exchange.headers.TryGetValue(name.ToUpperInvariant(), out v) ? v : null;
        }

        /// <summary>
        /// Does nothing here; Unity's Dispose aborts a request still in flight and frees its
        /// handlers.
        /// </summary>
        public void Dispose() { }
    }
}
