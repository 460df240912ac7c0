// Stand-in for the speech service (token, then recognition), which cannot be reached here.
// Recognition is handed on to Debian's pocketsphinx (pocketsphinx-en-us model).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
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
                if (string.IsNullOrEmpty(request.Headers["Ocp-Apim-Subscription-Key"]))
                {
                    return Results.StatusCode(401);
                }
                var token = Guid.NewGuid().ToString("N");
                Tokens[token] = true;
                return Results.Text(token);
            });

            app.MapPost("/speech/recognition/conversation/cognitiveservices/v1", async (HttpRequest request) =>
            {
                var authorization = (string)request.Headers.Authorization ?? "";
                if (!authorization.StartsWith("Bearer ") || !Tokens.ContainsKey(authorization.Substring(7)))
                {
                    return Results.StatusCode(401);
                }

                var wavFile = Path.GetTempFileName();
                try
                {
                    using (var file = File.Create(wavFile))
                    {
                        await request.Body.CopyToAsync(file);
                    }
                    var text = Recognize(wavFile);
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
