// Stand-in for UnityEngine: PlayerPrefs, kept in a file in Application.persistentDataPath and written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, object> prefs;
        static string loadedFrom;

        static Dictionary<string, object> Prefs
        {
            get
            {
                string dir = Application.persistentDataPath;
                if (prefs != null && loadedFrom == dir) return prefs;
                prefs = new Dictionary<string, object>();
                loadedFrom = dir;
                string path = Path.Combine(dir, FileName);
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Unescape(p[1]), v = Unescape(p[2]);
                        if (p[0] == "i") prefs[key] = int.Parse(v, CultureInfo.InvariantCulture);
                        else if (p[0] == "f") prefs[key] = float.Parse(v, CultureInfo.InvariantCulture);
                        else prefs[key] = v;
                    }
                return prefs;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        static void Write()
        {
            var sb = new StringBuilder();
            foreach (var kv in Prefs)
            {
                string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(t).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            Directory.CreateDirectory(loadedFrom);
            File.WriteAllText(Path.Combine(loadedFrom, FileName), sb.ToString());
        }

        static void Set(string key, object value) { Prefs[key] = value; Write(); }
        static T Get<T>(string key, T defaultValue) => Prefs.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static int GetInt(string key) => Get(key, 0);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Write(); }
        public static void DeleteAll() { Prefs.Clear(); Write(); }
        /// <summary>
        /// Empty: each set or delete here already writes the file, whereas Unity keeps changes in
        /// memory until Save or quit.
        /// </summary>
        public static void Save() { }
    }
}
