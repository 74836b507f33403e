/*
 * Asset loading set up through Setup with a float delay and a url, with listeners keyed by asset
 * id, downloading of web text through a callback, and access to assets by id and to the data
 * bundle.
 */
using System;
using UnityEngine;

namespace Game
{
    public interface ILoadableAssetsManager : IInitalizable
    {
        int DataBundleVersion { get; }
        void Setup(float updateDelay, string url);
        /// <summary>
        /// Listeners are registered per asset id and removed by that id alone, without passing the
        /// callback.
        /// </summary>
        void AddListener(int assetId, Action<int> onUpdate);
        void RemoveListener(int assetId);
        void GetTextFileFromWeb(string url, Action<string> onDownload);
        ScriptableObject GetAssetById(int id);
        AssetBundle GetDataBundle { get; }
    }
}
