/*
 * Serializable client settings holding a sounds collection version, wrapped in a ScriptableObject
 * asset that can be created from the Custom menu.
 */
using System;
using UnityEngine;

namespace Game
{
    [Serializable]
    public class LoadableClientSettings
    {
        public int SoundsCollectionVersion;
    }

    [CreateAssetMenu(menuName = "Custom/LoadableClientSettings", fileName = "LoadableClientSettings_")]
    public class LoadableClientSettingsAsset : ScriptableObject
    {
        public LoadableClientSettings LoadableClientSettings;
    }
}
