/*
 * Drives the app through scripted screen commands against local servers and checks the text dumps
 * of the screens it reports back: the main menu, the project list with its search and refresh,
 * deleting a project, the positions view with search, filters and a jump list, and saving a new
 * Gliederung position. Each test starts the servers and builds an AppSession with a stored login
 * and a screen size. It then reads the returned dumps by index, where index k is the screen after
 * the k-th command and index 0 is the screen before any command. The numbers in commands such as
 * "tap 3" or "select 13" are the element numbers printed at the start of the dump lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Azure.Storage;
using Azure.Storage.Blobs;
using BrineVio.Core.AResources.Constants;
using BrineVio.Tests.Support;
using Xunit;

namespace BrineVio.Tests.Jobs
{
    /// <summary>The main menu, the project list, a project's deletion, its positions and a new Gliederung position, as the app shows them.</summary>
    public class ProjectScreensTests
    {
        /// <summary>
        /// Stores a login and points the session at the given servers. STANDIN_SCREEN picks the
        /// form factor, "tablet" or "phone" here, and the dumps differ between them: the phone, for
        /// example, asks to be turned to landscape before it shows positions.
        /// </summary>
        private static AppSession App(StandInProcess servers, string screen)
        {
            var app = new AppSession().StoreLogin().Hosts(servers);
            app.Environment["STANDIN_SCREEN"] = screen;
            return app;
        }

        [Fact]
        public void MenuShowsTheUserAndLeadsToSettingsAndProjects()
        {
            using (var servers = ProjectScreensData.Servers())
            {
                // s[2] is the menu after the first "tap 1". Element 13 there is the Einstellungen
                // row, so "select 13" opens the settings page in s[3], and the second "tap 1" and
                // "select 23" reach the project list in s[5].
                var s = App(servers, "tablet").Run("wait 2", "tap 1", "select 13", "tap 1", "select 23");

                Assert.Contains("10    label: Max Muster\n 11    label: max\n 12    row: Projekte\n 13    row: Einstellungen\n", s[2]);
                Assert.Contains("(SettingsPage)", s[3]);
                Assert.Contains("(ProjectListPage)", s[5]);
            }
        }

        [Fact]
        public void ProjectListShowsRunningProjectsSearchesAndRefreshes()
        {
            using (var servers = ProjectScreensData.Servers())
            {
                var app = App(servers, "tablet");
                // Each "type 4" sets a new term in element 4, and the dump after it shows which of
                // the two seeded projects matches. "nuern", "HAUPT" and "a-1" differ in case from
                // the shown data, so matching ignores case.
                var s = app.Run("wait 2", "tap 3", "wait 3", "type 4 nuern", "type 4 8033", "type 4 HAUPT", "type 4 a-1", "type 4 schule");
                using (var http = new HttpClient())
                {
                    // Adds a project to the server between the two runs, with st_exec true, st_end
                    // false and user max. The second run repeats the refresh and must list it.
                    http.PostAsync(servers.BaseUrl + "/tables/project", new StringContent(@"{""prj_key"": ""PK5"", ""auftr_nr"": ""A-150"",
                        ""prj_descr"": ""Neubau"", ""st_exec"": true, ""st_end"": false, ""prj_mysorbauser"": ""max"", ""prj_kdnr"": ""4711"",
                        ""prj_domain"": ""DOM1""}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
                }
                // A-150 sorts between A-100 and A-200 and pushes A-200 from element 11 to 12, so
                // "select 12" opens the ProjectDataPage of A-200 in t[5].
                var t = app.Run("wait 2", "tap 3", "wait 3", "select 12", "wait 1");

                Assert.Contains("10    row: A-100 | Rathaus | Marktplatz 1 | 90402 | Nuernberg\n 11    row: A-200 | Schule Nord", s[3]);
                Assert.DoesNotContain("row: A-0", s[3]);
                // Each triple holds a screen, the order number it must show and the one it must
                // hide, one triple per search term from s[4] to s[8].
                foreach (var (screen, shown, hidden) in new[] { (s[4], "A-100", "A-200"), (s[5], "A-200", "A-100"),
                    (s[6], "A-200", "A-100"), (s[7], "A-100", "A-200"), (s[8], "A-200", "A-100") })
                {
                    Assert.Contains("row: " + shown, screen);
                    Assert.DoesNotContain("row: " + hidden, screen);
                }
                // The refreshed list keeps order-number order, with the new A-150 in the middle at
                // element 11.
                Assert.Matches("10 +row: A-100 .*\n 11 +row: A-150 \\| Neubau\n 12 +row: A-200 ", t[3]);
                Assert.Contains("(ProjectDataPage)", t[5]);
                Assert.Contains("label: A-200 Schule Nord", t[5]);
            }
        }

        [Fact]
        public void AProjectIsDeletedFromTheListWithItsRowsAndPictureAfterACancel()
        {
            using (var servers = PictureAndPdfScreensData.Servers())
            using (var azurite = StandInProcess.Azurite())
            using (var http = new HttpClient())
            {
                // Uses the picture and PDF server data together with an Azurite blob store, so an
                // uploaded picture lands in a container that can be listed below.
                var app = PictureAndPdfScreensData.Session(servers, azurite);
                app.Environment["STANDIN_SCREEN"] = "phone";
                // Puts the camera image under Photos/10/D1 in the app's documents; after the
                // refreshes it shows up as the blob p.jpg.
                Directory.CreateDirectory(Path.Combine(app.Documents, "Photos", "10", "D1"));
                File.Copy(app.Environment["STANDIN_CAMERA"], Path.Combine(app.Documents, "Photos", "10", "D1", "p.jpg"));
                // Deleted / all rows of project, project_data, project_ausmass and project_pictures on the server.
                string Rows() => string.Join(" ", new[] { "project", "project_data", "project_ausmass", "project_pictures" }
                    .Select(t => JsonDocument.Parse(http.GetStringAsync($"{servers.BaseUrl}/tables/{t}?__includeDeleted=true").Result).RootElement.EnumerateArray().ToList())
                    .Select(rows => $"{rows.Count(r => r.GetProperty("deleted").GetBoolean())}/{rows.Count}"));
                var blobs = new BlobContainerClient(new Uri($"{azurite.BaseUrl}/{Constants.AzureBlobAccountName}/{Constants.AzurePicturesContainerName}"),
                    new StorageSharedKeyCredential(Constants.AzureBlobAccountName, Constants.AzureBlobAccountKey));

                // Two refreshes: the first pulls the positions, the second uploads the picture of one.
                var s = app.Run("wait 2", "tap 3", "wait 3", "tap 3", "wait 3", "hold 5", "choose 7", "choose 8");
                // After the cancelled deletion nothing is flagged deleted: 2 projects, 2
                // positions, 1 measurement and 1 picture row remain.
                Assert.Equal("0/2 0/2 0/1 0/1", Rows());
                Assert.Equal(new[] { "p.jpg" }, blobs.GetBlobs().Select(b => b.Name));
                // Second run: a long press on element 5, then "Projekt löschen", then option 7 in
                // the confirmation, which accepts it this time.
                var t = app.Run("wait 2", "hold 5", "choose 7", "choose 7", "wait 3");

                Assert.Contains("-- dialog --\n  7  option: Projekt löschen\n", s[6]);
                Assert.Contains("Möchten Sie das Projekt A-100 (School) wirklich vom Gerät löschen?", s[7]);
                Assert.Contains("5    row: Auftragsnr. | A-100", s[8]);
                Assert.Contains("5    row: Auftragsnr. | A-200", t[5]);
                Assert.DoesNotContain("A-100", t[5]);
                // The __includeDeleted=true query in Rows() also returns rows flagged deleted, so
                // the totals stay 2, 2, 1 and 1. The deletion flags one of the two projects, both
                // positions, and the single measurement and picture rows, and it removes the blob
                // from the container.
                Assert.Equal("1/2 2/2 1/1 1/1", Rows());
                Assert.Empty(blobs.GetBlobs());
            }
        }

        [Fact]
        public void PositionsAreGroupedSearchedAndFilteredOnARotatedPhone()
        {
            using (var servers = ProjectScreensData.Servers())
            {
                // After "select 6" the phone first asks for landscape in s[4], and "rotate" then
                // shows the positions in s[5]. "Mau" has three letters, below the four the search
                // needs, while "Mauerwerk" gives two hits, and "tap 10" and "tap 8" move between
                // them. The later taps and "select 62" change the filter, and s[12] and s[15] show
                // the results.
                var s = App(servers, "phone").Run("wait 2", "tap 3", "wait 3", "select 6", "rotate", "type 6 Mau", "type 6 Mauerwerk",
                    "tap 10", "tap 8", "tap 7", "tap 55", "tap 57", "tap 7", "select 62", "tap 55");

                Assert.Contains("label: Bitte drehen Sie das Gerät ins Querformat.", s[4]);
                // The third number is the second minus the first: 3.000 - 13.000 gives -10.000,
                // and for the EG row 2.000 - 5.000 gives -3.000.
                Assert.Contains("26    row: Mauerwerk Nord | m2 | 13.000 | 3.000 | -10.000", s[5]);
                Assert.Contains("28    row: EG | R1 | 5.000 | 2.000 | -3.000", s[5]);
                Assert.Contains("label: Mindestens 4 Zeichen eingeben", s[6]);
                Assert.Contains("label: 2 Treffer", s[7]);
                Assert.Contains("row: 001 | Mauerwerk Nord | m2 | 10.000 | 4.000 | -6.000 (top of view)", s[7]);
                Assert.Contains("row: Mauerwerk Nord | m2 | 13.000 | 3.000 | -10.000 (top of view)", s[8]);
                // At the second of the two hits a button shows as disabled, and "tap 8" in s[9]
                // goes back to the first hit, the row ending in -6.000.
                Assert.Contains("button: icon-f0a9 (disabled)", s[8]);
                Assert.Contains("-6.000 (top of view)", s[9]);
                Assert.Contains("row: 001 | Putz Wand", s[12]);
                // After the filter change the "Vorbemerkung Baustelle" row is gone while "Putz
                // Wand" stays.
                Assert.DoesNotContain("Vorbemerkung Baustelle", s[12]);
                Assert.Contains("row: OG | 3.000", s[15]);
                // After "select 62" and "tap 55" the OG section row remains and the EG one is
                // gone.
                Assert.DoesNotContain("row: EG", s[15]);
            }
        }

        [Fact]
        public void KmSelectorJumpsToTheChosenRow()
        {
            using (var servers = ProjectScreensData.Servers())
            {
                // "tap 5" opens the selector, whose rows 57 and 58 read 10 Rohbau and 20 Ausbau.
                // Choosing one scrolls its row to the top of the view: first 58, then 57.
                var s = App(servers, "phone").Run("wait 2", "tap 3", "wait 3", "select 6", "rotate", "tap 5", "select 58", "tap 5", "select 57");

                Assert.Contains("57    row: 10 | Rohbau\n 58    row: 20 | Ausbau\n", s[6]);
                Assert.Contains("row: 20 | Ausbau (top of view)", s[7]);
                Assert.Contains("row: 10 | Rohbau (top of view)", s[9]);
            }
        }

        [Fact]
        public void NewGliederungIsSavedAndSyncedAfterTheEmptyAndTooLongErrors()
        {
            using (var servers = ProjectScreensData.Servers())
            {
                // "select 11" opens a project, and "tap 35" shows a form whose entry already holds
                // OG in s[5]. Emptying entry 58 makes "tap 55" fail with the at-least-one toast,
                // and eight letters in entry 61 exceed the six allowed for Gliederung 2. "R3" is
                // then accepted, and "tap 4" with "wait 3" runs before the server is read.
                var s = App(servers, "tablet").Run("wait 2", "tap 3", "wait 3", "select 11", "tap 35", "type 58 ", "tap 55",
                    "type 61 ABCDEFGH", "tap 55", "type 61 R3", "tap 55", "tap 4", "wait 3");

                Assert.Contains("entry: \"OG\"", s[5]);
                Assert.Contains("toast: Bitte füllen Sie mindestens eine Gliederung aus.", s[7]);
                Assert.Contains("toast: Gliederung 2 darf höchstens 6 Zeichen lang sein.", s[9]);
                Assert.Contains("34    row: OG | 3.000 | 0.000 | -3.000", s[11]);
                // The new row at element 37 lists R3 with zero quantities, below the OG row at 34.
                Assert.Contains("37    row: R3 | 0.000 | 0.000 | 0.000", s[11]);
                using (var http = new HttpClient())
                {
                    // The server's project_data table then holds gliederung2 R3, so the save
                    // reached the server during "tap 4" and the wait.
                    Assert.Contains("\"gliederung2\":\"R3\"", http.GetStringAsync(servers.BaseUrl + "/tables/project_data").Result);
                }
            }
        }
    }
}
