/*
 * Sound playback: SFX by Sounds value, and 2D sounds on an AudioSource, at a position or under a
 * Transform. Volume, cutoff and lowpass are properties, clips can be looked up, and a collection
 * is set through SetCollection, with IsLoaded and OnSoundsLoaded reporting loading.
 */
using System;
using UnityEngine;

namespace Game
{
    public interface ISoundManager
    {
        event Action OnSoundsLoaded;
        /// <summary>
        /// volume defaults to 1 in every play method, and duration defaults to 0 where it appears.
        /// </summary>
        void PlaySfxSound(Sounds sound, float volume = 1);
        void Play2DSound(AudioSource audio, Sounds sound, bool loop = false, float volume = 1f);
        void Play2DSound(Vector2 position, Sounds sound, Vector2 distances, float duration = 0f, float volume = 1);
        void Play2DSoundLinked(Transform parent, Sounds sound, Vector2 distances, float duration = 0f, float volume = 1);
        void Stop2DSound(AudioSource audio);
        bool SetLowpass { set; get; }
        float MasterVolume { set; get; }
        float SfxVolume { set; get; }
        float MusicVolume { set; get; }
        float AmbientVolume { set; get; }
        float MusicCutoffFreq { set; get; }
        AudioClip GetClip(Sounds sound);
        bool IsLoaded { get; }
        void SetCollection(SoundsCollection soundsCollection);

    }
}
