// Stand-in only (not a Unity API): the player loop that the host drives one frame at a time, the
// object registry, message dispatch by reflection, coroutines, Invoke, deferred destroy and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> s_sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static int s_building;
        static long s_created;
        static string s_pendingScene;

        /// <summary>True once Application.Quit was called: the host ends its loop.</summary>
        public static bool QuitRequested { get; internal set; }

        internal sealed class Invocation
        {
            public readonly string Method; public float Time; public readonly float Repeat;
            public Invocation(string method, float time, float repeat) { Method = method; Time = time; Repeat = repeat; }
        }

        // ---- host calls ----
        /// <summary>Registers the builder that creates a scene's objects; LoadScene(name) runs it.</summary>
        public static void RegisterScene(string name, Action builder) { s_sceneBuilders[name] = builder; }
        public static bool HasScene(string name) { return s_sceneBuilders.ContainsKey(name); }

        /// <summary>Objects created inside this scope get Awake/OnEnable only when it ends, as a loaded scene's do.</summary>
        public static IDisposable Building() { s_building++; return new Scope { m_since = s_created }; }
        sealed class Scope : IDisposable
        {
            bool m_done;
            internal long m_since;
            public void Dispose()
            {
                if (m_done) return;
                m_done = true;
                // Only what was made in the scope wakes (as Unity wakes an Instantiate's clone, not the rest
                // of a scene still being woken): the topmost objects created since the scope began.
                if (--s_building == 0)
                    foreach (var go in SceneObjects().Where(g => g.m_created > m_since && (g.transform.parent == null || g.transform.parent.gameObject.m_created <= m_since)).ToArray())
                        Sync(go);
            }
        }

        /// <summary>Makes a GameObject (and what is parented under it) an asset: not in the scene, no messages.</summary>
        public static GameObject CreateAsset(string name)
        {
            var go = new GameObject(name);
            go.m_isAsset = true;
            return go;
        }

        /// <summary>Advances the world by the given number of frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Destroys everything (DontDestroyOnLoad too), and resets time, input and settings.</summary>
        public static void Reset()
        {
            foreach (var go in s_objects.Where(g => g.transform.parent == null && !g.m_isAsset).ToArray()) DestroyNow(go);
            s_objects.RemoveAll(g => !g.m_isAsset);
            s_coroutines.Clear();
            s_destroyQueue.Clear();
            s_pendingScene = null;
            s_building = 0;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
            SceneManager.s_activeScene = new Scene("");
        }

        // ---- the frame ----
        static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            RunStarts();
            // FixedUpdate runs exactly once per frame here, right after the Start pass, unlike
            // Unity, which runs it zero or more times per frame on a fixed timestep.
            ForEachBehaviour(mb => Call(mb, "FixedUpdate"));
            ForEachBehaviour(mb => Call(mb, "Update"));
            RunInvokes();
            RunCoroutines(false);
            RunStarts();
            ForEachBehaviour(mb => Call(mb, "LateUpdate"));
            // Nothing is rendered: OnPostRender goes to the active, enabled scripts on every
            // object holding a component whose type is named Camera, unlike Unity, which sends it
            // after that camera renders.
            foreach (var cam in Object.FindObjectsOfType(typeof(Behaviour)).Where(b => b.GetType().Name == "Camera").Cast<Behaviour>())
                foreach (var mb in cam.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Call(mb, "OnPostRender");
            RunCoroutines(true);
            RunDestroys();
            Input.EndFrame();
            if (s_pendingScene != null) LoadPendingScene();
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var pending = AllBehaviours().Where(mb => !mb.m_started && mb.m_awoken && mb.isActiveAndEnabled).ToArray();
                if (pending.Length == 0) return;
                foreach (var mb in pending)
                {
                    if (mb.m_started || !mb.isActiveAndEnabled) continue;
                    mb.m_started = true;
                    Call(mb, "Start");
                }
            }
        }

        static IEnumerable<MonoBehaviour> AllBehaviours()
        {
            foreach (var go in SceneObjects().ToArray())
                foreach (var c in go.m_components.ToArray())
                    if (c is MonoBehaviour mb && mb.IsAlive) yield return mb;
        }

        static void ForEachBehaviour(Action<MonoBehaviour> action)
        {
            foreach (var mb in AllBehaviours().ToArray())
                if (mb.m_started && mb.isActiveAndEnabled) action(mb);
        }

        static void RunInvokes()
        {
            foreach (var mb in AllBehaviours().Where(b => b.m_invokes.Count > 0 && b.gameObject.activeInHierarchy).ToArray())
                foreach (var inv in mb.m_invokes.ToArray())
                {
                    if (inv.Time > Time.time || !mb.IsAlive) continue;
                    if (inv.Repeat > 0) inv.Time += inv.Repeat; else mb.m_invokes.Remove(inv);
                    Call(mb, inv.Method);
                }
        }

        // ---- objects ----
        internal static void Register(GameObject go) { go.m_created = ++s_created; s_objects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects()
        {
            return s_objects.Where(g => !g.m_destroyed && !g.IsAsset);
        }

        internal static void ComponentAdded(Component c)
        {
            if (s_building == 0 && !c.gameObject.IsAsset) Sync(c.gameObject);
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (s_building == 0 && b.IsAlive && !b.gameObject.IsAsset) Sync(b.gameObject);
        }
        internal static void RefreshActivation(GameObject go)
        {
            if (s_building == 0 && !go.IsAsset && !go.m_destroyed) Sync(go);
        }

        /// <summary>Sends Awake/OnEnable/OnDisable so that every script's state matches its object's.</summary>
        static void Sync(GameObject go)
        {
            if (go.m_destroyed) return;
            bool active = go.activeInHierarchy;
            if (!active && go.m_wasActive)
                foreach (var c in go.m_components) if (c is MonoBehaviour mb) StopCoroutines(mb);
            go.m_wasActive = active;
            foreach (var c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.IsAlive) continue;
                if (active && !mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
                bool shouldEnable = mb.IsAlive && go.activeInHierarchy && mb.m_enabled;
                if (shouldEnable && !mb.m_enableSent) { mb.m_enableSent = true; Call(mb, "OnEnable"); }
                else if (!shouldEnable && mb.m_enableSent) { mb.m_enableSent = false; Call(mb, "OnDisable"); }
            }
            foreach (Transform child in go.transform.m_children.ToArray()) Sync(child.gameObject);
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in mb.m_coroutines) co.m_stopped = true;
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void RunDestroys()
        {
            var due = s_destroyQueue.Where(p => p.Value <= Time.time).ToList();
            s_destroyQueue.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due) if (p.Key) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) Retire(mb);
                c.gameObject.m_components.Remove(c);
                c.OnEngineDestroy();
            }
            else obj.OnEngineDestroy();
        }

        static void Retire(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            mb.m_invokes.Clear();
            if (mb.m_enableSent) { mb.m_enableSent = false; Call(mb, "OnDisable"); }
            if (mb.m_awoken) Call(mb, "OnDestroy");
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroyed) return;
            foreach (var c in go.m_components.ToArray()) if (c is MonoBehaviour mb && mb.IsAlive) Retire(mb);
            foreach (Transform child in go.transform.m_children.ToArray()) DestroyGameObject(child.gameObject);
            go.transform.SetParentRaw(null);
            go.OnEngineDestroy();
            s_objects.Remove(go);
        }

        // ---- scenes ----
        internal static void RequestScene(string name)
        {
            if (!s_sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            s_pendingScene = name;
        }

        static void LoadPendingScene()
        {
            string name = s_pendingScene;
            s_pendingScene = null;
            foreach (var go in SceneObjects().Where(g => g.transform.parent == null && !g.m_dontDestroy).ToArray()) DestroyGameObject(go);
            SceneManager.s_activeScene = new Scene(name);
            Time.SceneLoaded();
            Console.WriteLine("[scene] " + name);
            using (Building()) s_sceneBuilders[name]();
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            s_methods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a message by name as Unity does; an exception is logged, not thrown.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool argGiven = false)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                object result = m.Invoke(mb, ps.Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator e && mb.IsAlive && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            catch (ArgumentException ex) { Debug.LogException(ex); }
            return true;
        }

        /// <summary>Sends a message with an argument to every script on the object (OnTriggerEnter2D and the like).</summary>
        public static void Send(GameObject go, string message, object arg)
        {
            foreach (var c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Call(mb, message, arg, true);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner);
            co.m_stack.Push(routine);
            owner.m_coroutines.Add(co);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                if (co.m_stopped || !co.m_owner.IsAlive) { Finish(co); continue; }
                if (Ready(co, endOfFrame)) Advance(co);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || co.m_yieldFrame >= Time.frameCount) return false;
            switch (w)
            {
                case WaitForSeconds s: return Time.time >= co.m_resumeAt;
                case Coroutine c: return c.m_done;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation a: return a.isDone;
                // Yield null, WaitForFixedUpdate and any other value resume on a later frame,
                // after Update; unlike Unity, WaitForFixedUpdate is not tied to a physics step.
                default: return true;
            }
        }

        static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.m_stopped || !co.m_owner.IsAlive) { Finish(co); return; }
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
                if (!moved)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.m_stack.Push(nested); continue; }
                co.m_wait = y;
                co.m_yieldFrame = Time.frameCount;
                if (y is WaitForSeconds s) co.m_resumeAt = Time.time + s.m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            co.m_owner.m_coroutines.Remove(co);
        }
    }
}
