using System;
using System.IO;
using SkiaSharp;

namespace BrineVio.Tests.Support
{
    /// <summary>
    /// Project A-100 (positions 01 001 with a measurement row of 01.03.2024, and 01 002) and an empty A-200 on the
    /// tables server; a tablet app whose camera returns a light blue 320x240 JPEG and whose gallery holds a copy of it.
    /// </summary>
    public static class PictureAndPdfScreensData
    {
        public static StandInProcess Servers()
        {
            var folder = Repo.TempFolder();
            // The same owner fields are spliced into every seeded row.
            var user = @"""prj_mysorbauser"": ""max"", ""prj_kdnr"": ""4711"", ""prj_domain"": ""DOM1""";
            // In this interpolated verbatim string, {{ and }} are literal braces, "" is a literal
            // quote, and {user} inserts the owner fields.
            File.WriteAllText(Path.Combine(folder, "seed.json"), $@"{{
                ""project"": [ {{ ""id"": ""P1"", ""prj_key"": ""PK1"", ""auftr_nr"": ""A-100"", ""prj_descr"": ""School"", ""st_exec"": true, ""st_end"": false, {user} }},
                    {{ ""id"": ""P2"", ""prj_key"": ""PK2"", ""auftr_nr"": ""A-200"", ""prj_descr"": ""Hall"", ""st_exec"": true, ""st_end"": false, {user} }} ],
                ""project_data"": [ {{ ""id"": ""D1"", ""fk_prj_key"": ""PK1"", ""nr"": ""10"", ""hpos"": ""01"", ""upos"": ""001"", ""text"": ""Wall north"", ""einh"": ""m2"", ""soll"": 10, ""co"": ""H"", {user} }},
                    {{ ""id"": ""D2"", ""fk_prj_key"": ""PK1"", ""nr"": ""20"", ""hpos"": ""01"", ""upos"": ""002"", ""text"": ""Wall south"", ""einh"": ""m2"", ""soll"": 5, ""co"": ""H"", {user} }} ],
                ""project_ausmass"": [ {{ ""id"": ""M1"", ""project_data_guid"": ""D1"", ""fk_prj_key"": ""PK1"", ""fk_nr"": ""10"", ""text"": ""first"", ""menge"": 3.5, ""saved_date"": ""2024-03-01T00:00:00Z"", {user} }} ]
            }}");
            return StandInProcess.Servers("--tables-db", Path.Combine(folder, "t.db"), "--seed", Path.Combine(folder, "seed.json"));
        }

        public static AppSession Session(StandInProcess servers, StandInProcess azurite = null)
        {
            // azurite may be null, in which case only the tables server is handed to Hosts.
            var app = new AppSession().StoreLogin().Hosts(servers, azurite);
            var camera = Path.Combine(app.Home, "camera.jpg");
            using (var bitmap = new SKBitmap(320, 240))
            {
                // Erase fills every pixel with one colour. JPEG at quality 90 is lossy, so decoded
                // pixels may differ slightly from LightBlue, which is why Pixels takes a test
                // instead of an exact colour.
                bitmap.Erase(SKColors.LightBlue);
                File.WriteAllBytes(camera, bitmap.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray());
            }
            Directory.CreateDirectory(Path.Combine(app.Home, "gallery"));
            // The gallery picture is a byte-for-byte copy of the camera file.
            File.Copy(camera, Path.Combine(app.Home, "gallery", "a.jpg"));
            app.Environment["STANDIN_SCREEN"] = "tablet";
            app.Environment["STANDIN_CAMERA"] = camera;
            app.Environment["STANDIN_GALLERY"] = Path.Combine(app.Home, "gallery");
            return app;
        }

        /// <summary>How many pixels of the JPEG (decoded) match the colour test.</summary>
        public static int Pixels(string jpeg, Func<SKColor, bool> match)
        {
            using (var bitmap = SKBitmap.Decode(jpeg))
            {
                var count = 0;
                // Every decoded pixel is tested; a 320x240 image gives 76800 pixels.
                foreach (var pixel in bitmap.Pixels)
                {
                    count += match(pixel) ? 1 : 0;
                }
                return count;
            }
        }
    }
}
