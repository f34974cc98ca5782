// Stands in for Unity's engine API (UnityEngine): PlayerPrefs, kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> prefs;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        // (re)loads when first used or when the data folder changed
        static Dictionary<string, JsonElement> Prefs
        {
            get
            {
                if (prefs != null && loadedFrom == FilePath) return prefs;
                loadedFrom = FilePath;
                prefs = File.Exists(loadedFrom)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
                    : new Dictionary<string, JsonElement>();
                return prefs;
            }
        }

        static void Set(string key, object value)
        {
            Prefs[key] = JsonSerializer.SerializeToElement(value);
            // Each Set rewrites the whole file at once in this stub; Unity keeps changes in memory
            // and writes them on PlayerPrefs.Save or on quit.
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static int GetInt(string key, int defaultValue = 0) =>
            Prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }
    }
}
