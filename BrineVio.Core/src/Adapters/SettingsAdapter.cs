/*
 * Stores login identity and app preferences as key/value pairs through Xamarin.Essentials
 * IPreferences, sending every read and write to either a persistent store or an in-memory store
 * chosen by UsePermanentSettings. Each property reads its key with a typed default, so a key never
 * written returns that default. SaveUserInformation checks its arguments and then copies
 * credentials and identity fields out of a login response, while RemoveUserInformation writes
 * defaults back over identity fields and two sync preferences. Switching the flag mid-session
 * changes which store later reads see; values are not copied between the stores.
 */
using System;
using BrineVio.Core.Models.API;
using BrineVio.Core.Models.Projects.MeasurementData;
using Xamarin.Essentials.Interfaces;

namespace BrineVio.Core.Adapters
{
    public class SettingsAdapter : ISettingsAdapter
    {
        // Default values.
        private static readonly string LoginDefault = string.Empty;
        private static readonly string PasswordDefault = string.Empty;
        private static readonly string UserFullNameDefault = string.Empty;
        private static readonly string UserIdDefault = string.Empty;
        private static readonly string SeldenorKundenNrDefault = string.Empty;
        private static readonly string SeldenorDomainDefault = string.Empty;
        private static readonly string SeldenorWebserviceURLDefault = string.Empty;
        private static readonly string SeldenorAdrNrDefault = string.Empty;
        /// <summary>
        /// Returned whenever the key is absent from the current store, so automatic sync and the
        /// built-in camera start enabled.
        /// </summary>
        private static readonly bool SyncMeasurementsAutomaticallyDefault = true;
        private static readonly bool UseInBuildCameraDefault = true;
        private static readonly MeasurementDataEditorMode MeasurementDataEditorModeDefault = MeasurementDataEditorMode.Default;
        private static readonly bool AutomaticNewRecordDefault = false;

        // Keys.
        // NOTE: These have to be changed if the settings schema changes (also for Android and iOS).
        const string LoginKey = "UserAuthService.v1.Login";
        const string PasswordKey = "UserAuthService.v1.Password";
        const string UserFullNameKey = "UserAuthService.v1.UserFullName";
        const string UserIdKey = "UserAuthService.v1.UserId";
        const string SeldenorKundenNrKey = "UserAuthService.v1.SeldenorKundenNr";
        const string SeldenorDomainKey = "UserAuthService.v1.SeldenorDomain";
        const string SeldenorWebserviceURLKey = "UserAuthService.v1.SeldenorWebserviceURL";
        const string SeldenorAdrNrKey = "UserAuthService.v1.SeldenorAdrNr";
        /// <summary>
        /// Stored values are found only by these exact strings, so editing any key string leaves
        /// values saved under the old one unreachable.
        /// </summary>
        const string SyncMeasurementsAutomaticallyKey = "v1.SyncMeasurementsAutomatically";
        const string UseInBuildCameraKey = "v1.UsInBuildCamera";
        const string MeasurementDataEditorModeKey = "v1.MeasurementDataEditorMode";
        const string AutomaticNewRecordKey = "v1.AutomaticNewRecord";

        private readonly IPreferences _persistentSettings;
        /// <summary>
        /// The constructor assigns an IInMemorySettings here, so that type must convert implicitly
        /// to IPreferences.
        /// </summary>
        private readonly IPreferences _inMemorySettings;

        /// <summary>
        /// Evaluated on every property access, so toggling UsePermanentSettings takes effect at
        /// once for every getter and setter.
        /// </summary>
        private IPreferences Settings => UsePermanentSettings ? _persistentSettings : _inMemorySettings;

        public SettingsAdapter(IPreferences permanentSettings, IInMemorySettings inMemorySettings)
        {
            // Both stores are required; a null throws ArgumentNullException before the flag is
            // set.
            _persistentSettings = permanentSettings ?? throw new ArgumentNullException(nameof(permanentSettings));
            _inMemorySettings = inMemorySettings ?? throw new ArgumentNullException(nameof(inMemorySettings));
            UsePermanentSettings = true; // By default, use permanent settings.
        }

        /// <summary>
        /// Defines if the settings will be permanently saved or just remembered at runtime.
        /// Switch this value to false and back to true to clear custom values at runtime.
        /// Clearing all values is currently not possible, due to a limitation in NativeBase.
        /// </summary>
        public bool UsePermanentSettings { get; set; }

        /// <summary>
        /// Each property pairs one key with its default; the setter writes to whichever store
        /// Settings selects at that moment.
        /// </summary>
        public string Login { get => Settings.Get(LoginKey, LoginDefault); private set => Settings.Set(LoginKey, value); }
        public string Password { get => Settings.Get(PasswordKey, PasswordDefault); private set => Settings.Set(PasswordKey, value); }
        public string UserFullName { get => Settings.Get(UserFullNameKey, UserFullNameDefault); private set => Settings.Set(UserFullNameKey, value); }
        public string UserId { get => Settings.Get(UserIdKey, UserIdDefault); private set => Settings.Set(UserIdKey, value); }
        /// <summary>
        /// SeldenorKundenNr and SeldenorWebserviceURL have public setters. The other identity fields are
        /// set only through SaveUserInformation or RemoveUserInformation.
        /// </summary>
        public string SeldenorKundenNr { get => Settings.Get(SeldenorKundenNrKey, SeldenorKundenNrDefault); set => Settings.Set(SeldenorKundenNrKey, value); }
        public string SeldenorDomain { get => Settings.Get(SeldenorDomainKey, SeldenorDomainDefault); private set => Settings.Set(SeldenorDomainKey, value); }
        public string SeldenorWebserviceURL { get => Settings.Get(SeldenorWebserviceURLKey, SeldenorWebserviceURLDefault); set => Settings.Set(SeldenorWebserviceURLKey, value); }
        public string SeldenorAdrNr { get => Settings.Get(SeldenorAdrNrKey, SeldenorAdrNrDefault); private set => Settings.Set(SeldenorAdrNrKey, value); }
        public bool SyncMeasurementsAutomatically { get => Settings.Get(SyncMeasurementsAutomaticallyKey, SyncMeasurementsAutomaticallyDefault); set => Settings.Set(SyncMeasurementsAutomaticallyKey, value); }
        public bool UseInBuildCamera { get => Settings.Get(UseInBuildCameraKey, UseInBuildCameraDefault); set => Settings.Set(UseInBuildCameraKey, value); }
        /// <summary>
        /// The enum is stored as its int value; casting an unknown stored int back does not throw
        /// but yields a value with no named member.
        /// </summary>
        public MeasurementDataEditorMode MeasurementDataEditorMode { get => (MeasurementDataEditorMode)Settings.Get(MeasurementDataEditorModeKey, (int)MeasurementDataEditorModeDefault); set => Settings.Set(MeasurementDataEditorModeKey, (int)value); }
        public bool AutomaticNewRecord { get => Settings.Get(AutomaticNewRecordKey, AutomaticNewRecordDefault); set => Settings.Set(AutomaticNewRecordKey, value); }

        /// <summary>
        /// Writes defaults into the current store only: identity fields, automatic sync back to
        /// true and automatic new record back to false. Login, Password, UseInBuildCamera and
        /// MeasurementDataEditorMode keep their values.
        /// </summary>
        public void RemoveUserInformation()
        {
            UserFullName = UserFullNameDefault;
            UserId = UserIdDefault;
            SeldenorKundenNr = SeldenorKundenNrDefault;
            SeldenorDomain = SeldenorDomainDefault;
            SeldenorWebserviceURL = SeldenorWebserviceURLDefault;
            SeldenorAdrNr = SeldenorAdrNrDefault;
            SyncMeasurementsAutomatically = SyncMeasurementsAutomaticallyDefault;
            AutomaticNewRecord = AutomaticNewRecordDefault;
        }

        /// <summary>
        /// All null checks run before any write, so a null argument throws ArgumentNullException
        /// with nothing changed.
        /// </summary>
        public void SaveUserInformation(string login, string password, LoginResponseModel model, LoginResponseModel.DomainModel domain)
        {
            if (login is null)
            {
                throw new ArgumentNullException(nameof(login));
            }

            if (password is null)
            {
                throw new ArgumentNullException(nameof(password));
            }

            if (model is null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (domain is null)
            {
                throw new ArgumentNullException(nameof(domain));
            }

            Login = login;
            Password = password;
            // string.Join puts one space between the parts; Prename "X" and Name "Y" give "X Y",
            // and a null part counts as empty, leaving a leading or trailing space.
            UserFullName = string.Join(" ", model.Data.Prename, model.Data.Name);
            UserId = model.Data.Username;
            SeldenorKundenNr = model.Data.Username; // The userId is the same as kundenNr.
            SeldenorDomain = domain.Name;
            SeldenorWebserviceURL = model.Data.DblibWebSrvcURI;
            // Stored as text via ToString, since every identity setting here is a string.
            SeldenorAdrNr = model.Data.AdrNr.ToString();
        }
    }
}
