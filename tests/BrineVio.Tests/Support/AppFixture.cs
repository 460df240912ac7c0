using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using BrineVio.Droid;
using Xamarin.Forms.Platform.Android;

namespace BrineVio.Tests.Support
{
    /// <summary>
    /// The app in this process: one main thread running the stand-in Android main loop (as the host runs it),
    /// the app's MainApplication created once on it, and a fresh BrineVio.Droid.Setup per test.
    /// </summary>
    public static class AppFixture
    {
        private static readonly Lazy<bool> MainThread = new Lazy<bool>(StartMainThread);
        private static Application _application;

        /// <summary>Runs the body on the main thread and waits for it (a minute at most).</summary>
        public static void Run(Func<Task> body)
        {
            _ = MainThread.Value;
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            StandInLooper.Main.Post(async () =>
            {
                try
                {
                    await body();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            if (Task.WhenAny(done.Task, Task.Delay(TimeSpan.FromMinutes(1))).Result != done.Task)
            {
                throw new TimeoutException("The test body did not end on the main thread");
            }
            done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Lets the main loop run until the condition holds (ten seconds at most).</summary>
        public static async Task Until(Func<bool> condition)
        {
            for (var tries = 0; !condition(); tries++)
            {
                if (tries == 1000)
                {
                    throw new TimeoutException("The app did not get there");
                }
                await Task.Delay(10);
            }
        }

        /// <summary>
        /// On the main thread: new app data folders, then the app's Setup initialized as the first activity
        /// does it (the MainApplication is the context), so Mvx.IoCProvider holds the app's registrations.
        /// </summary>
        public static Setup StartSetup()
        {
            var folder = Repo.TempFolder();
            Environment.SetEnvironmentVariable("HOME", folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            if (_application == null)
            {
                var instrumentation = new Instrumentation();
                _application = instrumentation.NewApplication(typeof(MainApplication), null);
                instrumentation.CallApplicationOnCreate(_application);
            }

            var setup = new Setup();
            setup.PlatformInitialize(_application);
            setup.EnsureInitialized();
            return setup;
        }

        private static bool StartMainThread()
        {
            var ready = new ManualResetEventSlim();
            Exception taken = null;
            var thread = new Thread(() =>
            {
                try
                {
                    Looper.PrepareMainLooper();
                }
                catch (InvalidOperationException e)
                {
                    taken = e;
                    ready.Set();
                    return;
                }
                StandInLooper.Main.Prepare();
                ready.Set();
                StandInLooper.Main.Run();
            })
            {
                IsBackground = true,
                Name = "main",
            };
            thread.Start();
            ready.Wait();
            return taken == null ? true : throw new InvalidOperationException("Another thread holds the main loop", taken);
        }
    }
}
