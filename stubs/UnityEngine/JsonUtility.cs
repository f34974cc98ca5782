// Stands in for Unity's engine API (UnityEngine): JsonUtility.FromJson over System.Text.Json, with Unity's
// serialization rules (public or [SerializeField] fields of serializable types; others are skipped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            // Malformed JSON text throws System.Text.Json's JsonException here, where Unity's
            // FromJson throws an ArgumentException.
            using var doc = JsonDocument.Parse(json);
            return (T)ReadObject(doc.RootElement, typeof(T));
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // types Unity's serializer writes and reads
        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (IsList(t)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsGenericType) return false;
            return t.IsValueType && t.Assembly == typeof(Object).Assembly || EngineHost.IsPlainSerializable(t);
        }

        static object ReadObject(JsonElement e, Type t)
        {
            if (e.ValueKind != JsonValueKind.Object) return null;
            var o = Activator.CreateInstance(t, true);
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || !Serializable(f.FieldType)) continue;
                    if (e.TryGetProperty(f.Name, out var v)) f.SetValue(o, Read(v, f.FieldType));
                }
            return o;
        }

        static object Read(JsonElement e, Type t)
        {
            if (t == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, e.ValueKind == JsonValueKind.Number ? e.GetInt64() : 0L);
            if (t.IsPrimitive)
            {
                double d = e.ValueKind == JsonValueKind.Number ? e.GetDouble()
                    : e.ValueKind == JsonValueKind.String && double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var p) ? p : 0;
                return Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (t.IsArray || IsList(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                if (e.ValueKind == JsonValueKind.Array) foreach (var x in e.EnumerateArray()) items.Add(Read(x, et));
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in items) l.Add(x);
                return l;
            }
            return ReadObject(e, t) ?? (t.IsValueType ? Activator.CreateInstance(t) : null);
        }
    }
}
