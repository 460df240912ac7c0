/*
 * Runs speech-to-text through the app's own Setup and DI container against a local server process
 * started with the speech option. The STANDIN_HOSTS variable redirects the speech hosts to that
 * server, and Dispose stops the server and clears the variable. The recognition test runs on the
 * main thread and records silence, so the service is expected to report NoMatch. The token test
 * calls the authentication service directly with an empty key.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using BrineVio.Core.Services.CognitiveApi;
using BrineVio.Core.Services.Speech;
using BrineVio.Droid.Adapters;
using BrineVio.Tests.Support;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross;
using Xunit;

namespace BrineVio.Tests.Speech
{
    /// <summary>Speech-to-text through SpeechToTextService, wired by the app's Setup: the microphone hears silence, the speech server answers; its token refused.</summary>
    public class SpeechToTextTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server process.
        /// </summary>
        private readonly StandInProcess _server = StandInProcess.Servers("--speech", "true");

        public void Dispose()
        {
            _server.Dispose();
            Environment.SetEnvironmentVariable("STANDIN_HOSTS", null);
        }

        [Fact]
        public void SilenceGivesNoMatchAsTheError() => AppFixture.Run(async () =>
        {
            // Set before StartSetup so the services built during setup see the redirected hosts.
            Environment.SetEnvironmentVariable("STANDIN_HOSTS", string.Join(";", Array.ConvertAll(
                new[] { "westeurope.api.cognitive.microsoft.com", "westeurope.stt.speech.microsoft.com" }, h => $"{h}={_server.BaseUrl}")));
            AppFixture.StartSetup();
            // The microphone permission is asked through the activity in front.
            var instrumentation = new Instrumentation();
            // A created and resumed activity gives the permission request a foreground activity to
            // use.
            var activity = instrumentation.NewActivity(typeof(Activity), (Application)Application.Context, new Intent("android.intent.action.MAIN"));
            instrumentation.CallActivityOnCreate(activity, null);
            instrumentation.CallActivityOnResume(activity);
            var stt = Mvx.IoCProvider.Resolve<ISpeechToTextService>();

            // The service's Error text serves as the assertion message if starting fails.
            Assert.True(await stt.StartRecognitionAsync(), stt.Error);
            // Records about a second of silence before stopping.
            await Task.Delay(1000);

            // Silence yields no text, and the error reads "NoMatch".
            Assert.Null(await stt.StopAndRecognizeAsync());
            Assert.Equal("NoMatch", stt.Error);
        });

        [Fact]
        public async Task ARefusedTokenRequestLeavesNoToken()
        {
            // An empty key and a token endpoint on the local server. The refusal leaves
            // AccessToken null, and InitializeAsync does not throw.
            var auth = new CognitiveApiAuthenticationService(new NativeHttpAdapter(), NullLogger<CognitiveApiAuthenticationService>.Instance,
                "", _server.BaseUrl + "/sts/v1.0");

            await auth.InitializeAsync();

            Assert.Null(auth.AccessToken);
        }
    }
}
