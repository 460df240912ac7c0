/*
 * Keeps preferences in memory only, grouped into tables by shared name, and nothing is persisted.
 * Every read, write, remove and clear first goes through Table, which creates a missing table on
 * demand, so even a lookup leaves an empty table behind. Values are stored boxed as given. They
 * are read back only by exact type match; otherwise the caller's default is returned.
 */
namespace BrineVio.Core.Helpers
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using BrineVio.Core.Adapters;
    using Xamarin.Essentials.Interfaces;

    public class InMemorySettings : IInMemorySettings, IPreferences
    {
        /// <summary>
        /// Maps each shared name to its table. This is a plain Dictionary, so only _lock makes it
        /// usable from several threads, and a null shared name makes its lookups throw
        /// ArgumentNullException.
        /// </summary>
        readonly IDictionary<string, IDictionary<string, object>> _tables;

        /// <summary>
        /// Serializes every lookup and creation of a table in _tables.
        /// </summary>
        readonly object _lock = new object();

        public InMemorySettings() => _tables = new Dictionary<string, IDictionary<string, object>>();

        /// <summary>
        /// Overloads without a sharedName parameter use this default parameter value, so they all
        /// share one default table.
        /// </summary>
        IDictionary<string, object> Table(string sharedName = "")
        {
            // The lock covers finding and creating a table; the reads and writes done on it
            // afterwards are safe across threads because each table is a concurrent dictionary.
            lock (_lock)
            {
                if (!_tables.ContainsKey(sharedName))
                    _tables[sharedName] = new ConcurrentDictionary<string, object>();

                return _tables[sharedName];
            }
        }

        /// <summary>
        /// Empties only the default table; named tables keep their values.
        /// </summary>
        public void Clear() => Table().Clear();

        /// <summary>
        /// Clearing a shared name that was never used first creates that table, then leaves it
        /// empty.
        /// </summary>
        public void Clear(string sharedName) => Table(sharedName).Clear();

        public bool ContainsKey(string key) => Table().ContainsKey(key);

        public bool ContainsKey(string key, string sharedName) => Table(sharedName).ContainsKey(key);

        /// <summary>
        /// Each Get returns the stored value only if it is boxed as exactly the requested type,
        /// with no conversion. After Set("n", 5) stores an int, Get("n", 0L) returns 0L. A missing
        /// key, or a string stored as null, also yields the default.
        /// </summary>
        public string
            Get(string key, string defaultValue) => Table().TryGetValue(key, out var value) &&
                                                    value is string stringValue
                ? stringValue
                : defaultValue;

        public bool Get(string key, bool defaultValue) => Table().TryGetValue(key, out var value) && value is bool boolValue ?
            boolValue : defaultValue;

        public int Get(string key, int defaultValue) => Table().TryGetValue(key, out var value) && value is int intValue
            ? intValue
            : defaultValue;

        public double Get(string key, double defaultValue) => Table().TryGetValue(key, out var value) &&
                                                              value is double doubleValue
            ? doubleValue
            : defaultValue;

        public float Get(string key, float defaultValue) => Table().TryGetValue(key, out var value) &&
                                                            value is float floatValue
            ? floatValue
            : defaultValue;

        public long Get(string key, long defaultValue) => Table().TryGetValue(key, out var value) &&
                                                          value is long longValue
            ? longValue
            : defaultValue;

        public string Get(string key, string defaultValue, string sharedName) => Table(sharedName).TryGetValue(key, out var value) && value is string stringValue
            ? stringValue
            : defaultValue;

        public bool Get(string key, bool defaultValue, string sharedName) => Table(sharedName).TryGetValue(key,
            out var value) && value is bool boolValue ? boolValue : defaultValue;

        public int Get(string key, int defaultValue, string sharedName) => Table(sharedName).TryGetValue(key, out var value) && value is int intValue
            ? intValue
            : defaultValue;

        public double Get(string key, double defaultValue, string sharedName) => Table(sharedName).TryGetValue(key, out var value) && value is double doubleValue
            ? doubleValue
            : defaultValue;

        public float Get(string key, float defaultValue, string sharedName) => Table(sharedName).TryGetValue(key, out var value) && value is float floatValue
            ? floatValue
            : defaultValue;

        public long Get(string key, long defaultValue, string sharedName) => Table(sharedName).TryGetValue(key, out var value) && value is long longValue
            ? longValue
            : defaultValue;

        public DateTime Get(string key, DateTime defaultValue) => Table().TryGetValue(key, out var value) &&
                                                                  value is DateTime dateTimeValue
            ? dateTimeValue
            : defaultValue;

        public DateTime Get(string key, DateTime defaultValue, string sharedName) => Table(sharedName).TryGetValue(key,
            out var value) && value is DateTime dateTimeValue ? dateTimeValue : defaultValue;

        /// <summary>
        /// Removing an absent key does nothing, and the bool returned by IDictionary.Remove is
        /// discarded.
        /// </summary>
        public void Remove(string key) => Table().Remove(key);

        public void Remove(string key, string sharedName) => Table(sharedName).Remove(key);

        /// <summary>
        /// The indexer adds or overwrites, so a later Set replaces the earlier value even when the
        /// new value has a different type.
        /// </summary>
        public void Set(string key, string value) => Table()[key] = value;

        public void Set(string key, bool value) => Table()[key] = value;

        public void Set(string key, int value) => Table()[key] = value;

        public void Set(string key, double value) => Table()[key] = value;

        public void Set(string key, float value) => Table()[key] = value;

        public void Set(string key, long value) => Table()[key] = value;

        public void Set(string key, string value, string sharedName) => Table(sharedName)[key] = value;

        public void Set(string key, bool value, string sharedName) => Table(sharedName)[key] = value;

        public void Set(string key, int value, string sharedName) => Table(sharedName)[key] = value;

        public void Set(string key, double value, string sharedName) => Table(sharedName)[key] = value;

        public void Set(string key, float value, string sharedName) => Table(sharedName)[key] = value;

        public void Set(string key, long value, string sharedName) => Table(sharedName)[key] = value;

        public void Set(string key, DateTime value) => Table()[key] = value;

        public void Set(string key, DateTime value, string sharedName) => Table(sharedName)[key] = value;
    }
}
