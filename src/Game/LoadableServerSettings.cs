/*
 * Wraps a plain serializable settings class in an asset made from the
 * Custom/LoadableServerSettings menu. The same four integer values can then be stored in an asset
 * or used alone as an object.
 */
using UnityEngine;
using System;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/LoadableServerSettings", fileName = "LoadableServerSettings_")]
    public class LoadableServerSettingsAsset : UniqueObject
    {
        public LoadableServerSettings LoadableServerSettings;
    }

    [Serializable]
    public class LoadableServerSettings
    {
        public int SlotMachinePatternId;
        public int DailyBonusStartSpinsCount;
        public int HourBonusStartSpinsCount;
        public int SlotMachineStartFreeSpinsCount;
    }
}
