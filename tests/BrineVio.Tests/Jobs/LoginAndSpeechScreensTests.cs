/*
 * Runs the app on screen through AppSession scripts against the servers of StandInProcess, and
 * checks the login toasts and speech input into a measurement row. Run returns one screen dump per
 * step, read so that s[k] follows the k-th command and s[0] comes before the first. Speech comes
 * from a WAV file spoken by espeak-ng. One test redirects the speech host so that requests cannot
 * reach its server.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using BrineVio.Tests.Support;
using Xunit;

namespace BrineVio.Tests.Jobs
{
    /// <summary>Login's three answers and speech-to-text into a measurement row, on the app's screen.</summary>
    public class LoginAndSpeechScreensTests
    {
        /// <summary>
        /// Measurement M1 on D1 holds the text "first", which the speech tests expect in the row
        /// before speaking and after a failed recognition.
        /// </summary>
        private const string Seed = @"{
 ""project"": [
  { ""id"": ""P1"", ""prj_key"": ""PK1"", ""auftr_nr"": ""A-100"", ""prj_descr"": ""School"", ""st_exec"": true, ""st_end"": false, ""prj_mysorbauser"": ""max"", ""prj_kdnr"": ""4711"", ""prj_domain"": ""DOM1"" },
  { ""id"": ""P2"", ""prj_key"": ""PK2"", ""auftr_nr"": ""A-200"", ""prj_descr"": ""Hall"", ""st_exec"": true, ""st_end"": false, ""prj_mysorbauser"": ""max"", ""prj_kdnr"": ""4711"", ""prj_domain"": ""DOM1"" } ],
 ""project_data"": [
  { ""id"": ""D1"", ""fk_prj_key"": ""PK1"", ""nr"": ""10"", ""hpos"": ""01"", ""upos"": ""001"", ""text"": ""Wall north"", ""einh"": ""m2"", ""soll"": 10, ""co"": ""H"", ""prj_mysorbauser"": ""max"", ""prj_kdnr"": ""4711"", ""prj_domain"": ""DOM1"" },
  { ""id"": ""D2"", ""fk_prj_key"": ""PK1"", ""nr"": ""20"", ""hpos"": ""01"", ""upos"": ""002"", ""text"": ""Floor"", ""einh"": ""m2"", ""soll"": 5, ""co"": ""H"", ""gliederung1"": ""EG"", ""gliederung2"": ""R1"", ""prj_mysorbauser"": ""max"", ""prj_kdnr"": ""4711"", ""prj_domain"": ""DOM1"" },
  { ""id"": ""D3"", ""fk_prj_key"": ""PK2"", ""nr"": ""10"", ""hpos"": ""02"", ""upos"": ""001"", ""text"": ""Roof"", ""einh"": ""m2"", ""soll"": 8, ""co"": ""H"", ""gliederung1"": ""OG"", ""gliederung2"": ""R2"", ""gliederung3"": ""A"", ""prj_mysorbauser"": ""max"", ""prj_kdnr"": ""4711"", ""prj_domain"": ""DOM1"" } ],
 ""project_ausmass"": [
  { ""id"": ""M1"", ""project_data_guid"": ""D1"", ""fk_prj_key"": ""PK1"", ""fk_nr"": ""10"", ""text"": ""first"", ""menge"": 2.5, ""synced"": false, ""prj_mysorbauser"": ""max"", ""prj_kdnr"": ""4711"", ""prj_domain"": ""DOM1"" },
  { ""id"": ""M2"", ""project_data_guid"": ""D2"", ""fk_prj_key"": ""PK1"", ""fk_nr"": ""20"", ""text"": ""room"", ""menge"": 1, ""synced"": false, ""gliederung1"": ""EG"", ""gliederung2"": ""R1"", ""prj_mysorbauser"": ""max"", ""prj_kdnr"": ""4711"", ""prj_domain"": ""DOM1"" } ] }";

        [Fact]
        public void LoginShowsTheToastForAnEmptyFieldWrongAndRightCredentials()
        {
            var users = Path.Combine(Repo.TempFolder(), "users.json");
            // The file holds one user, max, with domain DOM1; the servers read it through --users.
            File.WriteAllText(users, @"[{ ""user"": ""max"", ""password"": ""geheim"", ""adrNr"": 4711,
                ""guid"": [""3f2504e0-4f89-11d3-9a0c-0305e82c3301""], ""name"": ""Muster"", ""prename"": ""Max"", ""domains"": [""DOM1""] }]");
            using (var servers = StandInProcess.Servers("--users", users))
            {
                // A password with no username gives the username toast. The wrong password's toast
                // may come on either of the next two screens, hence the joined strings. The right
                // password ends with the licence toast while LoginPage stays shown.
                var s = new AppSession().Hosts(servers).Run(
                    "type 5 geheim", "type 3 max", "type 5 falsch", "wait 2", "type 5 geheim", "wait 2");

                Assert.Contains("toast: Bitte geben Sie Ihren Benutzernamen ein.", s[1]);
                Assert.Contains("toast: Anmeldung fehlgeschlagen: Benutzername oder Passwort ist falsch.", s[3] + s[4]);
                Assert.Contains("toast: Anmeldung fehlgeschlagen: Für dieses Konto ist keine gültige Lizenz vorhanden.", s[5] + s[6]);
                Assert.Contains("(LoginPage)", s[6]);
            }
        }

        [Fact]
        public void SpeechLandsInTheRowsText()
        {
            // Recognition replaced "first" with text that starts with a word character, and the
            // stop button is gone.
            var last = SpeakIntoFirstRow(speechStopped: false);

            Assert.DoesNotContain("Stopp und übernehmen", last);
            Assert.DoesNotContain("entry: \"first\"", last);
            Assert.Matches("45      entry: \"\\w", last);
        }

        [Fact]
        public void AStoppedSpeechServerShowsAnErrorAndKeepsTheText()
        {
            // With the speech host unreachable, an error icon label appears and the row keeps
            // "first".
            var last = SpeakIntoFirstRow(speechStopped: true);

            Assert.Matches("label: icon-f057 \\S", last);
            Assert.DoesNotContain("Stopp und übernehmen", last);
            Assert.Contains("45      entry: \"first\"", last);
        }

        /// <summary>Opens the first position of project A-100 on a tablet, speaks into its row and stops.</summary>
        private static string SpeakIntoFirstRow(bool speechStopped)
        {
            var folder = Repo.TempFolder();
            var seed = Path.Combine(folder, "seed.json");
            var wav = Path.Combine(folder, "mic.wav");
            File.WriteAllText(seed, Seed);
            // The WAV file written here is given to the app as its microphone through STANDIN_MIC.
            Process.Start("espeak-ng", $"-w \"{wav}\" \"wall north\"").WaitForExit();
            using (var servers = StandInProcess.Servers("--tables-db", Path.Combine(folder, "t.db"), "--seed", seed, "--speech", "true"))
            {
                var app = new AppSession().StoreLogin().Hosts(servers);
                if (speechStopped)
                {
                    // Only the microsoft.com entry changes, so tables and login still reach the
                    // servers while speech requests cannot.
                    app.Environment["STANDIN_HOSTS"] = app.Environment["STANDIN_HOSTS"]
                        .Replace($"microsoft.com={servers.BaseUrl}", "microsoft.com=http://127.0.0.1:1");
                }
                app.Environment["STANDIN_SCREEN"] = "tablet";
                app.Environment["STANDIN_MIC"] = wav;
                IReadOnlyList<string> s = app.Run("wait 2", "tap 3", "wait 2", "select 10", "tap 21", "wait 2",
                    "tap 44", "wait 2", "tap 57", "wait 8");

                // These checks run along the way: the row before speaking, the stop button while
                // listening, and no crash after stopping.
                Assert.Contains("row: \"first\"", s[6]);
                Assert.Contains("button: Stopp und übernehmen", s[7]);
                Assert.DoesNotContain("the app stopped", s[9]);
                return s[10];
            }
        }
    }
}
