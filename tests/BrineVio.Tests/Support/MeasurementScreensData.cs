using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace BrineVio.Tests.Support
{
    /// <summary>The tables server with two projects; A-100's position "Wall north" (Gliederung 01) has two measurement rows.</summary>
    public static class MeasurementScreensData
    {
        public static StandInProcess Servers()
        {
            // einh is "m2" only for co "H". diff is soll minus ist, and it is null when either is
            // missing: D1 gives 10 - 5 = 5, while D0 gives null.
            object Data(string id, string key, string nr, string upos, string text, string co, decimal? soll = null, decimal? ist = null) =>
                new { id, fk_prj_key = key, nr, hpos = "01", upos, text, co, einh = co == "H" ? "m2" : null, soll, ist, diff = soll - ist,
                    gliederung1 = "01", prj_mysorbauser = "max", prj_kdnr = "4711", prj_domain = "DOM1" };
            // Every row belongs to PK1, position nr 10, and links to D1 through project_data_guid.
            // sync_date equals saved_date, and synced is false.
            object Row(string id, string text, decimal menge, string formel, string saved) =>
                new { id, fk_prj_key = "PK1", fk_nr = "10", text, menge, formel, saved_date = saved, sync_date = saved, synced = false,
                    project_data_guid = "D1", gliederung1 = "01", prj_mysorbauser = "max", prj_kdnr = "4711", prj_domain = "DOM1" };
            object Project(string key, string nr, string descr) =>
                new { id = key, prj_key = key, auftr_nr = nr, prj_descr = descr, st_exec = true, st_end = false,
                    prj_mysorbauser = "max", prj_kdnr = "4711", prj_domain = "DOM1" };

            var folder = Repo.TempFolder();
            var seed = Path.Combine(folder, "seed.json");
            // JsonSerializer keeps the anonymous property names as written, so the snake_case
            // names become the JSON keys.
            File.WriteAllText(seed, JsonSerializer.Serialize(new
            {
                project = new[] { Project("PK1", "A-100", "School"), Project("PK2", "A-200", "Hospital") },
                project_data = new[]
                {
                    Data("D0", "PK1", "1", "", "Walls", "T"),
                    Data("D1", "PK1", "10", "001", "Wall north", "H", 10, 5),
                    Data("D2", "PK1", "20", "002", "Wall south", "H", 5, 0),
                    Data("D3", "PK2", "10", "001", "Floor", "H", 8, 0),
                },
                project_ausmass = new[] { Row("M1", "first part", 3, "1*3", "2024-01-02T10:00:00Z"), Row("M2", "second part", 2, "", "2024-01-03T10:00:00Z") },
            }));
            return StandInProcess.Servers("--tables-db", Path.Combine(folder, "t.db"), "--seed", seed);
        }

        /// <summary>A table's rows on the server (deleted rows left out), each as its fields' values joined by "|".</summary>
        public static string[] Rows(StandInProcess servers, string table, params string[] fields)
        {
            using (var http = new HttpClient())
            {
                // Numbers are printed as invariant doubles, so 3 gives "3" and 2.5 gives "2.5".
                // Other values use JsonElement's text, and a field missing from a row gives "".
                string Value(JsonElement v) => v.ValueKind == JsonValueKind.Number ? v.GetDouble().ToString(CultureInfo.InvariantCulture) : v.ToString();
                // .Result waits synchronously for the GET of /tables/{table}. The fields come out
                // in the order asked, for example "M1|3" for id and menge.
                return JsonDocument.Parse(http.GetStringAsync(servers.BaseUrl + "/tables/" + table).Result).RootElement.EnumerateArray()
                    .Select(row => string.Join("|", fields.Select(f => row.TryGetProperty(f, out var v) ? Value(v) : ""))).ToArray();
            }
        }
    }
}
