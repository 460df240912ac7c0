// Stand-in for Android's part (Android is not available here): the start of the app. As Android does, it
// makes BrineVio.Droid's [Application] class and its main launcher [Activity] and drives them through
// Instrumentation, and it runs the main loop on this one thread. The screen (Screen.cs) is printed once the
// loop has had no work for a short while; then the next command is read from standard input (Commands.cs).
// It also stands in for the system's photo picker: the gallery's photos are offered as a list dialog.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Essentials.Implementation;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    static class Program
    {
        /// <summary>The loop has had no work this long: the app waits for the user.</summary>
        const int SettleMillis = 300;

        /// <summary>A loop that keeps working (an animation) still takes the next command after this long.</summary>
        const int BusyLimitMillis = 2000;

        static int Main()
        {
            try
            {
                return Run();
            }
            catch (Exception e)
            {
                // What would end the app on the phone (an exception on the main thread) ends it here.
                Console.WriteLine("     (the app stopped: " + e.GetType().Name + ": " + e.Message + ")");
                Console.Error.WriteLine(e);
                return 1;
            }
        }

        static int Run()
        {
            Looper.PrepareMainLooper();
            StandInLooper.Main.Prepare();

            Type[] types = TypesOf(Assembly.Load("BrineVio.Droid"));
            Type applicationType = types.First(t => typeof(Application).IsAssignableFrom(t) && t.IsDefined(typeof(ApplicationAttribute), false));
            Type activityType = types.First(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

            var instrumentation = new Instrumentation();
            Application application = instrumentation.NewApplication(applicationType, null);
            instrumentation.CallApplicationOnCreate(application);
            Activity activity = instrumentation.NewActivity(activityType, application, new Intent("android.intent.action.MAIN"));
            var screen = new Screen(activity);
            var commands = new Commands(activity, screen);
            MediaPickerImplementation.GalleryChooser = photos => ChoosePhoto(activity, photos);
            instrumentation.CallActivityOnCreate(activity, null);
            instrumentation.CallActivityOnStart(activity);
            instrumentation.CallActivityOnResume(activity);

            BlockingCollection<string> input = ReadInput();
            bool echo = Console.IsInputRedirected;
            bool print = true;
            string shownKey = null;
            long lastWork = Environment.TickCount64;
            long settledAt = lastWork;
            while (!activity.IsFinishing)
            {
                if (Looper.MainLooper.RunPending(20) > 0)
                    lastWork = Environment.TickCount64;
                long now = Environment.TickCount64;
                if (now - lastWork < SettleMillis && now - settledAt < BusyLimitMillis)
                    continue;
                settledAt = now;

                if (print || screen.Key() != shownKey)
                {
                    Console.Write(screen.Render());
                    shownKey = screen.Key();
                    print = false;
                }

                if (!input.TryTake(out string command))
                    continue;
                if (command == null || command.Trim() == "quit")
                    break;
                if (echo)
                    Console.WriteLine("> " + command);
                print = commands.Run(command);
                lastWork = settledAt = Environment.TickCount64;
            }

            if (activity.IsFinishing)
                Console.WriteLine("     (the app was closed)");
            instrumentation.CallActivityOnPause(activity);
            instrumentation.CallActivityOnStop(activity);
            instrumentation.CallActivityOnDestroy(activity);
            Looper.MainLooper.RunPending(0);
            return 0;
        }

        /// <summary>The system's photo picker: the gallery's photos (STANDIN_GALLERY) as a list dialog.</summary>
        static Task<string> ChoosePhoto(Activity activity, IReadOnlyList<string> photos)
        {
            var chosen = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            activity.RunOnUiThread(() =>
            {
                AlertDialog dialog = new AlertDialog.Builder(activity)
                    .SetTitle("Gallery")
                    .SetItems(photos.Select(Path.GetFileName).ToArray(), (s, e) => chosen.TrySetResult(photos[e.Which]))
                    .SetNegativeButton("Cancel", (s, e) => chosen.TrySetResult(null))
                    .Create();
                dialog.CancelEvent += (s, e) => chosen.TrySetResult(null);
                dialog.Show();
            });
            return chosen.Task;
        }

        static Type[] TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        /// <summary>Standard input, line by line, read on its own thread; null marks its end.</summary>
        static BlockingCollection<string> ReadInput()
        {
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    lines.Add(line);
                lines.Add(null);
            }) { IsBackground = true, Name = "stdin" }.Start();
            return lines;
        }
    }
}
