/*
 * Looks up localized strings from the AppStrings resources in this assembly. It uses the culture
 * the locale adapter reports when the object is constructed, so an existing instance does not see
 * later culture changes.
 */
namespace BrineVio.Core.Localization
{
    using System.Reflection;
    using System.Resources;
    using System.Globalization;
    using BrineVio.Core.Adapters;

    public sealed class LocalizedResources
    {
        const string ResourceId = "BrineVio.Core.Localization.AppStrings";

        readonly ResourceManager _resourceManager;

        readonly CultureInfo _cultureInfo;

        public string this[string key]
        {
            get
            {
                var value = _resourceManager.GetString(key, _cultureInfo);
                // A key with no resource in that culture or its fallbacks returns the key itself,
                // so the text shows the key instead of null.
                return value ?? key;
            }
        }

        public string UserAuthServiceErrorUnableToConnect => this[LocalizedResourceKey.UserAuthServiceErrorUnableToConnect];

        public string UserAuthServiceErrorNoLicense => this[LocalizedResourceKey.UserAuthServiceErrorNoLicense];

        public LocalizedResources(ILocaleAdapter localizeAdapter)
        {
            this._resourceManager = new ResourceManager(ResourceId, typeof(LocalizedResources).GetTypeInfo().Assembly);
            this._cultureInfo = localizeAdapter.CurrentCultureInfo;
        }
    }
}
