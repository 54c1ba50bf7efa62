// Stand-in for Unity's GameObject (the engine is not rebuilt): components, activity, tags, Find and messages by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_BeingDestroyed;
        internal int m_SceneHandle;
        Transform m_Transform;
        string m_Tag = "Untagged";
        int m_Layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            m_Name = name ?? "";
            m_IsAsset = EngineCore.assetMode > 0;
            m_Transform = (Transform)CreateComponent(typeof(Transform));
            EngineCore.Register(this);
            if (components != null) foreach (var t in components) AddComponent(t);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.gameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }
        public bool isStatic { get; set; }
        /// <summary>
        /// In this stub, any string is accepted and null or empty becomes "Untagged". Unity instead
        /// rejects a tag that is not defined in the tag manager.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        /// <summary>
        /// In this stub, any int is stored. Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get => m_Layer; set => m_Layer = value; }
        public Scene scene => SceneManager.SceneOfHandle(m_SceneHandle);
        /// <summary>
        /// This stub only compares strings. Unity also reports an error when the tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            EngineCore.HierarchyChanged(this);
        }
        [Obsolete] public void SetActiveRecursively(bool state)
        {
            foreach (var t in m_Transform.GetComponentsInChildren<Transform>(true)) t.gameObject.m_ActiveSelf = state;
            EngineCore.HierarchyChanged(this);
        }

        // ----- components -----
        internal Component CreateComponent(Type type)
        {
            var prev = EngineCore.constructingOwner;
            EngineCore.constructingOwner = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            finally { EngineCore.constructingOwner = prev; }
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineCore.RegisterComponent(c);
            return c;
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: " + componentType + " is not a component type");
                return null;
            }
            if (componentType == typeof(Transform)) return m_Transform;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && GetComponent(t) == null && !t.IsAbstract) AddComponent(t);
            var c = CreateComponent(componentType);
            if (c is Behaviour b) EngineCore.UpdateState(b);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(string className) => AddComponent(EngineCore.FindType(className, typeof(Component)));

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type)
        {
            foreach (var c in m_Components)
                for (var t = c.GetType(); t != null && !c.m_Destroyed; t = t.BaseType)
                    if (t.Name == type || t.FullName == type) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public Component[] GetComponents(Type type) => m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public void GetComponents(Type type, List<Component> results) { results.Clear(); results.AddRange(GetComponents(type)); }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => ComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component[] GetComponentsInChildren(Type type) => ComponentsInChildren(type, false).ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => ComponentsInChildren(type, includeInactive).ToArray();
        public T[] GetComponentsInChildren<T>() => ComponentsInChildren(typeof(T), false).Cast<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>()); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive) => ComponentsInParent(type, includeInactive).FirstOrDefault();
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T), false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) => ComponentsInParent(type, includeInactive).ToArray();
        public T[] GetComponentsInParent<T>() => ComponentsInParent(typeof(T), false).Cast<T>().ToArray();
        public T[] GetComponentsInParent<T>(bool includeInactive) => ComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInParent<T>(includeInactive)); }

        // Depth first, self first; inactive objects (and what is under them) only when asked.
        internal IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var ch in m_Transform.m_Children.ToArray())
            {
                if (!includeInactive && !ch.gameObject.m_ActiveSelf) continue;
                foreach (var c in ch.gameObject.ComponentsInChildren(type, includeInactive)) yield return c;
            }
        }

        internal IEnumerable<Component> ComponentsInParent(Type type, bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                var go = t.gameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ----- messages -----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            for (var t = m_Transform; t != null; t = t.m_Parent) any |= t.gameObject.Deliver(methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            var list = new List<GameObject>();
            EngineCore.CollectSubtree(this, list);
            bool any = false;
            foreach (var go in list) any |= go.Deliver(methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // Calls the named method on every MonoBehaviour of this active object; true if one had it.
        internal bool Deliver(string methodName, object value)
        {
            if (m_Destroyed || !activeInHierarchy) return false;
            bool any = false;
            foreach (var c in m_Components.ToArray())
            {
                if (c.m_Destroyed || !(c is MonoBehaviour)) continue;
                var m = MessageTarget(c.GetType(), methodName, value);
                if (m == null) continue;
                any = true;
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
                EngineCore.SafeCall(c, m, args);
            }
            return any;
        }

        static readonly Dictionary<(Type, string, Type), MethodInfo> s_MessageCache = new Dictionary<(Type, string, Type), MethodInfo>();

        static MethodInfo MessageTarget(Type t, string name, object value)
        {
            var key = (t, name, value?.GetType());
            lock (s_MessageCache)
            {
                if (!s_MessageCache.TryGetValue(key, out var m)) s_MessageCache[key] = m = FindMessageTarget(t, name, value);
                return m;
            }
        }

        static MethodInfo FindMessageTarget(Type t, string name, object value)
        {
            MethodInfo zero = null, loose = null;
            for (var k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                foreach (var m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 1)
                    {
                        if (value != null && ps[0].ParameterType.IsInstanceOfType(value)) return m;
                        if (value == null) loose ??= m;
                    }
                    else if (ps.Length == 0) zero ??= m;
                }
            return value == null ? zero ?? loose : zero;
        }

        // ----- find -----
        // By name over active scene objects, or by 'a/b/c' path (a leading '/' anchors at a root).
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in EngineCore.sceneObjects.ToArray())
            {
                if (go.m_Destroyed || go.m_Name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                var t = go.m_Transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.m_Parent;
                    ok = t != null && t.gameObject.m_Name == parts[i];
                }
                if (ok && rooted && t.m_Parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// In this stub, an undefined tag gives an empty array, or null from FindGameObjectWithTag.
        /// Unity throws a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineCore.sceneObjects.Where(g => !g.m_Destroyed && g.m_Tag == tag && g.activeInHierarchy).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            // In this stub, every type but Sphere gets a BoxCollider. Unity gives Capsule and
            // Cylinder a CapsuleCollider and gives Plane and Quad a MeshCollider.
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>(); else go.AddComponent<BoxCollider>();
            return go;
        }
    }

    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }
}
