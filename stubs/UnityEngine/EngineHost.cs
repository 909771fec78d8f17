// Stand-in for the Unity engine's player loop: plain, in memory. Not an engine class: this is the
// host API the player and the tests drive. It keeps the live objects, runs the lifecycle messages
// and the frames, and destroys objects and loads scenes at the end of a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Set by the player: creates the scene's objects by name. Called by SceneManager at
        /// the end of the frame of LoadScene, with Awake/OnEnable held back until it returns.</summary>
        public static Action<string> SceneBuilder;
        /// <summary>Raised once a frame after coroutines and before LateUpdate (DOTween steps its tweens here).</summary>
        public static event Action FrameTick;
        /// <summary>Every exception a script threw inside the engine's calls (logged, and the frame went
        /// on, as in the engine).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        static readonly List<ScriptableObject> s_scriptableObjects = new List<ScriptableObject>();
        static readonly List<(Object obj, double due, int frame)> s_pendingDestroy = new List<(Object, double, int)>();
        static int s_suspend;
        static bool s_inStep;

        internal static double s_time;
        internal static float s_deltaTime, s_unscaledDeltaTime, s_timeScale = 1f;
        internal static int s_frameCount;
        internal const double TimeEpsilon = 1e-5;

        /// <summary>Every live (not destroyed) GameObject in a scene (DontDestroyOnLoad ones too, prefab
        /// assets not), in creation order.</summary>
        public static IEnumerable<GameObject> GameObjects => s_gameObjects.Where(g => !g.m_destroyed && g.InScene).ToArray();
        /// <summary>Every instance made by ScriptableObject.CreateInstance and not destroyed.</summary>
        public static IReadOnlyList<ScriptableObject> ScriptableObjects => s_scriptableObjects.Where(s => !s.m_destroyed).ToList();

        /// <summary>A prefab asset: a root outside every scene, never awake, never found, kept across
        /// loads (a RectTransform in the list replaces the Transform). Objects SetParent under it are
        /// part of it; components added to them afterwards run no message.</summary>
        public static GameObject NewPrefab(string name, params Type[] components)
        {
            var go = new GameObject(name, true) { m_isAsset = true };
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>Runs the scene builder with Awake/OnEnable held back, then wakes every active scene
        /// object that is not awake yet, in creation order (as a scene load does).</summary>
        internal static void Build(Action build)
        {
            s_suspend++;
            try { build(); }
            finally
            {
                s_suspend--;
                if (s_suspend == 0)
                    foreach (var go in s_gameObjects.ToArray())
                        if (go.activeInHierarchy) Wake(go);
            }
        }

        /// <summary>One frame of 1/Application.targetFrameRate seconds (1/60 while unset): Start for new
        /// behaviours, FixedUpdate (not while timeScale is 0), Update, coroutines, FrameTick,
        /// LateUpdate, end-of-frame coroutines, then due destroys and a pending scene load.</summary>
        public static void Step()
        {
            if (s_inStep) return;
            s_inStep = true;
            try
            {
                float dt = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;
                s_frameCount++;
                s_unscaledDeltaTime = dt;
                s_deltaTime = dt * s_timeScale;
                s_time += s_deltaTime;

                RunStarts();
                if (s_timeScale > 0f) Broadcast("FixedUpdate");
                Broadcast("Update");
                Coroutines.Resume(false);
                Guard(() => FrameTick?.Invoke(), "FrameTick");
                Broadcast("LateUpdate");
                Coroutines.Resume(true);
                ProcessDestroys();
                SceneManagement.SceneManager.ProcessPendingLoad();
                s_behaviours.RemoveAll(b => b.m_destroyed);
                s_gameObjects.RemoveAll(g => g.m_destroyed);
            }
            finally { s_inStep = false; }
        }

        // ---------------- registry ----------------
        internal static void RegisterGameObject(GameObject go) => s_gameObjects.Add(go);
        internal static void RegisterComponent(Component c) { if (c is Behaviour b) s_behaviours.Add(b); }
        internal static void RegisterScriptableObject(ScriptableObject so) => s_scriptableObjects.Add(so);

        // ---------------- lifecycle ----------------
        /// <summary>Awake (once) and OnEnable for the behaviours of an active object, unless held back.</summary>
        internal static void Wake(GameObject go)
        {
            if (s_suspend > 0) return;
            foreach (var c in go.m_components.ToArray())
            {
                if (c is not Behaviour b || b.m_destroyed || !go.activeInHierarchy) continue;
                if (!b.m_awoken) { b.m_awoken = true; SendMessage(b, "Awake"); }
                if (b.m_enabled && !b.m_live && !b.m_destroyed && go.activeInHierarchy) { b.m_live = true; SendMessage(b, "OnEnable"); }
            }
        }

        static void Sleep(GameObject go)
        {
            foreach (var c in go.m_components.ToArray())
            {
                if (c is not Behaviour b) continue;
                if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
                if (b.m_live) { b.m_live = false; SendMessage(b, "OnDisable"); }
            }
        }

        /// <summary>Runs a change of activation or parent, then OnDisable for the objects it turned off
        /// (and their coroutines stop) and Awake/OnEnable for the ones it turned on.</summary>
        internal static void ChangeActivation(GameObject go, Action change)
        {
            var before = go.m_transform.Subtree().Where(g => g.activeInHierarchy).ToHashSet();
            change();
            foreach (var g in go.m_transform.Subtree().ToArray())
            {
                bool now = g.activeInHierarchy;
                if (before.Contains(g) && !now) Sleep(g);
                else if (!before.Contains(g) && now) Wake(g);
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                bool any = false;
                foreach (var b in s_behaviours.ToArray())
                {
                    if (b.m_started || !b.m_live || b.m_destroyed) continue;
                    b.m_started = true;
                    any = true;
                    object r = SendMessage(b, "Start");
                    if (r is System.Collections.IEnumerator e && b is MonoBehaviour mb && b.m_live) mb.StartCoroutine(e);
                }
                if (!any) return;
            }
        }

        static void Broadcast(string message)
        {
            foreach (var b in s_behaviours.ToArray())
                if (b.m_live && b.m_started && !b.m_destroyed) SendMessage(b, message);
        }

        // ---------------- messages ----------------
        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls the parameterless method of that name (any access, declared anywhere up the
        /// class chain) if the object has one; exceptions are logged.</summary>
        internal static object SendMessage(Object target, string message)
        {
            var type = target.GetType();
            if (!s_messages.TryGetValue((type, message), out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_messages[(type, message)] = m;
            }
            if (m == null) return null;
            object result = null;
            Guard(() => result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null), $"{type.Name}.{message}");
            return result;
        }

        static void Guard(Action a, string where)
        {
            try { a(); }
            catch (Exception e) { LogException(e, where); }
        }

        static readonly HashSet<string> s_logged = new HashSet<string>();
        internal static void LogException(Exception e, string where)
        {
            if (e is TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
            if (Errors.Count < 1000) Errors.Add(e);
            if (s_logged.Add(where + e.Message)) Log($"{where}: {e}");
        }
        internal static void Log(string message) => Console.Error.WriteLine("[engine] " + message);

        // ---------------- destruction ----------------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!Object.Alive(obj)) return;
            s_pendingDestroy.Add((obj, s_time + Math.Max(0f, t), t > 0f ? -1 : s_frameCount));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 64; guard++)
            {
                var due = s_pendingDestroy.Where(p => p.frame >= 0 || s_time + TimeEpsilon >= p.due).ToList();
                if (due.Count == 0) return;
                s_pendingDestroy.RemoveAll(p => due.Contains(p));
                foreach (var p in due) DestroyNow(p.obj);
            }
        }

        /// <summary>OnDisable then OnDestroy (children too); afterwards the object equals null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            switch (obj)
            {
                case GameObject go:
                {
                    var all = go.m_transform.Subtree().ToArray();
                    foreach (var g in all) if (g.activeInHierarchy) Sleep(g);
                    foreach (var g in all)
                        foreach (var c in g.m_components.ToArray())
                            if (c is Behaviour b && b.m_awoken && !b.m_destroyed) SendMessage(b, "OnDestroy");
                    go.m_transform.m_parent?.m_children.Remove(go.m_transform);
                    foreach (var g in all)
                    {
                        foreach (var c in g.m_components) { c.m_destroyed = true; if (c is MonoBehaviour mb) Coroutines.StopAll(mb); }
                        g.m_destroyed = true;
                    }
                    break;
                }
                case Transform:
                    Log("Can't destroy a Transform; destroy its GameObject instead.");
                    break;
                case Component c:
                {
                    if (c is Behaviour b)
                    {
                        if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
                        if (b.m_live) { b.m_live = false; SendMessage(b, "OnDisable"); }
                        if (b.m_awoken) SendMessage(b, "OnDestroy");
                    }
                    c.m_destroyed = true;
                    c.m_gameObject?.m_components.Remove(c);
                    break;
                }
                default:
                    SendMessage(obj, "OnDisable");
                    SendMessage(obj, "OnDestroy");
                    obj.m_destroyed = true;
                    break;
            }
        }

        /// <summary>Scene load: destroys every scene root not kept by DontDestroyOnLoad.</summary>
        internal static void UnloadScene()
        {
            foreach (var go in s_gameObjects.ToArray())
                if (!go.m_destroyed && go.m_transform.m_parent is null && !go.m_isAsset && !go.m_dontDestroy) DestroyNow(go);
            s_pendingDestroy.RemoveAll(p => !Object.Alive(p.obj));
        }
    }
}
