// Stand-in for Mobcast.Coffee.AssetSystem's cacheable web requests: each response is kept in a cache
// folder under Application.persistentDataPath (Application.temporaryCachePath/WebCache) with its ETag and
// Last-Modified; a request made cacheable asks the server only for a newer copy, and a 304 answer is
// served from the cache.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Mobcast.Coffee.AssetSystem
{
    public abstract class CacheableDownloadHandler : DownloadHandlerScript
    {
        private readonly UnityWebRequest _www;
        private readonly MemoryStream _received = new MemoryStream();
        private byte[] _data;

        protected CacheableDownloadHandler(UnityWebRequest www, byte[] preallocateBuffer) : base(preallocateBuffer)
        {
            _www = www;
        }

        /// <summary>The file that holds the cached response for a URL.</summary>
        public static string GetCachePath(string url) =>
            Path.Combine(Application.temporaryCachePath, "WebCache", Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))));

        internal static string ValidatorsPath(string url) => GetCachePath(url) + ".headers";

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            _received.Write(data, 0, dataLength);
            return true;
        }

        protected override void CompleteContent()
        {
            string path = GetCachePath(_www.url);
            if (_www.responseCode == 304 && File.Exists(path))
            {
                _data = File.ReadAllBytes(path);
                return;
            }
            _data = _received.ToArray();
            if (_www.responseCode != 200)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, _data);
            File.WriteAllLines(ValidatorsPath(_www.url), new[] { _www.GetResponseHeader("ETag") ?? string.Empty, _www.GetResponseHeader("Last-Modified") ?? string.Empty });
        }

        protected override byte[] GetData() => _data;
    }

    public class CacheableDownloadHandlerText : CacheableDownloadHandler
    {
        public CacheableDownloadHandlerText(UnityWebRequest www, byte[] preallocateBuffer) : base(www, preallocateBuffer)
        {
        }
    }

    /// <summary>Keeps the response as a file: the cache file at GetCachePath(url).</summary>
    public class CacheableDownloadHandlerFile : CacheableDownloadHandler
    {
        public CacheableDownloadHandlerFile(UnityWebRequest www, byte[] preallocateBuffer) : base(www, preallocateBuffer)
        {
        }
    }

    public class CacheableDownloadHandlerTexture : CacheableDownloadHandler
    {
        private readonly string _url;
        private Texture2D _texture;

        public CacheableDownloadHandlerTexture(UnityWebRequest www, byte[] preallocateBuffer) : base(www, preallocateBuffer)
        {
            _url = www.url;
        }

        /// <summary>A blank texture named after the URL (images are not decoded here).</summary>
        public Texture2D texture => _texture ??= new Texture2D { name = Path.GetFileNameWithoutExtension(_url) };
    }

    public static class UnityWebRequestCachingExtensions
    {
        /// <summary>Gives the request the handler and, when a response is cached, asks the server for it only if it changed.</summary>
        public static void SetCacheable(this UnityWebRequest www, CacheableDownloadHandler handler)
        {
            www.downloadHandler = handler;
            string validators = CacheableDownloadHandler.ValidatorsPath(www.url);
            if (!File.Exists(CacheableDownloadHandler.GetCachePath(www.url)) || !File.Exists(validators))
                return;
            string[] lines = File.ReadAllLines(validators);
            if (lines.Length > 0 && lines[0].Length > 0)
                www.SetRequestHeader("If-None-Match", lines[0]);
            if (lines.Length > 1 && lines[1].Length > 0)
                www.SetRequestHeader("If-Modified-Since", lines[1]);
        }
    }
}
