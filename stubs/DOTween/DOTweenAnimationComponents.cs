// Stand-in for DOTween Pro's animation components (DG.Tweening): DOTweenPath and DOTweenAnimation,
// each holding one tween on its own object, played by DOPlay and put back by DORewind.
// Nothing plays by itself; each DOPlay after the tween ended plays it again from its start.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        public float duration = 1;
        public Tween tween;

        protected abstract Tween createTween();

        public void DOPlay()
        {
            if (tween != null && tween.IsPlaying())
                return;
            DORewind();
            tween = createTween();
        }

        public void DORewind()
        {
            if (tween != null)
                tween.rewind();
        }
    }
}

namespace DG.Tweening
{
    // moves the object's localPosition from where it is through the wayPoints (parent space)
    // at an even speed, eased as DOTween's default (OutQuad)
    public class DOTweenPath : ABSAnimationComponent
    {
        public List<Vector3> wayPoints = new List<Vector3>();

        protected override Tween createTween()
        {
            Transform t = transform;
            List<Vector3> points = new List<Vector3>(wayPoints);
            points.Insert(0, t.localPosition);
            float length = 0;
            for (int i = 1; i < points.Count; i++)
                length += Vector3.Distance(points[i - 1], points[i]);
            return DOTweenComponent.add(new Tweener(t, duration, p =>
            {
                float d = p * length;
                for (int i = 1; i < points.Count; i++)
                {
                    float segment = Vector3.Distance(points[i - 1], points[i]);
                    if (d <= segment || i == points.Count - 1)
                    {
                        t.localPosition = Vector3.LerpUnclamped(points[i - 1], points[i], segment > 0 ? d / segment : 1);
                        return;
                    }
                    d -= segment;
                }
            }));
        }
    }

    // one tween of its own object, eased by easeCurve (linear 0..1 unless set):
    // Scale to endValueV3, or Fade its SpriteRenderer to endValueFloat
    public class DOTweenAnimation : ABSAnimationComponent
    {
        public enum AnimationType
        {
            Scale,
            Fade
        }

        public AnimationType animationType;
        public AnimationCurve easeCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public Vector3 endValueV3;
        public float endValueFloat;

        protected override Tween createTween()
        {
            Tweener t;
            if (animationType == AnimationType.Scale)
            {
                Transform tr = transform;
                t = ShortcutExtensions.to(tr, duration, () => tr.localScale, v => tr.localScale = v, endValueV3);
            }
            else
            {
                SpriteRenderer sr = GetComponent<SpriteRenderer>();
                Color end = sr.color;
                end.a = endValueFloat;
                t = ShortcutExtensions.toColor(sr, duration, () => sr.color, c => sr.color = c, end);
            }
            return t.SetEase(easeCurve);
        }
    }
}
