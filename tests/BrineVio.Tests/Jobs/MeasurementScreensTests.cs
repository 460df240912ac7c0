/*
 * Runs the app in tablet layout against the servers from MeasurementScreensData. It checks
 * measurement rows, the formula editor, settings and logout, and a failing sync, both on the
 * screen dumps and on the server's rows, which are read as pipe-joined column values. Most scripts
 * start with OpenWallNorth, so the screen after their own first command is s[8].
 */
using System;
using System.IO;
using System.Linq;
using BrineVio.Tests.Support;
using Microsoft.Data.Sqlite;
using Xunit;

namespace BrineVio.Tests.Jobs
{
    /// <summary>A position's measurement rows, the formula editor, the settings page and a failing sync, as the app shows them.</summary>
    public class MeasurementScreensTests
    {
        // Pull the projects, open A-100 and Wall north's measurement popup (tablet).
        private static readonly string[] OpenWallNorth = { "wait 2", "tap 3", "wait 3", "select 10", "wait 2", "tap 29", "wait 2" };

        /// <summary>
        /// Every session is logged in beforehand and shows the tablet layout.
        /// </summary>
        private static AppSession App(StandInProcess servers)
        {
            var app = new AppSession().StoreLogin().Hosts(servers);
            app.Environment["STANDIN_SCREEN"] = "tablet";
            return app;
        }

        /// <summary>
        /// OpenWallNorth has seven commands, so its last screen is s[7] and the k-th added
        /// command's screen is s[7 + k].
        /// </summary>
        private static string[] Script(params string[] commands) => [.. OpenWallNorth, .. commands];

        [Fact]
        public void RowsAreCreatedEditedAndDeletedInBothModesRecomputedAndSynced()
        {
            using (var servers = MeasurementScreensData.Servers())
            {
                var s = App(servers).Run(Script("type 45 third", "type 48 4.5", "type 56 4", "type 48 abc", "tap 68", "toggle 37",
                    "type 47 2*3", "tap 36", "wait 3"));
                var rows = MeasurementScreensData.Rows(servers, "project_ausmass", "text", "menge", "formel");

                // The seed's rows give Ist 5. Adding third with 4.5 makes 9.5 and Diff 0.5.
                // Setting first part to 4 adds 1, for 10.5. Deleting second part (2) leaves 8.5.
                // The 2*3 row adds 6, for 14.5 and Diff -4.5.
                Assert.Contains("Soll: 10.000 | Ist: 5.000 | Diff: 5.000", s[7]);
                Assert.Contains(" 60    row: \"second part\" | \"2.000\"", s[7]);
                Assert.Contains(" 69    row: \"third\" | \"4.500\"", s[9]);
                Assert.Contains("Ist: 9.500 | Diff: 0.500", s[9]);
                Assert.Contains(" 51    row: \"first part\" | \"4\" |", s[10]);
                Assert.Contains("Ist: 10.500", s[10]);
                // The text abc stays in the entry but adds no row.
                Assert.Contains(" 48    entry: \"abc\"", s[11]);
                Assert.DoesNotContain(" 78    row:", s[11]);
                Assert.DoesNotContain("second part", s[12]);
                Assert.Contains("Ist: 8.500", s[12]);
                Assert.Contains(" 37  switch [x]", s[13]);
                Assert.Contains(" 69    row: \"2.000*3.000\" | \"6.000\"", s[14]);
                Assert.Contains("row: 01 | 001 | Wall north | m2 | 10.000 | 14.500 | -4.500", s[16]);
                // Ordinal order puts "|" after letters, so the row without text sorts last.
                Assert.Equal(new[] { "first part|4|", "third|4.5|", "|6|2.000*3.000" }, rows.OrderBy(r => r, StringComparer.Ordinal));
                Assert.Contains("D1|14.5|-4.5", MeasurementScreensData.Rows(servers, "project_data", "id", "ist", "diff"));
            }
        }

        [Fact]
        public void FormulaEditorBuildsTheFormulaAndPutsFormulaAndValueIntoTheRow()
        {
            using (var servers = MeasurementScreensData.Servers())
            {
                // Taking over the empty editor adds no row. The editor then sets second part to 3
                // * 2 = 6 and adds 2 * ( 3 + 4 ) = 14, giving Ist 3 + 6 + 14 = 23 and Diff 10 - 23
                // = -13.
                var s = App(servers).Run(Script("tap 46", "tap 71", "tap 63", "tap 90", "tap 84", "tap 90", "tap 71",
                    "tap 46", "tap 89", "tap 84", "tap 78", "tap 91", "tap 92", "tap 85", "tap 79", "tap 71", "tap 36", "wait 3"));
                var rows = MeasurementScreensData.Rows(servers, "project_ausmass", "text", "menge", "formel");

                Assert.Contains(" 71  button: Übernehmen", s[8]);
                Assert.DoesNotContain(" 69    row:", s[9]);
                Assert.Contains(" 74  label: 3 * 2\n 75  button: icon-f55a\n 76  label: 6.000", s[13]);
                Assert.Contains(" 60    row: \"second part\" | \"3.000 * 2.000\" | \"6.000\"", s[14]);
                Assert.Contains(" 74  label: 2 * ( 3 + 4 )\n 75  button: icon-f55a\n 76  label: 14.000", s[22]);
                Assert.Contains(" 69    row: \"2.000 * ( 3.000 + 4.000 )\" | \"14.000\"", s[23]);
                Assert.Contains("Ist: 23.000 | Diff: -13.000", s[23]);
                Assert.Contains("second part|6|3.000 * 2.000", rows);
                Assert.Contains("|14|2.000 * ( 3.000 + 4.000 )", rows);
            }
        }

        [Fact]
        public void SettingsAreKeptAfterARestartAndLogoutSyncsAndClearsTheLocalData()
        {
            using (var servers = MeasurementScreensData.Servers())
            {
                var app = App(servers);
                // The first run changes settings and enters B1. The second run, a restart of the
                // app, enters B2 and logs out.
                var s = app.Run("wait 2", "tap 3", "wait 3", "select 10", "wait 2", "tap 28", "type 43 B1", "tap 37", "tap 1", "tap 1",
                    "select 15", "toggle 5", "toggle 8", "toggle 14", "tap 11", "wait 2");
                // Report and signature files are made between the runs, so the logout can be seen
                // deleting their folders.
                Directory.CreateDirectory(Path.Combine(app.Documents, "PDFs"));
                Directory.CreateDirectory(Path.Combine(app.Documents, "Signatures"));
                File.WriteAllText(Path.Combine(app.Documents, "PDFs", "D1.pdf"), "%PDF");
                File.WriteAllText(Path.Combine(app.Documents, "Signatures", "D1.jpg"), "jpg");
                var t = app.Run("wait 2", "select 10", "wait 2", "tap 28", "type 46 B2", "tap 40", "tap 1", "tap 1", "select 15", "tap 20", "wait 3");
                var data = MeasurementScreensData.Rows(servers, "project_data", "gliederung2");

                Assert.Contains(" 10  entry: \"1\"", s[11]);
                Assert.Contains(" 17  entry: \"1.0\"", s[11]);
                Assert.Contains(" 19  label: Max Muster (max)", s[11]);
                Assert.Contains("  5  switch [x]", s[14]);
                Assert.Contains("  8  switch [ ]", s[14]);
                Assert.Contains(" 14  switch [ ]", s[14]);
                Assert.Contains(" 10  entry: \"0\"", s[15]);
                // After the restart, the three switches read as they were set.
                Assert.Contains("  5  switch [x]", t[9]);
                Assert.Contains("  8  switch [ ]", t[9]);
                Assert.Contains(" 14  switch [ ]", t[9]);
                Assert.Contains(" 10  entry: \"1\"", t[9]);
                Assert.Contains("(LoginPage)", t[11]);
                Assert.Contains("  3  entry: \"max\"", t[11]);
                // Both B1 and B2 reached the server, so the logout synced before it cleared the
                // data.
                Assert.Contains("B1", data);
                Assert.Contains("B2", data);
                Assert.False(Directory.Exists(Path.Combine(app.Documents, "PDFs")));
                Assert.False(Directory.Exists(Path.Combine(app.Documents, "Signatures")));
                // Pooling=False keeps no pooled handle on the database file once the check ends.
                // The sum is zero only if projects, data and queued operations are all gone.
                using (var db = new SqliteConnection("Data Source=" + Path.Combine(app.Documents, "brinevio-sync.db") + ";Pooling=False"))
                {
                    db.Open();
                    var count = db.CreateCommand();
                    count.CommandText = "SELECT (SELECT count(*) FROM project) + (SELECT count(*) FROM project_data) + (SELECT count(*) FROM __operations)";
                    Assert.Equal(0L, (long)count.ExecuteScalar());
                }
            }
        }

        [Fact]
        public void FailedSyncIsReportedAndLogoutAsksWhetherToGoOn()
        {
            // The session is built while the servers run and they are then disposed, so every sync
            // meets a refused connection.
            var servers = MeasurementScreensData.Servers();
            var app = App(servers);
            servers.Dispose();

            // Cancelling the logout question keeps SettingsPage without a dialog, and confirming
            // it reaches LoginPage.
            var s = app.Run("wait 2", "tap 1", "select 13", "tap 11", "choose 21", "tap 20", "choose 22", "tap 20", "choose 21", "wait 2");

            Assert.Contains("-- dialog: Warnung --\n        Die Synchronisierung ist fehlgeschlagen: Connection refused", s[4]);
            Assert.Contains(" 21  button: Abbrechen", s[4]);
            Assert.Contains("Nicht synchronisierte Daten gehen beim Abmelden verloren. Trotzdem abmelden?\n 21  button: Abmelden\n 22  button: Abbrechen", s[6]);
            Assert.Contains("(SettingsPage)", s[7]);
            Assert.DoesNotContain("dialog", s[7]);
            Assert.Contains("(LoginPage)", s[9]);
        }
    }
}
