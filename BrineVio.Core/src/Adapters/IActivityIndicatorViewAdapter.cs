/*
 * Declares an adapter contract exposing a readable and settable running flag.
 */
namespace BrineVio.Core.Adapters
{
    public interface IActivityIndicatorViewAdapter
    {
        bool IsRunning { get; set; }
    }
}
