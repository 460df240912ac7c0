using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;

namespace BrineVio.Core.Services.CognitiveApi
{
    /// <summary>
    /// Holds a bearer token for the speech service and renews it on a one-shot timer that
    /// reschedules itself.
    /// </summary>
    public class CognitiveApiAuthenticationService : ICognitiveApiAuthenticationService
    {
        /// <summary>
        /// The access token expires every 10 minutes.
        /// Renew it every 9 minutes only.
        /// </summary>
        private const int RefreshTokenDuration = 9;
        
        private readonly ILogger<CognitiveApiAuthenticationService> _logger;
        private readonly HttpClient _httpClient;

        private string _authenticationTokenEndpoint;
        private string _subscriptionKey;
        private string _token;
        private Timer _accessTokenRenewer;

        public CognitiveApiAuthenticationService(INativeHttpAdapter httpAdapter, ILogger<CognitiveApiAuthenticationService> logger, string apiKey, string authenticationTokenEndpoint)
        {
            _logger = logger;
            _subscriptionKey = apiKey;
            _authenticationTokenEndpoint = authenticationTokenEndpoint;

            var handler = httpAdapter.HttpMessageHandler;
            _httpClient = new HttpClient(handler);
            _httpClient.Timeout = httpAdapter.ServerTimeout;
            // The subscription key goes out on every token request made by this client.
            _httpClient.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", apiKey);
        }
        
        /// <summary>
        /// Prepared access token.
        /// </summary>
        public string AccessToken => _token;

        /// <summary>
        /// Fetches the access token and schedules its renewal.
        /// </summary>
        public async Task InitializeAsync()
        {
            // A failed fetch is only logged and leaves _token as it was (null on the first call).
            // The timer is still started, so another attempt follows after RefreshTokenDuration
            // minutes.
            try
            {
                _token = await FetchTokenAsync(_authenticationTokenEndpoint);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to renew access token");
            }
            finally
            {
                // A period of -1 ms makes the timer fire once. Each renewal sets the next due time
                // itself.
                _accessTokenRenewer = new Timer(OnTokenExpiredCallback, this, TimeSpan.FromMinutes(RefreshTokenDuration), TimeSpan.FromMilliseconds(-1));
            }
        }

        /// <summary>
        /// Renew the access token.
        /// </summary>
        private async Task RenewAccessTokenAsync()
        {
            try
            {
                _token = await FetchTokenAsync(_authenticationTokenEndpoint);
                _logger.LogDebug("Access token renewed");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to renew access token");
            }
            finally
            {
                try
                {
                    // This is done in finally so a failed fetch does not end the chain of
                    // renewals.
                    _accessTokenRenewer.Change(TimeSpan.FromMinutes(RefreshTokenDuration), TimeSpan.FromMilliseconds(-1));
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Failed to reschedule the timer to renew access token");
                }
            }
        }

        /// <summary>
        /// The access token callback
        /// </summary>
        /// <param name="stateInfo">The timer state</param>
        private void OnTokenExpiredCallback(object stateInfo)
        {
            // Timer callbacks are synchronous, so the renewal task is not awaited. Its errors are
            // logged inside RenewAccessTokenAsync.
            RenewAccessTokenAsync().DiscardTask();
        }

        /// <summary>
        /// Gets the token for the specified subscription key.
        /// </summary>
        /// <param name="fetchUri">The URI</param>
        private async Task<string> FetchTokenAsync(string fetchUri)
        {
            // "/issueToken" is appended to the endpoint's path. For example, a path of "/sts/v1.0"
            // becomes "/sts/v1.0/issueToken".
            var uriBuilder = new UriBuilder(fetchUri);
            uriBuilder.Path += "/issueToken";

            var content = new StringContent(string.Empty);
            var response = await _httpClient.PostAsync(uriBuilder.Uri.AbsoluteUri, content);
            // A non-success status throws, so an error body never becomes the token. Otherwise the
            // response body is used as the token text exactly as received.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
    }
}
