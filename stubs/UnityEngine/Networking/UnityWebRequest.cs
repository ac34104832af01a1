// Stands in for Unity's UnityWebRequest module (UnityEngine.Networking): real HTTP through one HttpClient,
// with Unity's results. When UNITY_WEB_BASE is set, every request goes to that server instead (see Redirect).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { AutomaticDecompression = DecompressionMethods.All, UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders;
        CancellationTokenSource cts;
        volatile bool done, aborted;
        long length, received; // body bytes announced and read so far

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; } // seconds, 0 = none
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone => done;
        public float downloadProgress => done ? 1f : length > 0 ? (float)received / length : 0f;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));

        // scheme://host[:port]/path?q -> <UNITY_WEB_BASE>/host/path?q when the variable is set; else unchanged.
        public static string Redirect(string url)
        {
            string b = Environment.GetEnvironmentVariable("UNITY_WEB_BASE");
            int s = url == null ? -1 : url.IndexOf("://", StringComparison.Ordinal);
            if (string.IsNullOrEmpty(b) || s < 0 || url.StartsWith(b, StringComparison.OrdinalIgnoreCase)) return url;
            int e = url.IndexOfAny(new[] { '/', '?', '#' }, s + 3);
            string authority = e < 0 ? url.Substring(s + 3) : url.Substring(s + 3, e - s - 3);
            string rest = e < 0 ? "/" : url[e] == '/' ? url.Substring(e) : "/" + url.Substring(e);
            string host = authority.Substring(authority.LastIndexOf('@') + 1);
            host = host.StartsWith("[") ? host.Substring(0, host.IndexOf(']') + 1) : host.Split(':')[0];
            return b.TrimEnd('/') + "/" + host + rest;
        }

        public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }
        public string GetResponseHeader(string name) => responseHeaders != null && responseHeaders.TryGetValue(name, out string v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        /// <summary>
        /// A second call starts another download on the same object and replaces the cancellation
        /// source; Unity throws InvalidOperationException when a request is sent twice.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            cts = new CancellationTokenSource();
            if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            Task.Run(Run);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Run()
        {
            Result r;
            string err = null;
            try
            {
                using var req = new HttpRequestMessage(new HttpMethod(method), Redirect(url));
                if (uploadHandler != null)
                {
                    req.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                }
                foreach (var h in requestHeaders)
                {
                    if (req.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                    if (req.Content == null)
                    {
                        if (method == "GET" || method == "HEAD") continue;
                        req.Content = new ByteArrayContent(Array.Empty<byte>());
                    }
                    req.Content.Headers.Remove(h.Key);
                    req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cts.Token);
                length = resp.Content.Headers.ContentLength ?? 0;
                var stream = await resp.Content.ReadAsStreamAsync(cts.Token);
                var buffer = new System.IO.MemoryStream();
                byte[] chunk = new byte[8192];
                for (int n; (n = await stream.ReadAsync(chunk, cts.Token)) > 0; received = buffer.Length) buffer.Write(chunk, 0, n);
                byte[] body = buffer.ToArray();
                // The status code and headers are set only after the whole body has been read, so
                // they stay 0 and null while downloading; Unity fills them in once the response
                // headers arrive.
                responseCode = (long)resp.StatusCode;
                responseHeaders = resp.Headers.Concat(resp.Content.Headers).ToDictionary(h => h.Key, h => string.Join(", ", h.Value), StringComparer.OrdinalIgnoreCase);
                string handlerError = downloadHandler?.Complete(body);
                if (responseCode >= 400) { r = Result.ProtocolError; err = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase; }
                else if (handlerError != null) { r = Result.DataProcessingError; err = "Data Processing Error, see Download Handler error"; downloadHandler.error = handlerError; }
                else r = Result.Success;
            }
            catch (OperationCanceledException) { r = Result.ConnectionError; err = aborted ? "Request aborted" : "Request timeout"; }
            catch (HttpRequestException e) { r = Result.ConnectionError; err = e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host"; }
            catch (Exception e) { r = Result.ConnectionError; err = e.Message; }
            result = r;
            error = err;
            done = true;
        }

        public void Abort() { aborted = true; cts?.Cancel(); }
        /// <summary>
        /// Only aborts a request that is still running; unlike Unity, it does not dispose the
        /// download and upload handlers, and the object can still be sent again afterwards.
        /// </summary>
        public void Dispose() { if (cts != null && !done) Abort(); }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public override bool isDone => webRequest.isDone;
        public override float progress => webRequest.downloadProgress;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(!nonReadable), null);
    }
}
