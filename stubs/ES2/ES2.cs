// Stand-in for Easy Save 2 (global ES2): keys and typed values kept in one file in the save folder
// (Application.persistentDataPath), written through on every change; a value reads back converted to
// the type asked; arrays, lists and objects (JsonUtility) too. Locked, since saves come from worker threads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public static class ES2
{
    // One stored value: a scalar (type name + text) or an array (element type, lengths, elements).
    public class Node
    {
        public string t { get; set; }
        public string v { get; set; }
        public int[] d { get; set; }
        public Node[] a { get; set; }
    }

    static Dictionary<string, Node> values;
    static string loadedFrom;

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "ES2.json"); } }

    static Dictionary<string, Node> Values
    {
        get
        {
            string path = FilePath;
            if (values == null || loadedFrom != path)
            {
                loadedFrom = path;
                values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, Node>>(File.ReadAllText(path)) ?? new Dictionary<string, Node>()
                    : new Dictionary<string, Node>();
            }
            return values;
        }
    }

    static void Put(string key, Node node)
    {
        lock (typeof(ES2))
        {
            Values[key] = node;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            Write();
        }
    }

    static Node Get(string key)
    {
        lock (typeof(ES2))
        {
            Node node;
            if (!Values.TryGetValue(key, out node)) throw new ArgumentException("ES2: no value saved with the key \"" + key + "\"");
            return node;
        }
    }

    /// <summary>
    /// Looks the string up as a key in this stub's single ES2.json, whereas Easy Save 2 treats the
    /// string as a file path, optionally with a ?tag= part, and checks that file or tag.
    /// </summary>
    public static bool Exists(string key) { lock (typeof(ES2)) return Values.ContainsKey(key); }

    /// <summary>
    /// Removes one key from the single ES2.json, whereas in Easy Save 2 the string names a file, or
    /// a tag within one, and that is what gets deleted.
    /// </summary>
    public static void Delete(string key)
    {
        lock (typeof(ES2))
        {
            if (Values.Remove(key)) Write();
        }
    }

    // Whole or not at all: a save thread cut off when the process ends leaves the last complete file.
    static void Write()
    {
        File.WriteAllText(FilePath + ".tmp", JsonSerializer.Serialize(Values));
        File.Move(FilePath + ".tmp", FilePath, true);
    }

    /// <summary>
    /// Clears every key and removes only ES2.json, so any other files in the save folder stay,
    /// unlike Easy Save 2, which deletes the whole default save folder.
    /// </summary>
    public static void DeleteDefaultFolder()
    {
        lock (typeof(ES2))
        {
            Values.Clear();
            if (File.Exists(FilePath)) File.Delete(FilePath);
        }
    }

    /// <summary>
    /// Stores the value under the whole string as one key in ES2.json, whereas Easy Save 2 reads
    /// the string as a file path with an optional ?tag= part.
    /// </summary>
    public static void Save<T>(T param, string key) { Put(key, Scalar(param, typeof(T))); }
    public static void Save<T>(T[] param, string key) { Put(key, Many(param, typeof(T), param.Length)); }
    public static void Save2DArray<T>(T[,] param, string key) { Put(key, Many(param, typeof(T), param.GetLength(0), param.GetLength(1))); }
    public static void Save3DArray<T>(T[,,] param, string key) { Put(key, Many(param, typeof(T), param.GetLength(0), param.GetLength(1), param.GetLength(2))); }

    public static T Load<T>(string key) { return (T)Read(Get(key), typeof(T)); }
    public static object LoadObject(string key) { return Read(Get(key), typeof(object)); }
    public static T[] LoadArray<T>(string key) { return Elements<T>(Get(key)).ToArray(); }
    public static List<T> LoadList<T>(string key) { return Elements<T>(Get(key)).ToList(); }

    public static T[,] Load2DArray<T>(string key)
    {
        Node n = Get(key);
        T[,] result = new T[n.d[0], n.d[1]];
        Fill(result, Elements<T>(n));
        return result;
    }

    public static T[,,] Load3DArray<T>(string key)
    {
        Node n = Get(key);
        T[,,] result = new T[n.d[0], n.d[1], n.d[2]];
        Fill(result, Elements<T>(n));
        return result;
    }

    static Node Many(Array items, Type type, params int[] lengths)
    {
        List<Node> nodes = new List<Node>();
        foreach (object item in items) nodes.Add(Scalar(item, type));
        return new Node { t = type.FullName, d = lengths, a = nodes.ToArray() };
    }

    static List<T> Elements<T>(Node n)
    {
        if (n.a == null) throw new InvalidCastException("ES2: the key holds a single value, not a collection");
        return n.a.Select(e => (T)Read(e, typeof(T))).ToList();
    }

    // Items are in row-major order, as a multi-dimensional array enumerates.
    static void Fill(Array array, System.Collections.IList items)
    {
        int[] index = new int[array.Rank];
        for (int flat = 0; flat < items.Count; flat++)
        {
            int rest = flat;
            for (int r = array.Rank - 1; r >= 0; r--) { index[r] = rest % array.GetLength(r); rest /= array.GetLength(r); }
            array.SetValue(items[flat], index);
        }
    }

    // A value keeps its own type (boxed values too), so LoadObject and Load<object> give it back as saved.
    static Node Scalar(object value, Type declared)
    {
        if (value == null) return new Node { t = declared.FullName };
        Type type = value.GetType();
        string text;
        if (value is string s) text = s;
        else if (value is DateTime dt) text = dt.ToString("o", CultureInfo.InvariantCulture);
        else if (type.IsPrimitive || type.IsEnum || value is decimal) text = Convert.ToString(value, CultureInfo.InvariantCulture);
        else text = JsonUtility.ToJson(value);
        return new Node { t = type.AssemblyQualifiedName, v = text };
    }

    static object Read(Node n, Type asked)
    {
        if (n.a != null)
        {
            Type element = asked.IsArray ? asked.GetElementType() : FindType(n.t) ?? typeof(object);
            Array array = Array.CreateInstance(element, n.a.Length);
            for (int i = 0; i < n.a.Length; i++) array.SetValue(Read(n.a[i], element), i);
            return array;
        }
        Type saved = FindType(n.t) ?? typeof(string);
        if (n.v == null) return asked.IsValueType ? Activator.CreateInstance(asked) : null;
        object value = Parse(n.v, saved);
        return ConvertTo(value, asked);
    }

    static object Parse(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(bool)) return bool.Parse(text);
        if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        return JsonUtility.FromJson(text, type);
    }

    // int <-> float <-> string <-> bool and the other plain conversions; anything else must match.
    static object ConvertTo(object value, Type asked)
    {
        if (asked == typeof(object) || asked.IsInstanceOfType(value)) return value;
        if (asked == typeof(string)) return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        if (value is string s)
        {
            if (asked == typeof(bool) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d != 0;
            return Parse(s, asked);
        }
        if (asked.IsEnum) return Enum.ToObject(asked, System.Convert.ToInt64(value));
        if (value is bool b && asked != typeof(bool)) value = b ? 1 : 0;
        if (asked == typeof(bool)) return System.Convert.ToDouble(value) != 0;
        if (IsInteger(asked) && (value is float || value is double)) value = Math.Round(System.Convert.ToDouble(value));
        return System.Convert.ChangeType(value, asked, CultureInfo.InvariantCulture);
    }

    static bool IsInteger(Type t)
    {
        return t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte) || t == typeof(uint) || t == typeof(ulong);
    }

    static Type FindType(string name)
    {
        return Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name.Split(',')[0])).FirstOrDefault(t => t != null);
    }
}
