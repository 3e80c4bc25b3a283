// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): key/value preferences kept in PlayerPrefs.json in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    // Loaded at Engine.Start; written by Save() (and by Engine.Quit). File: {"ints":{..},"strings":{..}}.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            s_Values.Clear();
            if (!File.Exists(FilePath)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
            {
                JsonElement e;
                if (doc.RootElement.TryGetProperty("ints", out e))
                    foreach (JsonProperty p in e.EnumerateObject()) s_Values[p.Name] = p.Value.GetInt32();
                if (doc.RootElement.TryGetProperty("strings", out e))
                    foreach (JsonProperty p in e.EnumerateObject()) s_Values[p.Name] = p.Value.GetString();
            }
        }

        public static void Save()
        {
            Dictionary<string, int> ints = new Dictionary<string, int>();
            Dictionary<string, string> strings = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> kv in s_Values)
            {
                if (kv.Value is int) ints[kv.Key] = (int)kv.Value;
                else strings[kv.Key] = (string)kv.Value;
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(new Dictionary<string, object> { { "ints", ints }, { "strings", strings } }));
        }

        public static void SetInt(string key, int value) { s_Values[key] = value; }
        public static void SetString(string key, string value) { s_Values[key] = value ?? ""; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return s_Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return s_Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_Values.Remove(key); }
    }
}
