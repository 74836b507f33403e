/*
 * Bundles are loaded by url and version with a callback receiving the bundle and a string, and
 * OnProgress reports float progress.
 */
using System;
using UnityEngine;

namespace Game
{
    public interface IResourcesLoader : IInitalizable
    {
        void LoadBundle(string url, int version, Action<AssetBundle, string> result);
        event Action<float> OnProgress;
    }
}
