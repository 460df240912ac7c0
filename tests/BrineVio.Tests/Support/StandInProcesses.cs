using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BrineVio.Tests.Support
{
    /// <summary>
    /// Starts the stand-in servers the app talks to (stubs/Servers, Azurite) on 127.0.0.1 and stops them.
    /// </summary>
    public sealed class StandInProcess : IDisposable
    {
        private readonly Process _process;

        public int Port { get; }
        public string BaseUrl => $"http://127.0.0.1:{Port}";

        private StandInProcess(string fileName, Func<int, string> arguments)
        {
            // The port is chosen before starting, because the argument builder needs it for the
            // command line.
            Port = FreePort();
            var start = new ProcessStartInfo(fileName, arguments(Port))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            _process = Process.Start(start);
            // Both redirected streams are read asynchronously and dropped, so a talkative server
            // is not held up by a full pipe.
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // The constructor returns only once the server accepts connections, or it throws.
            WaitForPort();
        }

        /// <summary>stubs/Servers with the given options (e.g. "--tables-db", file).</summary>
        public static StandInProcess Servers(params string[] options) =>
            new StandInProcess("dotnet", port => $"\"{Repo.Output("stubs/Servers", "Servers.dll")}\" --urls http://127.0.0.1:{port} "
                + string.Join(" ", Array.ConvertAll(options, o => $"\"{o}\"")));

        /// <summary>Azurite's blob server, the storage emulator, keeping its data in a new folder.</summary>
        public static StandInProcess Azurite() =>
            new StandInProcess("azurite-blob", port => $"--blobHost 127.0.0.1 --blobPort {port} --location \"{Repo.TempFolder()}\" --silent --skipApiVersionCheck");

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding to port 0 lets the operating system pick a free port, which is read back and
            // released for the server.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void WaitForPort()
        {
            // Connections are tried every 100 ms for up to 60 seconds. The loop ends early if the
            // process has exited, and either way it then throws with the program name and port.
            var until = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < until && !_process.HasExited)
            {
                try
                {
                    // A successful connect shows the server is listening, and the connection is
                    // closed at once.
                    using (new TcpClient("127.0.0.1", Port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException($"{_process.StartInfo.FileName} did not start listening on {Port}");
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                // Kill(true) also ends child processes of the started program, and shutdown is
                // then awaited for up to 10 seconds.
                _process.Kill(true);
                _process.WaitForExit(10000);
            }
            _process.Dispose();
        }
    }

    public static class Repo
    {
        /// <summary>
        /// Found once, on first use of Repo. If the solution file is missing, that first use fails
        /// with a TypeInitializationException wrapping the error below.
        /// </summary>
        private static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "BrineVio.sln")))
            {
                dir = dir.Parent;
            }
            return dir?.FullName ?? throw new InvalidOperationException("BrineVio.sln not found above " + AppContext.BaseDirectory);
        }

        /// <summary>The built program of a project of the solution (built by the README's test command).</summary>
        public static string Output(string projectFolder, string fileName)
        {
            // Release is chosen only when the test binaries' path contains a Release folder. For
            // example, Output("stubs/Servers", "Servers.dll") gives
            // {Root}/stubs/Servers/bin/Debug/net10.0/Servers.dll in a Debug run.
            var configuration = AppContext.BaseDirectory.Contains($"{Path.DirectorySeparatorChar}Release{Path.DirectorySeparatorChar}") ? "Release" : "Debug";
            return Path.Combine(Root, projectFolder, "bin", configuration, "net10.0", fileName);
        }

        public static string TempFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so every call gets a new folder
            // under brinevio-tests in the system temp folder. Nothing here deletes it.
            var path = Path.Combine(Path.GetTempPath(), "brinevio-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
