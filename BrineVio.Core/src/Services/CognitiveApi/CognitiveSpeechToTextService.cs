/*
 * Sends an audio file to a speech recognition endpoint and deserializes the JSON reply into a
 * SpeechResultModel. Before each request it makes sure the authentication service holds a token,
 * initializing it when empty, and sets that token as a Bearer header on the client's defaults. Any
 * failure, from opening the file to a bad HTTP status or malformed JSON, is logged and returned as
 * null instead of thrown.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.CognitiveApi;

namespace BrineVio.Core.Services.CognitiveApi
{
    public class CognitiveSpeechToTextService : ICognitiveSpeechToTextService
    {
        private readonly ICognitiveApiAuthenticationService _authenticationService;
        private readonly HttpClient _httpClient;
        private readonly ILogger<CognitiveSpeechToTextService> _loggger;
        private readonly JsonSerializer _serializer;
        private readonly string _speechRecognitionEndpoint;

        public CognitiveSpeechToTextService(ICognitiveApiAuthenticationService authenticationService, INativeHttpAdapter httpAdapter, ILogger<CognitiveSpeechToTextService> logger, string apiEndpoint)
        {
            _authenticationService = authenticationService;
            _loggger = logger;
            _speechRecognitionEndpoint = apiEndpoint;

            var handler = httpAdapter.HttpMessageHandler;
            _httpClient = new HttpClient(handler);
            _httpClient.Timeout = httpAdapter.ServerTimeout;

            _serializer = new JsonSerializer();
        }

        /// <summary>
        /// Gets the text for speech contained by the input wave file.
        /// </summary>
        public async Task<SpeechResultModel> RecognizeSpeechAsync(string filepath, string langCode, string audioContentType)
        {
            try
            {
                // Initialization runs only while no token is held; afterwards the authentication
                // service is expected to keep the token current.
                if (string.IsNullOrWhiteSpace(_authenticationService.AccessToken))
                {
                    await _authenticationService.InitializeAsync();
                }

                using (var fileStream = File.OpenRead(filepath))
                {
                    var requestUri = GenerateRequestUri(_speechRecognitionEndpoint, langCode);

                    var token = _authenticationService.AccessToken;
                    // The default Authorization header is replaced on every call, so each request
                    // carries whatever token the authentication service holds at that moment.
                    _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                    var streamContent = new StreamContent(fileStream);
                    // The caller's content type string is passed through as given, without
                    // parsing.
                    streamContent.Headers.TryAddWithoutValidation("Content-Type", audioContentType);
                    var httpResponse = await _httpClient.PostAsync(requestUri, streamContent);
                    // A non-success status throws and is caught below, so the caller gets null
                    // rather than the error body.
                    httpResponse.EnsureSuccessStatusCode();

                    using (var stream = await httpResponse.Content.ReadAsStreamAsync())
                    using (var streamReader = new StreamReader(stream))
                    using (var jsonReader = new JsonTextReader(streamReader))
                    {
                        // The JSON is read straight from the response stream, with no intermediate
                        // string. The readers are disposed inside the file's using block.
                        return _serializer.Deserialize<SpeechResultModel>(jsonReader);
                    }
                }
            }
            catch (Exception e)
            {
                _loggger.LogError(e, "Cannot get text from speech");
                return null;
            }
        }

        /// <summary>
        /// Generates url for given speech enpoint
        /// </summary>
        private string GenerateRequestUri(string speechEndpoint, string langCode)
        {
            // An endpoint with or without a trailing slash gets exactly one slash before the fixed
            // path. For an endpoint E and code "en-US", the result is
            // E/conversation/cognitiveservices/v1?language=en-US&format=simple. The language code
            // is appended without escaping, so it must already be URL-safe.
            string requestUri = speechEndpoint;
            if (!requestUri.EndsWith("/", StringComparison.InvariantCulture))
            {
                requestUri += "/";
            }

            requestUri += "conversation/cognitiveservices/v1?";

            // Build the path
            requestUri += "language=" + langCode;
            requestUri += "&format=simple";

            _loggger.LogDebug("Request URI is {0}", requestUri);
            return requestUri;
        }
    }
}
