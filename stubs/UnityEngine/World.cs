// Part of the UnityEngine stand-in: the live objects, component lifecycle, serialized wiring, destroy and instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class World
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<(Object obj, float time)> delayedDestroys = new List<(Object, float)>();
        internal static readonly List<Behaviour> pendingStarts = new List<Behaviour>();
        internal static int buildingTemplate;

        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Assembly stubs = typeof(Object).Assembly;

        internal static void Reset()
        {
            gameObjects.Clear(); pendingDestroys.Clear(); delayedDestroys.Clear(); pendingStarts.Clear();
            buildingTemplate = 0;
        }

        // Messages found by reflection, cached per type.
        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(Object) && m == null; t = t.BaseType)
                m = t.GetMethods(All).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0 && !x.IsAbstract);
            methods[(type, name)] = m;
            return m;
        }
        internal static void Call(object target, string name)
        {
            var m = Method(target.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (r is IEnumerator e && target is MonoBehaviour mb) Coroutines.Start(mb, e);
            }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        // Lifecycle
        internal static void CallAwake(Behaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Wire(b);
            Call(b, "Awake");
        }
        internal static void CallEnable(Behaviour b)
        {
            if (b.enabledCalled || b.destroyed) return;
            b.enabledCalled = true;
            if (!b.started && !b.startQueued) { b.startQueued = true; pendingStarts.Add(b); }
            Call(b, "OnEnable");
        }
        internal static void CallDisable(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            Call(b, "OnDisable");
        }
        static void Activate(Component c)
        {
            if (!(c is Behaviour b) || c.destroyed) return;
            CallAwake(b);
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) CallEnable(b);
        }

        internal static Component AddComponent(GameObject go, Type type, bool lifecycle)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0, lifecycle);
            if (type == typeof(Transform)) return go.transform;
            if (type == typeof(RectTransform))
            {
                if (!(go.transform is RectTransform)) go.ReplaceTransform(new RectTransform());
                return go.transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            if (lifecycle && !go.template && go.activeInHierarchy) Activate(c);
            return c;
        }

        // Activation changes: compare activeInHierarchy of the subtree before and after.
        internal static void ChangeHierarchy(GameObject go, Action change)
        {
            if (go.template) { change(); return; }
            var subtree = new List<GameObject>();
            Collect(go, subtree);
            var before = subtree.Select(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < subtree.Count; i++)
            {
                var g = subtree[i];
                bool now = g.activeInHierarchy;
                if (now == before[i] || g.destroyed) continue;
                if (now) { foreach (var c in g.components.ToArray()) if (g.activeInHierarchy) Activate(c); }
                else foreach (var c in g.components.ToArray())
                    if (c is Behaviour b) { CallDisable(b); if (b is MonoBehaviour mb) Coroutines.StopAll(mb); }
            }
        }
        internal static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var c in go.transform.children) Collect(c.gameObject, list);
        }

        // Destroy
        internal static void FlushDestroys()
        {
            for (int i = delayedDestroys.Count - 1; i >= 0; i--)
                if (delayedDestroys[i].time <= Time.time) { pendingDestroys.Add(delayedDestroys[i].obj); delayedDestroys.RemoveAt(i); }
            while (pendingDestroys.Count > 0)
            {
                var list = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var subtree = new List<GameObject>();
                Collect(go, subtree);
                foreach (var g in subtree)
                    foreach (var c in g.components.ToArray()) if (c is Behaviour b) { CallDisable(b); if (b is MonoBehaviour mb) Coroutines.StopAll(mb); }
                foreach (var g in subtree)
                    foreach (var c in g.components.ToArray()) { if (c is Behaviour b && b.awoken) Call(b, "OnDestroy"); c.destroyed = true; }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                foreach (var g in subtree) g.destroyed = true;
                gameObjects.RemoveAll(g => g.destroyed);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    CallDisable(b);
                    if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
                    if (b.awoken) Call(b, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject?.components.Remove(c);
            }
            else
            {
                Call(obj, "OnDestroy");
                obj.destroyed = true;
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var g in gameObjects.ToArray())
            {
                if (g.destroyed || (!includeInactive && !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Serialized fields: public or [SerializeField], not static, not [NonSerialized].
        static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (serializedFields.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            bool stubType = type.Assembly == stubs;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var fi in t.GetFields(All))
                {
                    if (fi.IsStatic || fi.IsLiteral || fi.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    bool inStub = fi.DeclaringType.Assembly == stubs;
                    // Any instance field declared in a stub-assembly type counts as serialized,
                    // even when it is private and lacks [SerializeField]. Unity serializes only
                    // public or [SerializeField] fields. Delegate fields are dropped just below.
                    if (!(fi.IsPublic || fi.IsDefined(typeof(SerializeField), true) || inStub)) continue;
                    if (typeof(Delegate).IsAssignableFrom(fi.FieldType)) continue;
                    list.Add(fi);
                }
            return serializedFields[type] = list.ToArray();
        }

        static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
                && !typeof(Delegate).IsAssignableFrom(t) && (t.Assembly == stubs || (!t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)))
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }
        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        // Stands in for the editor's wiring: fills null serialized references to engine and library widgets.
        internal static void Wire(Component c)
        {
            // Unlike Unity, where an unassigned serialized reference stays null, this stub fills
            // each null or destroyed serialized field the first time the component is woken.
            // GameObject and engine component fields get a child object named after the field,
            // which is reused if one exists, and the matching component is added to it. Other
            // Object fields get a placeholder asset. Plain serializable values get a fresh
            // instance. Fields whose names are listed in leftEmpty are left alone.
            if (c.wired || c.GetType().Assembly == stubs) return;
            c.wired = true;
            foreach (var f in SerializedFields(c.GetType()))
            {
                if (f.DeclaringType.Assembly == stubs || (c.leftEmpty != null && c.leftEmpty.Contains(f.Name))) continue;
                if (f.GetValue(c) != null) { if (!(f.GetValue(c) is Object o) || o) continue; }
                var ft = f.FieldType;
                object v = null;
                if (ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && ft.Assembly == stubs && ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour)))
                {
                    var child = c.transform.Find(f.Name)?.gameObject;
                    if (child == null)
                    {
                        child = c.transform is RectTransform || ft == typeof(RectTransform) ? new GameObject(f.Name, typeof(RectTransform)) : new GameObject(f.Name);
                        child.transform.SetParent(c.transform, false);
                    }
                    if (ft == typeof(GameObject)) v = child;
                    else
                    {
                        // For an abstract field type, this adds the first non-abstract stub type
                        // assignable to it. It prefers a type whose name contains "UGUI" when the
                        // owner sits under a RectTransform, and one without it otherwise. Unity
                        // would add nothing here.
                        var ct = ConcreteType(ft, c.transform is RectTransform);
                        if (ct == null) continue;
                        v = child.GetComponent(ft) ?? child.AddComponent(ct);
                    }
                }
                else if (typeof(Object).IsAssignableFrom(ft)) v = ft == typeof(Texture) ? Resources.Placeholder(typeof(Texture2D), f.Name) : Resources.Placeholder(ft, f.Name);
                else if (f.GetValue(c) == null) v = NewSerializable(ft, 0);
                if (v != null) f.SetValue(c, v);
            }
        }
        static Type ConcreteType(Type t, bool ui)
        {
            if (!t.IsAbstract) return t;
            var list = stubs.GetTypes().Where(x => !x.IsAbstract && t.IsAssignableFrom(x)).ToList();
            return list.FirstOrDefault(x => ui == x.Name.Contains("UGUI")) ?? list.FirstOrDefault();
        }
        static object NewSerializable(Type ft, int depth)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (IsList(ft)) return Activator.CreateInstance(ft);
            if (depth > 8 || !IsPlainSerializable(ft)) return null;
            var o = Activator.CreateInstance(ft, true);
            if (ft.Assembly == stubs) return o;
            foreach (var f in ft.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && f.GetValue(o) == null)
                {
                    var v = NewSerializable(f.FieldType, depth + 1);
                    if (v != null) f.SetValue(o, v);
                }
            return o;
        }

        // Instantiate: clone the hierarchy, copy serialized fields with references remapped, then wake the clones.
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) { var a = original.CloneAsset(); a.name = original.name + "(Clone)"; return a; }

            var map = new Dictionary<object, object>();
            var clone = CloneObject(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
            var t = clone.transform;
            Vector3 wp = srcGo.transform.position, ws = srcGo.transform.lossyScale;
            Quaternion wr = srcGo.transform.rotation;
            if (parent != null) { t.parentTransform = parent; parent.children.Add(t); }
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            else if (parent == null || worldStays)
            {
                t.position = wp; t.rotation = wr;
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                t.localScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
            }
            if (!clone.template) Wake(clone);
            return map[original] as Object;
        }
        static GameObject CloneObject(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            g.tag = src.tag; g.layer = src.layer;
            if (!src.activeSelf) g.SetActive(false);
            g.transform.CopyValues(src.transform);
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = g;
                g.components.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
                nc.leftEmpty = c.leftEmpty;
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                if (child.destroyed) continue;
                var cg = CloneObject(child.gameObject, map);
                cg.transform.parentTransform = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var ft = f.FieldType;
                if (ft.Assembly != stubs && ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string) && !ft.IsArray && !IsList(ft) && !IsPlainSerializable(ft)) continue;
                if (ft.IsGenericType && !IsList(ft)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), f.GetValue(dst), map, 0));
            }
        }
        static object CopyValue(object v, object current, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (v is string || t.IsPrimitive || t.IsEnum || (t.IsValueType && (t.Assembly == stubs || t.IsGenericType))) return v;
            if (v is Delegate) return current;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array arr)
            {
                var et = t.GetElementType();
                if (typeof(Delegate).IsAssignableFrom(et)) return current;
                var na = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), null, map, depth + 1), i);
                return na;
            }
            if (IsList(t))
            {
                if (typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0])) return current;
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, null, map, depth + 1));
                return nl;
            }
            if (t.IsGenericType || depth > 8) return current;
            if (!t.IsValueType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return v;
            var n = Activator.CreateInstance(t, true);
            if (!t.IsValueType) map[v] = n;
            foreach (var f in SerializedFields(t))
            {
                var ft = f.FieldType;
                if (ft.Assembly != stubs && ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string) && !ft.IsArray && !IsList(ft) && !IsPlainSerializable(ft)) continue;
                if (ft.IsGenericType && !IsList(ft)) continue;
                f.SetValue(n, CopyValue(f.GetValue(v), f.GetValue(n), map, depth + 1));
            }
            return n;
        }

        // Awake and OnEnable of a new live hierarchy, in hierarchy order.
        internal static void Wake(GameObject root)
        {
            var list = new List<GameObject>();
            Collect(root, list);
            foreach (var g in list) foreach (var c in g.components.ToArray()) if (!(c is Transform)) Wire(c);
            foreach (var g in list)
                if (g.activeInHierarchy && !g.destroyed)
                    foreach (var c in g.components.ToArray()) if (g.activeInHierarchy) Activate(c);
        }
    }
}
