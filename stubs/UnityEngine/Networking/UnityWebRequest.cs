// Stand-in for UnityEngine.Networking (UnityWebRequest, download/upload handlers): real HTTP sent to UnityWebRequest.ServerAddress, answered on the next engine frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { bytes = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        // Host hook: "127.0.0.1:port" of the game server stand-in; every request goes there whatever host the script names. Null: no network.
        public static string ServerAddress = Environment.GetEnvironmentVariable("ARCHER_SERVER");
        public static TimeSpan WaitLimit = TimeSpan.FromSeconds(10);
        static readonly HttpClient client = new HttpClient();

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation op;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public string url { get; set; }
        public string method { get; set; } = "GET";
        /// <summary>
        /// timeout is stored but never read: Finish waits for WaitLimit instead, where Unity aborts
        /// the request after this many seconds.
        /// </summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone => result != Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        /// <summary>
        /// Progress jumps from 0 straight to 1 once Finish has run, while Unity reports partial
        /// progress during the download.
        /// </summary>
        public float downloadProgress => isDone ? 1f : 0f;

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the first operation without sending again, whereas Unity
            // throws when a request is sent twice.
            if (op != null) return op;
            op = new UnityWebRequestAsyncOperation { webRequest = this };
            Task<(long code, byte[] body, string error)> task = null;
            string target = null;
            try { target = Target(url); } catch (Exception e) { error = e.Message; }
            if (target != null) task = Send(target);
            EngineLoop.NextFrame(() => Finish(task));
            return op;
        }

        static string Target(string url)
        {
            if (string.IsNullOrEmpty(ServerAddress)) return null;
            var u = new Uri(url);
            return "http://" + ServerAddress + u.PathAndQuery;
        }

        async Task<(long, byte[], string)> Send(string target)
        {
            try
            {
                using (var req = new HttpRequestMessage(new HttpMethod(method ?? "GET"), target))
                {
                    if (uploadHandler?.data != null)
                    {
                        req.Content = new ByteArrayContent(uploadHandler.data);
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                    }
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (var resp = await client.SendAsync(req).ConfigureAwait(false))
                        return ((long)resp.StatusCode, await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false), resp.IsSuccessStatusCode ? null : $"HTTP/1.1 {(int)resp.StatusCode} {resp.ReasonPhrase}");
                }
            }
            catch (Exception e) { return (0, null, "Cannot connect to destination host (" + (e.InnerException ?? e).Message + ")"); }
        }

        // Runs on the engine frame after the send; waits for the reply there, so a request always answers on the next frame.
        void Finish(Task<(long code, byte[] body, string error)> task)
        {
            if (task == null)
            {
                result = Result.ConnectionError;
                error ??= "Cannot resolve destination host";
            }
            else if (!task.Wait(WaitLimit))
            {
                result = Result.ConnectionError;
                error = "Request timeout";
            }
            else
            {
                var (code, body, err) = task.Result;
                responseCode = code;
                error = err;
                if (code == 0) result = Result.ConnectionError;
                else
                {
                    result = err == null ? Result.Success : Result.ProtocolError;
                    if (downloadHandler != null) { downloadHandler.bytes = body; downloadHandler.isDone = true; }
                }
            }
            op.SetDone();
        }

        /// <summary>
        /// Abort does nothing here, so a request already sent still finishes on the next frame,
        /// while in Unity it stops the transfer.
        /// </summary>
        public void Abort() { }
        public void Dispose() { }
    }
}
