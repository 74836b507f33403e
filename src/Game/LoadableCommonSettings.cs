/*
 * Serializable shared settings carrying a data bundle version, stored inside a ScriptableObject
 * asset.
 */
using System;
using UnityEngine;

namespace Game
{
    [Serializable]
    public class LoadableCommonSettings
    {
        public int DataBundleVersion;
    }

    public class LoadableCommonSettingsAsset : ScriptableObject
    {
        public LoadableCommonSettings LoadableCommonSettings;
    }
}
