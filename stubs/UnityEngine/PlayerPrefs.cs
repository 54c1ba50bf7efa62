// Stand-in for Unity's PlayerPrefs (the engine is not rebuilt): kept in a JSON file in EngineHost.DataPath, written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public static class PlayerPrefs
    {
        // key -> "i:123", "f:1.5" or "s:text"
        static Dictionary<string, string> s_Values;
        static readonly object s_Lock = new object();

        static string FilePath => Path.Combine(EngineHost.DataPath, "playerprefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, string>();
                try
                {
                    if (File.Exists(FilePath))
                        s_Values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>();
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message); }
                return s_Values;
            }
        }

        internal static void Unload() { lock (s_Lock) s_Values = null; }

        static void Set(string key, string value)
        {
            lock (s_Lock) { Values[key] = value; Write(); }
        }
        static bool TryGet(string key, char kind, out string v)
        {
            lock (s_Lock)
            {
                v = null;
                if (key == null || !Values.TryGetValue(key, out var raw) || raw.Length < 2 || raw[0] != kind) return false;
                v = raw.Substring(2);
                return true;
            }
        }

        public static void SetInt(string key, int value) => Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s:" + (value ?? ""));
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => TryGet(key, 'i', out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => TryGet(key, 'f', out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => TryGet(key, 's', out var v) ? v : defaultValue;
        public static bool HasKey(string key) { lock (s_Lock) return key != null && Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) { if (key != null && Values.Remove(key)) Write(); } }
        public static void DeleteAll() { lock (s_Lock) { Values.Clear(); Write(); } }
        public static void Save() { lock (s_Lock) { if (s_Values != null) Write(); } }

        static void Write()
        {
            try
            {
                Directory.CreateDirectory(EngineHost.DataPath);
                string tmp = FilePath + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(s_Values, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(tmp, FilePath, true);
            }
            catch (Exception e) { Console.Error.WriteLine("[Warning] PlayerPrefs not saved: " + e.Message); }
        }
    }
}
