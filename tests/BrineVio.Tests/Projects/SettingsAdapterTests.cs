/*
 * Checks what SettingsAdapter keeps across a restart. A restart copies the preferences file into a
 * new data folder and points XDG_DATA_HOME at it. It then builds a new adapter over new
 * PreferencesImplementation and InMemorySettings objects, so only values written to the
 * preferences file come back. The tests cover login fields, feature switches, logout, and a login
 * saved with permanent settings off.
 */
using System;
using System.IO;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.API;
using BrineVio.Core.Models.Projects.MeasurementData;
using BrineVio.Tests.Support;
using Xamarin.Essentials.Implementation;
using Xunit;

namespace BrineVio.Tests.Projects
{
    /// <summary>
    /// What the settings adapter stores and reads back after a restart (a new adapter reading the preferences file).
    /// </summary>
    public class SettingsAdapterTests
    {
        /// <summary>
        /// Login response with an address number, a username, a first name and a last name, a
        /// service URL and no Guid list.
        /// </summary>
        static readonly LoginResponseModel Login = new LoginResponseModel
        {
            Data = new LoginResponseModel.DataModel { AdrNr = 4711, Username = "user1", Prename = "Max", Name = "Muster", DblibWebSrvcURI = "https://x/" },
        };

        /// <summary>
        /// Takes the file path before changing XDG_DATA_HOME, so it names the file the current
        /// adapter wrote. The copy is placed under a "BrineVio" folder in the new data folder.
        /// </summary>
        static SettingsAdapter Restart()
        {
            var file = PreferencesImplementation.FilePath;
            var data = Repo.TempFolder();
            Directory.CreateDirectory(Path.Combine(data, "BrineVio"));
            File.Copy(file, Path.Combine(data, "BrineVio", Path.GetFileName(file)));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            return new SettingsAdapter(new PreferencesImplementation(), new InMemorySettings());
        }

        [Fact]
        public void LoginAndSwitchesSurviveARestartAndLogoutKeepsLoginCameraAndMode()
        {
            using var app = new ProjectsFixture();
            var s = (SettingsAdapter)app.Get<ISettingsAdapter>();
            s.SaveUserInformation("user1", "pw", Login, new LoginResponseModel.DomainModel { Name = "DOM1" });
            s.AutomaticNewRecord = true;
            s.SyncMeasurementsAutomatically = false;
            s.UseInBuildCamera = false;
            s.MeasurementDataEditorMode = MeasurementDataEditorMode.Simplified;

            s = Restart();
            // The full name joins first name and last name with a space, both user id fields take
            // the username, and the numeric AdrNr 4711 comes back as the string "4711".
            Assert.Equal(("user1", "pw", "Max Muster", "user1", "user1", "DOM1", "https://x/", "4711"),
                (s.Login, s.Password, s.UserFullName, s.UserId, s.SeldenorKundenNr, s.SeldenorDomain, s.SeldenorWebserviceURL, s.SeldenorAdrNr));
            Assert.Equal((true, false, false, MeasurementDataEditorMode.Simplified),
                (s.AutomaticNewRecord, s.SyncMeasurementsAutomatically, s.UseInBuildCamera, s.MeasurementDataEditorMode));

            // Logout clears the fields taken from the login response but keeps Login and Password.
            s.RemoveUserInformation();
            s = Restart();
            Assert.Equal(("user1", "pw", "", "", "", "", "", ""),
                (s.Login, s.Password, s.UserFullName, s.UserId, s.SeldenorKundenNr, s.SeldenorDomain, s.SeldenorWebserviceURL, s.SeldenorAdrNr));
            // After logout, AutomaticNewRecord reads false and SyncMeasurementsAutomatically reads
            // true again. The camera switch and the editor mode keep the values set before.
            Assert.Equal((false, true, false, MeasurementDataEditorMode.Simplified),
                (s.AutomaticNewRecord, s.SyncMeasurementsAutomatically, s.UseInBuildCamera, s.MeasurementDataEditorMode));
        }

        [Fact]
        public void ALoginNotKeptLivesInMemoryOnly()
        {
            using var app = new ProjectsFixture();
            var s = (SettingsAdapter)app.Get<ISettingsAdapter>();
            s.UseInBuildCamera = false;
            // Set before saving, so the login goes only to memory and reads back before the
            // restart but not after it. The camera switch, set earlier, still reads false after
            // the restart.
            s.UsePermanentSettings = false;
            s.SaveUserInformation("user1", "pw", Login, new LoginResponseModel.DomainModel { Name = "DOM1" });
            Assert.Equal(("user1", "user1"), (s.Login, s.UserId));

            s = Restart();
            Assert.Equal(("", "", false), (s.Login, s.UserId, s.UseInBuildCamera));
        }
    }
}
