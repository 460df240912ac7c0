/*
 * A message handler placed in front of an inner handler. SendAsync forwards each request to the
 * inner handler and returns its response as it is.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BrineVio.Core.Services.API
{
  public class LoggingHandler : DelegatingHandler
  {
    public LoggingHandler(HttpMessageHandler innerHandler)
        : base(innerHandler)
    {
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
      var response = await base.SendAsync(request, cancellationToken);
      return response;
    }
  }

}
