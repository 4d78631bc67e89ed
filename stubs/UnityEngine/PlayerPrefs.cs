// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a JSON file in the working folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public sealed class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static readonly object sync = new object();

        private static string FilePath { get { return Path.Combine(Paths.DataFolder, "PlayerPrefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                string file = FilePath;
                if (!File.Exists(file)) return values;
                try
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        {
                            JsonElement v = p.Value;
                            string type = v.GetProperty("type").GetString();
                            JsonElement value = v.GetProperty("value");
                            if (type == "int") values[p.Name] = value.GetInt32();
                            else if (type == "float") values[p.Name] = value.GetSingle();
                            else values[p.Name] = value.GetString();
                        }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message);
                }
                return values;
            }
        }

        private static void Set(string key, object value)
        {
            lock (sync)
            {
                Values[key] = value;
                // Every change, here and in DeleteKey and DeleteAll, rewrites the whole file at
                // once. Unity instead keeps changes in memory until Save is called or the
                // application quits.
                Write();
            }
        }

        private static bool TryGet(string key, out object value)
        {
            lock (sync) return Values.TryGetValue(key, out value);
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return TryGet(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return TryGet(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return TryGet(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static bool HasKey(string key)
        {
            object v;
            return TryGet(key, out v);
        }

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                if (Values.Remove(key)) Write();
            }
        }

        public static void DeleteAll()
        {
            lock (sync)
            {
                Values.Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (sync) Write();
        }

        private static void Write()
        {
            if (values == null) return;
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> kv in values)
                    {
                        w.WriteStartObject(kv.Key);
                        if (kv.Value is int) { w.WriteString("type", "int"); w.WriteNumber("value", (int)kv.Value); }
                        else if (kv.Value is float) { w.WriteString("type", "float"); w.WriteNumber("value", (float)kv.Value); }
                        else { w.WriteString("type", "string"); w.WriteString("value", (string)kv.Value); }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                File.WriteAllBytes(FilePath, stream.ToArray());
            }
        }
    }
}
