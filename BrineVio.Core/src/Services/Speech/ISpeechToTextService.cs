/*
 * Starts recognition, then either stops to get text or stops to cancel; IsRecognizing and Error
 * report state.
 */
using System.Threading.Tasks;

namespace BrineVio.Core.Services.Speech
{
    public interface ISpeechToTextService
    {
        bool IsRecognizing { get; }

        string Error { get; }

        Task<bool> StartRecognitionAsync();

        Task<string> StopAndRecognizeAsync();

        Task<bool> StopAndCancelAsync();
        bool CheckAvailability();
    }
}
