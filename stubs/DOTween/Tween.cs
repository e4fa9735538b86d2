// Stand-in for DOTween (DG.Tweening): the tween object, its eases and the chained settings
// (OnStart, OnComplete, SetLoops, SetEase, SetDelay, IsPlaying). Time is scaled time, as DOTween's
// default; the start value is taken when the tween is created (DOTween takes it after the delay).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad,
        OutBounce,
        InOutBounce
    }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal bool done;

        // sets the value at an eased progress: 0 is the start value, 1 the end value
        readonly Action<float> setter;
        float elapsed;
        bool started;
        bool rewound;

        internal Tween(UnityEngine.Object target, float duration, Action<float> setter)
        {
            this.target = target;
            this.duration = duration;
            this.setter = setter;
        }

        public bool IsPlaying()
        {
            return !done;
        }

        // one frame: delay, OnStart once, the value, OnComplete after the last loop
        internal void step(float dt)
        {
            if (target == null)
            {
                done = true;
                return;
            }
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0)
                    return;
                dt = -delay;
            }
            if (!started)
            {
                started = true;
                if (onStart != null)
                    onStart();
            }
            elapsed += dt;
            if (elapsed >= duration * loops)
            {
                setter(evaluate(1));
                done = true;
                if (onComplete != null)
                    onComplete();
                return;
            }
            setter(evaluate(elapsed % duration / duration));
        }

        // back to the start value, stopped
        internal void rewind()
        {
            if (rewound)
                return;
            rewound = true;
            done = true;
            if (target != null)
                setter(0);
        }

        float evaluate(float t)
        {
            if (easeCurve != null)
                return easeCurve.Evaluate(t);
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutBounce:
                    return outBounce(t);
                case Ease.InOutBounce:
                    return t < 0.5f ? (1 - outBounce(1 - 2 * t)) / 2 : (1 + outBounce(2 * t - 1)) / 2;
                default:
                    return t * (2 - t);
            }
        }

        // four falling parabolas of shrinking height, the first one rising from 0 to 1
        static float outBounce(float t)
        {
            const float k = 7.5625f;
            if (t < 1 / 2.75f)
                return k * t * t;
            if (t < 2 / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return k * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return k * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return k * t * t + 0.984375f;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Action<float> setter) : base(target, duration, setter)
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        // each loop restarts from the start value (LoopType.Restart)
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            t.easeCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.easeCurve = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }
    }
}
