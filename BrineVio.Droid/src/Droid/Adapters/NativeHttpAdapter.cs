/*
 * Supplies HTTP settings for network calls. Each read of HttpMessageHandler creates a new native
 * handler with gzip and deflate decompression and the 20-second server timeout; a separate
 * 30-second limit is exposed as the maximum execution time.
 */
using System;
using System.Net;
using System.Net.Http;
using ModernHttpClient;
using MvvmCross;
using BrineVio.Core.Adapters;

namespace BrineVio.Droid.Adapters
{
    [Preserve(AllMembers = true)]
    public class NativeHttpAdapter : INativeHttpAdapter
    {
        public HttpMessageHandler HttpMessageHandler
        {
            get
            {
                // A new handler on every read; nothing here keeps a reference to it.
                return new NativeMessageHandler
                {
                    AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip,
                    Timeout = ServerTimeout
                };
            }
        }

        public TimeSpan ServerTimeout
        {
            get
            {
                return TimeSpan.FromSeconds(20);
            }
        }

        public TimeSpan MaximumExecutionTime
        {
            get
            {
                return TimeSpan.FromSeconds(30);
            }
        }
    }
}
