/*
 * One applied effect on a networked object, recording who owns it, who sent it and when it
 * started; it expires once more than its duration has passed, and Refresh restarts the clock.
 */
using UnityEngine;

namespace Game
{
    public class Effect : IEffect
    {
        private readonly int _id;
        private readonly float _duration;
        private float _startTime;
        private EffectTypes _effectType;
        
        private readonly uint _owner;
        private readonly uint _sender;

        public Effect(int id, float duration, uint owner, uint sender)
        {
            _id = id;
            _duration = duration;
            _startTime = Time.time;
            _owner = owner;
            _sender = sender;
        }

        int IEffect.Id => _id;

        float IEffect.Duration => _duration;

        EffectTypes IEffect.EffectType => _effectType;

        uint IEffect.Owner => _owner;

        uint IEffect.Sender => _sender;

        /// <summary>
        /// Strictly greater: created at 10 with duration 5, it counts as expired only once
        /// Time.time passes 15.
        /// </summary>
        bool IEffect.IsExpierd => Time.time - _startTime > _duration;

        void IEffect.Refresh()
        {
            _startTime = Time.time;
        }
    }
}
