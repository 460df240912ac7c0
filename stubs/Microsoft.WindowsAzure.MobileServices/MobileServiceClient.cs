// Stand-in for the Azure Mobile Apps client (not served): the client that owns the HTTP handler chain
// and the offline sync context. Only the members the code uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Microsoft.WindowsAzure.MobileServices
{
    public interface IMobileServiceClient : IDisposable
    {
    }

    public class MobileServiceClient : IMobileServiceClient
    {
        private readonly HttpClient _httpClient;

        /// <summary>
        /// The handlers form one chain in the order given: each delegating handler passes on to the
        /// next, and the last one sends. A chain that ends in a delegating handler gets a plain
        /// HttpClientHandler at its end.
        /// </summary>
        public MobileServiceClient(string mobileAppUri, params HttpMessageHandler[] handlers)
        {
            if (mobileAppUri == null) throw new ArgumentNullException(nameof(mobileAppUri));
            MobileAppUri = new Uri(mobileAppUri.EndsWith("/") ? mobileAppUri : mobileAppUri + "/");

            _httpClient = new HttpClient(CreatePipeline(handlers ?? new HttpMessageHandler[0]), disposeHandler: true);
            _httpClient.DefaultRequestHeaders.Add("ZUMO-API-VERSION", "2.0.0");
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            Serializer = JsonSerializer.Create(new JsonSerializerSettings());
            SyncContext = new MobileServiceSyncContext(this);
        }

        public Uri MobileAppUri { get; }

        public IMobileServiceSyncContext SyncContext { get; }

        internal JsonSerializer Serializer { get; }

        public IMobileServiceSyncTable<T> GetSyncTable<T>()
        {
            return new MobileServiceSyncTable<T>(this, (MobileServiceSyncContext)SyncContext);
        }

        public void Dispose()
        {
            _httpClient.Dispose();
        }

        #region Internal

        internal static string GetTableName(Type type)
        {
            return type.GetCustomAttribute<DataTableAttribute>(inherit: true)?.Name ?? type.Name;
        }

        internal JsonObjectContract GetContract(Type type)
        {
            return (JsonObjectContract)Serializer.ContractResolver.ResolveContract(type);
        }

        /// <summary>
        /// Sends one request to {app}/tables/{path}. A body is sent as JSON; a version goes out as
        /// If-Match.
        /// </summary>
        internal Task<HttpResponseMessage> SendTableRequestAsync(HttpMethod method, string pathAndQuery, JObject body, string version, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(method, new Uri(MobileAppUri, "tables/" + pathAndQuery));
            if (body != null)
            {
                request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            }
            if (!string.IsNullOrEmpty(version))
            {
                request.Headers.TryAddWithoutValidation("If-Match", "\"" + version + "\"");
            }
            return _httpClient.SendAsync(request, cancellationToken);
        }

        private static HttpMessageHandler CreatePipeline(IReadOnlyList<HttpMessageHandler> handlers)
        {
            if (handlers.Count == 0)
            {
                return new HttpClientHandler();
            }

            for (int i = 0; i < handlers.Count - 1; i++)
            {
                var delegating = handlers[i] as DelegatingHandler
                    ?? throw new ArgumentException("All handlers except the last must be DelegatingHandlers.", nameof(handlers));
                delegating.InnerHandler = handlers[i + 1];
            }

            if (handlers[handlers.Count - 1] is DelegatingHandler last && last.InnerHandler == null)
            {
                last.InnerHandler = new HttpClientHandler();
            }

            return handlers[0];
        }

        #endregion Internal
    }

    /// <summary>
    /// Thrown when the server answers a pull with an error status.
    /// </summary>
    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        public MobileServiceInvalidOperationException(string message, HttpRequestMessage request, HttpResponseMessage response)
            : base(message)
        {
            Request = request;
            Response = response;
        }

        public HttpRequestMessage Request { get; }

        public HttpResponseMessage Response { get; }
    }
}
