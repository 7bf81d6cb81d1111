// Stand-in for Unity's JsonUtility and small enums (TextAnchor): JSON over public and [SerializeField] fields with System.Text.Json.
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static bool Serialized(FieldInfo f) { return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly; }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            // This stub creates and fills any type, while Unity's FromJson throws for types
            // derived from MonoBehaviour or ScriptableObject.
            var o = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            Fill(JsonNode.Parse(json) as JsonObject, objectToOverwrite);
        }
        static void Fill(JsonObject n, object target)
        {
            if (n == null) return;
            foreach (var f in target.GetType().GetFields(Fields).Where(Serialized))
                if (n.TryGetPropertyValue(f.Name, out var v)) f.SetValue(target, FromNode(v, f.FieldType, f.GetValue(target)));
        }
        static object FromNode(JsonNode n, Type t, object current)
        {
            if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return n is JsonValue sv && sv.TryGetValue(out string s) ? s : n.ToJsonString();
            if (t.IsEnum) return Enum.ToObject(t, n.GetValue<int>());
            if (t.IsPrimitive || t == typeof(decimal)) return n.Deserialize(t);
            if (typeof(Object).IsAssignableFrom(t)) return current;
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = ((JsonArray)n).Select(e => FromNode(e, et, null)).ToArray();
                if (t.IsArray) { var a = Array.CreateInstance(et, items.Length); for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i); return a; }
                var l = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (var i in items) l.Add(i);
                return l;
            }
            // Nested class and struct fields are filled whatever attributes their type has, while
            // Unity only deserializes nested types marked [Serializable].
            var o = current ?? Activator.CreateInstance(t, true);
            Fill(n as JsonObject, o);
            return o;
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
