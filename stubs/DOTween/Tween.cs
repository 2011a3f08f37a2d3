// Stand-in for DOTween (Demigiant), written for this project from its callers: the tween types.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens here only run a delay, one of three eases and a completion callback, without
    /// DOTween's loops, time scale or sequences.
    /// </summary>
    public delegate void TweenCallback();

    /// <summary>
    /// Only three values exist here; DOTween's Ease also has Linear and many more curves.
    /// </summary>
    public enum Ease
    {
        OutQuad,
        InQuart,
        OutBack
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool active = true;
        private float elapsed;
        private bool started;

        internal abstract void Begin();

        internal abstract void Apply(float eased);

        internal void Advance(float deltaTime)
        {
            if (target is UnityEngine.Object obj && obj == null)
            {
                active = false;
                return;
            }
            elapsed += deltaTime;
            if (elapsed < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            float progress = duration > 0f ? (elapsed - delay) / duration : 1f;
            if (progress > 0.9999f)
            {
                Complete();
                return;
            }
            Apply(Evaluate(ease, progress));
        }

        internal void Complete()
        {
            if (!started)
            {
                started = true;
                Begin();
            }
            Apply(1f);
            active = false;
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuart:
                    return t * t * t * t;
                case Ease.OutBack:
                    const float s = 1.70158f;
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                default:
                    return -t * (t - 2f);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void SwapFrom();
    }
}

namespace DG.Tweening.Core
{
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// TPlugOptions is never stored, so the empty option structs carry nothing, unlike DOTween,
    /// whose plugOptions hold settings such as snapping.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly Func<T2> getter;
        private readonly DOSetter<T2> setter;
        private readonly Func<T2, T2, float, T2> lerp;
        private T2 startValue;
        private T2 endValue;
        private bool isFrom;

        internal TweenerCore(object target, Func<T2> getter, DOSetter<T2> setter, T2 startValue, T2 endValue, float duration, Func<T2, T2, float, T2> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.startValue = startValue;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            DOTweenComponent.Add(this);
        }

        internal override void Begin()
        {
            if (getter != null && !isFrom)
            {
                startValue = getter();
            }
        }

        internal override void Apply(float eased)
        {
            setter(lerp(startValue, endValue, eased));
        }

        internal override void SwapFrom()
        {
            isFrom = true;
            T2 from = endValue;
            endValue = getter != null ? getter() : startValue;
            startValue = from;
            setter(startValue);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
    }

    public struct FloatOptions
    {
    }
}
