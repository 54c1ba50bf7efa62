// Stand-in for Unity's Object (the engine is not rebuilt): identity, `== null` after Destroy, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public class Object
    {
        internal bool m_Destroyed;
        internal string m_Name = "";
        readonly int m_InstanceId = System.Threading.Interlocked.Increment(ref EngineCore.nextInstanceId);

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => m_InstanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => m_InstanceId;
        public override bool Equals(object other)
        {
            if (other is null) return IsNull(this);
            if (other is Object o) return ReferenceEquals(this, o) || IsNull(this) && IsNull(o);
            return false;
        }

        static bool IsNull(Object o) => o is null || o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return false;
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        // ----- destroy -----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => EngineCore.ScheduleDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => EngineCore.DestroyNow(obj);
        /// <summary>
        /// allowDestroyingAssets is ignored, so any object goes to EngineCore.DestroyNow. Unity
        /// refuses to destroy an asset through DestroyImmediate unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => EngineCore.DestroyNow(obj);
        public static void DestroyObject(Object obj) => Destroy(obj, 0f);
        public static void DestroyObject(Object obj, float t) => Destroy(obj, t);

        // Kept through scene loads: applies to the object's root.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go = go.transform.root.gameObject;
            go.m_SceneHandle = SceneManagement.SceneManager.DontDestroyHandle;
        }

        // ----- instantiate -----
        public static Object Instantiate(Object original) => ObjectCloner.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => ObjectCloner.Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => ObjectCloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => ObjectCloner.Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => ObjectCloner.Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        // ----- find (live scene objects on active GameObjects) -----
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type, bool includeInactive) => FindAll(type, includeInactive).FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object[] FindObjectsOfType(Type type) => FindAll(type, false).ToArray();
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) => FindAll(type, includeInactive).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => FindAll(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => FindAll(typeof(T), includeInactive).Cast<T>().ToArray();

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (var go in EngineCore.sceneObjects.ToArray())
            {
                if (go.m_Destroyed || !includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
    }
}
