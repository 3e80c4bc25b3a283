// Stand-in for the Unity engine (UnityEngine.Networking: UnityWebRequest and its handlers): no network is ever reached. A sent
// request finishes on the next frame with a connection error, except file:// URLs, which read the local file, and requests
// to the bundle update server when UNITY_UPDATE_SERVER points its host at the local stand-in (stubs/UpdateServer.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress = 0,
            Success = 1,
            ConnectionError = 2,
            ProtocolError = 3,
            DataProcessingError = 4
        }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        const string kUnreachable = "network unreachable in stand-in";

        readonly Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>
        /// The timeout is only stored in this stub and never ends a request, while Unity aborts a
        /// request that runs longer than that many seconds.
        /// </summary>
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        public ulong downloadedBytes { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError || result == Result.DataProcessingError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            byte[] data = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData));
            UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(data));
            request.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return request;
        }

        /// <summary>
        /// Headers are dropped in this stub, while Unity sends them with the request.
        /// </summary>
        public void SetRequestHeader(string name, string value) { }

        /// <summary>
        /// Only Content-Length is ever set, so any other header gives null here, while Unity
        /// returns the headers the server sent.
        /// </summary>
        public string GetResponseHeader(string name)
        {
            string v;
            return m_ResponseHeaders.TryGetValue(name, out v) ? v : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second send just schedules the request again in this stub, while Unity throws
            // InvalidOperationException when a request is sent twice.
            m_Operation = new UnityWebRequestAsyncOperation();
            m_Operation.webRequest = this;
            result = Result.InProgress;
            Engine.Schedule(m_Operation, Finish);
            return m_Operation;
        }

        void Finish()
        {
            if (isDone) return;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
            {
                if (!File.Exists(uri.LocalPath))
                {
                    Fail(Result.ConnectionError, "Cannot connect to destination host", 0);
                    return;
                }
                Respond(200, File.ReadAllBytes(uri.LocalPath));
                return;
            }
            long code;
            byte[] body;
            if (uri != null && UpdateServer.Answer(uri, method, out code, out body))
            {
                Respond(code, body);
                return;
            }
            Fail(Result.ConnectionError, kUnreachable, 0);
        }

        // A response came: its body goes to the download handler; any code but 200 is a protocol error.
        void Respond(long code, byte[] body)
        {
            if (downloadHandler != null) downloadHandler.Receive(body);
            downloadedBytes = (ulong)body.Length;
            m_ResponseHeaders["Content-Length"] = body.Length.ToString();
            // A 204 or 304 therefore fails in this stub, while Unity counts only codes of 400 and
            // above as a protocol error.
            if (code != 200)
            {
                Fail(Result.ProtocolError, "HTTP/1.1 " + code, code);
                return;
            }
            responseCode = code;
            result = Result.Success;
            isDone = true;
        }

        /// <summary>Ends a sent request at once as failed.</summary>
        public void Abort()
        {
            if (!isDone) Fail(Result.ConnectionError, "Request aborted", 0);
        }

        void Fail(Result failure, string message, long code)
        {
            result = failure;
            error = message;
            responseCode = code;
            isDone = true;
        }

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose && downloadHandler != null) downloadHandler.Dispose();
            if (disposeUploadHandlerOnDispose && uploadHandler != null) uploadHandler.Dispose();
        }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data { get { return m_Data; } }
        public string contentType { get; set; }

        public void Dispose() { m_Data = null; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_Data = data;
            contentType = "application/octet-stream";
        }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] m_Data;

        public bool isDone { get; private set; }
        public byte[] data { get { return GetData(); } }
        public string text { get { return GetText(); } }

        protected virtual byte[] GetData() { return m_Data; }

        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            return bytes != null && bytes.Length > 0 ? Encoding.UTF8.GetString(bytes) : "";
        }

        internal virtual void Receive(byte[] bytes)
        {
            m_Data = bytes;
            isDone = true;
        }

        public virtual void Dispose() { m_Data = null; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>Writes the received body to a file.</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_Path;

        public DownloadHandlerFile(string path) { m_Path = path; }

        internal override void Receive(byte[] bytes)
        {
            File.WriteAllBytes(m_Path, bytes);
            base.Receive(null);
        }
    }
}
