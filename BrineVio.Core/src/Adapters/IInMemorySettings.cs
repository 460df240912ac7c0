using Xamarin.Essentials.Interfaces;

namespace BrineVio.Core.Adapters
{
    /// <summary>
    /// The preferences store that lives only as long as the process. SettingsAdapter uses it in
    /// place of the permanent preferences while UsePermanentSettings is false.
    /// </summary>
    public interface IInMemorySettings : IPreferences
    {
    }
}
