// Stand-in for Unity's UnityEngine.Resources: loads plain-text views <BaseDirectory>/Resources/<path>.prefab into templates
// kept out of the scene (cached per path); art (materials, textures, meshes, shaders, sprites) is a blank placeholder.
//
// View grammar (two spaces of indentation per level; lines starting with # are comments):
//   Name [#Tag] [(inactive)]       an object, child of the object one level up
//   + Type                         a component added to the object one level up (short or full type name)
//   = Type.member value            after the tree is built: set a field/property of that component; value is a relative
//                                  path (".", "Child/Grandchild", "../Sibling"; comma-separated for arrays and lists),
//                                  a literal (number, true/false, enum name, "string", (x, y, z[, w]), null) or new [Name] (blank art, named)
//   < Other/View [Name]            a child made from another view's template
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Resources
    {
        static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        internal static void Reset() { templates.Clear(); }

        /// <summary>
        /// Only text views at &lt;BaseDirectory&gt;/Resources/&lt;path&gt;.prefab are found here,
        /// plus new blank placeholders for paths that start with Materials/ or Textures/. Unity
        /// loads any kind of asset kept in a Resources folder.
        /// </summary>
        public static Object Load(string path)
        {
            var t = LoadView(path);
            if (t != null) return t;
            if (path.StartsWith("Materials/")) return Placeholder(typeof(Material), path);
            if (path.StartsWith("Textures/")) return Placeholder(typeof(Texture2D), path);
            return null;
        }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(GameObject)) return LoadView(path);
            if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return LoadView(path)?.GetComponent(systemTypeInstance);
            // For Material, Texture, Texture2D, Mesh, Sprite and Cubemap, this makes a new blank
            // object on every call, whatever the path, so these requests never give null. Unity
            // returns null when no asset exists at the path and gives back the same loaded asset
            // on later loads.
            var p = Placeholder(systemTypeInstance, path);
            if (p != null) return p;
            var o = Load(path);
            return systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }

        internal static Object Placeholder(Type t, string name)
        {
            Object o = null;
            if (t == typeof(Material)) o = new Material(Shader.Find("Placeholder"));
            else if (t == typeof(Texture2D) || t == typeof(Texture)) o = new Texture2D(2, 2);
            else if (t == typeof(Mesh)) o = new Mesh();
            else if (t == typeof(Shader)) o = Shader.Find(name);
            else if (t == typeof(Sprite)) o = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            else if (t == typeof(Cubemap)) o = new Cubemap(2, TextureFormat.RGBA32, false);
            if (o != null) o.name = Path.GetFileName(name);
            return o;
        }

        static GameObject LoadView(string path)
        {
            if (templates.TryGetValue(path, out var t)) return t;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab");
            if (!File.Exists(file)) return null;
            World.buildingTemplate++;
            try { t = Parse(File.ReadAllLines(file), path); }
            finally { World.buildingTemplate--; }
            templates[path] = t;
            return t;
        }

        static GameObject Parse(string[] lines, string path)
        {
            var stack = new List<GameObject>();
            var assignments = new List<(GameObject go, string text, int line)>();
            GameObject root = null;
            for (int n = 0; n < lines.Length; n++)
            {
                var raw = lines[n].TrimEnd();
                var text = raw.TrimStart();
                if (text.Length == 0 || text.StartsWith("#")) continue;
                int depth = (raw.Length - text.Length) / 2;
                GameObject owner = depth > 0 && depth - 1 < stack.Count ? stack[depth - 1] : null;
                string where = path + ".prefab:" + (n + 1) + ": ";
                if (text.StartsWith("+ ") || text.StartsWith("= ") || text.StartsWith("< "))
                {
                    if (owner == null) throw new FormatException(where + "no object above");
                    var arg = text.Substring(2).Trim();
                    if (text[0] == '+')
                    {
                        var type = FindType(arg);
                        if (type == null) throw new FormatException(where + "unknown component " + arg);
                        if (!owner.components.Any(c => c.GetType() == type)) owner.AddComponent(type);
                    }
                    else if (text[0] == '=') assignments.Add((owner, arg, n + 1));
                    else
                    {
                        var parts = arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                        var template = LoadView(parts[0]);
                        if (template == null) throw new FormatException(where + "no view " + parts[0]);
                        var child = (GameObject)Object.Instantiate(template, owner.transform, false);
                        child.name = parts.Length > 1 ? parts[1] : template.name;
                        SetDepth(stack, depth, child);
                    }
                    continue;
                }
                bool inactive = text.EndsWith(" (inactive)");
                if (inactive) text = text.Substring(0, text.Length - 11).TrimEnd();
                string tag = null;
                int h = text.IndexOf(" #");
                if (h >= 0) { tag = text.Substring(h + 2).Trim(); text = text.Substring(0, h).TrimEnd(); }
                var parent = depth > 0 ? owner : null;
                if (depth > 0 && parent == null) throw new FormatException(where + "bad indentation");
                if (depth == 0 && root != null) throw new FormatException(where + "a view has one root object");
                var go = parent != null && parent.transform is RectTransform ? new GameObject(text, typeof(RectTransform)) : new GameObject(text);
                if (tag != null) go.tag = tag;
                if (inactive) go.SetActive(false);
                if (parent != null) go.transform.SetParent(parent.transform, false);
                if (root == null) root = go;
                SetDepth(stack, depth, go);
            }
            if (root == null) throw new FormatException(path + ".prefab: empty view");
            MakeRects(root);
            foreach (var a in assignments) Assign(a.go, a.text, path + ".prefab:" + a.line + ": ");
            return root;
        }
        static void SetDepth(List<GameObject> stack, int depth, GameObject go)
        {
            if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
            stack.Add(go);
        }
        static void MakeRects(GameObject go)
        {
            foreach (Transform c in go.transform)
            {
                if (go.transform is RectTransform && !(c is RectTransform)) c.gameObject.AddComponent<RectTransform>();
                MakeRects(c.gameObject);
            }
        }

        internal static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out var t)) return t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                t = types.FirstOrDefault(x => typeof(Component).IsAssignableFrom(x) && (x.FullName == name || x.Name == name));
                if (t != null) break;
            }
            if (t != null) typeCache[name] = t;
            return t;
        }

        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static void Assign(GameObject go, string text, string where)
        {
            var sp = text.IndexOf(' ');
            var target = sp < 0 ? text : text.Substring(0, sp);
            var value = sp < 0 ? "" : text.Substring(sp + 1).Trim();
            int dot = target.LastIndexOf('.');
            if (dot < 0) throw new FormatException(where + "expected Type.member");
            string typeName = target.Substring(0, dot), member = target.Substring(dot + 1);
            var comp = go.components.FirstOrDefault(c => Names(c.GetType()).Contains(typeName));
            if (comp == null) throw new FormatException(where + go.name + " has no component " + typeName);
            for (var t = comp.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(member, Members | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(comp, Value(go, value, f.FieldType, where)); if (value == "null") (comp.leftEmpty ??= new HashSet<string>()).Add(member); return; }
                var p = t.GetProperty(member, Members | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(comp, Value(go, value, p.PropertyType, where)); return; }
            }
            throw new FormatException(where + typeName + " has no member " + member);
        }
        static IEnumerable<string> Names(Type t)
        {
            for (; t != null; t = t.BaseType) { yield return t.Name; yield return t.FullName; }
        }

        static object Value(GameObject go, string v, Type type, string where)
        {
            var inv = CultureInfo.InvariantCulture;
            if (v == "null") return null;
            if (v == "new" || v.StartsWith("new ")) return Placeholder(type, v == "new" ? type.Name : v.Substring(4)) ?? throw new FormatException(where + "no placeholder for " + type.Name);
            if (v.StartsWith("\"")) return v.Length >= 2 && v.EndsWith("\"") ? v.Substring(1, v.Length - 2).Replace("\\n", "\n") : v.Substring(1);
            if (type == typeof(string)) return v;
            if (type == typeof(bool)) return bool.Parse(v);
            if (type.IsEnum) return Enum.Parse(type, v);
            if (type.IsPrimitive) return Convert.ChangeType(double.Parse(v, inv), type, inv);
            if (v.StartsWith("("))
            {
                var f = v.Trim('(', ')').Split(',').Select(s => float.Parse(s.Trim(), inv)).ToArray();
                float At(int i) { return i < f.Length ? f[i] : 0f; }
                if (type == typeof(Vector2)) return new Vector2(At(0), At(1));
                if (type == typeof(Vector3)) return new Vector3(At(0), At(1), At(2));
                if (type == typeof(Vector4)) return new Vector4(At(0), At(1), At(2), At(3));
                if (type == typeof(Quaternion)) return Quaternion.Euler(At(0), At(1), At(2));
                if (type == typeof(Color)) return new Color(At(0), At(1), At(2), f.Length > 3 ? f[3] : 1f);
                if (type == typeof(Rect)) return new Rect(At(0), At(1), At(2), At(3));
                throw new FormatException(where + "cannot make " + type.Name + " from " + v);
            }
            if (v.StartsWith("{") && !type.IsArray && !type.IsGenericType)
            {
                // a serializable struct or class: {fieldName-or-fieldType value; ...}
                object item = Activator.CreateInstance(type);
                foreach (var pair in v.Trim('{', '}').Split(';'))
                {
                    var words = pair.Trim().Split(' ', 2);
                    var field = type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                        .First(f => f.Name == words[0] || f.FieldType.Name == words[0]);
                    field.SetValue(item, Value(go, words[1].Trim(), field.FieldType, where));
                }
                return item;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = v.Split(',').Select(s => Value(go, s.Trim(), et, where)).ToArray();
                if (type.IsArray) { var a = Array.CreateInstance(et, items.Length); for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i); return a; }
                var l = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var i in items) l.Add(i);
                return l;
            }
            var t = go.transform;
            foreach (var part in v.Split('/'))
            {
                if (part == "." || part.Length == 0) continue;
                t = part == ".." ? t.parent : t.Find(part);
                if (t == null) throw new FormatException(where + "no object at " + v);
            }
            if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
                return t.gameObject.GetComponent(type) ?? throw new FormatException(where + v + " has no " + type.Name);
            throw new FormatException(where + "cannot set a " + type.Name + " from " + v);
        }
    }
}
