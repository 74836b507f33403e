// Stand-in for UnityEngine.Networking (UnityWebRequest, download handlers, UnityWebRequestAssetBundle)
// and for WWW, AssetBundle and Caching. Requests are real: file:// reads the file, http(s):// goes through
// HttpClient; the result is handed over on the frame loop (EngineLoop.Post), where the operation
// completes. An asset bundle here is a JSON file whose top-level object maps asset names to the assets'
// JSON (a ScriptableObject's fields; a TextAsset's text as a string). Bundles asked for with a nonzero
// version are kept in a cache folder under Application.persistentDataPath, as Unity's Caching does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> _responseHeaders;
        private UnityWebRequestAsyncOperation _operation;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }

        public string method { get; set; }

        /// <summary>Seconds before the request is given up; 0 waits for ever.</summary>
        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public bool disposeDownloadHandlerOnDispose { get; set; } = true;

        /// <summary>
        /// This stub has no upload or certificate handler, so this flag and the next have no
        /// effect. In Unity, Dispose also disposes those handlers when they are set.
        /// </summary>
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public bool disposeCertificateHandlerOnDispose { get; set; } = true;

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public bool isDone { get; private set; }

        public bool isNetworkError { get; private set; }

        public bool isHttpError => !isNetworkError && responseCode >= 400;

        public float downloadProgress => isDone ? 1f : 0f;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD");

        public void SetRequestHeader(string name, string value) => _requestHeaders[name] = value;

        public string GetResponseHeader(string name) => _responseHeaders != null && _responseHeaders.TryGetValue(name, out string value) ? value : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
            _operation = new UnityWebRequestAsyncOperation(this);
            byte[] cached = downloadHandler?.Cached();
            if (cached != null)
                EngineLoop.Post(() => Finish(new Response { Code = 200, Body = cached, Headers = new Dictionary<string, string>() }));
            else
                Task.Run(Fetch).ContinueWith(t => EngineLoop.Post(() => Finish(t.Result)));
            return _operation;
        }

        private sealed class Response
        {
            public long Code;
            public byte[] Body;
            public Dictionary<string, string> Headers;
            public string NetworkError;
            public string Reason;
        }

        private async Task<Response> Fetch()
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                return new Response { NetworkError = "Cannot resolve destination host" };
            using var cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            try
            {
                if (uri.IsFile)
                    return new Response { Code = 200, Body = method == "HEAD" ? Array.Empty<byte>() : File.ReadAllBytes(uri.LocalPath), Headers = new Dictionary<string, string>() };
                using var message = new HttpRequestMessage(new HttpMethod(method), uri);
                foreach (KeyValuePair<string, string> header in _requestHeaders)
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using HttpResponseMessage response = await _client.SendAsync(message, cancel.Token);
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers))
                    headers[h.Key] = string.Join(", ", h.Value);
                return new Response
                {
                    Code = (long)response.StatusCode,
                    Reason = response.ReasonPhrase,
                    Headers = headers,
                    Body = await response.Content.ReadAsByteArrayAsync(cancel.Token)
                };
            }
            catch (OperationCanceledException)
            {
                return new Response { NetworkError = "Request timeout" };
            }
            catch (Exception e)
            {
                bool unknownHost = e.InnerException is System.Net.Sockets.SocketException s && s.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound;
                return new Response { NetworkError = unknownHost ? "Cannot resolve destination host" : "Cannot connect to destination host" };
            }
        }

        private void Finish(Response response)
        {
            responseCode = response.Code;
            _responseHeaders = response.Headers;
            isNetworkError = response.NetworkError != null;
            error = response.NetworkError ?? (response.Code >= 400 ? "HTTP/1.1 " + response.Code + " " + response.Reason : null);
            if (!isNetworkError)
                downloadHandler?.Deliver(response.Body);
            isDone = true;
            _operation.Complete();
        }

        /// <summary>
        /// Here Dispose only disposes the download handler. A request still in flight is not
        /// aborted, and Finish still runs when its result is posted. Unity's Dispose aborts an
        /// unfinished request.
        /// </summary>
        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose)
                downloadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }
    }

    public class DownloadHandler : IDisposable
    {
        public string text => GetText();

        protected virtual byte[] GetData() => null;

        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes);
        }

        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;

        protected virtual void CompleteContent()
        {
        }

        public virtual void Dispose()
        {
        }

        /// <summary>What an earlier run kept for this request, served without going to the network (asset bundles).</summary>
        internal virtual byte[] Cached() => null;

        /// <summary>
        /// The whole body reaches ReceiveData in one call after the transfer has ended, and its
        /// return value is ignored. Unity calls ReceiveData with chunks as they arrive and aborts
        /// the request when it returns false.
        /// </summary>
        internal void Deliver(byte[] body)
        {
            if (body != null && body.Length > 0)
                ReceiveData(body, body.Length);
            CompleteContent();
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        private readonly MemoryStream _buffer = new MemoryStream();

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            _buffer.Write(data, 0, dataLength);
            return true;
        }

        protected override byte[] GetData() => _buffer.ToArray();
    }

    public class DownloadHandlerScript : DownloadHandler
    {
        public DownloadHandlerScript()
        {
        }

        /// <summary>
        /// The preallocated buffer is ignored, and ReceiveData gets the response body array itself.
        /// In Unity, received data is copied into this buffer and passed to ReceiveData from there.
        /// </summary>
        public DownloadHandlerScript(byte[] preallocatedBuffer)
        {
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private readonly string _url;
        private readonly uint _version;
        private byte[] _bytes;
        private AssetBundle _bundle;

        /// <summary>
        /// The crc argument is ignored, so no checksum mismatch can fail the load. Unity checks a
        /// nonzero crc against the downloaded bundle.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint version, uint crc)
        {
            _url = url;
            _version = version;
        }

        public AssetBundle assetBundle => _bundle ?? (_bytes == null ? null : _bundle = AssetBundle.Parse(_bytes, Path.GetFileNameWithoutExtension(_url)));

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            _bytes = data.Take(dataLength).ToArray();
            return true;
        }

        protected override byte[] GetData() => _bytes;

        protected override void CompleteContent()
        {
            if (_version != 0 && _bytes != null && assetBundle != null)
                Caching.Store(_url, _version, _bytes);
        }

        internal override byte[] Cached() => Caching.Read(_url, _version);

        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle(uri, version, crc) };
    }
}

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, string> _assets;
        private readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();

        private AssetBundle(Dictionary<string, string> assets)
        {
            _assets = assets;
        }

        internal static AssetBundle Parse(byte[] bytes, string name)
        {
            try
            {
                using JsonDocument doc = JsonDocument.Parse(bytes);
                var assets = doc.RootElement.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText());
                return new AssetBundle(assets) { name = name };
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException)
            {
                Debug.LogError("The AssetBundle '" + name + "' can't be loaded: " + e.Message);
                return null;
            }
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (_loaded.TryGetValue((name, typeof(T)), out Object loaded))
                return (T)loaded;
            if (!_assets.TryGetValue(name, out string json))
                return null;
            Object asset;
            if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
            {
                asset = ScriptableObject.FromAsset(typeof(T), name, json, so => _loaded[(name, typeof(T))] = so);
            }
            else if (typeof(T) == typeof(TextAsset))
                asset = new TextAsset(json) { name = name };
            else
                asset = Resources.Blank(typeof(T), name);
            _loaded[(name, typeof(T))] = asset;
            return (T)asset;
        }
    }

    public static class Caching
    {
        public static bool ready => true;

        public static bool IsVersionCached(string url, int version) => Read(url, (uint)version) != null;

        private static string PathOf(string url, uint version)
        {
            string key = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url)));
            return Path.Combine(Application.temporaryCachePath, "Bundles", key + "_" + version);
        }

        internal static byte[] Read(string url, uint version)
        {
            string path = PathOf(url, version);
            return version != 0 && File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        internal static void Store(string url, uint version, byte[] bytes)
        {
            string path = PathOf(url, version);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Bundles stored here are never expired or evicted. Unity's Caching drops bundles past
            // their expiration and keeps the cache within a disk space limit.
            File.WriteAllBytes(path, bytes);
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest _request;

        public WWW(string url) : this(url, 0u)
        {
        }

        private WWW(string url, uint version)
        {
            _request = UnityWebRequestAssetBundle.GetAssetBundle(url, version, 0);
            _request.SendWebRequest();
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, (uint)version);

        public bool isDone => _request.isDone;

        public float progress => _request.downloadProgress;

        public string error => !_request.isDone ? null : _request.isNetworkError ? _request.error : _request.isHttpError ? _request.error.Substring("HTTP/1.1 ".Length) : null;

        public AssetBundle assetBundle => DownloadHandlerAssetBundle.GetContent(_request);

        public override bool keepWaiting => !_request.isDone;

        public void Dispose() => _request.Dispose();
    }
}
