/*
 * Keeps designer assets up to date from the web. Setup gives a polling interval and the URL of an
 * asset list, and Update checks that URL's Last-Modified header each interval. When the header is
 * newer than the last one seen, the list is downloaded and compared with the copy cached through
 * ISaveLoadManager, and each changed ScriptableObject is overwritten from its own URL. Listeners
 * registered by asset id are called after the list is cached, and a changed data bundle version
 * reloads the bundle from the server settings' URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using I2.Loc;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace Game
{
    public class LoadableAssetsManager : MonoBehaviour, ILoadableAssetsManager, IInitalizable
    {
        [SerializeField] private LoadableAssetsPool _loadAssetsPool;

        /// <summary>
        /// Stays -1 until a list is read, so the first list with any other version triggers a
        /// bundle load.
        /// </summary>
        private int _dataBundleVersion = -1;
        
        /// <summary>
        /// Ids refreshed in the current GetFiles run, drained by NotifiyForUpdate at its end.
        /// </summary>
        private readonly Queue<int> _toUpdateAssets = new Queue<int>();
        private readonly Dictionary<int, Action<int>> _onUpdateActions = new Dictionary<int, Action<int>>();

        private IServices _services;
        private ISaveLoadManager _saveLoadManager;

        private float _updateDelay;
        private string _loadableAssetsListUrl;

        /// <summary>
        /// Ticks of the newest Last-Modified header seen; it starts at 0, so the first header found
        /// always counts as new.
        /// </summary>
        private long _prevLastModifiedTicks;

        private bool _needUpdate;
        private float _timer;

        int ILoadableAssetsManager.DataBundleVersion => _dataBundleVersion;

        UnityEngine.AssetBundle ILoadableAssetsManager.GetDataBundle => _dataBundle;

        private const string AssetsListCacheKey = "LOAD_ASSETS_LIST";
        private AssetBundle _dataBundle;

        void IInitalizable.Init(IServices services)
        {
            _services = services;
            _saveLoadManager = _services.GetService<ISaveLoadManager>();
            // Enables the component so Unity calls Update, which drives the polling.
            enabled = true;
        }

        private IEnumerator LoadBundles()
        {
            var botsManager = _services.GetService<IServerManager>();
            // The callback ignores the message string; a failed download sets the bundle to null.
            yield return StartCoroutine(GetAssetBundle(botsManager.GetServerSettings.DataBundleUrl, (bundle, s) => { _dataBundle = bundle; },
                _dataBundleVersion));
        }
        
        void ILoadableAssetsManager.Setup(float updateDelay, string url)
        {
            _updateDelay = updateDelay;
            _loadableAssetsListUrl = url;

            // Starting at the full delay makes the first check happen on the next frame instead of
            // after a whole interval.
            _timer = _updateDelay;
        }

        void ILoadableAssetsManager.AddListener(int assetId, Action<int> onUpdate)
        {
            // One listener per id: adding a second for the same id throws ArgumentException.
            _onUpdateActions.Add(assetId, onUpdate);
        }

        void ILoadableAssetsManager.RemoveListener(int assetId)
        {
            if (!_onUpdateActions.ContainsKey(assetId))
                return;

            _onUpdateActions.Remove(assetId);
        }

        void ILoadableAssetsManager.GetTextFileFromWeb(string url, Action<string> onDownload)
        {
            StartCoroutine(GetTextFile(url, onDownload));
        }

        ScriptableObject ILoadableAssetsManager.GetAssetById(int id)
        {
            _loadAssetsPool.ObjectsDict.TryGetValue(id, out var result);
            return result.LoadableAssetObj;
        }

        
        private void Update()
        {
            _timer += Time.deltaTime;
          
            if (_timer > _updateDelay)
            {
                // A zero delay turns polling off; the timer is not reset, so this returns early
                // every frame.
                if (Math.Abs(_updateDelay) < float.Epsilon)
                    return;

                _timer = 0f;

                if (!string.IsNullOrEmpty(_loadableAssetsListUrl))
                {
                    StartCoroutine(GetHead());
                }

                // The flag is cleared before GetFiles starts, so one detected change triggers one
                // download run.
                if (_needUpdate)
                {
                    _needUpdate = false;
                    StartCoroutine(GetFiles());
                }
            }
        }

        private IEnumerator GetHead()
        {
            using(var webClient = new WebClient())
            {
                webClient.DownloadString(_loadableAssetsListUrl);
                
                while (webClient.IsBusy)
                    yield return null;
                
                string lastMofidied = webClient.ResponseHeaders["Last-Modified"];
                if (!string.IsNullOrEmpty(lastMofidied))
                {
                    // DateTime.Parse throws FormatException on a header it cannot read.
                    long lastModifiedTicks = DateTime.Parse(lastMofidied).Ticks;
                    // Only a header newer than the stored one sets _needUpdate; an equal or older
                    // date leaves it alone.
                    if (lastModifiedTicks > _prevLastModifiedTicks)
                    {
                        _needUpdate = true;
                        _prevLastModifiedTicks = lastModifiedTicks;
                    }
                }
            }
                
            yield return null;
            Resources.UnloadUnusedAssets();
        }
        
        private IEnumerator GetFiles(bool forceUpdate = false)
        {
            _toUpdateAssets.Clear();
            string assetsDataJson = string.Empty;
            yield return GetTextFile(_loadableAssetsListUrl, x => assetsDataJson = x);
            
            if (string.IsNullOrEmpty(assetsDataJson))
                yield break;
            
            var newUploadAssetsData = JsonUtility.FromJson<UploadAssetsData>(assetsDataJson);
            // Without forceUpdate and with a cached list, only assets that are new or whose
            // ModificationTime changed are fetched; e.g. cached id 5 at 100 and new id 5 at 120
            // refetches asset 5.
            if (!forceUpdate
                && _saveLoadManager.HasSaveToKey(AssetsListCacheKey))
            {
                var oldUploadAssetsData = JsonUtility.FromJson<UploadAssetsData>(_saveLoadManager.LoadString(AssetsListCacheKey));
                // Debug.Assert logs and does not stop execution, so differing counts still go
                // through the per-id comparison.
                Debug.Assert(oldUploadAssetsData.UploadAssetItems.Count == newUploadAssetsData.UploadAssetItems.Count);
                
                for (var i = 0; i < newUploadAssetsData.UploadAssetItems.Count; i++)
                {
                    var uploadAssetItem = newUploadAssetsData.UploadAssetItems[i];
                    var oldIndex = oldUploadAssetsData.UploadAssetItems.FindIndex(x => x.AssetId == uploadAssetItem.AssetId);
                    if (oldIndex < 0 || oldUploadAssetsData.UploadAssetItems[oldIndex].ModificationTime !=
                        uploadAssetItem.ModificationTime)
                    {
                        // Assets are fetched one after another, each waiting for the previous
                        // download.
                        yield return UpdateAsset(uploadAssetItem.AssetId);
                    }
                }
            }
            else
            {
                // With no cache, or when forced, every listed asset is fetched.
                for (var i = 0; i < newUploadAssetsData.UploadAssetItems.Count; i++)
                {
                    var uploadAssetItem = newUploadAssetsData.UploadAssetItems[i];
                    yield return UpdateAsset(uploadAssetItem.AssetId);
                }
            }

            if (_dataBundleVersion != newUploadAssetsData.DataBundleVersion)
            {
                _dataBundleVersion = newUploadAssetsData.DataBundleVersion;

                // Started without waiting, so the listeners below may run before the new bundle
                // arrives.
                StartCoroutine(LoadBundles());
            }
            
            // Caching the list now makes the next run compare against this one.
            _saveLoadManager.SaveString(AssetsListCacheKey, assetsDataJson);
            NotifiyForUpdate();
        }

        private void NotifiyForUpdate()
        {
            while (_toUpdateAssets.Count > 0)
            {
                var assetId = _toUpdateAssets.Dequeue();
                // Ids with no listener are dropped from the queue without a call.
                if (_onUpdateActions.TryGetValue(assetId, out var onUpdateAction))
                {
                    onUpdateAction(assetId);
                }
            }
        }
        
        private IEnumerator GetTextFile(string url, Action<string> onDownload)
        {
            var request = UnityWebRequest.Get(url);
            request.disposeCertificateHandlerOnDispose = true;
            request.disposeDownloadHandlerOnDispose = true;
            request.disposeUploadHandlerOnDispose = true;
            
            yield return request.SendWebRequest();
            
            // On failure onDownload is never called, so callers keep their empty string and treat
            // the download as nothing to do.
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log(request.error);
            }
            else
            {
                Debug.Log($"load file::{request.downloadHandler.text}");
                onDownload(request.downloadHandler.text);
            }
            
            request.downloadHandler?.Dispose();
            request.Dispose();
            yield return null;
            GC.Collect();
        }
        
        
        private IEnumerator UpdateAsset(int assetId)
        {
            // Ids missing from the pool, or mapped to null, are skipped silently.
            if (_loadAssetsPool.ObjectsDict.TryGetValue(assetId, out var assetItem)
                && assetItem != null)
            {
                string assetObjJson = string.Empty;
                yield return GetTextFile(assetItem.LoadingUrl, x => assetObjJson = x);
                if (!string.IsNullOrEmpty(assetObjJson))
                {
                    // Overwrites the existing ScriptableObject's fields in place, so anything
                    // holding a reference to it sees the new values; the id is then queued for its
                    // listeners.
                    JsonUtility.FromJsonOverwrite(assetObjJson, assetItem.LoadableAssetObj);
                    _toUpdateAssets.Enqueue(assetId);
                }
            }
        }

        private IEnumerator GetAssetBundle(string url, Action<AssetBundle,string> result, int version)
        {
            // Unity's cache must be ready before a versioned bundle request can use it.
            while (!Caching.ready)
                yield return null;

            // The version is the cache key: a cached bundle with this version is reused instead of
            // downloaded, and a CRC of 0 skips the checksum.
            using (UnityWebRequest request =
                UnityWebRequestAssetBundle.GetAssetBundle(url, (uint)version, 0))
            {
                yield return request.SendWebRequest();

                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.LogError("Asset bundle loading error::" + request.error);
                    
                    result(null, "");
                }
                else
                {
                    var assetBundle = DownloadHandlerAssetBundle.GetContent(request);
                    
                    result(assetBundle, "");
                }
            }
        }
    }

    /// <summary>
    /// Shape of the asset list JSON read by JsonUtility: each asset's id with its modification
    /// time, and the data bundle version.
    /// </summary>
    [Serializable]
    public class UploadAssetsData
    {
        [Serializable]
        public struct UploadAssetItem
        {
            public long ModificationTime;
            public int AssetId;

            public UploadAssetItem(long modificationTime, int assetId)
            {
                ModificationTime = modificationTime;
                AssetId = assetId;
            }
        }

        public List<UploadAssetItem> UploadAssetItems;
        public int DataBundleVersion;

        public UploadAssetsData()
        {
            UploadAssetItems = new List<UploadAssetItem>();
        }
    }
}
