// Stand-in for Unity's animation types (Animator, controllers, clips, AnimationCurve): they keep the
// state scripts give them (parameters, the state played, clips) and animate nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] _clips = Array.Empty<AnimationClip>();

        /// <summary>The controller's clips; settable here, which is how the host gives a controller its clips.</summary>
        public virtual AnimationClip[] animationClips
        {
            get => _clips;
            set => _clips = value ?? Array.Empty<AnimationClip>();
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> _overrides = new Dictionary<string, AnimationClip>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>The clip that replaces the controller's clip of that name, or the original clip when none does.</summary>
        public AnimationClip this[string name]
        {
            get => _overrides.TryGetValue(name, out AnimationClip clip) ? clip : Original(name);
            set => _overrides[name] = value;
        }

        private AnimationClip Original(string name) => runtimeAnimatorController?.animationClips.FirstOrDefault(c => c != null && c.name == name);

        public override AnimationClip[] animationClips
        {
            get => (runtimeAnimatorController?.animationClips ?? Array.Empty<AnimationClip>()).Select(c => c != null && _overrides.TryGetValue(c.name, out AnimationClip o) && o != null ? o : c).ToArray();
            set { }
        }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>The state's length in seconds: 0, as nothing is animated.</summary>
        public float length => 0f;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private int _state;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public float speed { get; set; } = 1f;

        /// <summary>Unity's hash of a state or parameter name: the CRC-32 of its UTF-8 bytes.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public void Play(string stateName) => Play(StringToHash(stateName));

        public void Play(int stateNameHash) => _state = stateNameHash;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id) => _parameters[id] = true;

        public void SetBool(string name, bool value) => _parameters[StringToHash(name)] = value;

        public void SetInteger(string name, int value) => _parameters[StringToHash(name)] = value;

        /// <summary>The state last played; its length is 0, as nothing is animated.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }

        public float time { get; set; }

        public float value { get; set; }
    }

    public class AnimationCurve
    {
        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? Array.Empty<Keyframe>();
        }

        public Keyframe[] keys { get; set; }

        /// <summary>The curve's value at a time: linear between keys, held flat before the first and after the last, 0 with no keys.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0f;
            Keyframe[] sorted = keys.OrderBy(k => k.time).ToArray();
            if (time <= sorted[0].time)
                return sorted[0].value;
            for (int i = 1; i < sorted.Length; i++)
            {
                if (time <= sorted[i].time)
                {
                    Keyframe a = sorted[i - 1], b = sorted[i];
                    return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            }
            return sorted[sorted.Length - 1].value;
        }
    }
}
