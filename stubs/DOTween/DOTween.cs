// Stand-in for DOTween (DG.Tweening): tweens, sequences and delayed calls run on the engine's frame
// loop (EngineLoop.Ticked, Time.deltaTime); values move from their start to their end value and the
// callbacks fire when their time is up. A finished or killed tween is dropped, as with autoKill.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only OutBack is defined in this stub, while DOTween's Ease lists many curves; any tween not
    /// set to OutBack keeps the OutQuad curve.
    /// </summary>
    public enum Ease
    {
        OutBack
    }

    public class Tween
    {
        internal float Duration;
        internal float Elapsed;
        internal bool Playing = true;
        internal bool Started;
        internal bool Completed;
        internal bool Killed;
        internal bool IgnoreTimeScale;
        internal object Target;
        internal Func<float, float> EaseFunc = OutQuad;
        internal TweenCallback StartCallback;
        internal TweenCallback CompleteCallback;
        internal TweenCallback StepCallback;

        internal Tween(float duration)
        {
            Duration = Math.Max(0f, duration);
            TweenRunner.Add(this);
        }

        /// <summary>Moves the tween to a time (seconds), starting it and completing it on the way.</summary>
        internal void Goto(float time)
        {
            if (Killed)
                return;
            if (!Started)
            {
                Started = true;
                Startup();
                StartCallback?.Invoke();
            }
            Elapsed = Math.Min(time, Duration);
            Render(Elapsed);
            if (Elapsed >= Duration && !Completed && !Killed)
            {
                Completed = true;
                StepCallback?.Invoke();
                CompleteCallback?.Invoke();
            }
        }

        internal virtual void Startup() { }

        internal virtual void Render(float time) { }

        /// <summary>DOTween's default ease.</summary>
        internal static float OutQuad(float t) => -t * (t - 2f);

        internal static float OutBack(float t) => (t -= 1f) * t * (2.70158f * t + 1.70158f) + 1f;
    }

    public class Tweener : Tween
    {
        private readonly Action _capture;
        private readonly Action<float> _apply;

        private Tweener(float duration, Action capture, Action<float> apply) : base(duration)
        {
            _capture = capture;
            _apply = apply;
        }

        /// <summary>A tween from the getter's value when the tween starts to the end value.</summary>
        internal static Tweener Make<T>(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, object target)
        {
            T start = default;
            return new Tweener(duration, () => start = getter(), p => setter(lerp(start, endValue, p))) { Target = target };
        }

        internal static Tweener Float(Func<float> getter, Action<float> setter, float endValue, float duration, object target = null)
            => Make(getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p, target);

        internal override void Startup() => _capture();

        internal override void Render(float time) => _apply(EaseFunc(Duration > 0f ? time / Duration : 1f));
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Fired;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _lastStart;

        internal Sequence() : base(0f)
        {
            EaseFunc = p => p;
        }

        internal void Insert(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                TweenRunner.Remove(tween);
                Duration = Math.Max(Duration, at + tween.Duration);
            }
            _items.Add(new Item { At = at, Tween = tween, Callback = callback });
        }

        internal Sequence AppendTween(Tween tween)
        {
            _lastStart = Duration;
            Insert(Duration, tween, null);
            return this;
        }

        internal Sequence JoinTween(Tween tween)
        {
            Insert(_lastStart, tween, null);
            return this;
        }

        internal override void Render(float time)
        {
            foreach (Item item in _items.ToArray())
            {
                if (Killed)
                    return;
                if (time < item.At)
                    continue;
                if (item.Tween != null)
                {
                    if (!item.Tween.Completed)
                        item.Tween.Goto(time - item.At);
                }
                else if (!item.Fired)
                {
                    item.Fired = true;
                    item.Callback?.Invoke();
                }
            }
        }
    }

    /// <summary>Runs the live tweens once a frame, after the scripts' Update.</summary>
    internal static class TweenRunner
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static int _lastFrame;

        internal static void Add(Tween tween)
        {
            Sync();
            _tweens.Add(tween);
            EngineLoop.Ticked -= Update;
            EngineLoop.Ticked += Update;
        }

        internal static void Remove(Tween tween) => _tweens.Remove(tween);

        internal static Tween[] Targeting(object target) => _tweens.Where(t => !t.Killed && ReferenceEquals(t.Target, target)).ToArray();

        /// <summary>A fresh engine (EngineLoop.Reset restarts the frame count) drops the old engine's tweens.</summary>
        private static void Sync()
        {
            if (Time.frameCount < _lastFrame)
                _tweens.Clear();
            _lastFrame = Time.frameCount;
        }

        private static void Update()
        {
            Sync();
            foreach (Tween t in _tweens.ToArray())
            {
                if (t.Killed || !t.Playing)
                    continue;
                try
                {
                    t.Goto(t.Elapsed + (t.IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (t.Completed)
                    t.Killed = true;
            }
            _tweens.RemoveAll(t => t.Killed);
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Tweener.Float(() => getter(), v => setter(v), endValue, duration);

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => Tweener.Float(() => startValue, v => setter(v), endValue, duration);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
            => new Tween(delay) { StepCallback = callback, IgnoreTimeScale = ignoreTimeScale };

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
            => DOTween.To(v => onVirtualUpdate(v), from, to, duration);
    }

    public static partial class TweenSettingsExtensions
    {
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.StartCallback = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.CompleteCallback = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseFunc = ease == Ease.OutBack ? Tween.OutBack : Tween.OutQuad;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) => s.AppendTween(t);

        public static Sequence Join(this Sequence s, Tween t) => s.JoinTween(t);

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.Duration += Math.Max(0f, interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Insert(s.Duration, null, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Complete(this Tween t)
        {
            if (t.Killed)
                return;
            t.Goto(t.Duration);
            t.Killed = true;
        }

        public static bool IsPlaying(this Tween t) => !t.Killed && t.Playing && !t.Completed;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete)
                t.Complete();
            t.Killed = true;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.Playing = true;
            return t;
        }

        /// <summary>
        /// Unlike DOTween, which rewinds the tween to its start at once and replays a sequence's
        /// nested tweens and callbacks, this stub only resets the playhead, so values jump back on
        /// the next frame and a sequence's finished items stay finished; includeDelay and
        /// changeDelayTo are ignored.
        /// </summary>
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (t.Killed)
                return;
            t.Elapsed = 0f;
            t.Completed = false;
            t.Playing = true;
        }
    }

    public static partial class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => Tweener.Make(() => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, Vector3.LerpUnclamped, target);

        /// <summary>
        /// snapping is ignored in this stub, here and in DOLocalMove, while DOTween rounds the
        /// moved values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Tweener.Make(() => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped, target);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Tweener.Make(() => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.LerpUnclamped, target);

        /// <summary>Kills (or first completes) the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            Tween[] tweens = TweenRunner.Targeting(target);
            foreach (Tween t in tweens)
                t.Kill(complete);
            return tweens.Length;
        }
    }
}
