using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace BrineVio.Tests.Support
{
    /// <summary>
    /// Starts the app the way the README does (stubs/AndroidHost) in its own process, feeds it a script of
    /// commands and returns what the screen showed: the first screen, then one answer per command.
    /// </summary>
    public sealed class AppSession
    {
        /// <summary>The app's home and data folder: a new user unless <see cref="StoreLogin"/> is called.</summary>
        public string Home { get; } = Repo.TempFolder();

        public Dictionary<string, string> Environment { get; } = new Dictionary<string, string>();

        public string Documents => Path.Combine(Home, "Documents");

        /// <summary>Writes the preferences an earlier login leaves behind (user max, 4711, domain DOM1).</summary>
        public AppSession StoreLogin()
        {
            Directory.CreateDirectory(Path.Combine(Home, "BrineVio"));
            File.WriteAllText(Path.Combine(Home, "BrineVio", "preferences.json"), @"{ """": {
                ""UserAuthService.v1.Login"": ""max"", ""UserAuthService.v1.Password"": ""geheim"",
                ""UserAuthService.v1.UserFullName"": ""Max Muster"", ""UserAuthService.v1.UserId"": ""max"",
                ""UserAuthService.v1.SeldenorKundenNr"": ""max"", ""UserAuthService.v1.SeldenorDomain"": ""DOM1"",
                ""UserAuthService.v1.SeldenorAdrNr"": ""4711"" } }");
            return this;
        }

        /// <summary>Points the app's fixed hosts at the stand-in servers.</summary>
        public AppSession Hosts(StandInProcess servers, StandInProcess azurite = null)
        {
            var hosts = new[] { "brinevio-tables.azurewebsites.net", "login.portal.example", "info.service.example",
                "westeurope.api.cognitive.microsoft.com", "westeurope.stt.speech.microsoft.com" }
                .Select(h => $"{h}={servers.BaseUrl}").ToList();
            if (azurite != null)
            {
                hosts.Add($"brinevio.blob.core.windows.net={azurite.BaseUrl}");
            }
            Environment["STANDIN_HOSTS"] = string.Join(";", hosts);
            return this;
        }

        /// <summary>Runs the script; screens[0] is the first screen, screens[i] the answer to command i.</summary>
        public IReadOnlyList<string> Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", $"\"{Repo.Output("stubs/AndroidHost", "AndroidHost.dll")}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = Home,
            };
            start.Environment["HOME"] = Home;
            start.Environment["XDG_DATA_HOME"] = Home;
            foreach (var setting in Environment)
            {
                start.Environment[setting.Key] = setting.Value;
            }

            using (var process = Process.Start(start))
            {
                process.ErrorDataReceived += (s, e) => { };
                process.BeginErrorReadLine();
                foreach (var command in commands)
                {
                    process.StandardInput.WriteLine(command);
                }
                process.StandardInput.WriteLine("quit");
                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(300000))
                {
                    process.Kill(true);
                    throw new TimeoutException("The app did not finish the script:\n" + output.Result);
                }

                var screens = new List<string> { "" };
                foreach (var line in output.Result.Split('\n'))
                {
                    if (line.StartsWith("> "))
                    {
                        screens.Add("");
                    }
                    else
                    {
                        screens[screens.Count - 1] += line + "\n";
                    }
                }
                return screens;
            }
        }
    }
}
