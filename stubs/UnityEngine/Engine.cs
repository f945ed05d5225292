// A plain stand-in for Unity's engine: the frame loop that the host runs, coroutines and their waits,
// prefabs and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double resumeAt;
        internal int yieldFrame, yieldPhase;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame
    {
    }

    public class WaitForFixedUpdate
    {
    }

    public static class Engine
    {
        internal const float FrameTime = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static string sceneToLoad;
        private static int _frame, _phase;

        /// <summary>The objects in the world, in the order they were made.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        /// <summary>Takes an object out of the world as a prefab: only Instantiate copies of it take part.</summary>
        public static GameObject MakePrefab(GameObject gameObject)
        {
            gameObject.isPrefab = true;
            objects.Remove(gameObject);
            return gameObject;
        }

        public static void Run(float seconds)
        {
            // Every frame here is 0.02 s, so Run(1) is 50 frames and Time.deltaTime never varies;
            // in Unity, frame time is measured.
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Frame();
        }

        public static void Frame()
        {
            _frame++;
            Time.time += FrameTime * Time.timeScale;
            Time.realtime += FrameTime;
            foreach (var script in Scripts().Where(s => !s.started).ToList())
            {
                script.started = true;
                Call(script, "Start");
            }

            if (Time.timeScale > 0)
            {
                // Physics steps exactly once per frame here, while Unity runs its fixed steps zero
                // or more times per frame to keep pace with time.
                Physics.Step();
                Resume(wait => wait is WaitForFixedUpdate);
            }

            foreach (var script in Scripts().Where(s => s.started).ToList()) Call(script, "Update");
            Resume(wait => wait is WaitForSeconds || wait is WaitForSecondsRealtime || wait is Coroutine || wait == null);
            Resume(wait => wait is WaitForEndOfFrame);
            foreach (var gameObject in destroyQueue.ToList()) Remove(gameObject);
            destroyQueue.Clear();
            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                foreach (var gameObject in objects.ToList()) Remove(gameObject);
                coroutines.Clear();
                // The whole scene is swapped at the end of this frame, whereas Unity's
                // LoadSceneAsync loads over later frames.
                SceneManagement.SceneManager.builders[scene]();
            }
        }

        /// <summary>
        /// The enabled flag is not checked here, so a disabled script still gets Start and Update,
        /// which Unity skips.
        /// </summary>
        private static IEnumerable<MonoBehaviour> Scripts() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>());

        // Calls a script's own method of that name where it declares one, as the engine does.
        internal static void Call(MonoBehaviour script, string method, params object[] args)
        {
            var found = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (found == null) return;
            try
            {
                found.Invoke(script, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine($"{script.GetType().Name}.{method}: {e.InnerException}");
            }
        }

        private static void Remove(GameObject gameObject)
        {
            foreach (var child in gameObject.transform.children.ToList()) Remove(child.gameObject);
            gameObject.transform.parent = null;
            Physics.Forget(gameObject.transform);
            gameObject.destroyed = true;
            objects.Remove(gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        private static void Resume(Func<object, bool> waitsOn)
        {
            _phase++;
            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.yieldPhase >= _phase || !waitsOn(c.wait)) continue;
                bool ready = c.wait switch
                {
                    null => c.yieldFrame < _frame,
                    WaitForSeconds => Time.time >= c.resumeAt - 1e-6,
                    WaitForSecondsRealtime => Time.realtime >= c.resumeAt - 1e-6,
                    Coroutine inner => inner.done,
                    _ => true
                };
                if (ready) Step(c);
            }

            coroutines.RemoveAll(c => c.done);
        }

        // Runs the coroutine up to its next yield; it ends with its object.
        private static void Step(Coroutine c)
        {
            if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
            {
                c.done = true;
                return;
            }

            try
            {
                c.done = !c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"{c.owner.GetType().Name} coroutine: {e}");
                c.done = true;
            }

            if (c.done) return;
            c.wait = c.routine.Current;
            c.yieldFrame = _frame;
            c.yieldPhase = _phase;
            c.resumeAt = c.wait switch
            {
                WaitForSeconds w => Time.time + w.seconds,
                WaitForSecondsRealtime w => Time.realtime + w.seconds,
                _ => 0
            };
        }
    }
}
