// Stand-in for the speech service (token, then recognition), which cannot be reached here.
// Recognition is handed on to Debian's pocketsphinx (pocketsphinx-en-us model).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Servers
{
    public static class Speech
    {
        private static readonly ConcurrentDictionary<string, bool> Tokens = new ConcurrentDictionary<string, bool>();

        public static void Map(WebApplication app)
        {
            app.MapPost("/sts/v1.0/issueToken", (HttpRequest request) =>
            {
                // Any non-empty key earns a token here, whereas the real service refuses a key it
                // does not know.
                if (string.IsNullOrEmpty(request.Headers["Ocp-Apim-Subscription-Key"]))
                {
                    return Results.Json(new JsonObject { ["error"] = new JsonObject { ["code"] = "401",
                        ["message"] = "Access denied due to invalid subscription key or wrong API endpoint." } }, statusCode: 401);
                }
                // The token is a random hex string that never expires. The real service's tokens
                // lapse after ten minutes.
                var token = Guid.NewGuid().ToString("N");
                Tokens[token] = true;
                return Results.Text(token);
            });

            app.MapPost("/speech/recognition/conversation/cognitiveservices/v1", async (HttpRequest request) =>
            {
                var authorization = (string)request.Headers.Authorization ?? "";
                // Only a bearer token is accepted, whereas the real endpoint also takes the
                // subscription key header in its place.
                if (!authorization.StartsWith("Bearer ") || !Tokens.ContainsKey(authorization.Substring(7)))
                {
                    return Results.StatusCode(401);
                }

                var wavFile = Path.GetTempFileName();
                try
                {
                    var body = new MemoryStream();
                    await request.Body.CopyToAsync(body);
                    File.WriteAllBytes(wavFile, ToMono16k(body.ToArray()));
                    var text = Recognize(wavFile);
                    // The language and format query parameters are ignored, and Offset and
                    // Duration stay 0. The real service gives those times in 100-nanosecond units.
                    return Results.Json(string.IsNullOrWhiteSpace(text)
                        ? new JsonObject { ["RecognitionStatus"] = "NoMatch", ["Offset"] = 0, ["Duration"] = 0 }
                        : new JsonObject { ["RecognitionStatus"] = "Success", ["DisplayText"] = text, ["Offset"] = 0, ["Duration"] = 0 });
                }
                finally
                {
                    File.Delete(wavFile);
                }
            });
        }

        /// <summary>
        /// The recogniser takes 16 kHz mono: a 16-bit PCM WAV of another rate or channel count is mixed down
        /// and resampled first, as its header says.
        /// </summary>
        private static byte[] ToMono16k(byte[] wav)
        {
            int channels = 1, rate = 16000, at = 12;
            while (at + 8 <= wav.Length)
            {
                var id = Encoding.ASCII.GetString(wav, at, 4);
                int size = BitConverter.ToInt32(wav, at + 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(wav, at + 10);
                    rate = BitConverter.ToInt32(wav, at + 12);
                }
                else if (id == "data")
                {
                    int frames = Math.Min(size, wav.Length - at - 8) / (2 * channels);
                    int count = (int)((long)frames * 16000 / rate);
                    var output = new MemoryStream();
                    var writer = new BinaryWriter(output);
                    writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                    writer.Write(36 + count * 2);
                    writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                    writer.Write(16);
                    writer.Write((short)1);
                    writer.Write((short)1);
                    writer.Write(16000);
                    writer.Write(32000);
                    writer.Write((short)2);
                    writer.Write((short)16);
                    writer.Write(Encoding.ASCII.GetBytes("data"));
                    writer.Write(count * 2);
                    for (int i = 0; i < count; i++)
                    {
                        int frame = (int)((long)i * rate / 16000), sum = 0;
                        for (int c = 0; c < channels; c++)
                        {
                            sum += BitConverter.ToInt16(wav, at + 8 + (frame * channels + c) * 2);
                        }
                        writer.Write((short)(sum / channels));
                    }
                    return output.ToArray();
                }
                at += 8 + size + (size & 1);
            }
            return wav;
        }

        private static string Recognize(string wavFile)
        {
            var start = new ProcessStartInfo("pocketsphinx_continuous", $"-infile {wavFile} -logfn /dev/null")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            using (var process = Process.Start(start))
            {
                var text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return string.Join(" ", text.Split('\n', StringSplitOptions.RemoveEmptyEntries)).Trim();
            }
        }
    }
}
