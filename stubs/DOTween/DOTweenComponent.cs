// Stand-in for DOTween's hidden DOTweenComponent: a MonoBehaviour on the "[DOTween]" object,
// made on first use (and again after the scene was destroyed), that steps every running tween
// each frame on Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;

        readonly List<Tween> tweens = new List<Tween>();

        internal static T add<T>(T tween) where T : Tween
        {
            if (instance == null)
                instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            instance.tweens.Add(tween);
            return tween;
        }

        // rewinds the tweens whose target is a component of that object
        internal static int rewind(GameObject go)
        {
            int count = 0;
            if (instance == null)
                return count;
            foreach (Tween t in instance.tweens.ToArray())
            {
                Component c = t.target as Component;
                if (c != null && c.gameObject == go)
                {
                    t.rewind();
                    count++;
                }
            }
            return count;
        }

        void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.done)
                    continue;
                try
                {
                    t.step(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            tweens.RemoveAll(t => t.done);
        }
    }
}
