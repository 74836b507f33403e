/*
 * ScriptableObject asset that lists loadable assets with their loading URLs. When enabled, it
 * indexes that list by each asset's unique id so that lookups can go through ObjectsDict.
 */
using Game;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Custom/Server/LoadableAssetsPool", fileName = "LoadableAssetsPool_")]
public class LoadableAssetsPool : ScriptableObject
{
    [Serializable]
    public class LoadableAssetItem
    {
        public ScriptableObject LoadableAssetObj;
        public string LoadingUrl;
    }

    public LoadableAssetItem[] LoadableAssets;

    private Dictionary<int, LoadableAssetItem> _objectsDict;
    public Dictionary<int, LoadableAssetItem> ObjectsDict => _objectsDict;

    private void OnEnable()
    {
        this._objectsDict = new Dictionary<int, LoadableAssetItem>();
        for (int i = 0; i < LoadableAssets.Length; i++)
        {
            // The cast yields null for an object that is not IUnique, which makes this line throw.
            // A repeated id makes Add throw ArgumentException.
            var id = (this.LoadableAssets[i].LoadableAssetObj as IUnique).GetUniqueId;
            _objectsDict.Add(id, LoadableAssets[i]);
        }
    }
}
