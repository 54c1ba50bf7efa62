// Stand-in for Unity's prefab files (the engine is not rebuilt): reads the project's text layout (.prefab) into a prefab asset GameObject.
// Format (one object a line, 2 spaces or a tab a level):  Name [inactive] [tag=T] [layer=N]  Component  Component(field=value; other=@path; list=[(field=value), ...])
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class PrefabLayout
    {
        sealed class Token
        {
            public string Text;
            public bool Quoted;
            public string Args;   // inside (...) or null
            public bool Flag;     // [ ... ]
        }

        sealed class Pending
        {
            public object Target;
            public string Args;
            public int Line;
        }

        internal static GameObject Parse(string text, string assetPath)
        {
            GameObject root = null;
            var stack = new List<(int depth, GameObject go)>();
            var pending = new List<Pending>();
            EngineCore.assetMode++;
            try
            {
                var lines = text.Replace("\r", "").Split('\n');
                for (int ln = 0; ln < lines.Length; ln++)
                {
                    var line = lines[ln];
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                    int spaces = 0, i = 0;
                    for (; i < line.Length && (line[i] == ' ' || line[i] == '\t'); i++) spaces += line[i] == '\t' ? 2 : 1;
                    int depth = spaces / 2;
                    var tokens = Tokenize(line.Substring(i), ln + 1, assetPath);
                    if (tokens.Count == 0) continue;

                    var go = new GameObject(tokens[0].Text);
                    while (stack.Count > 0 && stack[stack.Count - 1].depth >= depth) stack.RemoveAt(stack.Count - 1);
                    if (stack.Count == 0)
                    {
                        if (root != null)
                        {
                            Debug.LogWarning(assetPath + ".prefab line " + (ln + 1) + ": a second root object '" + go.name + "' is put under the first");
                            Link(go, root);
                        }
                        else root = go;
                    }
                    else Link(go, stack[stack.Count - 1].go);
                    stack.Add((depth, go));

                    var auto = new HashSet<Component>(go.m_Components);
                    foreach (var tk in tokens.Skip(1))
                    {
                        if (tk.Flag) { ApplyFlag(go, tk.Text, ln + 1, assetPath); continue; }
                        var type = EngineCore.FindType(tk.Text, typeof(Component));
                        if (type == null) { Debug.LogWarning(assetPath + ".prefab line " + (ln + 1) + ": unknown component type '" + tk.Text + "'"); continue; }
                        var before = new HashSet<Component>(go.m_Components);
                        // A component added earlier only because another requires it is taken as this one.
                        Component comp = go.m_Components.FirstOrDefault(c => c.GetType() == type && auto.Contains(c) && !(c is Transform));
                        if (comp != null) auto.Remove(comp);
                        else
                        {
                            comp = go.AddComponent(type);
                            foreach (var c in go.m_Components) if (!before.Contains(c) && c != comp) auto.Add(c);
                        }
                        if (comp != null && tk.Args != null) pending.Add(new Pending { Target = comp, Args = tk.Args, Line = ln + 1 });
                    }
                }
                if (root == null) return null;
                foreach (var p in pending) ApplyArgs(p.Target, p.Args, root, assetPath + ".prefab line " + p.Line + ": ");
                return root;
            }
            finally { EngineCore.assetMode--; }
        }

        static void Link(GameObject child, GameObject parent)
        {
            child.transform.m_Parent = parent.transform;
            parent.transform.m_Children.Add(child.transform);
        }

        static void ApplyFlag(GameObject go, string flag, int line, string asset)
        {
            var f = flag.Trim();
            if (f.Equals("inactive", StringComparison.OrdinalIgnoreCase)) go.m_ActiveSelf = false;
            else if (f.StartsWith("tag=", StringComparison.OrdinalIgnoreCase)) go.tag = Unquote(f.Substring(4).Trim());
            else if (f.StartsWith("layer=", StringComparison.OrdinalIgnoreCase) && int.TryParse(f.Substring(6).Trim(), out var l)) go.layer = l;
            else Debug.LogWarning(asset + ".prefab line " + line + ": unknown flag [" + flag + "]");
        }

        // ----- tokens -----
        static List<Token> Tokenize(string s, int line, string asset)
        {
            var list = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                if (i >= s.Length) break;
                var tk = new Token();
                if (s[i] == '"') { tk.Text = ReadQuoted(s, ref i); tk.Quoted = true; }
                else if (s[i] == '[')
                {
                    int end = s.IndexOf(']', i);
                    if (end < 0) end = s.Length;
                    tk.Text = s.Substring(i + 1, Math.Max(0, end - i - 1));
                    tk.Flag = true;
                    i = Math.Min(s.Length, end + 1);
                }
                else
                {
                    int st = i;
                    bool isName = list.Count == 0;
                    while (i < s.Length && !char.IsWhiteSpace(s[i]) && (isName || s[i] != '(')) i++;
                    tk.Text = s.Substring(st, i - st);
                    if (!isName)
                    {
                        int j = i;
                        while (j < s.Length && char.IsWhiteSpace(s[j])) j++;
                        if (j < s.Length && s[j] == '(')
                        {
                            int end = Balanced(s, j);
                            if (end < 0) { Debug.LogWarning(asset + ".prefab line " + line + ": unclosed '(' after " + tk.Text); end = s.Length; }
                            tk.Args = s.Substring(j + 1, Math.Max(0, Math.Min(end, s.Length) - j - 1));
                            i = Math.Min(s.Length, end + 1);
                        }
                    }
                }
                list.Add(tk);
            }
            return list;
        }

        static string ReadQuoted(string s, ref int i)
        {
            var sb = new StringBuilder();
            i++;
            while (i < s.Length && s[i] != '"')
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    i++;
                    sb.Append(s[i] == 'n' ? '\n' : s[i] == 't' ? '\t' : s[i]);
                }
                else sb.Append(s[i]);
                i++;
            }
            i++;
            return sb.ToString();
        }

        // Index of the ')' closing the '(' at start, skipping quoted text and [...] lists.
        static int Balanced(string s, int start)
        {
            int depth = 0;
            for (int i = start; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"') { i++; while (i < s.Length && s[i] != '"') { if (s[i] == '\\') i++; i++; } continue; }
                if (c == '(' || c == '[') depth++;
                else if (c == ')' || c == ']') { depth--; if (depth == 0) return i; }
            }
            return -1;
        }

        // Splits on a separator outside quotes, (...) and [...].
        static List<string> SplitTop(string s, char sep)
        {
            var parts = new List<string>();
            int depth = 0, st = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"') { i++; while (i < s.Length && s[i] != '"') { if (s[i] == '\\') i++; i++; } continue; }
                if (c == '(' || c == '[') depth++;
                else if (c == ')' || c == ']') depth--;
                else if (c == sep && depth == 0) { parts.Add(s.Substring(st, i - st)); st = i + 1; }
            }
            parts.Add(s.Substring(st));
            return parts;
        }

        static string Unquote(string v)
        {
            if (v.Length >= 2 && v[0] == '"' && v[v.Length - 1] == '"') { int i = 0; return ReadQuoted(v, ref i); }
            return v;
        }

        // ----- values -----
        static void ApplyArgs(object target, string args, GameObject root, string where)
        {
            foreach (var part in SplitTop(args, ';'))
            {
                var a = part.Trim();
                if (a.Length == 0) continue;
                int eq = a.IndexOf('=');
                if (eq <= 0) { Debug.LogWarning(where + "expected name=value, got '" + a + "'"); continue; }
                string name = a.Substring(0, eq).Trim(), raw = a.Substring(eq + 1).Trim();
                var member = FindMember(target.GetType(), name);
                if (member == null) { Debug.LogWarning(where + target.GetType().Name + " has no field or property '" + name + "'"); continue; }
                Type mt = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
                object value;
                try { value = Convert(raw, mt, root, where); }
                catch (Exception e) { Debug.LogWarning(where + "bad value '" + raw + "' for " + name + ": " + e.Message); continue; }
                try
                {
                    if (member is FieldInfo fi) fi.SetValue(target, value);
                    else ((PropertyInfo)member).SetValue(target, value);
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        /// <summary>
        /// Unity's serializer fills only serialized fields (public, or marked SerializeField) and
        /// never calls property setters. This lookup also takes private fields without that
        /// attribute and writable properties. On a second pass it also matches names that differ
        /// only in case, so a layout can set members Unity would leave untouched.
        /// </summary>
        static MemberInfo FindMember(Type t, string name)
        {
            const BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                for (var k = t; k != null && k != typeof(Object); k = k.BaseType)
                {
                    var f = k.GetFields(bf).FirstOrDefault(x => string.Equals(x.Name, name, cmp) && !x.IsInitOnly);
                    if (f != null) return f;
                    var p = k.GetProperties(bf).FirstOrDefault(x => string.Equals(x.Name, name, cmp) && x.CanWrite && x.GetIndexParameters().Length == 0);
                    if (p != null) return p;
                }
            return null;
        }

        internal static object Convert(string raw, Type t, GameObject root, string where)
        {
            var nullable = Nullable.GetUnderlyingType(t);
            if (nullable != null) t = nullable;
            if (raw.StartsWith("@")) return Reference(raw.Substring(1), t, root, where);
            if (raw.StartsWith("[") && raw.EndsWith("]") && (t.IsArray || IsList(t)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var inner = raw.Substring(1, raw.Length - 2);
                var items = inner.Trim().Length == 0 ? new List<string>() : SplitTop(inner, ',').Select(x => x.Trim()).ToList();
                var values = items.Select(x => Convert(x, et, root, where)).ToList();
                if (t.IsArray)
                {
                    var arr = Array.CreateInstance(et, values.Count);
                    for (int i = 0; i < values.Count; i++) arr.SetValue(values[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var v in values) list.Add(v);
                return list;
            }
            // A plain class's value (a UnityTrigger's clip): (field=value; ...), as a component's.
            if (raw.StartsWith("(") && raw.EndsWith(")") && t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string))
            {
                var obj = Activator.CreateInstance(t);
                ApplyArgs(obj, raw.Substring(1, raw.Length - 2), root, where);
                return obj;
            }
            string s = Unquote(raw);
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t == typeof(bool)) return s == "1" || bool.Parse(s);
            if (t.IsEnum)
            {
                if (long.TryParse(s, NumberStyles.Integer, inv, out var n)) return Enum.ToObject(t, n);
                return Enum.Parse(t, s.Replace('|', ','), true);
            }
            if (t == typeof(char)) return s.Length > 0 ? s[0] : '\0';
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return System.Convert.ChangeType(double.Parse(s, NumberStyles.Float, inv), t, inv);
                return System.Convert.ChangeType(decimal.Parse(s, NumberStyles.Float, inv), t, inv);
            }
            if (t == typeof(Color) || t == typeof(Color32))
            {
                Color c;
                if (s.StartsWith("#")) c = Hex(s.Substring(1));
                else { var f = Floats(s); c = new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f); }
                return t == typeof(Color) ? (object)c : (Color32)c;
            }
            if (t == typeof(Vector2)) { var f = Floats(s); return new Vector2(f[0], f.Length > 1 ? f[1] : 0f); }
            if (t == typeof(Vector3)) { var f = Floats(s); return new Vector3(f[0], f.Length > 1 ? f[1] : 0f, f.Length > 2 ? f[2] : 0f); }
            if (t == typeof(Vector4)) { var f = Floats(s); return new Vector4(f[0], f.Length > 1 ? f[1] : 0f, f.Length > 2 ? f[2] : 0f, f.Length > 3 ? f[3] : 0f); }
            if (t == typeof(Rect)) { var f = Floats(s); return new Rect(f[0], f[1], f[2], f[3]); }
            if (t == typeof(Quaternion)) { var f = Floats(s); return f.Length >= 4 ? new Quaternion(f[0], f[1], f[2], f[3]) : Quaternion.Euler(f[0], f.Length > 1 ? f[1] : 0f, f.Length > 2 ? f[2] : 0f); }
            // Unity does not serialize System.Type fields; here the text is taken as a type name
            // and resolved through EngineCore.FindType.
            if (t == typeof(Type)) return EngineCore.FindType(s);
            // An asset field given as a path: loaded through Resources (art is a placeholder).
            if (typeof(Object).IsAssignableFrom(t)) return s == "null" ? null : Resources.Load(s, t);
            var parse = t.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null) return parse.Invoke(null, new object[] { s });
            throw new FormatException("no conversion to " + t.Name);
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static float[] Floats(string s) =>
            s.Trim('(', ')', ' ').Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => float.Parse(x, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();

        static Color Hex(string h)
        {
            int v(int i) => System.Convert.ToInt32(h.Substring(i, 2), 16);
            return new Color(v(0) / 255f, v(2) / 255f, v(4) / 255f, h.Length >= 8 ? v(6) / 255f : 1f);
        }

        // '@.' is the root; '@a/b' a path below it. Given as the GameObject, its Transform or its component of the field's type.
        static object Reference(string path, Type t, GameObject root, string where)
        {
            path = path.Trim();
            Transform tr = path == "." || path == "" ? root.transform : root.transform.Find(path.TrimStart('.', '/'));
            if (tr == null) { Debug.LogWarning(where + "no object at @" + path); return null; }
            var go = tr.gameObject;
            if (t == typeof(GameObject) || t == typeof(Object) || t == typeof(object)) return go;
            if (t == typeof(Transform)) return tr;
            var c = go.GetComponent(t);
            if (c == null) Debug.LogWarning(where + "@" + path + " has no " + t.Name);
            return c;
        }
    }
}
