// Stand-in for the Azure Mobile Apps SQLite store (not served): the local store in one SQLite file,
// over Microsoft.Data.Sqlite. Each table has the row id and the row as JSON; values go in as parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.SQLiteStore
{
    public class MobileServiceSQLiteStore : IMobileServiceLocalStore
    {
        private static readonly Regex TableNamePattern = new Regex("^[A-Za-z0-9_]+$");

        private readonly object _sync = new object();
        private readonly HashSet<string> _tables = new HashSet<string>(StringComparer.Ordinal);
        private readonly SqliteConnection _connection;
        private bool _initialized;

        /// <summary>A bare file name or a path; the file is created when missing.</summary>
        public MobileServiceSQLiteStore(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException(nameof(fileName));
            _connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fileName }.ToString());
        }

        /// <summary>Declares the table of a model, named by its [DataTable] attribute or its class name.</summary>
        public void DefineTable<T>()
        {
            DefineTable(MobileServiceClient.GetTableName(typeof(T)));
        }

        public void DefineTable(string tableName)
        {
            if (!TableNamePattern.IsMatch(tableName ?? string.Empty))
            {
                throw new ArgumentException($"'{tableName}' is not a valid table name.", nameof(tableName));
            }
            lock (_sync)
            {
                if (_initialized) throw new InvalidOperationException("Tables must be defined before the store is initialized.");
                _tables.Add(tableName);
            }
        }

        public Task InitializeAsync()
        {
            lock (_sync)
            {
                if (!_initialized)
                {
                    _connection.Open();
                    foreach (var table in _tables)
                    {
                        // Each table gets only an id column and a single JSON text column,
                        // whatever the model declares. The real store instead creates one column
                        // per property of a defined item.
                        Execute($"CREATE TABLE IF NOT EXISTS \"{table}\" (id TEXT PRIMARY KEY NOT NULL, json TEXT NOT NULL)");
                    }
                    _initialized = true;
                }
            }
            return Task.CompletedTask;
        }

        public Task<JObject> LookupAsync(string tableName, string id)
        {
            lock (_sync)
            {
                var json = Query(tableName, "SELECT json FROM \"{0}\" WHERE id = $id", id).FirstOrDefault();
                return Task.FromResult(json == null ? null : Parse(json));
            }
        }

        public Task<IList<JObject>> ReadAsync(string tableName)
        {
            lock (_sync)
            {
                // Returns every row of the table in insertion order. The real store's ReadAsync
                // takes a query description with filter, order and paging; this stub has none of
                // those.
                IList<JObject> rows = Query(tableName, "SELECT json FROM \"{0}\" ORDER BY rowid", null).Select(Parse).ToList();
                return Task.FromResult(rows);
            }
        }

        public Task<long> CountAsync(string tableName)
        {
            lock (_sync)
            {
                using (var command = Command(tableName, "SELECT COUNT(*) FROM \"{0}\"", null))
                {
                    return Task.FromResult((long)command.ExecuteScalar());
                }
            }
        }

        public Task UpsertAsync(string tableName, JObject item)
        {
            var id = (string)item?["id"] ?? throw new ArgumentException("The item has no id.", nameof(item));
            lock (_sync)
            {
                using (var command = Command(tableName, "INSERT INTO \"{0}\" (id, json) VALUES ($id, $json) ON CONFLICT(id) DO UPDATE SET json = excluded.json", id))
                {
                    command.Parameters.AddWithValue("$json", item.ToString(Formatting.None));
                    command.ExecuteNonQuery();
                }
            }
            return Task.CompletedTask;
        }

        public Task DeleteAsync(string tableName, string id)
        {
            lock (_sync)
            {
                using (var command = Command(tableName, "DELETE FROM \"{0}\" WHERE id = $id", id))
                {
                    command.ExecuteNonQuery();
                }
            }
            return Task.CompletedTask;
        }

        public Task DeleteAllAsync(string tableName)
        {
            lock (_sync)
            {
                using (var command = Command(tableName, "DELETE FROM \"{0}\"", null))
                {
                    command.ExecuteNonQuery();
                }
            }
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _connection.Dispose();
            }
        }

        #region Private

        private SqliteCommand Command(string tableName, string sqlFormat, string id)
        {
            if (!_initialized) throw new InvalidOperationException("The store is not initialized.");
            if (!_tables.Contains(tableName)) throw new InvalidOperationException($"Table '{tableName}' is not defined.");

            var command = _connection.CreateCommand();
            command.CommandText = string.Format(sqlFormat, tableName);
            if (id != null) command.Parameters.AddWithValue("$id", id);
            return command;
        }

        private List<string> Query(string tableName, string sqlFormat, string id)
        {
            var result = new List<string>();
            using (var command = Command(tableName, sqlFormat, id))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read()) result.Add(reader.GetString(0));
            }
            return result;
        }

        private void Execute(string sql)
        {
            using (var command = _connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        private static JObject Parse(string json)
        {
            return (JObject)MobileServiceSyncContext.ParseJson(json);
        }

        #endregion Private
    }
}
