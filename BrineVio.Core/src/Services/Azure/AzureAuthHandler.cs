/*
 * Acts as a delegating HTTP handler that, when Key is set, sends a copy of each outgoing request
 * with the key added as an extra header, and otherwise passes the request through unchanged.
 * Client must be assigned before any send. The copy keeps the method, URI and headers, and keeps
 * the body only when it has a Content-Type.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.WindowsAzure.MobileServices;

namespace BrineVio.Core.Services.Azure
{
    public class AzureAuthHandler : DelegatingHandler
    {
        public string Key { get; set; }

        public IMobileServiceClient Client { get; set; }

        public AzureAuthHandler()
        {
        }

        public AzureAuthHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Every send throws until Client is assigned, whether or not Key is set.
            if (Client == null)
            {
                throw new InvalidOperationException(
                    "Make sure to set the 'Client' property in this handler before using it.");
            }

            if (Key != null)
            {
                // The header goes on a copy, so the caller's request object never carries it.
                var newRequest = await CloneRequest(request);
                newRequest.Headers.Add("zumo-api-key", Key);
                var result = await base.SendAsync(newRequest, cancellationToken);
                return result;
            }
            else
            {
                var result = await base.SendAsync(request, cancellationToken);
                return result;
            }
        }

        /// <summary>
        /// Headers are copied without validation, so any header the source accepted is carried
        /// over. The body is read fully as a string and re-wrapped as UTF-8 StringContent with the
        /// same media type. A body without a Content-Type is not copied.
        /// </summary>
        private async Task<HttpRequestMessage> CloneRequest(HttpRequestMessage request)
        {
            var result = new HttpRequestMessage(request.Method, request.RequestUri);
            foreach (var header in request.Headers)
            {
                result.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            if (request.Content != null && request.Content.Headers.ContentType != null)
            {
                var requestContent = await request.Content.ReadAsStringAsync();
                var mediaType = request.Content.Headers.ContentType.MediaType;

                result.Content = new StringContent(requestContent, Encoding.UTF8, mediaType);

                foreach (var header in request.Content.Headers)
                {
                    // The StringContent constructor has already set Content-Type, and that header
                    // holds only one value, so adding it again would fail.
                    if (!header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        result.Content.Headers.Add(header.Key, header.Value);
                }
            }

            return result;
        }
    }
}
