// Stand-in for ModernHttpClient (not served here): the platform HTTP handler. Requests go out through
// HttpClientHandler; a request for a host named in STANDIN_HOSTS ("host=http://127.0.0.1:port" pairs separated
// by ';', ',' or spaces) is sent to that local address instead, keeping its path and query.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        readonly Dictionary<string, Uri> _hosts = ReadHosts();

        /// <summary>Time a single request may take; null means no limit of its own.</summary>
        public TimeSpan? Timeout { get; set; }

        static Dictionary<string, Uri> ReadHosts()
        {
            var hosts = new Dictionary<string, Uri>(StringComparer.OrdinalIgnoreCase);
            var setting = Environment.GetEnvironmentVariable("STANDIN_HOSTS") ?? string.Empty;
            foreach (var pair in setting.Split(new[] { ';', ',', ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var split = pair.IndexOf('=');
                if (split > 0 && Uri.TryCreate(pair.Substring(split + 1), UriKind.Absolute, out var target))
                    hosts[pair.Substring(0, split)] = target;
            }
            return hosts;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var uri = request.RequestUri;
            if (uri != null && _hosts.TryGetValue(uri.Host, out var target))
            {
                request.RequestUri = new Uri(target.GetLeftPart(UriPartial.Authority) + target.AbsolutePath.TrimEnd('/') + uri.PathAndQuery);
            }

            if (Timeout is TimeSpan timeout)
            {
                using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    timeoutSource.CancelAfter(timeout);
                    return await base.SendAsync(request, timeoutSource.Token).ConfigureAwait(false);
                }
            }

            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
