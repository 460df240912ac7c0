using Xamarin.Essentials.Interfaces;

namespace Seldenor.HttpClient.Extensions.Core
{
    // Inside this namespace the bare name HttpClient means the namespace Seldenor.HttpClient.
    using NetHttpClient = System.Net.Http.HttpClient;

    public static class HttpClientExtensions
    {
        /// <summary>
        /// Sends every request of this client with a User-Agent naming the app and the device,
        /// e.g. "BrineVio/1.2.0 (Android 10; Google Pixel 3)". Replaces any User-Agent set before.
        /// </summary>
        public static void SetUserAgent(this NetHttpClient httpClient, IDeviceInfo deviceInfo, IAppInfo appInfo)
        {
            var userAgent = $"{appInfo.Name}/{appInfo.VersionString} " +
                            $"({deviceInfo.Platform} {deviceInfo.VersionString}; {deviceInfo.Manufacturer} {deviceInfo.Model})";

            httpClient.DefaultRequestHeaders.Remove("User-Agent");
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent);
        }
    }
}
