using System;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The game's clips, indexed by the Sounds value.
    /// </summary>
    [CreateAssetMenu(menuName = "Custom/SoundsCollection", fileName = "SoundsCollection")]
    public class SoundsCollection : ScriptableObject
    {
        public AudioData[] AudioClips;
    }

    [Serializable]
    public class AudioData
    {
        public AudioClip Clip;
        public float Volume;
    }
}
