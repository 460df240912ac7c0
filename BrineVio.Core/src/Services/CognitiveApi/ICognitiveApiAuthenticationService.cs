/*
 * Exposes an access token alongside an asynchronous initialization step.
 */
using System.Threading.Tasks;

namespace BrineVio.Core.Services.CognitiveApi
{
    public interface ICognitiveApiAuthenticationService
    {
        string AccessToken { get; }

        Task InitializeAsync();
    }
}
