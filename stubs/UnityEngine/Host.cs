// Not Unity's: the stand-in's frame loop, which plays the engine's part. It keeps the objects of
// the open scene, sends the MonoBehaviour messages in Unity's order (Awake and OnEnable when added,
// Start before the first Update, FixedUpdate, Update, LateUpdate, OnBecameVisible/OnBecameInvisible,
// OnDisable, OnDestroy), runs coroutines and Invoke, destroys at the end of the frame and loads
// scenes. The start example and the tests drive it with Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Seconds of game time that each frame advances (before Time.timeScale).</summary>
        public static float frameTime = 0.02f;

        /// <summary>Called with a scene's name when it loads, after the old scene's objects are gone and
        /// before sceneLoaded: the host builds there the objects that the scene holds.</summary>
        public static Action<string> BuildScene;

        /// <summary>Exceptions thrown by the game's messages and coroutines, logged and passed over as Unity does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        static float fixedAccumulator;
        static readonly List<KeyValuePair<string, LoadSceneMode>> pendingScenes = new List<KeyValuePair<string, LoadSceneMode>>();
        static readonly List<AsyncOperation> pendingSceneOperations = new List<AsyncOperation>();
        internal static string buildingScene;

        internal sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at, repeat;
        }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            Input.BeginFrame();
            Time.frameCount++;
            Time.unscaledDeltaTime = frameTime;
            Time.deltaTime = frameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += frameTime;
            Time.timeSinceLevelLoad += Time.deltaTime;

            foreach (var mb in Behaviours())
                if (!mb.started && Alive(mb)) { mb.started = true; var r = Call(mb, "Start", null) as IEnumerator; if (r != null) StartCoroutine(mb, r, null); }

            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // Unlike Unity, the number of fixed steps in one frame is not capped by
            // Time.maximumDeltaTime, and during FixedUpdate Time.time keeps the frame's time
            // instead of reading Time.fixedTime. Time.deltaTime does read fixedDeltaTime there, as
            // in Unity. When fixedDeltaTime is zero or less, no fixed step runs at all. For
            // example, with frameTime 0.02, timeScale 1 and fixedDeltaTime 0.02, about one step
            // runs each frame.
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                RunCoroutines(c => c.waitingOn is WaitForFixedUpdate);
            }
            Time.deltaTime = frameDelta;

            Send("Update");
            Animator.UpdateExits();
            RunInvokes();
            RunCoroutines(c => Ready(c));
            Send("LateUpdate");
            SendVisibility();
            RunCoroutines(c => c.waitingOn is WaitForEndOfFrame);
            RunDestroys();
            if (pendingScenes.Count > 0) FinishSceneLoads();
        }

        /// <summary>Runs n frames.</summary>
        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        /// <summary>Runs frames until the condition holds, at most maxFrames; tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Frame(); }
            return condition();
        }

        /// <summary>The player leaves the app (paused) or comes back to it: every active behaviour hears
        /// OnApplicationPause, as in Unity.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var mb in Behaviours()) if (Alive(mb)) Call(mb, "OnApplicationPause", paused);
        }

        /// <summary>Destroys every object and starts the clock anew, as a fresh start of the player (with a
        /// new Play Games player, PlayGamesPlatform.player).</summary>
        public static void Reset()
        {
            foreach (var go in roots.ToArray()) DestroyNow(go);
            roots.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); Errors.Clear();
            Time.frameCount = 0; Time.time = Time.unscaledTime = Time.timeSinceLevelLoad = 0; Time.timeScale = 1; fixedAccumulator = 0;
            pendingScenes.Clear(); pendingSceneOperations.Clear();
            SceneManager.Reset();
            Input.Reset();
            Layers.Reset();
            Application.Reset();
            Screen.Reset();
            AndroidDevice.Reset();
            GooglePlayGames.PlayGamesPlatform.Reset();
            BuildScene = null;
        }

        static bool Alive(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.owner != null && mb.owner.activeInHierarchy; }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in AllGameObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components) if (c is MonoBehaviour mb && mb.enabled && mb.awoken) list.Add(mb);
            return list;
        }

        static void Send(string message)
        {
            foreach (var mb in Behaviours()) if (mb.started && Alive(mb)) Call(mb, message, null);
        }

        /// <summary>Unity's rendering: a renderer that some enabled camera starts to see, or that none sees any
        /// more, tells its object's scripts.</summary>
        static void SendVisibility()
        {
            var cameras = Camera.Enabled().ToList();
            foreach (var go in AllGameObjects())
                foreach (var r in go.components.OfType<Renderer>().ToArray())
                    if (r.SeenBy(cameras) != r.wasVisible) { r.wasVisible = !r.wasVisible; Send(go, r.wasVisible ? "OnBecameVisible" : "OnBecameInvisible", null); }
        }

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        internal static List<Transform> RootTransforms() { return roots.Select(r => r.transform).ToList(); }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            var all = new List<GameObject>();
            foreach (var root in roots.ToArray()) Collect(root.transform, all);
            return all;
        }

        static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (var child in t.children) Collect(child, into);
        }

        static IEnumerable<GameObject> ActiveSubtree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeFlag)
                    foreach (var g in ActiveSubtree(child.gameObject)) yield return g;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.owner.activeInHierarchy) Activate(c);
        }

        static void Activate(Component c)
        {
            (c as Animator)?.WatchExits();
            var mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
            if (mb.enabled && !mb.destroyed && mb.owner.activeInHierarchy) Call(mb, "OnEnable", null);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            foreach (var g in ActiveSubtree(go).ToList())
                foreach (var c in g.components.ToArray())
                {
                    if (now) Activate(c);
                    else if (c is MonoBehaviour mb && mb.awoken)
                    {
                        if (mb.enabled) Call(mb, "OnDisable", null);
                        StopCoroutines(mb, co => true);
                    }
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || !mb.owner.activeInHierarchy) return;
            if (!mb.awoken) { Activate(mb); return; }
            Call(mb, mb.enabled ? "OnEnable" : "OnDisable", null);
        }

        internal static void ScheduleDestroy(Object obj, float delay) { destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

        static void RunDestroys()
        {
            var due = destroys.Where(d => d.Value <= Time.time).ToList();
            destroys.RemoveAll(d => d.Value <= Time.time);
            foreach (var d in due) if (!d.Key.destroyed) DestroyNow(d.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                var all = new List<GameObject>();
                Collect(go.transform, all);
                foreach (var g in all) foreach (var c in g.components.ToArray()) Disable(c);
                foreach (var g in all) foreach (var c in g.components.ToArray()) Finish(c);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                roots.Remove(go);
                foreach (var g in all) g.destroyed = true;
            }
            else if (obj is Component c)
            {
                // Unity refuses to destroy a Transform and logs an error instead. This stub
                // destroys the Transform's whole GameObject, with the usual OnDisable and
                // OnDestroy messages.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                Disable(c);
                Finish(c);
                c.owner.components.Remove(c);
            }
            else obj.destroyed = true;
            obj.OnDestroyed();
        }

        static void Disable(Component c)
        {
            if (c is MonoBehaviour mb && mb.awoken && mb.enabled && mb.owner.activeInHierarchy && !mb.destroyed) Call(mb, "OnDisable", null);
        }

        static void Finish(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken) Call(mb, "OnDestroy", null);
                StopCoroutines(mb, co => true);
                invokes.RemoveAll(i => i.owner == mb);
            }
            c.destroyed = true;
            c.OnDestroyed();
        }

        static MethodInfo Find(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a message on a behaviour if it has it; an exception is logged, as Unity does.</summary>
        internal static object Call(MonoBehaviour mb, string name, object arg)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(mb, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        internal static bool Send(GameObject go, string name, object arg)
        {
            if (!go.activeInHierarchy) return false;
            bool received = false;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && Find(mb.GetType(), name) != null) { received = true; Call(mb, name, arg); }
            return received;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner && which(c)).ToList()) { c.finished = true; coroutines.Remove(c); }
        }

        static bool Ready(Coroutine c)
        {
            var w = c.waitingOn;
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
            if (w is WaitForSeconds) return Time.time >= c.resumeAt && c.steppedFrame != Time.frameCount;
            if (w is Coroutine) return ((Coroutine)w).finished;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return c.steppedFrame != Time.frameCount;
        }

        static void RunCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var c in coroutines.ToList())
                if (!c.finished && ready(c)) Step(c);
        }

        static void Step(Coroutine c)
        {
            c.steppedFrame = Time.frameCount;
            while (!c.finished)
            {
                if (c.stack.Count == 0) { c.finished = true; coroutines.Remove(c); return; }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); c.finished = true; coroutines.Remove(c); return; }
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                c.waitingOn = y;
                if (y is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (i.at > Time.time || !invokes.Contains(i)) continue;
                if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
                if (!i.owner.destroyed) Call(i.owner, i.method, null);
            }
        }

        internal static AsyncOperation LoadScene(string name, LoadSceneMode mode)
        {
            pendingScenes.Add(new KeyValuePair<string, LoadSceneMode>(name, mode));
            var op = new AsyncOperation();
            op.doneWhen = () => !pendingSceneOperations.Contains(op);
            pendingSceneOperations.Add(op);
            return op;
        }

        internal static void UnloadScene(string name)
        {
            foreach (var go in roots.ToArray()) if (!go.keptOnLoad && go.sceneName == name) DestroyNow(go);
        }

        static void FinishSceneLoads()
        {
            var loads = pendingScenes.ToList();
            pendingScenes.Clear();
            pendingSceneOperations.Clear();
            foreach (var load in loads)
            {
                if (load.Value == LoadSceneMode.Single)
                {
                    foreach (var go in roots.ToArray()) if (!go.keptOnLoad) DestroyNow(go);
                    Time.timeSinceLevelLoad = 0;
                }
                var scene = SceneManager.Activate(load.Key, load.Value);
                buildingScene = load.Key;
                try { BuildScene?.Invoke(load.Key); }
                finally { buildingScene = null; }
                SceneManager.RaiseLoaded(scene, load.Value);
            }
        }
    }
}
