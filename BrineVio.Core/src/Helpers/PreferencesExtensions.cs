/*
 * Stores Guid values in preferences as their string form.
 */
namespace BrineVio.Core.Helpers
{
    using System;
    using Xamarin.Essentials.Interfaces;

    public static class PreferencesExtensions
    {
        public static Guid Get(this IPreferences self, string key, Guid defaultValue)
        {
            // Reading with a null default lets a missing key be told apart from a stored value.
            var guidStringValue = self.Get(key, (string)null);
            if (guidStringValue is null)
                return defaultValue;

            // A value that is present but is not a valid Guid yields Guid.Empty, not the caller's
            // default.
            return !Guid.TryParse(guidStringValue, out var guidValue)
                ? Guid.Empty
                : guidValue;
        }

        public static void Set(this IPreferences self, string key, Guid value) => self.Set(key, value.ToString());
    }
}
