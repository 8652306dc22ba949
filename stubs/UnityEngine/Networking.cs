// Stand-in for Unity's web requests (UnityEngine.UnityWebRequestModule, UnityEngine.Networking, the legacy WWW): there is no network, so every remote request ends at once with a connection error; local files are read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data = new byte[0];
        public byte[] data => m_Data;
        public string text => Encoding.UTF8.GetString(m_Data);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string contentType { get; set; }
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { m_Data = data; } }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE", kHttpVerbHEAD = "HEAD";
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public bool chunkedTransfer { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;

        /// <summary>Ends at once: the machine has no network.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            isDone = true;
            result = Result.ConnectionError;
            error = "Cannot connect to destination host";
            responseCode = 0;
            if (downloadHandler != null) downloadHandler.isDone = true;
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.Complete();
            return op;
        }
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();
        public void Dispose() { }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Post(string uri, string postData)
            => new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = "application/x-www-form-urlencoded" });
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData?.data ?? new byte[0]));
            if (formData != null) foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }
    }
}

namespace UnityEngine
{
    /// <summary>Form fields kept in order; data is the url-encoded body (files and bytes as multipart are not built).</summary>
    public class WWWForm
    {
        readonly List<(string name, string value)> m_Fields = new List<(string, string)>();
        readonly List<(string name, byte[] data, string fileName, string mime)> m_Files = new List<(string, byte[], string, string)>();
        public void AddField(string fieldName, string value) => m_Fields.Add((fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => m_Files.Add((fieldName, contents, fileName, mimeType));
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
        public byte[] data
        {
            get
            {
                var parts = new List<string>();
                foreach (var f in m_Fields) parts.Add(Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(f.value));
                return Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
        }
    }

    /// <summary>The legacy WWW: a local path (or file:// URL) is read from disk; anything remote fails, there being no network.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] m_Bytes;
        public WWW(string url)
        {
            this.url = url;
            string path = url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            if (string.IsNullOrEmpty(path) || path.Contains("://")) { error = "Cannot connect to destination host"; m_Bytes = new byte[0]; }
            else if (!File.Exists(path)) { error = "Cannot read file: " + path; m_Bytes = new byte[0]; }
            else m_Bytes = File.ReadAllBytes(path);
        }
        /// <summary>
        /// The form is dropped and only the URL is used. In Unity, passing a form makes WWW send a
        /// POST with the form's data.
        /// </summary>
        public WWW(string url, WWWForm form) : this(url) { }
        public string url { get; }
        public string error { get; }
        /// <summary>
        /// These values are fixed because the constructor has already read the file or failed.
        /// Unity's WWW loads in the background, so its isDone and progress change over time.
        /// </summary>
        public bool isDone => true;
        public float progress => 1f;
        public override bool keepWaiting => false;
        public byte[] bytes => m_Bytes;
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(m_Bytes); return t; } }
        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(m_Bytes);
        public void Dispose() { }
    }
}
