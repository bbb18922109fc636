// Stand-in for Unity's web requests (UnityWebRequest, WWW, WWWForm): no traffic leaves this machine; only hosts that GAME_HOST_MAP maps to a loopback address are reached; file:// reads the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    /// <summary>The answer to one request: code 0 with an error text when no answer came.</summary>
    internal sealed class WebAnswer
    {
        public long code;
        public string error;
        public byte[] data = new byte[0];
    }

    /// <summary>
    /// Sends requests the way a device with no network would, except to the hosts that the
    /// environment variable GAME_HOST_MAP maps to this machine: a comma-separated list of
    /// HOST=ADDRESS[:PORT], e.g. "console.firebase.google.com=127.0.0.1:8085". An address must be
    /// loopback (127.x, localhost, [::1]); any other is refused. A mapped request goes by plain HTTP
    /// to the address with the same path and query, synchronously, within the timeout.
    /// </summary>
    public static class WebHostMap
    {
        public const string Variable = "GAME_HOST_MAP";

        private static readonly HttpClient client = new HttpClient(new HttpClientHandler
        {
            AllowAutoRedirect = false,
            UseProxy = false,
        })
        {
            Timeout = Timeout.InfiniteTimeSpan,
        };

        private static string readValue;
        private static Dictionary<string, string> readMap;

        /// <summary>The current map, read from GAME_HOST_MAP; entries whose address is not loopback are left out, with one error each time the setting changes.</summary>
        internal static Dictionary<string, string> Read()
        {
            string value = Environment.GetEnvironmentVariable(Variable) ?? "";
            if (readMap != null && value == readValue) return readMap;
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            readValue = value;
            readMap = map;
            foreach (string entry in value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                int eq = entry.IndexOf('=');
                string host = eq > 0 ? entry.Substring(0, eq).Trim() : "";
                string target = eq > 0 ? entry.Substring(eq + 1).Trim() : "";
                if (host.Length == 0 || !IsLoopback(target))
                {
                    Debug.LogError(Variable + ": refused entry '" + entry + "': the address must be on this machine (127.x, localhost, [::1])");
                    continue;
                }
                map[host] = target;
            }
            return map;
        }

        /// <summary>True for 127.x.x.x, localhost and [::1], each with an optional port.</summary>
        public static bool IsLoopback(string target)
        {
            if (string.IsNullOrEmpty(target) || target.Contains("/") || target.Contains("@")) return false;
            string host = target;
            if (host.StartsWith("["))
            {
                int close = host.IndexOf(']');
                if (close < 0) return false;
                string rest = host.Substring(close + 1);
                if (rest.Length > 0 && !IsPort(rest)) return false;
                return host.Substring(1, close - 1) == "::1";
            }
            int colon = host.IndexOf(':');
            if (colon >= 0)
            {
                if (!IsPort(host.Substring(colon))) return false;
                host = host.Substring(0, colon);
            }
            if (host.Equals("localhost", StringComparison.OrdinalIgnoreCase)) return true;
            string[] parts = host.Split('.');
            return parts.Length == 4 && parts[0] == "127" && parts.All(p => byte.TryParse(p, out _) && p.Length <= 3);
        }

        private static bool IsPort(string s)
        {
            return s.Length > 1 && s[0] == ':' && ushort.TryParse(s.Substring(1), out ushort port) && port > 0;
        }

        internal static WebAnswer Fetch(string url, string method, int timeoutSeconds, byte[] body = null)
        {
            var response = new WebAnswer();
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || string.IsNullOrEmpty(uri.Scheme) || (url ?? "").IndexOf("://", StringComparison.Ordinal) < 0)
            {
                response.error = "Malformed URL";
                return response;
            }
            if (uri.Scheme == Uri.UriSchemeFile) return ReadFile(uri, response);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                response.error = "Unsupported Protocol";
                return response;
            }
            if (!Read().TryGetValue(uri.Host, out string target))
            {
                response.error = "Cannot resolve destination host";
                return response;
            }
            var local = new Uri("http://" + target + uri.PathAndQuery);
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method ?? "GET"), local);
                if (body != null)
                {
                    message.Content = new ByteArrayContent(body);
                    message.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                using (var cts = new CancellationTokenSource(timeoutSeconds > 0 ? TimeSpan.FromSeconds(timeoutSeconds) : TimeSpan.FromSeconds(100)))
                using (HttpResponseMessage answer = client.Send(message, cts.Token))
                {
                    response.code = (long)answer.StatusCode;
                    using (var buffer = new MemoryStream())
                    {
                        answer.Content.ReadAsStream(cts.Token).CopyTo(buffer);
                        response.data = buffer.ToArray();
                    }
                    if (response.code >= 400) response.error = "HTTP/1.1 " + response.code + " " + answer.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                response.code = 0;
                response.error = "Request timeout";
            }
            catch (Exception)
            {
                response.code = 0;
                response.error = "Cannot connect to destination host";
            }
            return response;
        }

        private static WebAnswer ReadFile(Uri uri, WebAnswer response)
        {
            string path = uri.LocalPath;
            if (!File.Exists(path))
            {
                response.code = 404;
                response.error = "HTTP/1.1 404 Not Found";
                return response;
            }
            response.code = 200;
            response.data = File.ReadAllBytes(path);
            return response;
        }
    }

    public class DownloadHandler
    {
        internal byte[] received = new byte[0];
        public byte[] data { get { return received; } }
        public string text { get { return Encoding.UTF8.GetString(received); } }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>Send runs the request at once (see WebHostMap) and answers an operation that is already done, so a coroutine that yields it goes on next frame.</summary>
    public class UnityWebRequest : IDisposable
    {
        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        /// <summary>A POST of the form's fields, url-encoded, with a buffer for the answer.</summary>
        public static UnityWebRequest Post(string url, WWWForm form)
        {
            return new UnityWebRequest(url, "POST") { body = form.Encode(), downloadHandler = new DownloadHandlerBuffer() };
        }

        private byte[] body;
        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Seconds; 0 means no limit of the request's own.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public AsyncOperation Send()
        {
            WebAnswer answer = WebHostMap.Fetch(url, method, timeout, body);
            responseCode = answer.code;
            error = answer.error;
            if (downloadHandler != null) downloadHandler.received = answer.data;
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public void Dispose() { }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        internal byte[] Encode()
        {
            return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
        }
    }

    /// <summary>Fetched at construction (see WebHostMap), so it is done at once.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly WebAnswer answer;

        public WWW(string url)
        {
            answer = WebHostMap.Fetch(url, "GET", 0);
        }

        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get { return answer.error; } }
        public byte[] bytes { get { return answer.data; } }
        public string text { get { return Encoding.UTF8.GetString(answer.data); } }
        public override bool keepWaiting { get { return false; } }
        public void Dispose() { }
    }
}
