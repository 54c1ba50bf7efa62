// Stand-in for Unity's engine core (the engine is not rebuilt): object registry, life cycle, frame loop, coroutines, Invoke and deferred destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Life-cycle methods of one component type, found by name (any visibility, base classes too).
    internal sealed class LifeMethods
    {
        /// <summary>
        /// Only these messages are looked up, so OnApplicationFocus, OnGUI and physics or collision
        /// messages in game code are never called here, unlike in Unity, which sends them.
        /// </summary>
        public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, FixedUpdate, OnDestroy, OnApplicationQuit, OnApplicationPause;
    }

    internal sealed class InvokeEntry
    {
        public MonoBehaviour owner;
        public string name;
        public float time;
        public float repeat;
        public bool cancelled;
    }

    internal static class EngineCore
    {
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();   // live scene objects, creation order
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();      // live scene behaviours, creation order
        internal static readonly List<Behaviour> pendingStarts = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        internal static int assetMode;      // > 0 while Resources builds prefab assets (no scene, no life cycle)
        internal static int suspendLife;    // > 0 while Instantiate builds a copy (life cycle runs afterwards)
        [ThreadStatic] internal static GameObject constructingOwner;
        internal static bool quitRequested;
        internal static int nextInstanceId;

        static readonly Dictionary<Type, LifeMethods> lifeCache = new Dictionary<Type, LifeMethods>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static void ResetState()
        {
            foreach (var go in sceneObjects.ToArray())
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) c.m_Destroyed = true;
            }
            sceneObjects.Clear();
            behaviours.Clear();
            pendingStarts.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            assetMode = 0;
            suspendLife = 0;
            quitRequested = false;
        }

        // ---------- reflection ----------
        internal static LifeMethods GetLife(Type t)
        {
            lock (lifeCache)
            {
                if (lifeCache.TryGetValue(t, out var lm)) return lm;
                lm = new LifeMethods
                {
                    Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), OnDisable = FindMethod(t, "OnDisable", 0),
                    Start = FindMethod(t, "Start", 0), Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0),
                    FixedUpdate = FindMethod(t, "FixedUpdate", 0), OnDestroy = FindMethod(t, "OnDestroy", 0),
                    OnApplicationQuit = FindMethod(t, "OnApplicationQuit", 0), OnApplicationPause = FindMethod(t, "OnApplicationPause", 1),
                };
                lifeCache[t] = lm;
                return lm;
            }
        }

        // A method by name with the given parameter count, searched from the type up through its bases (any visibility).
        internal static MethodInfo FindMethod(Type t, string name, int paramCount)
        {
            for (var k = t; k != null && k != typeof(Object) && k != typeof(object); k = k.BaseType)
            {
                foreach (var m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount) return m;
            }
            return null;
        }

        internal static MethodInfo FindMethodCached(Type t, string name)
        {
            lock (methodCache)
            {
                if (!methodCache.TryGetValue((t, name), out var m)) methodCache[(t, name)] = m = FindMethod(t, name, 0);
                return m;
            }
        }

        // Calls a method, logging what the game code throws (as Unity does) instead of stopping the frame.
        internal static object SafeCall(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void SafeCall(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---------- registration / life cycle ----------
        internal static void Register(GameObject go)
        {
            if (go.m_IsAsset) return;
            go.m_SceneHandle = SceneManager.activeHandle;
            sceneObjects.Add(go);
        }

        internal static void RegisterComponent(Component c)
        {
            if (c is Behaviour b)
            {
                b.m_Life = GetLife(b.GetType());
                if (!c.gameObject.m_IsAsset) behaviours.Add(b);
            }
        }

        internal static bool IsLive(GameObject go) => go != null && !go.m_Destroyed && !go.m_IsAsset && go.activeInHierarchy;

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activity and enabled flag.
        internal static void UpdateState(Behaviour b)
        {
            if (b.m_Destroyed || suspendLife > 0) return;
            var go = b.gameObject;
            if (go == null || go.m_IsAsset) return;
            bool live = IsLive(go);
            if (live && !b.m_Awoken)
            {
                b.m_Awoken = true;
                if (b.m_Life.Awake != null) SafeCall(b, b.m_Life.Awake, null);
                if (b.m_Destroyed) return;
                live = IsLive(go);
            }
            bool want = live && b.m_Enabled;
            if (want && !b.m_OnEnabled)
            {
                b.m_OnEnabled = true;
                if (!b.m_Started && !b.m_StartQueued) { b.m_StartQueued = true; pendingStarts.Add(b); }
                if (b.m_Life.OnEnable != null) SafeCall(b, b.m_Life.OnEnable, null);
            }
            else if (!want && b.m_OnEnabled)
            {
                b.m_OnEnabled = false;
                if (b.m_Life.OnDisable != null) SafeCall(b, b.m_Life.OnDisable, null);
            }
            if (!IsLive(go) && b is MonoBehaviour mb) StopCoroutines(mb, null);
        }

        internal static void CollectSubtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            var ch = go.transform.m_Children;
            for (int i = 0; i < ch.Count; i++) CollectSubtree(ch[i].gameObject, into);
        }

        // Called when an object's activeInHierarchy may have changed: runs the life cycle over its subtree, parents first.
        internal static void HierarchyChanged(GameObject root)
        {
            if (suspendLife > 0 || root.m_IsAsset) return;
            var list = new List<GameObject>();
            CollectSubtree(root, list);
            foreach (var go in list)
            {
                if (go.m_Destroyed) continue;
                foreach (var c in go.m_Components.ToArray())
                    if (c is Behaviour b) UpdateState(b);
            }
        }

        // ---------- destroy ----------
        internal static void ScheduleDestroy(Object o, float t)
        {
            if (o is null || o.m_Destroyed) return;
            pendingDestroys.Add(new KeyValuePair<Object, float>(o, t > 0 ? Time.time + t : float.NegativeInfinity));
        }

        internal static void ProcessDestroys(bool all)
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = pendingDestroys.Where(p => all || p.Value <= Time.time).ToList();
                if (due.Count == 0) return;
                pendingDestroys.RemoveAll(p => due.Contains(p));
                foreach (var p in due) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.m_Destroyed) return;
            if (o is GameObject go) DestroyGameObject(go);
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c) DestroyComponent(c);
            else o.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.m_OnEnabled) { b.m_OnEnabled = false; if (b.m_Life.OnDisable != null) SafeCall(b, b.m_Life.OnDisable, null); }
                if (b.m_Awoken && b.m_Life.OnDestroy != null) SafeCall(b, b.m_Life.OnDestroy, null);
            }
            Forget(c);
            c.gameObject?.m_Components.Remove(c);
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is Behaviour b)
            {
                behaviours.Remove(b);
                pendingStarts.Remove(b);
                if (b is MonoBehaviour mb) { StopCoroutines(mb, null); CancelInvokes(mb, null); }
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            var list = new List<GameObject>();
            CollectSubtree(root, list);
            foreach (var go in list) go.m_BeingDestroyed = true;
            // OnDisable for what was enabled, then OnDestroy for what was awoken (Unity's order).
            foreach (var go in list)
                foreach (var c in go.m_Components.ToArray())
                    if (c is Behaviour b && b.m_OnEnabled && !b.m_Destroyed)
                    {
                        b.m_OnEnabled = false;
                        if (b.m_Life.OnDisable != null) SafeCall(b, b.m_Life.OnDisable, null);
                    }
            foreach (var go in list)
                foreach (var c in go.m_Components.ToArray())
                    if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed && b.m_Life.OnDestroy != null) SafeCall(b, b.m_Life.OnDestroy, null);
            var parent = root.transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(root.transform);
            root.transform.m_Parent = null;
            foreach (var go in list)
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) Forget(c);
                if (!go.m_IsAsset) sceneObjects.Remove(go);
            }
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!IsLive(owner.gameObject) || owner.m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.gameObject?.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void Step(Coroutine c)
        {
            if (c.done) return;
            if (c.owner != null && (c.owner.m_Destroyed || !IsLive(c.owner.gameObject))) { Finish(c); return; }
            bool more;
            c.running = true;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            finally { c.running = false; }
            if (c.done) return;   // stopped from inside
            if (!more) { Finish(c); return; }
            SetWait(c, c.routine.Current);
        }

        static void SetWait(Coroutine c, object y)
        {
            c.yieldFrame = Time.frameCount;
            c.wait = y;
            c.waitChild = null;
            c.kind = WaitKind.NextFrame;
            switch (y)
            {
                case null: break;
                case WaitForSeconds w: c.kind = WaitKind.Seconds; c.until = Time.time + w.m_Seconds; break;
                // No rendering happens here, so a WaitForEndOfFrame resumes right after LateUpdate
                // in the second coroutine pass, whereas Unity resumes it after the frame has been
                // rendered.
                case WaitForEndOfFrame _: c.kind = WaitKind.EndOfFrame; break;
                case Coroutine child:
                    if (!child.done) { c.kind = WaitKind.Child; c.waitChild = child; child.waiters.Add(c); }
                    break;
                case CustomYieldInstruction _: c.kind = WaitKind.Custom; break;
                case AsyncOperation _: c.kind = WaitKind.Custom; break;
                case IEnumerator e:
                    {
                        var child = new Coroutine { owner = c.owner, routine = e };
                        coroutines.Add(child);
                        c.kind = WaitKind.Child;
                        c.waitChild = child;
                        child.waiters.Add(c);
                        Step(child);
                        break;
                    }
            }
        }

        static bool StillWaiting(Coroutine c)
        {
            switch (c.wait)
            {
                case CustomYieldInstruction ci:
                    try { return ci.keepWaiting; } catch (Exception e) { Debug.LogException(e); return false; }
                case AsyncOperation op: return !op.isDone;
            }
            return false;
        }

        internal static void Finish(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            coroutines.Remove(c);
            foreach (var w in c.waiters.ToArray())
                if (!w.done && w.kind == WaitKind.Child && w.waitChild == c)
                {
                    w.kind = WaitKind.NextFrame;
                    if (!w.running) Step(w);
                }
            c.waiters.Clear();
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.ToArray())
                if (c.owner == owner && (which == null || which(c))) { c.done = true; coroutines.Remove(c); }
        }

        static void RunCoroutinePass(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.running) continue;
                bool go = false;
                switch (c.kind)
                {
                    case WaitKind.NextFrame: go = !endOfFrame && Time.frameCount > c.yieldFrame; break;
                    case WaitKind.Seconds: go = !endOfFrame && Time.frameCount > c.yieldFrame && Time.time >= c.until; break;
                    case WaitKind.Custom: go = !endOfFrame && Time.frameCount > c.yieldFrame && !StillWaiting(c); break;
                    case WaitKind.EndOfFrame: go = endOfFrame; break;
                }
                if (go) Step(c);
            }
        }

        // ---------- Invoke ----------
        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, name = name, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            foreach (var e in invokes.ToArray())
                if (e.owner == owner && (name == null || e.name == name)) { e.cancelled = true; invokes.Remove(e); }
        }

        static void RunInvokes()
        {
            foreach (var e in invokes.ToArray())
            {
                if (e.cancelled || Time.time < e.time) continue;
                if (e.owner.m_Destroyed) { invokes.Remove(e); continue; }
                if (e.repeat > 0) e.time += e.repeat; else invokes.Remove(e);
                var m = FindMethodCached(e.owner.GetType(), e.name);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called."); continue; }
                SafeCall(e.owner, m, null);
            }
        }

        // ---------- frame ----------
        static void CallAll(Func<LifeMethods, MethodInfo> pick, bool needStarted)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.m_Destroyed || !b.m_OnEnabled || needStarted && !b.m_Started) continue;
                var m = pick(b.m_Life);
                if (m != null) SafeCall(b, m, null);
            }
        }

        internal static void RunStarts()
        {
            for (int guard = 0; guard < 100 && pendingStarts.Count > 0; guard++)
            {
                bool progress = false;
                foreach (var b in pendingStarts.ToArray())
                {
                    if (b.m_Destroyed) { pendingStarts.Remove(b); continue; }
                    if (!b.m_OnEnabled) continue;
                    pendingStarts.Remove(b);
                    b.m_Started = true;
                    progress = true;
                    if (b.m_Life.Start == null) continue;
                    var r = SafeCall(b, b.m_Life.Start, null);
                    if (r is IEnumerator e && b is MonoBehaviour mb && !mb.m_Destroyed) StartCoroutine(mb, e, null);
                }
                if (!progress) break;
            }
        }

        internal static void Frame(float dt)
        {
            WWW.WaitForInFlight();
            Input.BeginFrame();
            Time.Advance(dt);
            // FixedUpdate runs exactly once per frame, whatever dt is, unlike Unity, which runs it
            // zero or more times per frame on a fixed timestep.
            CallAll(l => l.FixedUpdate, true);
            RunStarts();
            CallAll(l => l.Update, true);
            RunInvokes();
            RunCoroutinePass(false);
            CallAll(l => l.LateUpdate, true);
            RunCoroutinePass(true);
            ProcessDestroys(false);
            SceneManager.ProcessPendingLoads();
        }

        internal static void ApplicationPause(bool paused)
        {
            foreach (var b in behaviours.ToArray())
                if (!b.m_Destroyed && b.m_Life.OnApplicationPause != null) SafeCall(b, b.m_Life.OnApplicationPause, new object[] { paused });
        }

        internal static void ApplicationQuit()
        {
            foreach (var b in behaviours.ToArray())
                if (!b.m_Destroyed && b.m_Life.OnApplicationQuit != null) SafeCall(b, b.m_Life.OnApplicationQuit, null);
            PlayerPrefs.Save();
            quitRequested = true;
        }

        // ---------- assemblies and types ----------
        static bool assembliesLoaded;
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        // Loads Game.dll and the other dlls beside the program that use the engine, so their types can be found by name.
        internal static void EnsureAssemblies()
        {
            if (assembliesLoaded) return;
            assembliesLoaded = true;
            var stubsName = typeof(EngineCore).Assembly.GetName().Name;
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name), StringComparer.OrdinalIgnoreCase);
            string dir = AppContext.BaseDirectory;
            if (!Directory.Exists(dir)) return;
            foreach (var path in Directory.GetFiles(dir, "*.dll"))
            {
                var name = Path.GetFileNameWithoutExtension(path);
                if (loaded.Contains(name)) continue;
                try
                {
                    if (name != "Game" && !ReferencesAssembly(path, stubsName)) continue;
                    Assembly.Load(AssemblyName.GetAssemblyName(path));
                }
                catch (Exception) { }
            }
        }

        static bool ReferencesAssembly(string path, string refName)
        {
            using var fs = File.OpenRead(path);
            using var pe = new System.Reflection.PortableExecutable.PEReader(fs);
            if (!pe.HasMetadata) return false;
            var md = System.Reflection.Metadata.PEReaderExtensions.GetMetadataReader(pe);
            foreach (var h in md.AssemblyReferences)
                if (md.GetString(md.GetAssemblyReference(h).Name) == refName) return true;
            return false;
        }

        internal static IEnumerable<Assembly> EngineAssemblies()
        {
            EnsureAssemblies();
            var stubs = typeof(EngineCore).Assembly;
            var stubsName = stubs.GetName().Name;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                if (a == stubs || a.GetReferencedAssemblies().Any(n => n.Name == stubsName)) yield return a;
            }
        }

        internal static Type[] TypesOf(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        // A type by name: exact namespace-less match first, then MELNERIO.*, then UnityEngine.*, then a full name, then any type of that simple name.
        internal static Type FindType(string name, Type mustDerive = null)
        {
            lock (typeCache)
            {
                string key = name + "|" + mustDerive;
                if (typeCache.TryGetValue(key, out var cached)) return cached;
                var all = EngineAssemblies().SelectMany(TypesOf).Where(t => mustDerive == null || mustDerive.IsAssignableFrom(t)).ToList();
                Type found = all.FirstOrDefault(t => t.FullName == name && string.IsNullOrEmpty(t.Namespace))
                    ?? all.FirstOrDefault(t => t.FullName == "MELNERIO." + name)
                    ?? all.FirstOrDefault(t => t.FullName == "UnityEngine." + name)
                    ?? all.FirstOrDefault(t => t.FullName == name || t.FullName?.Replace('+', '.') == name)
                    ?? all.FirstOrDefault(t => t.Name == name);
                typeCache[key] = found;
                return found;
            }
        }
    }
}
