// Stand-in for DOTween's shortcuts on the camera and audio components and its curve ease (DG.Tweening),
// run like every other tween in DOTween.cs.
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
            => Tweener.Float(() => target.volume, v => target.volume = v, endValue, duration, target);

        public static Tweener DOPitch(this AudioSource target, float endValue, float duration)
            => Tweener.Float(() => target.pitch, v => target.pitch = v, endValue, duration, target);

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
            => Tweener.Float(() => target.orthographicSize, v => target.orthographicSize = v, endValue, duration, target);
    }

    public static partial class TweenSettingsExtensions
    {
        /// <summary>A curve that no asset set (Unity would have given a default one) keeps the default ease.</summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (animCurve != null)
                t.EaseFunc = animCurve.Evaluate;
            return t;
        }
    }
}
