// Stand-in for Unity's Resources (the engine is not rebuilt): loads from overlay folders, then the output's Resources folder; .prefab layouts give prefab assets, text files give TextAssets, art gives blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_TextExt = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml", ".md" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.Ordinal);

        internal static void ClearCache() { lock (s_Cache) s_Cache.Clear(); }

        static IEnumerable<string> Roots()
        {
            foreach (var o in EngineHost.ResourceOverlays) if (!string.IsNullOrEmpty(o)) yield return o;
            yield return EngineHost.ResourcesRoot;
        }

        // The first file for path + one of the extensions, overlays first.
        internal static string FindFile(string path, IEnumerable<string> extensions)
        {
            path = (path ?? "").Replace('\\', '/').TrimStart('/');
            foreach (var root in Roots())
                foreach (var ext in extensions)
                {
                    var f = Path.Combine(root, path + ext);
                    if (File.Exists(f)) return f;
                }
            return null;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            var type = systemTypeInstance ?? typeof(Object);
            string last = path.Replace('\\', '/').TrimEnd('/').Split('/').Last();
            bool wantsGameObject = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (type == typeof(Object) || wantsGameObject)
            {
                var prefab = FindFile(path, new[] { ".prefab" });
                if (prefab != null)
                {
                    var go = (GameObject)Cached(prefab, () => LoadPrefab(path, prefab));
                    if (go == null) return null;
                    if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                    return go;
                }
            }
            if (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type))
            {
                var text = FindFile(path, s_TextExt);
                if (text != null) return Cached(text, () => new TextAsset(last, File.ReadAllBytes(text)));
                if (type != typeof(Object)) return null;
            }
            if (typeof(Component).IsAssignableFrom(type)) return null;
            // Untyped missing art is a texture, unless its path names a prefab or an effect.
            if (type == typeof(Object) && !System.Text.RegularExpressions.Regex.IsMatch(path, "Prefab|Fx", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) type = typeof(Texture2D);
            // For a path with no asset, Unity returns null, while this stub hands back a
            // placeholder of the asked type, or a blank GameObject.
            if (type == typeof(Object) || type == typeof(GameObject)) return Cached(path + "|GameObject", () => Placeholder(last));
            if (type.IsAbstract || type.IsInterface || type == typeof(Transform)) return null;
            // Art and other assets: a blank object of the asked type named after the path.
            return Cached(path + "|" + type.FullName, () =>
            {
                try
                {
                    var o = (Object)Activator.CreateInstance(type, true);
                    o.m_Name = last;
                    return o;
                }
                catch (Exception e) { Debug.LogWarning("Resources.Load: no placeholder for " + type.Name + ": " + e.Message); return null; }
            });
        }

        static Object Cached(string key, Func<Object> make)
        {
            lock (s_Cache)
                if (s_Cache.TryGetValue(key, out var cached) && !cached.m_Destroyed) return cached;
            var o = make();
            if (o != null) lock (s_Cache) s_Cache[key] = o;
            return o;
        }

        // A blank prefab: one empty object named after the path.
        static GameObject Placeholder(string name)
        {
            EngineCore.assetMode++;
            try { return new GameObject(name); }
            finally { EngineCore.assetMode--; }
        }

        static GameObject LoadPrefab(string path, string file)
        {
            try { return PrefabLayout.Parse(File.ReadAllText(file), path); }
            catch (Exception e) { Debug.LogError("Prefab layout " + file + ": " + e.Message); return null; }
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        // Every asset in the folder (and below) that loads as the type.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            var names = new SortedSet<string>(StringComparer.Ordinal);
            foreach (var root in Roots())
            {
                var dir = Path.Combine(root, path);
                if (!Directory.Exists(dir)) continue;
                foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    var rel = Path.GetRelativePath(root, f).Replace('\\', '/');
                    names.Add(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
                }
            }
            var list = new List<Object>();
            foreach (var n in names)
            {
                bool known = FindFile(n, new[] { ".prefab" }.Concat(s_TextExt)) != null;
                if (!known && systemTypeInstance == typeof(Object)) continue;
                var o = Load(n, systemTypeInstance);
                if (o != null && systemTypeInstance.IsInstanceOfType(o)) list.Add(o);
            }
            return list.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The load runs to its end here and the request is completed before it is returned,
            // while in Unity the load goes on in the background after the call returns.
            var r = new ResourceRequest { m_Asset = Load(path, type) };
            r.Complete();
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Only cache entries whose objects are already destroyed are dropped, and the
            // operation is complete on return, while Unity unloads every asset that is no longer
            // referenced, asynchronously.
            lock (s_Cache) foreach (var k in s_Cache.Where(p => p.Value.m_Destroyed).Select(p => p.Key).ToList()) s_Cache.Remove(k);
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
        public static void UnloadAsset(Object assetToUnload)
        {
            // This stub drops any matching cache entry without checking the asset's kind, while
            // Unity refuses GameObjects and components here.
            lock (s_Cache) foreach (var k in s_Cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList()) s_Cache.Remove(k);
        }

        // All objects of the type: scene objects (active or not) and loaded assets.
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var list = Object.FindAll(type, true).ToList();
            lock (s_Cache)
                foreach (var a in s_Cache.Values.Distinct())
                {
                    if (a.m_Destroyed) continue;
                    if (a is GameObject g)
                    {
                        if (type.IsInstanceOfType(g)) list.Add(g);
                        list.AddRange(g.GetComponentsInChildren(typeof(Component), true).Where(type.IsInstanceOfType));
                        if (type.IsInstanceOfType(g)) list.AddRange(g.GetComponentsInChildren<Transform>(true).Skip(1).Select(t => t.gameObject));
                    }
                    else if (type.IsInstanceOfType(a)) list.Add(a);
                }
            return list.Distinct().ToArray();
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
    }
}
