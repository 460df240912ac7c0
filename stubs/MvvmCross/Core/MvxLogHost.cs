// Stand-in for MvvmCross (not served here): where MvvmCross' own classes get their loggers, from the
// ILoggerFactory the setup registered.
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace MvvmCross.Logging
{
    public static class MvxLogHost
    {
        /// <summary>
        /// A logger from the registered factory, or a logger that drops everything when no setup ran.
        /// </summary>
        public static ILogger GetLog(string categoryName)
        {
            if (Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve(out ILoggerFactory factory))
            {
                return factory.CreateLogger(categoryName);
            }

            return NullLogger.Instance;
        }
    }
}
