// Stands in for DOTween (DG.Tweening): the tween types. A live tween advances by Time.deltaTime each frame, after
// Update, setting its value by linear interpolation; at its end it calls OnComplete once, then OnKill.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear
    }

    public abstract class ABSSequentiable
    {
        internal ABSSequentiable()
        {
        }
    }

    public abstract class Tween : ABSSequentiable
    {
        internal TweenCallback CompleteCallback;
        internal TweenCallback KillCallback;
        /// <summary>
        /// Linear is the only ease in this stub, and progress is never eased; DOTween offers many
        /// eases and defaults to OutQuad.
        /// </summary>
        internal Ease EaseType = Ease.Linear;
        internal float DurationSeconds;
        internal float Elapsed;
        internal object Target;
        internal bool Alive = true;
        internal bool StartedUp;

        internal Tween(float duration, object target)
        {
            DurationSeconds = Math.Max(0f, duration);
            Target = target;
            TweenRunner.Add(this);
        }

        /// <summary>Reads the start value (DOTween does this when the tween first runs).</summary>
        internal abstract void Startup();

        /// <summary>Sets the value for a progress between 0 and 1.</summary>
        internal abstract void Apply(float progress);

        internal bool TargetGone => Target is UnityEngine.Object obj && UnityEngine.Object.IsNull(obj);

        internal void Advance(float deltaTime)
        {
            if (!Alive)
            {
                return;
            }

            if (TargetGone)
            {
                KillNow();
                return;
            }

            Elapsed += deltaTime;
            if (Elapsed >= DurationSeconds)
            {
                CompleteNow();
                return;
            }

            Run(() =>
            {
                StartUpOnce();
                Apply(Elapsed / DurationSeconds);
            });
        }

        /// <summary>Jumps to the end value, calls OnComplete, then kills the tween.</summary>
        internal void CompleteNow()
        {
            if (!Alive)
            {
                return;
            }

            if (TargetGone)
            {
                KillNow();
                return;
            }

            var reached = Run(() =>
            {
                StartUpOnce();
                Elapsed = DurationSeconds;
                Apply(1f);
            });
            if (!reached)
            {
                return;
            }

            var onComplete = CompleteCallback;
            CompleteCallback = null;
            if (onComplete != null)
            {
                Engine.Call(() => onComplete());
            }

            KillNow();
        }

        /// <summary>Stops the tween where it is and calls OnKill, once.</summary>
        internal void KillNow()
        {
            if (!Alive)
            {
                return;
            }

            Alive = false;
            TweenRunner.Remove(this);
            var onKill = KillCallback;
            KillCallback = null;
            if (onKill != null)
            {
                Engine.Call(() => onKill());
            }
        }

        /// <summary>Goes back to the start value and plays again from there.</summary>
        internal void Restart()
        {
            if (!Alive)
            {
                return;
            }

            Elapsed = 0f;
            if (StartedUp)
            {
                Run(() => Apply(0f));
            }
        }

        private void StartUpOnce()
        {
            if (!StartedUp)
            {
                StartedUp = true;
                Startup();
            }
        }

        /// <summary>Runs the getter or setter; when one throws, the error is logged and the tween killed, as DOTween's safe mode does.</summary>
        private bool Run(Action step)
        {
            try
            {
                step();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                KillNow();
                return false;
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(float duration, object target) : base(duration, target)
        {
        }
    }

    /// <summary>Advances the live tweens once a frame.</summary>
    internal static class TweenRunner
    {
        private static readonly List<Tween> _live = new List<Tween>();

        static TweenRunner()
        {
            Engine.Ticking += Tick;
        }

        internal static void Add(Tween tween)
        {
            _live.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            _live.Remove(tween);
        }

        internal static IEnumerable<Tween> Live()
        {
            return _live.ToArray();
        }

        private static void Tick()
        {
            var deltaTime = Time.deltaTime;
            foreach (var tween in _live.ToArray())
            {
                tween.Advance(deltaTime);
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly DOGetter<T1> _getter;
        private readonly DOSetter<T1> _setter;
        private readonly T2 _endValue;
        private readonly Func<T1, T2, float, T1> _lerp;
        private T1 _startValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, object target, Func<T1, T2, float, T1> lerp)
            : base(duration, target)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _lerp = lerp;
        }

        internal override void Startup()
        {
            _startValue = _getter();
        }

        internal override void Apply(float progress)
        {
            _setter(_lerp(_startValue, _endValue, progress));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// These option structs are empty in this stub; DOTween's carry settings such as snapping,
    /// which have no counterpart here.
    /// </summary>
    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }
}
