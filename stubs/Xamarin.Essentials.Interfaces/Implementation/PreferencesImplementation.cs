// Stand-in for Xamarin.Essentials (not usable here): preferences kept in a JSON file in the app data folder
// (LocalApplicationData/BrineVio/preferences.json), in the section of the default shared name (""), so they
// survive a restart. Every change is written to the file at once.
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

        /// <summary>The default section, read from the file on first use (or when the file path changed).</summary>
        static JsonObject Section(bool create)
        {
            var path = FilePath;
            if (_root == null || _loadedPath != path)
            {
                _root = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject() : new JsonObject();
                _loadedPath = path;
            }

            if (_root[string.Empty] is JsonObject section)
                return section;
            if (!create)
                return null;
            section = new JsonObject();
            _root[string.Empty] = section;
            return section;
        }

        static void Save() =>
            File.WriteAllText(_loadedPath, _root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

        static T Read<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                if (Section(false)?[key] is JsonValue value && value.TryGetValue<T>(out var result))
                    return result;
                return defaultValue;
            }
        }

        /// <summary>
        /// Values are kept as parsed JSON, so a value reads back the same way before and after a restart
        /// (a whole number reads as int; text only as text).
        /// </summary>
        static JsonNode Node<T>(T value) => JsonNode.Parse(JsonSerializer.Serialize(value));

        static void Write(string key, JsonNode value)
        {
            lock (_lock)
            {
                var section = Section(true);
                // As on the device, storing null removes the key.
                if (value == null)
                    section.Remove(key);
                else
                    section[key] = value;
                Save();
            }
        }

        public string Get(string key, string defaultValue) => Read(key, defaultValue);
        public bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public int Get(string key, int defaultValue) => Read(key, defaultValue);

        public void Set(string key, string value) => Write(key, value == null ? null : Node(value));
        public void Set(string key, bool value) => Write(key, Node(value));
        public void Set(string key, int value) => Write(key, Node(value));
    }
}
