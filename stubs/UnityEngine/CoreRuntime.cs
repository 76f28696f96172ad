// Stand-in for the Unity engine: the player loop. The scene's objects, the MonoBehaviour lifecycle,
// frames (Start, Update, coroutines, Invoke, LateUpdate, end of frame, destruction) and the simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class Runtime
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static event Action Quitting;

        internal static void Register(GameObject go) => objects.Add(go);
        public static IEnumerable<GameObject> Roots() => objects.Where(g => !g.destroyed && g.transform.parent == null && !g.assetSelf).ToArray();
        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed && !g.IsAsset).ToArray();
        internal static IEnumerable<Object> FindObjects(Type type) =>
            objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.GetComponents(type)).Cast<Object>().ToArray();

        // Clears the scene and the clock, for a fresh start (tests).
        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            Input.ResetInputAxes();
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); doomed.Clear(); Errors.Clear();
            Quitting = null;
            Time.Reset();
            PlayerPrefs.Forget();
        }

        internal static void Added(Behaviour b)
        {
            if (!(b is MonoBehaviour m)) return;
            behaviours.Add(m);
            if (m.gameObject.activeInHierarchy) Wake(m);
        }

        static void Wake(MonoBehaviour m)
        {
            if (!m.awoken) { m.awoken = true; Messages.Send(m, "Awake", null); }
            if (m.enabled && !m.enabledCalled && !m.destroyed && m.gameObject.activeInHierarchy) { m.enabledCalled = true; Messages.Send(m, "OnEnable", null); }
        }
        static void Sleep(MonoBehaviour m)
        {
            if (m.enabledCalled) { m.enabledCalled = false; Messages.Send(m, "OnDisable", null); }
        }

        internal static void EnabledChanged(MonoBehaviour m)
        {
            if (!m.gameObject.activeInHierarchy) return;
            if (m.enabled) Wake(m); else Sleep(m);
        }

        /// <summary>
        /// This stub does nothing here, while Unity sends OnTransformParentChanged to the
        /// components of a reparented object.
        /// </summary>
        internal static void ParentChanged(GameObject go, bool becameRoot) { }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            foreach (var g in go.Walk(true).ToArray())
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour m && !m.destroyed && behaviours.Contains(m))
                    {
                        if (now && g.activeInHierarchy) Wake(m);
                        else if (!now) { Sleep(m); m.StopAllCoroutines(); }
                    }
        }

        internal static void QueueDestroy(Object obj, float delay) => doomed.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                    foreach (var c in go.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
                    go.transform.SetParent(null, false);
                    go.transform.destroyed = true;
                    go.destroyed = true;
                    objects.Remove(go);
                    break;
                // Destroying a Transform here destroys its whole GameObject, while Unity refuses
                // to destroy a Transform and logs an error instead.
                case Transform t:
                    DestroyNow(t.gameObject);
                    break;
                case Component c:
                    if (c is MonoBehaviour m)
                    {
                        if (m.gameObject.activeInHierarchy) Sleep(m);
                        m.StopAllCoroutines(); m.CancelInvoke();
                        if (m.awoken) Messages.Send(m, "OnDestroy", null);
                        behaviours.Remove(m);
                    }
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    if (obj is ScriptableObject) Messages.Send(obj, "OnDestroy", null);
                    obj.destroyed = true;
                    break;
            }
        }

        static bool Runs(MonoBehaviour m) => !m.destroyed && m.enabled && m.gameObject.activeInHierarchy;

        // One frame of the player loop, advancing the clock by dt seconds.
        public static void Step(float dt)
        {
            // Unlike Unity, this frame never calls FixedUpdate and steps no physics, whatever
            // fixedDeltaTime holds. After the clock moves, up to ten passes call Start, so that
            // behaviours added or enabled by another Start also start in the same frame. Then come
            // Update, due Invoke calls, coroutines, LateUpdate, end-of-frame coroutines and, last,
            // the destructions whose time has come.
            Time.Advance(dt);
            for (int pass = 0; pass < 10; pass++)
            {
                var toStart = behaviours.Where(m => !m.started && Runs(m)).ToArray();
                if (toStart.Length == 0) break;
                foreach (var m in toStart)
                {
                    if (m.started || !Runs(m)) continue;
                    m.started = true;
                    if (Messages.Call(m, "Start", null) is IEnumerator e) m.StartCoroutine(e);
                }
            }
            foreach (var m in behaviours.ToArray()) if (m.started && Runs(m)) Messages.Send(m, "Update", null);
            RunInvokes();
            RunCoroutines(false);
            foreach (var m in behaviours.ToArray()) if (m.started && Runs(m)) Messages.Send(m, "LateUpdate", null);
            RunCoroutines(true);
            foreach (var d in doomed.Where(d => d.at <= Time.time).ToArray())
            {
                doomed.Remove(d);
                if (!d.obj.destroyed) DestroyNow(d.obj);
            }
        }

        static void RunInvokes()
        {
            foreach (var m in behaviours.ToArray())
            {
                if (m.invokes.Count == 0 || m.destroyed || !m.gameObject.activeInHierarchy) continue;
                foreach (var inv in m.invokes.ToArray())
                {
                    if (inv.at > Time.time || !m.invokes.Contains(inv)) continue;
                    m.invokes.Remove(inv);
                    if (inv.repeat >= 0) m.invokes.Add((inv.method, inv.at + Math.Max(inv.repeat, 0.0001f), inv.repeat));
                    Messages.Send(m, inv.method, null);
                }
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed) { coroutines.Remove(c); c.owner.coroutines.Remove(c); continue; }
                if (c.Ready(endOfFrame)) c.Advance();
            }
        }

        // Runs frames of dt seconds until the clock has moved by the given time.
        public static void Run(float seconds, float dt = 0.1f)
        {
            float end = Time.time + seconds;
            do Step(Math.Min(dt, Math.Max(end - Time.time, 0.0001f))); while (Time.time < end - 0.00001f);
        }

        // The application quits: OnApplicationQuit on every live behaviour, then PlayerPrefs are saved.
        public static void Quit()
        {
            foreach (var m in behaviours.ToArray()) if (!m.destroyed) Messages.Send(m, "OnApplicationQuit", null);
            Quitting?.Invoke();
            PlayerPrefs.Save();
        }

        internal static void Report(Exception ex) { Errors.Add(ex); Console.Error.WriteLine(ex); }
    }

    // Calls the engine's messages (Awake, Update, SendMessage, Invoke...) by name, as Unity does, private ones included.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo[] Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetMethods(Flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
                    && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())));
            return cache[(type, name)] = list.ToArray();
        }

        internal static object Call(object target, string name, object arg)
        {
            foreach (var m in Find(target.GetType(), name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 1 && (arg == null ? ps[0].ParameterType.IsValueType : !ps[0].ParameterType.IsInstanceOfType(arg))) continue;
                try { return m.Invoke(target, ps.Length == 0 ? null : new[] { arg }); }
                catch (TargetInvocationException ex) { Runtime.Report(ex.InnerException); return null; }
            }
            return null;
        }

        internal static bool Send(object target, string name, object arg)
        {
            var found = Find(target.GetType(), name);
            if (found.Length == 0) return false;
            Call(target, name, arg);
            return true;
        }
    }
}
