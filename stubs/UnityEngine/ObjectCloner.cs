// Stand-in for Unity's Instantiate (the engine is not rebuilt): deep copy of a hierarchy with its components and the field values Unity carries over, references inside re-pointed at the copies.
#pragma warning disable SYSLIB0050 // [Serializable]/[NonSerialized] are read as Unity reads them
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal sealed class ObjectCloner
    {
        readonly Dictionary<object, object> m_Map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null) return CloneAsset(original);

            var cl = new ObjectCloner();
            GameObject root;
            EngineCore.suspendLife++;
            try
            {
                root = cl.CreateTree(srcRoot, null);
                root.m_Name = srcRoot.m_Name + "(Clone)";
                foreach (var pair in cl.m_Map.ToArray())
                    if (pair.Key is Component sc && !(sc is Transform)) cl.CopyFields(sc, pair.Value, sc.GetType());
                if (parent != null) root.transform.SetParent(parent, worldSpace);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally { EngineCore.suspendLife--; }
            EngineCore.HierarchyChanged(root);
            return (Object)cl.m_Map[original];
        }

        GameObject CreateTree(GameObject src, Transform parent)
        {
            var go = new GameObject(src.m_Name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            var t = go.transform;
            t.m_LocalPosition = src.transform.m_LocalPosition;
            t.m_LocalRotation = src.transform.m_LocalRotation;
            t.m_LocalScale = src.transform.m_LocalScale;
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            m_Map[src] = go;
            m_Map[src.transform] = t;
            foreach (var c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = go.CreateComponent(c.GetType());
                if (copy == null) continue;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                m_Map[c] = copy;
            }
            foreach (var ch in src.transform.m_Children.ToArray()) CreateTree(ch.gameObject, t);
            return go;
        }

        // The fields Unity carries over, from the type down to (not including) the engine's own bookkeeping classes: all of
        // an engine component's state; of a script or a plain class, the public and [SerializeField] fields (not readonly
        // or [NonSerialized]) of a type Unity serializes.
        static FieldInfo[] FieldsOf(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var f)) return f;
                bool engine = typeof(Component).IsAssignableFrom(type) && !typeof(MonoBehaviour).IsAssignableFrom(type);
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
                    foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!fi.IsNotSerialized && (engine || (fi.IsPublic || fi.IsDefined(typeof(SerializeField), false)) && !fi.IsInitOnly && Serialized(fi.FieldType)))
                            list.Add(fi);
                return s_Fields[type] = list.ToArray();
            }
        }

        // Primitives, enums, strings, engine objects and values, [Serializable] classes and structs of the program's own, and
        // arrays and lists of them.
        static bool Serialized(Type type)
        {
            // Arrays and lists of lists pass here, because the element type is checked again;
            // Unity does not serialize nested containers such as jagged arrays or a List of Lists,
            // so those fields would not be carried over there.
            if (type.IsArray) return type.GetArrayRank() == 1 && Serialized(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(type.GetGenericArguments()[0]);
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsValueType && type.Namespace == "UnityEngine") return true;
            return (type.Attributes & TypeAttributes.Serializable) != 0 && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type)
                && (type.Namespace == null || !type.Namespace.StartsWith("System"));
        }

        void CopyFields(object src, object dst, Type type)
        {
            foreach (var f in FieldsOf(type))
            {
                object v;
                try { v = f.GetValue(src); } catch (Exception) { continue; }
                if (TryCloneValue(v, out var copy))
                {
                    try { f.SetValue(dst, copy); } catch (Exception) { }
                }
            }
        }

        // Engine objects map to their copies (or stay shared when outside the copied tree); arrays and List<T> are copied;
        // [Serializable] plain classes are deep-copied; delegates and other framework containers keep the copy's own
        // constructor value, as Unity does not carry them over.
        bool TryCloneValue(object v, out object result)
        {
            result = v;
            // A null field stays null in the copy. Unity's serializer instead gives a null field
            // of a serializable class type a fresh instance.
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return true;
            if (v is Object uo) { result = m_Map.TryGetValue(uo, out var m) ? m : uo; return true; }
            if (v is Delegate) return false;
            var type = v.GetType();
            if (type.IsValueType)
            {
                if (type.Namespace == "UnityEngine" || type.IsPrimitive) return true;
                object boxed = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(v, boxed, type);
                result = boxed;
                return true;
            }
            // A plain object met twice maps to the same copy here, so shared references and cycles
            // survive cloning. Unity serializes such classes inline, so two fields that point at
            // one object get two separate copies.
            if (m_Map.TryGetValue(v, out var done)) { result = done; return true; }
            if (v is Array arr)
            {
                var na = Array.CreateInstance(type.GetElementType(), arr.Length);
                m_Map[v] = na;
                for (int i = 0; i < arr.Length; i++)
                    if (TryCloneValue(arr.GetValue(i), out var e)) na.SetValue(e, i);
                result = na;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                m_Map[v] = nl;
                foreach (var item in (IList)v) nl.Add(TryCloneValue(item, out var e) ? e : null);
                result = nl;
                return true;
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return !(v is IEnumerable);
            if ((type.Attributes & TypeAttributes.Serializable) != 0)
            {
                object copy;
                try { copy = Activator.CreateInstance(type, true); }
                catch (Exception) { copy = RuntimeHelpers.GetUninitializedObject(type); }
                m_Map[v] = copy;
                CopyFields(v, copy, type);
                result = copy;
                return true;
            }
            return true;   // other plain objects are shared
        }

        // Assets (textures, materials, text...): a shallow copy of the object's fields.
        static Object CloneAsset(Object original)
        {
            var type = original.GetType();
            Object copy;
            try { copy = (Object)Activator.CreateInstance(type, true); }
            catch (Exception) { copy = (Object)RuntimeHelpers.GetUninitializedObject(type); }
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, f.GetValue(original));
            copy.m_Name = original.m_Name + "(Clone)";
            return copy;
        }
    }
}
