// Stand-in for Unity's audio (AudioSource, AudioClip, AudioSettings, UnityEngine.Audio's mixer): sources
// and mixers keep their settings and playing state; nothing is heard.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Unloaded,
        Loading,
        Loaded
    }

    public class AudioClip : Object
    {
        /// <summary>Length in seconds; settable here (a blank clip lasts 0).</summary>
        public float length { get; set; }

        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;

        public bool UnloadAudioData()
        {
            loadState = AudioDataLoadState.Unloaded;
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _endTime;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public float minDistance { get; set; } = 1f;

        public float maxDistance { get; set; } = 500f;

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>True from Play until Stop, or until the clip has run its length when it does not loop.</summary>
        public bool isPlaying => _playing && clip != null && (loop || Time.time < _endTime);

        /// <summary>Stand-in API: a source starts a clip (Play or PlayOneShot): what would be heard.</summary>
        public static event System.Action<AudioSource, AudioClip> Started;

        public void Play()
        {
            Started?.Invoke(this, clip);
            _playing = true;
            _endTime = Time.time + (clip != null ? clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f) : 0f);
        }

        public void PlayScheduled(double time) => Play();

        public void PlayOneShot(AudioClip clip, float volumeScale) => Started?.Invoke(this, clip);

        public void Stop() => _playing = false;
    }

    public static class AudioSettings
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();

        /// <summary>Seconds of the audio clock, which runs from the program's start.</summary>
        public static double dspTime => _clock.Elapsed.TotalSeconds;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal string Path;
    }

    public class AudioMixer : Object
    {
        private readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        internal AudioMixer() : this(new string[0])
        {
        }

        /// <summary>Stand-in API: a mixer with the group "Master" and the groups at these paths (e.g. "Master/Sfx").</summary>
        public AudioMixer(params string[] groupPaths)
        {
            foreach (string path in new[] { "Master" }.Concat(groupPaths).Distinct())
                _groups.Add(new AudioMixerGroup { Path = path, name = path.Split('/').Last() });
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath) => _groups.Where(g => g.Path.Contains(subPath)).ToArray();

        /// <summary>Sets an exposed parameter; here every parameter a script sets is exposed.</summary>
        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _parameters.TryGetValue(name, out value);
    }
}
