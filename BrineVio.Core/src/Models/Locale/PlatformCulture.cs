using System;

namespace BrineVio.Core.Models.Locale
{
    /// <summary>
    /// A platform culture string such as "pt-BR" or "gsw_CH", split into its language part. The
    /// language is everything before the first "-" (or "_"); a string without one is all language.
    /// </summary>
    public class PlatformCulture
    {
        public string PlatformString { get; }

        public string LanguageCode { get; }

        public PlatformCulture(string platformCultureString)
        {
            if (string.IsNullOrEmpty(platformCultureString))
                throw new ArgumentException("Expected culture identifier", nameof(platformCultureString));

            // .NET names use "-", some platforms "_".
            PlatformString = platformCultureString.Replace("_", "-");

            var dashIndex = PlatformString.IndexOf("-", StringComparison.Ordinal);
            LanguageCode = dashIndex > 0 ? PlatformString.Substring(0, dashIndex) : PlatformString;
        }

        public override string ToString() => PlatformString;
    }
}
