/*
 * Declares an audio recorder contract with a recording flag and asynchronous start and stop, each
 * returning a bool.
 */
using System.Threading.Tasks;

namespace BrineVio.Core.Adapters
{
    public interface IAudioRecordingAdapter
    {
        bool IsRecording { get; }

        Task<bool> StartRecordingAsync(string targetFilePath);

        Task<bool> StopRecordingAsync();
    }
}
