// Stand-in for Xamarin.Essentials (not usable here): preferences kept in a JSON file in the app data folder
// (LocalApplicationData/BrineVio/preferences.json), one section per shared name ("" for the default), so they
// survive a restart. Every change is written to the file at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class PreferencesImplementation : IPreferences
    {
        static readonly object _lock = new object();
        static string _loadedPath;
        static JsonObject _root;

        public static string FilePath => Path.Combine(StandInFolders.AppData, "preferences.json");

        /// <summary>The section of a shared name, read from the file on first use (or when the file path changed).</summary>
        static JsonObject Section(string sharedName, bool create)
        {
            var path = FilePath;
            if (_root == null || _loadedPath != path)
            {
                _root = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject() : new JsonObject();
                _loadedPath = path;
            }

            var name = sharedName ?? string.Empty;
            if (_root[name] is JsonObject section)
                return section;
            if (!create)
                return null;
            section = new JsonObject();
            _root[name] = section;
            return section;
        }

        static void Save() =>
            File.WriteAllText(_loadedPath, _root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

        static T Read<T>(string key, T defaultValue, string sharedName)
        {
            lock (_lock)
            {
                if (Section(sharedName, false)?[key] is JsonValue value && value.TryGetValue<T>(out var result))
                    return result;
                return defaultValue;
            }
        }

        /// <summary>
        /// Values are kept as parsed JSON, so a value reads back the same way before and after a restart
        /// (a whole number reads as int, long, float or double; text only as text).
        /// </summary>
        static JsonNode Node<T>(T value) => JsonNode.Parse(JsonSerializer.Serialize(value));

        static void Write(string key, JsonNode value, string sharedName)
        {
            lock (_lock)
            {
                var section = Section(sharedName, true);
                // As on the device, storing null removes the key.
                if (value == null)
                    section.Remove(key);
                else
                    section[key] = value;
                Save();
            }
        }

        public bool ContainsKey(string key) => ContainsKey(key, null);

        public bool ContainsKey(string key, string sharedName)
        {
            lock (_lock)
                return Section(sharedName, false)?.ContainsKey(key) == true;
        }

        public void Remove(string key) => Remove(key, null);

        public void Remove(string key, string sharedName) => Write(key, null, sharedName);

        public void Clear() => Clear(null);

        public void Clear(string sharedName)
        {
            lock (_lock)
            {
                Section(sharedName, true).Clear();
                Save();
            }
        }

        public string Get(string key, string defaultValue) => Read(key, defaultValue, null);
        public bool Get(string key, bool defaultValue) => Read(key, defaultValue, null);
        public int Get(string key, int defaultValue) => Read(key, defaultValue, null);
        public double Get(string key, double defaultValue) => Read(key, defaultValue, null);
        public float Get(string key, float defaultValue) => Read(key, defaultValue, null);
        public long Get(string key, long defaultValue) => Read(key, defaultValue, null);
        public DateTime Get(string key, DateTime defaultValue) => Get(key, defaultValue, null);
        public string Get(string key, string defaultValue, string sharedName) => Read(key, defaultValue, sharedName);
        public bool Get(string key, bool defaultValue, string sharedName) => Read(key, defaultValue, sharedName);
        public int Get(string key, int defaultValue, string sharedName) => Read(key, defaultValue, sharedName);
        public double Get(string key, double defaultValue, string sharedName) => Read(key, defaultValue, sharedName);
        public float Get(string key, float defaultValue, string sharedName) => Read(key, defaultValue, sharedName);
        public long Get(string key, long defaultValue, string sharedName) => Read(key, defaultValue, sharedName);

        // Dates are stored as their binary long form, which keeps the kind (UTC or local).
        public DateTime Get(string key, DateTime defaultValue, string sharedName) =>
            DateTime.FromBinary(Read(key, defaultValue.ToBinary(), sharedName));

        public void Set(string key, string value) => Set(key, value, null);
        public void Set(string key, bool value) => Set(key, value, null);
        public void Set(string key, int value) => Set(key, value, null);
        public void Set(string key, double value) => Set(key, value, null);
        public void Set(string key, float value) => Set(key, value, null);
        public void Set(string key, long value) => Set(key, value, null);
        public void Set(string key, DateTime value) => Set(key, value, null);
        public void Set(string key, string value, string sharedName) => Write(key, value == null ? null : Node(value), sharedName);
        public void Set(string key, bool value, string sharedName) => Write(key, Node(value), sharedName);
        public void Set(string key, int value, string sharedName) => Write(key, Node(value), sharedName);
        public void Set(string key, double value, string sharedName) => Write(key, Node(value), sharedName);
        public void Set(string key, float value, string sharedName) => Write(key, Node(value), sharedName);
        public void Set(string key, long value, string sharedName) => Write(key, Node(value), sharedName);
        public void Set(string key, DateTime value, string sharedName) => Write(key, Node(value.ToBinary()), sharedName);
    }
}
