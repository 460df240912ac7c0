/*
 * Declares a contract supplying an HTTP message handler plus a server timeout and a maximum
 * execution time.
 */
using System;
using System.Net.Http;

namespace BrineVio.Core.Adapters
{
    public interface INativeHttpAdapter
    {
        HttpMessageHandler HttpMessageHandler { get; }
        TimeSpan ServerTimeout { get; }
        TimeSpan MaximumExecutionTime { get; }
    }
}
