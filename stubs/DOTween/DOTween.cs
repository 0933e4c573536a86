// Stands in for DOTween (DG.Tweening): DOTween.To and the extension methods the game calls. A null or dead tween is
// ignored, as DOTween does (Duration answers 0).
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Tweens a float from the getter's value (read when the tween starts) to endValue.</summary>
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, null, (from, to, t) => from + (to - from) * t);
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Tweens the transform's localScale from its current value to endValue.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(
                () => target.localScale,
                value => target.localScale = value,
                endValue,
                duration,
                target,
                Vector3.LerpUnclamped);
        }

        /// <summary>Restarts the live tweens started on this component; returns how many.</summary>
        public static int DORestart(this Component target, bool includeDelay = true)
        {
            // includeDelay is ignored here.
            var tweens = TweenRunner.Live().Where(t => t.Alive && ReferenceEquals(t.Target, target)).ToArray();
            foreach (var tween in tweens)
            {
                tween.Restart();
            }

            return tweens.Length;
        }
    }

    public static class TweenExtensions
    {
        public static void Complete(this Tween t)
        {
            t?.CompleteNow();
        }

        /// <summary>
        /// includeLoops is ignored in this stub. In DOTween, false gives the duration of a single
        /// loop.
        /// </summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            return t != null && t.Alive ? t.DurationSeconds : 0f;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null)
            {
                return;
            }

            if (complete)
            {
                t.CompleteNow();
            }
            else
            {
                t.KillNow();
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.Alive)
            {
                t.CompleteCallback = action;
            }

            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.Alive)
            {
                t.KillCallback = action;
            }

            return t;
        }

        /// <summary>Every ease runs linearly here.</summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.Alive)
            {
                t.EaseType = ease;
            }

            return t;
        }
    }
}
