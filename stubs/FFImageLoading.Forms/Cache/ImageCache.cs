// Stand-in for FFImageLoading (not served here): the memory cache of picture files that image views read
// through. Keys are file paths, optionally followed by a size (e.g. "path;140x200"). There is no disk cache:
// the files themselves are on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FFImageLoading.Cache
{
    public static class ImageCache
    {
        static readonly Dictionary<string, byte[]> _entries = new Dictionary<string, byte[]>();

        /// <summary>The bytes cached under the key, read from the file path when not cached yet.</summary>
        public static byte[] GetOrLoad(string key, string filePath)
        {
            lock (_entries)
            {
                if (_entries.TryGetValue(key, out var bytes))
                    return bytes;
            }
            var loaded = File.ReadAllBytes(filePath);
            lock (_entries)
                _entries[key] = loaded;
            return loaded;
        }

        public static bool Contains(string key)
        {
            lock (_entries)
                return _entries.ContainsKey(key);
        }

        internal static void Remove(string key, bool removeSimilar)
        {
            lock (_entries)
            {
                var keys = removeSimilar
                    ? _entries.Keys.Where(k => k.StartsWith(key, StringComparison.Ordinal)).ToList()
                    : new List<string> { key };
                foreach (var k in keys)
                    _entries.Remove(k);
            }
        }
    }
}
