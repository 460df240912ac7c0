using System;
using System.Threading.Tasks;
using BrineVio.Core.Services.Speech;
using BrineVio.Tests.Support;
using Xunit;

namespace BrineVio.Tests.Speech
{
    /// <summary>Speech-to-text through SpeechToTextService: the microphone plays a WAV, the speech server recognises it.</summary>
    public class SpeechToTextTests : IDisposable
    {
        private readonly string _data = Repo.TempFolder();
        private readonly StandInProcess _server = StandInProcess.Servers("--speech", "true");

        public void Dispose()
        {
            _server.Dispose();
            Environment.SetEnvironmentVariable("STANDIN_MIC", null);
        }

        private async Task<(string Text, ISpeechToTextService Service)> Recognise(string mic, string server, int millis)
        {
            Environment.SetEnvironmentVariable("STANDIN_MIC", mic);
            var stt = UserAuthSpeechApp.Start(_data, UserAuthSpeechApp.Hosts(server)).Resolve<ISpeechToTextService>();
            Assert.True(await stt.StartRecognitionAsync(), stt.Error);
            await Task.Delay(millis);
            return (await stt.StopAndRecognizeAsync(), stt);
        }

        [Fact]
        public async Task SilenceGivesNoMatchAsTheError()
        {
            var (text, stt) = await Recognise(null, _server.BaseUrl, 1000);

            Assert.Null(text);
            Assert.Equal("NoMatch", stt.Error);
        }

        [Fact]
        public async Task AStoppedSpeechServerGivesAnError()
        {
            var (text, stt) = await Recognise(null, "http://127.0.0.1:1", 500);

            Assert.Null(text);
            Assert.False(string.IsNullOrEmpty(stt.Error));
        }
    }
}
