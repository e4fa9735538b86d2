// Stand-in for DOTween's shortcut extensions (DG.Tweening): DOColor, DOFade, DOScale, DOLocalMove,
// DOLocalMoveY, DOSizeDelta, DOShakePosition, DOShakeAnchorPos, DORewind, as the scripts call them.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return toColor(target, duration, () => target.color, c => target.color = c, endValue);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            Color end = target.color;
            end.a = endValue;
            return toColor(target, duration, () => target.color, c => target.color = c, end);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return to(target, duration, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return to(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
        }

        // only y moves; x and z stay as they are at each step
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return to(target, duration, () => target.localPosition, v =>
            {
                Vector3 p = target.localPosition;
                p.y = v.y;
                target.localPosition = p;
            }, new Vector3(0, endValue, 0));
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return to(target, duration, () => target.sizeDelta, v => target.sizeDelta = v, endValue);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90)
        {
            return shake(target, duration, strength, vibrato, randomness, false, true, () => target.localPosition, v => target.localPosition = v);
        }

        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Transform t = target.transform;
            return shake(target, duration, strength, vibrato, randomness, false, fadeOut, () => t.localPosition, v => t.localPosition = v);
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return shake(target, duration, strength, vibrato, randomness, snapping, fadeOut, () => target.anchoredPosition, v => target.anchoredPosition = v);
        }

        // puts the tweens of the target's object back at their start values and stops them
        public static int DORewind(this Component target, bool includeDelay = true)
        {
            // includeDelay is ignored in this stub, unlike DOTween, which uses it to decide
            // whether the delay is rewound too.
            return DOTweenComponent.rewind(target.gameObject);
        }

        internal static Tweener to(UnityEngine.Object target, float duration, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue)
        {
            // The start value is read when the tween is created here, while DOTween reads it when
            // the tween starts.
            Vector3 start = getter();
            return DOTweenComponent.add(new Tweener(target, duration, p => setter(start + (endValue - start) * p)));
        }

        internal static Tweener toColor(UnityEngine.Object target, float duration, Func<Color> getter, Action<Color> setter, Color endValue)
        {
            Color start = getter();
            return DOTweenComponent.add(new Tweener(target, duration, p => setter(Color.LerpUnclamped(start, endValue, p))));
        }

        // vibrato * duration random jumps in x and y, each turned about 180 degrees (give or take
        // randomness) from the last, smaller towards the end with fadeOut; ends at the start value
        static Tweener shake(UnityEngine.Object target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut, Func<Vector3> getter, Action<Vector3> setter)
        {
            Vector3 start = getter();
            int jumps = Mathf.Max(1, Mathf.RoundToInt(vibrato * duration));
            int jump = -1;
            float angle = UnityEngine.Random.Range(0f, 360f);
            Vector3 offset = Vector3.zero;
            Tweener tween = DOTweenComponent.add(new Tweener(target, duration, p =>
            {
                if (p <= 0 || p >= 1)
                {
                    setter(start);
                    return;
                }
                if ((int)(p * jumps) != jump)
                {
                    jump = (int)(p * jumps);
                    angle += 180 + UnityEngine.Random.Range(-randomness, randomness);
                    offset = new Vector3(Mathf.Cos(angle * Mathf.PI / 180), Mathf.Sin(angle * Mathf.PI / 180), 0) * strength;
                }
                Vector3 v = start + offset * (fadeOut ? 1 - p : 1);
                if (snapping)
                    v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), v.z);
                setter(v);
            }));
            return tween.SetEase(Ease.Linear);
        }
    }
}
