// Stand-in for the Unity engine's player loop: the host calls Engine.Step() for each frame of 1/60 s.
// Order in a frame: Start for new components, Update, coroutines waiting on null, WaitForSeconds,
// Coroutine or AsyncOperation, then those waiting on WaitForEndOfFrame, then Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        private static int phase;

        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = 1f / 60f;
            Time.unscaledTime += Time.unscaledDeltaTime;
            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.nextFrame();
            phase = 2 * Time.frameCount;

            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    send(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.isActiveAndEnabled)
                    send(mb, "Update");
            }
            // LateUpdate and FixedUpdate are never sent in this loop, unlike Unity's, which sends
            // LateUpdate after Update and FixedUpdate on its own fixed step.
            runCoroutines(false);
            phase++;
            runCoroutines(true);

            Object[] queued = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object o in queued)
                destroyNow(o);
        }

        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
                destroyNow(root);
            roots.Clear();
            behaviours.Clear();
            cameras.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Time.time = Time.unscaledTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.deltaTime = Time.unscaledDeltaTime = 1f / 60f;
            phase = 0;
            Input.clear();
            Resources.registry.Clear();
            Physics2D.autoSimulation = true;
        }

        // OnApplicationFocus and OnApplicationPause, in the order a device sends them.
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.isActiveAndEnabled)
                    continue;
                if (paused)
                {
                    send(mb, "OnApplicationFocus", false);
                    send(mb, "OnApplicationPause", true);
                }
                else
                {
                    send(mb, "OnApplicationPause", false);
                    send(mb, "OnApplicationFocus", true);
                }
            }
        }

        internal static void send(MonoBehaviour mb, string message, params object[] args)
        {
            Type type = mb.GetType();
            string key = type.FullName + "." + message;
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                Type[] argTypes = args.Length == 0 ? Type.EmptyTypes : new[] { typeof(bool) };
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, argTypes, null);
                messages[key] = method;
            }
            if (method == null)
                return;
            try
            {
                // A message method that returns IEnumerator, such as a coroutine Start, only gives
                // back an iterator that nothing runs, where Unity starts it as a coroutine.
                method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void register(Component c)
        {
            if (c is MonoBehaviour mb)
                behaviours.Add(mb);
            else if (c is Camera cam)
                cameras.Add(cam);
        }

        // Sends Awake/OnEnable or OnDisable to what became active or inactive under go.
        internal static void refresh(GameObject go)
        {
            List<KeyValuePair<GameObject, bool>> changed = new List<KeyValuePair<GameObject, bool>>();
            collectChanges(go, changed);
            foreach (KeyValuePair<GameObject, bool> entry in changed)
            {
                foreach (Component c in entry.Key.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb))
                        continue;
                    if (entry.Value)
                    {
                        activate(mb);
                    }
                    else
                    {
                        disable(mb);
                        stopCoroutines(mb);
                    }
                }
            }
        }

        private static void collectChanges(GameObject go, List<KeyValuePair<GameObject, bool>> changed)
        {
            bool now = go.activeInHierarchy;
            if (now == go.wasActive)
                return;
            go.wasActive = now;
            changed.Add(new KeyValuePair<GameObject, bool>(go, now));
            foreach (Transform child in go.tr.children)
                collectChanges(child.go, changed);
        }

        internal static void activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.go.activeInHierarchy)
                return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                send(mb, "Awake");
            }
            if (mb.enabled && !mb.enableCalled && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.enableCalled = true;
                send(mb, "OnEnable");
            }
        }

        internal static void disable(MonoBehaviour mb)
        {
            if (!mb.enableCalled)
                return;
            mb.enableCalled = false;
            send(mb, "OnDisable");
        }

        internal static void destroyNow(Object o)
        {
            if (o == null)
                return;
            // OnDestroy is never sent, either for a GameObject or for a single component, where
            // Unity sends it to each destroyed MonoBehaviour that was awoken.
            if (o is GameObject go)
            {
                go.selfActive = false;
                refresh(go);
                go.tr.attach(null);
                roots.Remove(go);
                markDestroyed(go);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    disable(mb);
                    stopCoroutines(mb);
                    behaviours.Remove(mb);
                }
                cameras.Remove(c as Camera);
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                o.destroyed = true;
            }
        }

        private static void markDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb)
                    behaviours.Remove(mb);
                else if (c is Camera cam)
                    cameras.Remove(cam);
            }
            foreach (Transform child in go.tr.children)
                markDestroyed(child.go);
        }

        #region Coroutines
        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.owner = owner;
            c.routine = routine;
            coroutines.Add(c);
            advance(c);
            return c;
        }

        internal static void stopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner)
                    c.done = true;
            }
        }

        private static void advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                return;
            }
            object wait = c.routine.Current;
            if (wait is IEnumerator nested)
                wait = startCoroutine(c.owner, nested);
            if (wait is WaitForSeconds seconds)
                c.resumeAt = Time.time + seconds.seconds;
            c.wait = wait;
            c.stamp = phase;
        }

        private static void runCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.stamp >= phase || (c.wait is WaitForEndOfFrame) != endOfFrame)
                    continue;
                if (c.wait is WaitForSeconds && Time.time < c.resumeAt)
                    continue;
                if (c.wait is Coroutine inner && !inner.done)
                    continue;
                if (c.wait is AsyncOperation op && !op.isDone)
                    continue;
                advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
        #endregion
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float unscaledDeltaTime { get; internal set; } = 1f / 60f;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float resumeAt;
        internal int stamp;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
