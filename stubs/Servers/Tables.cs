// Stand-in for the mobile app tables backend (not reachable here): /tables/{name} with GET (OData
// $filter subset, $orderby, $skip, $top, __includeDeleted, $inlinecount), POST, PATCH (refused with 412
// when the version is stale), DELETE (soft) and GET by id. Rows live in SQLite, one table per name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;

namespace Servers
{
    public static class Tables
    {
        private static readonly Regex NamePattern = new Regex("^[A-Za-z0-9_]+$");
        private static readonly string[] SystemColumns = { "id", "createdAt", "updatedAt", "version", "deleted" };

        public static void Map(WebApplication app, string databasePath)
        {
            var store = new TableStore(databasePath);

            app.MapGet("/tables/{name}", (string name, HttpRequest request) => Handle(name, () => List(store, name, request.Query)));
            app.MapGet("/tables/{name}/{id}", (string name, string id, HttpRequest request) => Handle(name, () =>
            {
                var row = store.Find(name, id);
                return row == null || (IsDeleted(row) && request.Query["__includeDeleted"] != "true") ? NotFound() : Json(row, 200);
            }));
            app.MapPost("/tables/{name}", async (string name, HttpRequest request) =>
            {
                var body = await ReadBodyAsync(request);
                return Handle(name, () => Insert(store, name, body));
            });
            app.MapPatch("/tables/{name}/{id}", async (string name, string id, HttpRequest request) =>
            {
                var body = await ReadBodyAsync(request);
                return Handle(name, () => Update(store, name, id, body, IfMatch(request)));
            });
            app.MapDelete("/tables/{name}/{id}", (string name, string id, HttpRequest request) => Handle(name, () => Delete(store, name, id, IfMatch(request))));
        }

        /// <summary>
        /// Loads {"table": [row, ...], ...} into the store. Rows keep a given id and replace the row
        /// with that id; the system columns are set as for a POST.
        /// </summary>
        public static void Seed(string databasePath, string jsonFile)
        {
            var store = new TableStore(databasePath);
            var root = JsonNode.Parse(File.ReadAllText(jsonFile)).AsObject();
            foreach (var table in root)
            {
                if (!NamePattern.IsMatch(table.Key)) throw new ArgumentException($"'{table.Key}' is not a valid table name.");
                foreach (var row in table.Value.AsArray())
                {
                    var item = row.AsObject().DeepClone().AsObject();
                    var id = (string)item["id"] ?? Guid.NewGuid().ToString();
                    var now = store.NextTimestamp();
                    item["id"] = id;
                    item["createdAt"] = now;
                    item["updatedAt"] = now;
                    item["version"] = NewVersion();
                    item["deleted"] = false;
                    store.Write(table.Key, item);
                }
            }
        }

        #region Operations

        private static IResult List(TableStore store, string name, IQueryCollection query)
        {
            var includeDeleted = query["__includeDeleted"] == "true";
            var filterText = (string)query["$filter"];
            var filter = string.IsNullOrWhiteSpace(filterText) ? null : ODataFilter.Parse(filterText);

            IEnumerable<JsonObject> rows = store.All(name)
                .Where(r => includeDeleted || !IsDeleted(r))
                .Where(r => filter == null || filter.Matches(r));

            rows = Order(rows, (string)query["$orderby"]).ToList();
            var count = rows.Count();

            if (int.TryParse(query["$skip"], out var skip)) rows = rows.Skip(skip);
            // Without $top, every matching row comes back in one answer. The real backend caps the
            // size of each page.
            if (int.TryParse(query["$top"], out var top)) rows = rows.Take(top);

            var results = new JsonArray(rows.Select(r => (JsonNode)r).ToArray());
            if (query["$inlinecount"] == "allpages" || query["$count"] == "true")
            {
                return Json(new JsonObject { ["results"] = results, ["count"] = count }, 200);
            }
            return Json(results, 200);
        }

        private static IResult Insert(TableStore store, string name, JsonObject body)
        {
            var id = (string)body["id"];
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString();
            }
            var existing = store.Find(name, id);
            if (existing != null)
            {
                return Json(existing, 409);
            }

            foreach (var column in SystemColumns) body.Remove(column);
            var now = store.NextTimestamp();
            body["id"] = id;
            body["createdAt"] = now;
            body["updatedAt"] = now;
            body["version"] = NewVersion();
            body["deleted"] = false;
            store.Write(name, body);
            return Json(body, 201);
        }

        private static IResult Update(TableStore store, string name, string id, JsonObject body, string ifMatch)
        {
            var row = store.Find(name, id);
            if (row == null || IsDeleted(row)) return NotFound();

            var expected = ifMatch ?? (string)body["version"];
            if (expected != null && expected != (string)row["version"])
            {
                return Json(row, 412);
            }

            foreach (var property in body.ToList())
            {
                if (SystemColumns.Contains(property.Key)) continue;
                row[property.Key] = property.Value?.DeepClone();
            }
            row["updatedAt"] = store.NextTimestamp();
            row["version"] = NewVersion();
            store.Write(name, row);
            return Json(row, 200);
        }

        private static IResult Delete(TableStore store, string name, string id, string ifMatch)
        {
            var row = store.Find(name, id);
            if (row == null || IsDeleted(row)) return NotFound();
            if (ifMatch != null && ifMatch != (string)row["version"])
            {
                return Json(row, 412);
            }

            // Deletion is always soft here. The real backend marks rows deleted only when soft
            // delete is switched on for the table, and removes them otherwise.
            row["deleted"] = true;
            row["updatedAt"] = store.NextTimestamp();
            row["version"] = NewVersion();
            store.Write(name, row);
            return Json(row, 200);
        }

        #endregion Operations

        #region Helpers

        private static IResult Handle(string name, Func<IResult> action)
        {
            if (!NamePattern.IsMatch(name)) return Results.BadRequest(new { error = $"'{name}' is not a valid table name." });
            try
            {
                return action();
            }
            catch (FormatException ex)
            {
                return Results.BadRequest(new { error = ex.Message });
            }
        }

        /// <summary>Orders by "field [asc|desc]"; by updatedAt without one. Ties go by id.</summary>
        private static IEnumerable<JsonObject> Order(IEnumerable<JsonObject> rows, string orderBy)
        {
            // Only the first field of a comma list is used, whereas OData orders by each listed
            // field in turn.
            var parts = (orderBy ?? "updatedAt").Split(',')[0].Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var field = parts.Length > 0 ? parts[0] : "updatedAt";
            var descending = parts.Length > 1 && parts[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
            var comparer = Comparer<JsonObject>.Create((a, b) =>
            {
                var result = ODataFilter.Compare(ODataFilter.ValueOf(a[field]), ODataFilter.ValueOf(b[field])) ?? 0;
                return result != 0 ? result : string.CompareOrdinal((string)a["id"], (string)b["id"]);
            });
            return descending ? rows.OrderByDescending(r => r, comparer) : rows.OrderBy(r => r, comparer);
        }

        private static async Task<JsonObject> ReadBodyAsync(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body, Encoding.UTF8);
            var text = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject ?? new JsonObject();
        }

        /// <summary>The version in If-Match, without quotes or a weak marker.</summary>
        private static string IfMatch(HttpRequest request)
        {
            var value = (string)request.Headers.IfMatch;
            if (string.IsNullOrWhiteSpace(value) || value.Trim() == "*") return null;
            value = value.Trim();
            if (value.StartsWith("W/", StringComparison.Ordinal)) value = value.Substring(2);
            return value.Trim('"');
        }

        private static bool IsDeleted(JsonObject row)
        {
            return row["deleted"] is JsonValue value && value.TryGetValue<bool>(out var deleted) && deleted;
        }

        private static string NewVersion()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 16);
        }

        private static IResult Json(JsonNode node, int status)
        {
            return Results.Text(node.ToJsonString(), "application/json", Encoding.UTF8, status);
        }

        private static IResult NotFound()
        {
            return Results.NotFound(new { error = "The item does not exist." });
        }

        #endregion Helpers

        /// <summary>
        /// The SQLite file: per table name a table (id, updatedAt, deleted, version, json).
        /// </summary>
        private sealed class TableStore
        {
            private readonly object _sync = new object();
            private readonly string _connectionString;
            private readonly HashSet<string> _created = new HashSet<string>();
            private DateTime _lastTimestamp;

            public TableStore(string databasePath)
            {
                _connectionString = new SqliteConnectionStringBuilder { DataSource = databasePath }.ToString();
            }

            /// <summary>Now, in UTC to the millisecond, and always later than the last one given.</summary>
            public string NextTimestamp()
            {
                lock (_sync)
                {
                    var now = DateTime.UtcNow;
                    now = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
                    if (now <= _lastTimestamp) now = _lastTimestamp.AddMilliseconds(1);
                    _lastTimestamp = now;
                    return now.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
                }
            }

            public List<JsonObject> All(string table)
            {
                return Read(table, "SELECT json FROM \"{0}\" ORDER BY updatedAt, id", null);
            }

            public JsonObject Find(string table, string id)
            {
                return Read(table, "SELECT json FROM \"{0}\" WHERE id = $id", id).FirstOrDefault();
            }

            public void Write(string table, JsonObject row)
            {
                lock (_sync)
                {
                    using var connection = Open(table);
                    using var command = connection.CreateCommand();
                    command.CommandText = $"INSERT INTO \"{table}\" (id, updatedAt, deleted, version, json) VALUES ($id, $updatedAt, $deleted, $version, $json) "
                                        + "ON CONFLICT(id) DO UPDATE SET updatedAt = excluded.updatedAt, deleted = excluded.deleted, version = excluded.version, json = excluded.json";
                    command.Parameters.AddWithValue("$id", (string)row["id"]);
                    command.Parameters.AddWithValue("$updatedAt", (string)row["updatedAt"]);
                    command.Parameters.AddWithValue("$deleted", IsDeleted(row) ? 1 : 0);
                    command.Parameters.AddWithValue("$version", (string)row["version"]);
                    command.Parameters.AddWithValue("$json", row.ToJsonString());
                    command.ExecuteNonQuery();
                }
            }

            private List<JsonObject> Read(string table, string sqlFormat, string id)
            {
                lock (_sync)
                {
                    using var connection = Open(table);
                    using var command = connection.CreateCommand();
                    command.CommandText = string.Format(sqlFormat, table);
                    if (id != null) command.Parameters.AddWithValue("$id", id);
                    using var reader = command.ExecuteReader();
                    var rows = new List<JsonObject>();
                    while (reader.Read()) rows.Add(JsonNode.Parse(reader.GetString(0)).AsObject());
                    return rows;
                }
            }

            private SqliteConnection Open(string table)
            {
                var connection = new SqliteConnection(_connectionString);
                connection.Open();
                // Any name that fits the pattern gets a table on first use. The real backend
                // answers only for the tables it defines and gives 404 for others.
                if (_created.Add(table))
                {
                    using var command = connection.CreateCommand();
                    command.CommandText = $"CREATE TABLE IF NOT EXISTS \"{table}\" (id TEXT PRIMARY KEY NOT NULL, updatedAt TEXT NOT NULL, "
                                        + "deleted INTEGER NOT NULL, version TEXT NOT NULL, json TEXT NOT NULL)";
                    command.ExecuteNonQuery();
                }
                return connection;
            }
        }
    }
}
