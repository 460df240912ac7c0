/*
 * Declares a contract for recording how many milliseconds a named view took to load.
 */
namespace BrineVio.Core.Adapters
{
    public interface IViewStatsAdapter
    {
        void LogViewLoaded(string name, long milliseconds);
    }
}
