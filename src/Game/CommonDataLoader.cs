/*
 * Downloads shared data and keeps it in static fields that other code reads. Start first reads a
 * JSON settings file to get the bundle version. It then requests the data asset bundle through
 * Unity's cache at that version, repeating until a bundle arrives, and stores the CommonDataHolder
 * asset from it. Loaded and CommonData are static, so they last beyond this component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Game
{
    public class CommonDataLoader : MonoBehaviour
    {
        [SerializeField] private string _dataBundleUrl;
        [SerializeField] private string _settingsUrl;

        public static CommonDataHolder CommonData;
        public static bool Loaded { get; private set; }
        
        private IEnumerator Start()
        {
            // A loader that finds the data already loaded destroys its own object.
            if (Loaded)
            {
                Destroy(gameObject);
            }

            // Without both addresses nothing is requested and Loaded stays false.
            if (string.IsNullOrEmpty(_dataBundleUrl) || string.IsNullOrEmpty(_settingsUrl))
            {
                yield break;
            }

            // -1 means the version was not read. An empty response sets 0, and a failed request
            // leaves -1, which Mathf.Max below turns into 0.
            int dataBundleVersion = -1;
            yield return StartCoroutine(GetTextFile(_settingsUrl, result =>
            {
                Debug.Log($"loaded json::{result}");
                if (!string.IsNullOrEmpty(result))
                {
                    var settings = JsonUtility.FromJson<LoadableCommonSettings>(result);
                    dataBundleVersion = settings.DataBundleVersion;
                }
                else
                {
                    dataBundleVersion = 0;
                }
            }));
            while (!Loaded)
            {
                yield return StartCoroutine(GetAssetBundle(_dataBundleUrl, (bundle, s) =>
                {
                    if (bundle != null)
                    {
                        Loaded = true; 
                        // The asset inside the bundle must be named CommonDataHolder.
                        CommonData = bundle.LoadAsset<CommonDataHolder>("CommonDataHolder");
                    }
                }, Mathf.Max(dataBundleVersion, 0)));
            }
        }

        /// <summary>
        /// Waits for the cache system because the request uses the versioned, cached overload.
        /// Passing crc 0 skips the CRC check.
        /// </summary>
        private IEnumerator GetAssetBundle(string url, System.Action<AssetBundle, string> result, int version)
        {
            while (!Caching.ready)
                yield return null;

            using (UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(url, (uint) version, 0))
            {
                yield return request.SendWebRequest();

                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.LogError("Asset bundle loading error::" + request.error);
                    // On error the callback gets a null bundle with an empty message.
                    result.Invoke(null, "");
                }
                else
                {
                    var content = DownloadHandlerAssetBundle.GetContent(request);
                    result.Invoke(content, "");
                }
            }
        }

        private IEnumerator GetTextFile(string url, System.Action<string> onDownload)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                // Network and HTTP errors are filtered, so an error page never reaches the callback.
                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.Log(request.error);
                }
                else
                {
                    Debug.Log($"load file::{request.downloadHandler.text}");
                    onDownload.Invoke(request.downloadHandler.text);
                }
            }
        }
    }
}
