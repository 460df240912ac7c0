using System;
using System.Globalization;
using Microsoft.Extensions.Logging;
using BrineVio.Core.Models.Locale;

namespace BrineVio.Core.Adapters
{
    /// <summary>
    /// Resolves the UI culture from the device language. It tries the full code, then the language
    /// alone, then "en".
    /// </summary>
    public class LocaleAdapter : ILocaleAdapter
    {
        private readonly ILogger<LocaleAdapter> _log;
        private readonly IDeviceInfoAdapter _deviceInfoAdapter;
        private readonly IExceptionReporterAdapter _exceptionReporterAdapter;

        /// <summary>
        /// Computed on first access and then reused, so a later change of device language is not
        /// picked up.
        /// </summary>
        private CultureInfo _cachedCulture;

        public LocaleAdapter(
            IDeviceInfoAdapter deviceInfoAdapter,
            IExceptionReporterAdapter exceptionReporterAdapter,
            ILogger<LocaleAdapter> log)
        {
            _deviceInfoAdapter = deviceInfoAdapter;
            _exceptionReporterAdapter = exceptionReporterAdapter;
            _log = log;
        }

        public CultureInfo CurrentCultureInfo => _cachedCulture ?? (_cachedCulture = FindCurrentCultureInfo());

        /// <summary>
        /// Never returns null. Both failed attempts are logged, and the second is also reported
        /// before "en" is used.
        /// </summary>
        public CultureInfo FindCurrentCultureInfo()
        {
            string language = "en";

            // Determine the device's current language.
            language = ToDotnetLanguage(_deviceInfoAdapter.DeviceLanguage);

            CultureInfo userCultureInfo = null;

            // Determine the Microsoft .NET culture info for that language.
            try
            {
                // Attempt to set the regional culture info for that language (i.e., attempt #1).
                userCultureInfo = new CultureInfo(language);
            }
            catch (CultureNotFoundException ex)
            {
                // If creating the culture info with the full language failed, it's likely because
                // just the language portion of the full language is supported and not the region
                // portion (e.g., Mono only supports the language portion of Apple's language), so
                // trying again with it removed.
                try
                {
                    // Get the language without its region.
                    string newLanguage = ToDotnetFallbackLanguage(new PlatformCulture(language));

                    _log.LogDebug(
                        $"{language} failed, trying {newLanguage} ({ex.Message})");

                    // Attempt to set the regional culture info for just that language (i.e., attempt #2).
                    userCultureInfo = new CultureInfo(newLanguage);
                }
                catch (CultureNotFoundException ex2)
                {
                    _log.LogError(
                        $"{language} couldn't be set, using 'en' ({ex2.Message})");
                    _exceptionReporterAdapter.Log(ex2);
                    // Use the default culture info.
                    userCultureInfo = new CultureInfo("en");
                }
            }

            return userCultureInfo;
        }

        // Please refer to https://github.com/xamarin/Xamarin.Forms/issues/4973 for details.
        // This solution is inspired by https://github.com/xamarin/Xamarin.Forms/issues/4973#issuecomment-500038533.
        public string ToDotnetLanguage(string platformLanguage)
        {
            _log.LogDebug("Platform Language:" + platformLanguage);
            // .NET culture names use hyphens, so a code like "de_CH" becomes "de-CH". A null
            // language throws here.
            platformLanguage = platformLanguage.Replace("_", "-");

            string dotnetLanguage;
            // Maps platform codes that .NET names differently. "in" is the older code for
            // Indonesian, and any code not listed passes through unchanged.
            switch (platformLanguage)
            {
                case "ms-BN":
                case "ms-MY":
                case "ms-SG":
                    dotnetLanguage = "ms"; break;
                case "in-ID":
                case "in":
                    dotnetLanguage = "id-ID"; break;
                case "gsw-CH":
                    dotnetLanguage = "de-CH"; break;
                case "ae": // sometimes used for Arabic on Mac
                    dotnetLanguage = "ar-AE"; break;
                default:
                    dotnetLanguage = platformLanguage; break;
            }

            _log.LogDebug(".NET Language/Locale: " + dotnetLanguage);
            return dotnetLanguage;
        }

        /// <summary>
        /// Uses only the language part. "pt" and "gsw" get regional cultures chosen for this app,
        /// and any other code becomes the bare language, e.g. "fr".
        /// </summary>
        public string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            _log.LogDebug(".NET Fallback Language: " + platCulture.LanguageCode);
            string dotnetLanguage;
            switch (platCulture.LanguageCode)
            {
                case "pt":
                    dotnetLanguage = "pt-PT"; break; // fallback to Portuguese (Portugal)
                case "gsw":
                    dotnetLanguage = "de-CH"; break; // equivalent to German (Switzerland) for this app
                default:
                    dotnetLanguage = platCulture.LanguageCode; break;
            }

            _log.LogDebug(".NET Fallback Language/Locale: " + dotnetLanguage + " (application-specific)");
            return dotnetLanguage;
        }
    }
}
