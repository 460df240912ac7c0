/*
 * Recognizes speech in an audio file, given its path, language code and content type.
 */
using System.Threading.Tasks;

using BrineVio.Core.Models.CognitiveApi;

namespace BrineVio.Core.Services.CognitiveApi
{
    public interface ICognitiveSpeechToTextService
    {
        Task<SpeechResultModel> RecognizeSpeechAsync(string filepath, string langCode, string audioContentType);
    }
}
