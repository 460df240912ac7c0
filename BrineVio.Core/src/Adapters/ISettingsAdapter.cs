using BrineVio.Core.Models.API;
using BrineVio.Core.Models.Projects.MeasurementData;

namespace BrineVio.Core.Adapters
{
    /// <summary>
    /// The read-only identity fields change only through SaveUserInformation and
    /// RemoveUserInformation.
    /// </summary>
    public interface ISettingsAdapter
    {
        /// <summary>
        /// Defines if the settings will be permanently saved or just remembered at runtime.
        /// Switch this value to false and back to true to clear custom values at runtime.
        /// Clearing all values is currently not possible, due to a limitation in NativeBase.
        /// </summary>
        bool UsePermanentSettings { get; set; }

        string UserFullName { get; }

        string UserId { get; }

        string SeldenorDomain { get; }

        string SeldenorAdrNr { get; }

        string Login { get; }

        string Password { get; }

        bool UseInBuildCamera { get; set; }

        MeasurementDataEditorMode MeasurementDataEditorMode { get; set; }

        bool AutomaticNewRecord { get; set; }

        /// <summary>
        /// Leaves Login and Password in place.
        /// </summary>
        void RemoveUserInformation();

        /// <summary>
        /// Each null argument throws ArgumentNullException in the default implementation.
        /// </summary>
        void SaveUserInformation(string login, string password, LoginResponseModel model, LoginResponseModel.DomainModel domain);

        bool SyncMeasurementsAutomatically { get; set; }
    }
}
