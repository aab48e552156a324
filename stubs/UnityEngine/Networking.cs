// Stands in for the Unity engine: UnityEngine.Networking. UnityWebRequest does real requests: http(s) through
// HttpClient on a background task, file:// (and plain paths) read from disk. Results show on the main thread
// once isDone is seen. Asset bundle downloads with a hash are checked against it (the MD5 of the bundle file) and
// kept in the Caching folder (see AssetBundle.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        internal override bool CheckDone() => webRequest.Poll();
    }

    public class CertificateHandler : IDisposable
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => true;
        public void Dispose() { }
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public float progress => 1f;
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        internal string error;
        public bool isDone { get; internal set; }
        public byte[] data => bytes;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);
        public virtual string GetErrorMsg() => error;
        internal virtual void Complete(UnityWebRequest request) { }
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
    }
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public bool removeFileOnAbort { get; set; }
        public DownloadHandlerFile(string path) { this.path = path; }
        public DownloadHandlerFile(string path, bool append) { this.path = path; }
        internal override void Complete(UnityWebRequest request)
        {
            if (bytes == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, bytes);
        }
    }
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        readonly bool readable;
        public Texture2D texture { get; private set; }
        public DownloadHandlerTexture() : this(true) { }
        public DownloadHandlerTexture(bool readable) { this.readable = readable; }
        internal override void Complete(UnityWebRequest request)
        {
            if (bytes == null) return;
            var t = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(request.uri.AbsolutePath) };
            if (t.LoadImage(bytes)) texture = t; else error = "Failed to decode texture";
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        public AudioClip audioClip { get; private set; }
        public bool streamAudio { get; set; }
        public DownloadHandlerAudioClip(string url, AudioType audioType) { }
        internal override void Complete(UnityWebRequest request) { if (bytes != null) audioClip = new AudioClip { name = Path.GetFileNameWithoutExtension(request.uri.AbsolutePath) }; }
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        internal readonly Hash128 hash; internal readonly uint crc; internal readonly bool cached;
        public AssetBundle assetBundle { get; private set; }
        public DownloadHandlerAssetBundle(string url, uint crc) { this.crc = crc; }
        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc) { this.hash = hash; this.crc = crc; cached = hash.isValid; }
        public DownloadHandlerAssetBundle(string url, uint version, uint crc) { this.crc = crc; }
        internal override void Complete(UnityWebRequest request)
        {
            if (bytes == null) return;
            // In this stand-in's format a bundle's manifest hash is the MD5 of its file, so a download asked for
            // with a hash is checked against it (as Unity checks a CRC) and refused, and not cached, when it differs.
            if (cached && Hash128.Compute(bytes) != hash) { error = "Hash mismatch for " + request.url + ": expected " + hash + ", got " + Hash128.Compute(bytes); return; }
            if (cached) Caching.Store(request.url, hash, bytes);
            assetBundle = AssetBundle.FromBytes(bytes, out error);
        }
        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE", kHttpVerbCREATE = "CREATE";
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = (a, b, c, d) => true }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders;
        Task<(long code, byte[] body, Dictionary<string, string> headers, string error, bool connectionError)> task;
        CancellationTokenSource cts;
        UnityWebRequestAsyncOperation op;
        bool applied;

        public string url { get; set; }
        public Uri uri { get => ToUri(url); set => url = value.ToString(); }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public int redirectLimit { get; set; } = 32;
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; } = true;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;
        public CertificateHandler certificateHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone => Poll();
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public bool isModifiable => task == null;
        public float downloadProgress => isDone ? 1f : 0f;
        public float uploadProgress => isDone ? 1f : 0f;
        public ulong downloadedBytes => (ulong)(downloadHandler?.data?.Length ?? 0);
        public ulong uploadedBytes => (ulong)(uploadHandler?.data?.Length ?? 0);

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(Uri uri) { url = uri.ToString(); }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => Get(uri.ToString());
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Put(string uri, string body) => Put(uri, Encoding.UTF8.GetBytes(body ?? ""));
        public static UnityWebRequest Put(string uri, byte[] body) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(body));
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(EscapeURL(postData ?? "").Replace("%3d", "=").Replace("%26", "&"))));
            r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }
        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")));
            r.uploadHandler.contentType = contentType;
            return r;
        }
        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data));
            r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var f = new WWWForm(); foreach (var kv in formFields) f.AddField(kv.Key, kv.Value);
            return Post(uri, f);
        }
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString((s ?? "").Replace("+", " "));

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name)
        {
            if (responseHeaders == null) return null;
            foreach (var kv in responseHeaders) if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
            return null;
        }
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        static Uri ToUri(string u)
        {
            if (string.IsNullOrEmpty(u)) return null;
            if (Uri.TryCreate(u, UriKind.Absolute, out var r)) return r;
            return new Uri(Path.GetFullPath(u));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (op != null) return op;
            op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.Track();
            cts = new CancellationTokenSource();
            if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            var u = ToUri(url);
            Task<(long, byte[], Dictionary<string, string>, string, bool)> started;
            if (u == null) started = Task.FromResult((0L, (byte[])null, new Dictionary<string, string>(), "Cannot resolve destination host", true));
            else if (downloadHandler is DownloadHandlerAssetBundle ab && ab.cached && Caching.TryRead(url, ab.hash, out var cachedBytes))
                started = Task.FromResult((200L, cachedBytes, new Dictionary<string, string>(), (string)null, false));
            else if (u.IsFile) started = Task.Run(() => ReadFile(u.LocalPath));
            else if (!Reachable(u)) started = Task.FromResult((0L, (byte[])null, new Dictionary<string, string>(), "Cannot connect to destination host", true));
            else started = Send(u, cts.Token);
            task = started;
            return op;
        }

        // Requests go only to this machine (loopback) and to the hosts the settings name (GAME_SERVER_URL,
        // GAME_CONTENT_URL); any other address answers as an unreachable host, without traffic.
        static bool Reachable(Uri u)
        {
            if (u.IsLoopback) return true;
            foreach (var setting in new[] { "GAME_SERVER_URL", "GAME_CONTENT_URL" })
                if (Uri.TryCreate(Environment.GetEnvironmentVariable(setting) ?? "", UriKind.Absolute, out var s) && s.Host == u.Host) return true;
            return false;
        }

        static (long, byte[], Dictionary<string, string>, string, bool) ReadFile(string path)
        {
            try { return (200L, File.ReadAllBytes(path), new Dictionary<string, string>(), null, false); }
            catch (Exception e) { return (0L, null, new Dictionary<string, string>(), "Cannot connect to destination host (" + e.Message + ")", true); }
        }

        async Task<(long, byte[], Dictionary<string, string>, string, bool)> Send(Uri u, CancellationToken token)
        {
            try
            {
                using var msg = new HttpRequestMessage(new HttpMethod(method), u);
                if (uploadHandler?.data != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    if (uploadHandler.contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var kv in requestHeaders)
                    if (!msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value))
                    {
                        msg.Content ??= new ByteArrayContent(new byte[0]);
                        msg.Content.Headers.Remove(kv.Key);
                        msg.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                    }
                using var resp = await client.SendAsync(msg, token).ConfigureAwait(false);
                var body = await resp.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                var headers = new Dictionary<string, string>();
                foreach (var h in resp.Headers) headers[h.Key] = string.Join(", ", h.Value);
                foreach (var h in resp.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                int code = (int)resp.StatusCode;
                return (code, body, headers, code >= 400 ? "HTTP/1.1 " + code + " " + resp.ReasonPhrase : null, false);
            }
            catch (OperationCanceledException) { return (0L, null, new Dictionary<string, string>(), aborted ? "Request aborted" : "Request timeout", true); }
            catch (Exception e) { return (0L, null, new Dictionary<string, string>(), "Cannot connect to destination host (" + (e.InnerException?.Message ?? e.Message) + ")", true); }
        }

        bool aborted;
        internal bool Poll()
        {
            if (applied) return true;
            if (task == null || !task.IsCompleted) return false;
            applied = true;
            var (code, body, headers, err, connErr) = task.Result;
            responseCode = code; responseHeaders = headers;
            if (downloadHandler != null)
            {
                downloadHandler.bytes = body;
                if (!connErr) downloadHandler.Complete(this);
                downloadHandler.isDone = true;
            }
            if (connErr) { error = err; result = Result.ConnectionError; }
            else if (err != null) { error = err; result = Result.ProtocolError; }
            else if (downloadHandler?.error != null) { error = downloadHandler.error; result = Result.DataProcessingError; }
            else result = Result.Success;
            return true;
        }

        internal void WaitDone(float seconds)
        {
            try { task?.Wait(TimeSpan.FromSeconds(timeout > 0 ? Math.Min(seconds, timeout) : seconds)); } catch (Exception) { }
        }

        public void Abort() { aborted = true; cts?.Cancel(); }
        public void Dispose() { cts?.Dispose(); cts = null; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
        public static UnityWebRequest GetTexture(Uri uri) => GetTexture(uri.ToString());
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => GetAssetBundle(uri, 0u);
        public static UnityWebRequest GetAssetBundle(string uri, uint crc) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, Hash128.Compute(version.ToString()), crc), null);
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc = 0) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, hash, crc), null);
        public static UnityWebRequest GetAssetBundle(string uri, CachedAssetBundle cachedAssetBundle, uint crc = 0) => GetAssetBundle(uri, cachedAssetBundle.hash, crc);
        public static UnityWebRequest GetAssetBundle(Uri uri, Hash128 hash, uint crc = 0) => GetAssetBundle(uri.ToString(), hash, crc);
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
        public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents) => AddField(fieldName, Convert.ToBase64String(contents));
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }
}
