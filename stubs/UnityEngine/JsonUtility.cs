// Stand-in for UnityEngine: JsonUtility, mapping public and [SerializeField] fields the way Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Reads and writes JSON through reflection and System.Text.Json instead of Unity's native
    /// serializer: Fields picks the serializable fields of a type once per type, ReadInto and
    /// ReadValue fill an object from a parsed element, and WriteObject and WriteValue build the
    /// text field by field.
    /// </summary>
    public static class JsonUtility
    {
        /// <summary>
        /// The per-type field lists live in one Dictionary that is filled and read without a lock.
        /// Unity's JsonUtility may be called from background threads, so concurrent first calls
        /// here can race on this cache.
        /// </summary>
        static Dictionary<Type, FieldInfo[]> fieldCache;

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = New(type);
            ReadInto(Parse(json), ref target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            ReadInto(Parse(json), ref objectToOverwrite);
        }

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        static JsonElement Parse(string json)
        {
            try
            {
                using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                    return doc.RootElement.Clone();
                }
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache == null) fieldCache = new Dictionary<Type, FieldInfo[]>();
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var levels = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                if (!(typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly)) levels.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (Type t in levels)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static bool Plain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string);

        static bool Composite(Type t) =>
            !t.IsAbstract && !t.IsInterface && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(IEnumerable).IsAssignableFrom(t) && !t.IsGenericTypeDefinition;

        static bool Serializable(Type t)
        {
            Type e = ElementType(t);
            if (e != null) return ElementType(e) == null && (Plain(e) || Composite(e));
            return Plain(t) || Composite(t);
        }

        static object New(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsValueType) return Activator.CreateInstance(t);
            ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static void ReadInto(JsonElement obj, ref object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (!obj.TryGetProperty(f.Name, out JsonElement v)) continue;
                f.SetValue(target, ReadValue(v, f.FieldType, f.GetValue(target)));
            }
        }

        static object ReadValue(JsonElement v, Type t, object existing)
        {
            Type e = ElementType(t);
            if (e != null)
            {
                var items = new List<object>();
                if (v.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement item in v.EnumerateArray()) items.Add(ReadValue(item, e, null));
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum)
            {
                if (v.ValueKind == JsonValueKind.String) return Enum.Parse(t, v.GetString(), true);
                return Enum.ToObject(t, v.ValueKind == JsonValueKind.Number ? (long)v.GetDouble() : 0L);
            }
            if (t.IsPrimitive)
            {
                if (v.ValueKind != JsonValueKind.Number) return existing ?? Activator.CreateInstance(t);
                if (t == typeof(char)) return (char)v.GetDouble();
                if (t == typeof(long) && v.TryGetInt64(out long l)) return l;
                if (t == typeof(ulong) && v.TryGetUInt64(out ulong ul)) return ul;
                double d = v.GetDouble();
                return t == typeof(float) || t == typeof(double) ? Convert.ChangeType(d, t, CultureInfo.InvariantCulture) : Convert.ChangeType(Math.Truncate(d), t, CultureInfo.InvariantCulture);
            }
            object target = existing ?? New(t);
            if (v.ValueKind == JsonValueKind.Object) ReadInto(v, ref target);
            return target;
        }

        static void NewLine(StringBuilder sb, bool pretty, int depth)
        {
            if (pretty) sb.Append('\n').Append(' ', depth * 4);
        }

        static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                NewLine(sb, pretty, depth + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, depth + 1);
            }
            if (!first) NewLine(sb, pretty, depth);
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int depth)
        {
            Type e = ElementType(t);
            if (e != null)
            {
                sb.Append('[');
                int n = 0;
                if (v != null)
                    foreach (object item in (IEnumerable)v)
                    {
                        if (n++ > 0) sb.Append(',');
                        NewLine(sb, pretty, depth + 1);
                        WriteValue(sb, item, e, pretty, depth + 1);
                    }
                if (n > 0) NewLine(sb, pretty, depth);
                sb.Append(']');
            }
            else if (t == typeof(string)) WriteString(sb, (string)v ?? "");
            else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (t.IsEnum) sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            else if (t == typeof(float) || t == typeof(double))
            {
                string s = t == typeof(float) ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : ((double)v).ToString("R", CultureInfo.InvariantCulture);
                sb.Append(s);
                if (s.IndexOfAny(new[] { '.', 'E', 'e', 'N', 'I' }) < 0) sb.Append(".0");
            }
            else if (t == typeof(char)) sb.Append((int)(char)v);
            else if (t.IsPrimitive) sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (v == null && depth > 10) sb.Append("{}");
            else WriteObject(sb, v ?? New(t), pretty, depth);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
