/*
 * Declares an adapter contract that exposes the application version as a read-only string.
 */
namespace BrineVio.Core.Adapters
{
    public interface IAppInfoAdapter
    {
        string AppVersion { get; }
    }
}
