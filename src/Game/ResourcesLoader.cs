/*
 * Maps the running platform to a bundle folder for local paths and loads asset bundles from a URL
 * in a coroutine, reporting download progress through OnProgress. Init must run before
 * GetBundlePath, since the platform map is empty until then.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Game
{
    public class ResourcesLoader : MonoBehaviour, IResourcesLoader, IInitalizable
    {
        #region properties        
        
        private const string WindowsBundlesFolder = "Windows";
        private const string AndroidBundlesFolder = "Android";
        private const string IOSBundlesFolder = "iOS";
        #endregion

        private readonly Dictionary<RuntimePlatform, string> _platformFolders = new Dictionary<RuntimePlatform, string>();

        /// <summary>
        /// Calling Init twice throws, because Dictionary.Add rejects duplicate keys.
        /// </summary>
        void IInitalizable.Init(IServices services)
        {
            _platformFolders.Add(RuntimePlatform.Android, AndroidBundlesFolder);
            _platformFolders.Add(RuntimePlatform.IPhonePlayer, IOSBundlesFolder);
            _platformFolders.Add(RuntimePlatform.WindowsPlayer, WindowsBundlesFolder);
            _platformFolders.Add(RuntimePlatform.WindowsEditor, WindowsBundlesFolder);
        }

        public event Action<float> OnProgress;

        /// <summary>
        /// The request runs as a coroutine and the callback is invoked once, with the bundle or the error.
        /// </summary>
        void IResourcesLoader.LoadBundle(string url, int version, Action<AssetBundle, string> result)
        {
            StartCoroutine(GetAssetBundle(url, result, version));
        }

        public string GetBundlePath(string bundleName)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Application.streamingAssetsPath);
            builder.Append("/");
            builder.Append("Bundles/");
            // Platforms other than Android, iPhone and the Windows player or editor have no entry
            // here, and the lookup throws KeyNotFoundException; on Android a bundle named ui gives
            // the streaming assets path followed by "/Bundles/Android/ui".
            builder.Append(_platformFolders[Application.platform]);
            builder.Append("/");
            builder.Append(bundleName);
            return builder.ToString();
        }

        private IEnumerator GetAssetBundle(string url, Action<AssetBundle, string> result, int version = 0)
        {
            AssetBundle bundle;
            // A failed download ends the load: the callback gets the error once.
            do
            {
                // Unity's cache is keyed by url and version, so a bundle already cached under the
                // same pair is reused without downloading.
                var bundleWww = WWW.LoadFromCacheOrDownload(url, version);

                while (!bundleWww.isDone)
                {
                    // OnProgress receives a value from 0 to 1 on each frame while the download
                    // runs.
                    OnProgress?.Invoke(bundleWww.progress);
                    yield return null;
                }

                yield return bundleWww;

                bundle = bundleWww.assetBundle;
                if (bundle != null)
                {
                    // On success the error argument is an empty string, and the loop ends because
                    // bundle is set.
                    result(bundle, "");
                }
                else
                {
                    result(null, bundleWww.error);
                    Debug.LogError("Asset bundle loading error::" + bundleWww.error);
                    yield break;
                }
            } while (bundle == null);
        }
    }
}
