/*
 * Seeds and starts a tables server for the project screens. Four projects are made: PK1 (A-200)
 * and PK2 (A-100) are running, PK3 is finished (st_end true), and PK4 is not started (st_exec
 * false). Positions come from a local helper and include five generated rows that fill out A-200's
 * list. The seed is serialized into a new temporary folder and the server is started on a database
 * file there.
 */
using System.IO;
using System.Linq;
using System.Text.Json;

namespace BrineVio.Tests.Support
{
    /// <summary>The tables server with two running projects (A-200 with positions at two Gliederung levels), a finished and a not started one.</summary>
    public static class ProjectScreensData
    {
        public static StandInProcess Servers()
        {
            object Project(string key, string nr, string descr, string street, string zip, string place, bool exec = true, bool end = false) =>
                new { id = key, prj_key = key, auftr_nr = nr, prj_descr = descr, prj_str = street, prj_plz = zip, prj_ort = place,
                    st_exec = exec, st_end = end, prj_mysorbauser = "max", prj_kdnr = "4711", prj_domain = "DOM1" };
            // key defaults to PK1 and soll and ist to 0. diff is ist minus soll, so D2 gives 4 -
            // 10 = -6. einh is "m2" only for co "H" and "" otherwise.
            object Data(string id, string nr, string hpos, string upos, string text, string co, decimal soll = 0, decimal ist = 0,
                string g1 = null, string g2 = null, string key = "PK1") =>
                new { id, fk_prj_key = key, nr, hpos, upos, text, co, einh = co == "H" ? "m2" : "", soll, ist, diff = ist - soll,
                    gliederung1 = g1, gliederung2 = g2, prj_mysorbauser = "max", prj_kdnr = "4711", prj_domain = "DOM1" };

            var data = new[]
            {
                Data("D0", "0010", "000", "", "Vorbemerkung Baustelle", "T"),
                Data("D1", "0100", "10", "", "Rohbau", "K"),
                Data("D2", "0110", "10", "001", "Mauerwerk Nord", "H", 10, 4),
                Data("D3", "0110", "10", "001", "Mauerwerk Nord", "H", 5, 2, "EG", "R1"),
                Data("D4", "0110", "10", "001", "Mauerwerk Nord", "H", 5, 1, "EG", "R2"),
                Data("D5", "0110", "10", "001", "Mauerwerk Nord", "H", 3, 0, "OG"),
                Data("D6", "0200", "20", "", "Ausbau", "M"),
                Data("D7", "0210", "20", "001", "Putz Wand", "H", 20, 6),
                Data("D8", "0220", "20", "002", "Estrich Boden", "H"),
                Data("E1", "0100", "10", "001", "Dach", "H", 8, 0, key: "PK2"),
            }.Concat(new[] { "Fliesen Bad", "Anstrich Decke", "Bodenbelag", "Sockelleisten", "Fensterbank" }
                .Select((text, i) => Data($"D{9 + i}", $"02{3 + i}0", "20", $"00{3 + i}", text, "H", 5, 1)));

            var folder = Repo.TempFolder();
            var seed = Path.Combine(folder, "seed.json");
            File.WriteAllText(seed, JsonSerializer.Serialize(new
            {
                project = new[]
                {
                    Project("PK1", "A-200", "Schule Nord", "Hauptstr. 5", "80331", "Muenchen"),
                    Project("PK2", "A-100", "Rathaus", "Marktplatz 1", "90402", "Nuernberg"),
                    Project("PK3", "A-050", "Alte Halle", "Weg 2", "10115", "Berlin", end: true),
                    Project("PK4", "A-060", "Angebot", "Weg 3", "10117", "Berlin", exec: false),
                },
                project_data = data,
            }));
            return StandInProcess.Servers("--tables-db", Path.Combine(folder, "t.db"), "--seed", seed);
        }
    }
}
