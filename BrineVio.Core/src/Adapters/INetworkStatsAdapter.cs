/*
 * Declares a contract for recording a named network call's duration in milliseconds.
 */
namespace BrineVio.Core.Adapters
{
    public interface INetworkStatsAdapter
    {
        void LogNetworkCall(string name, long milliseconds);
    }
}
