// Stand-in for Mono.Android's Android.OS (Android is not available here): bundles, build info, and the main
// looper with a real message queue that the host pumps on its one UI thread. Only the members the code uses.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
    public interface IParcelable : IJavaObject
    {
    }

    public interface IBinder : IJavaObject
    {
    }

    [Register("android/os/Bundle", DoNotGenerateAcw = true)]
    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle() { }

        public ICollection<string> KeySet() => _values.Keys;
        public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;

        public void PutString(string key, string value) => _values[key] = value;
        public void PutStringArray(string key, string[] value) => _values[key] = value;
        public void PutParcelable(string key, IParcelable value) => _values[key] = value;

        public string GetString(string key) => Get(key) as string;
    }

    public enum BuildVersionCodes
    {
        Base = 1,
        IceCreamSandwich = 14,
        JellyBean = 16,
        JellyBeanMr1 = 17,
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34,
    }

    /// <summary>The stand-in device: env STANDIN_SDK sets the API level (default 33, Android 13).</summary>
    public static class Build
    {
        public static string Manufacturer => "Stand-in";
        public static string Model => "Stand-in " + (Android.Content.Res.ScreenSpec.Current.Tablet ? "Tablet" : "Phone");
        public static string Device => "standin";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt
            {
                get
                {
                    var env = Environment.GetEnvironmentVariable("STANDIN_SDK");
                    return int.TryParse(env, out var sdk) ? (BuildVersionCodes)sdk : BuildVersionCodes.Tiramisu;
                }
            }

            /// <summary>
            /// Android reports the device's own release string. Here it is derived from SdkInt, and
            /// every level below 26 gives "7.0", so a level of 21 also reports "7.0".
            /// </summary>
            public static string Release => ((int)SdkInt) switch
            {
                >= 34 => "14",
                33 => "13",
                32 => "12L",
                31 => "12",
                30 => "11",
                29 => "10",
                28 => "9",
                27 => "8.1",
                26 => "8.0",
                _ => "7.0",
            };
        }
    }

    public static class SystemClock
    {
        /// <summary>
        /// Counts from the first use of this class in the process, not from boot as on Android.
        /// </summary>
        static readonly System.Diagnostics.Stopwatch _uptime = System.Diagnostics.Stopwatch.StartNew();

        public static long UptimeMillis() => _uptime.ElapsedMilliseconds;
    }

    /// <summary>A thread's message loop: messages run in time order on the looper's thread.</summary>
    [Register("android/os/Looper", DoNotGenerateAcw = true)]
    public sealed class Looper : Java.Lang.Object
    {
        static Looper _main;
        [ThreadStatic] static Looper _current;

        readonly object _lock = new object();
        readonly List<(long When, long Seq, Handler Handler, Action Action, object Token)> _queue = new List<(long, long, Handler, Action, object)>();
        long _seq;
        bool _quit;

        Looper()
        {
            Thread = Thread.CurrentThread;
        }

        public Thread Thread { get; }
        public bool IsCurrentThread => Thread == Thread.CurrentThread;

        public static Looper MainLooper
        {
            get
            {
                // On Android the main looper exists before app code runs. Here the first thread
                // that reads MainLooper becomes the main thread.
                if (_main == null)
                    PrepareMainLooper();
                return _main;
            }
        }

        public static Looper MyLooper() => _current;

        public static void Prepare()
        {
            if (_current != null)
                throw new InvalidOperationException("Only one Looper may be created per thread");
            _current = new Looper();
        }

        /// <summary>Makes the calling thread the main (UI) thread.</summary>
        public static void PrepareMainLooper()
        {
            lock (typeof(Looper))
            {
                if (_main != null)
                    throw new InvalidOperationException("The main Looper has already been prepared.");
                // Android's prepareMainLooper throws when the thread already has a looper, but
                // this stub makes that looper the main one.
                _current ??= new Looper();
                _main = _current;
            }
        }

        /// <summary>Runs the calling thread's looper until Quit.</summary>
        public static void Loop()
        {
            var me = _current ?? throw new InvalidOperationException("No Looper; Looper.Prepare() wasn't called on this thread.");
            while (me.Next(Timeout.Infinite))
            {
            }
        }

        public void Quit()
        {
            // Android refuses to quit the main looper and throws IllegalStateException, but this
            // stub quits any looper, the main one included.
            lock (_lock)
            {
                _quit = true;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Stand-in for the host and tests: runs the messages that are due now, then waits up to
        /// <paramref name="waitMillis"/> for more; returns how many ran. Call it on the looper's thread.
        /// </summary>
        public int RunPending(int waitMillis = 0)
        {
            if (!IsCurrentThread)
                throw new InvalidOperationException("RunPending must be called on the looper's thread.");
            var ran = 0;
            var until = SystemClock.UptimeMillis() + waitMillis;
            while (true)
            {
                var left = (int)Math.Max(0, until - SystemClock.UptimeMillis());
                if (!Next(left, true))
                    return ran;
                ran++;
            }
        }

        internal void Enqueue(long when, Handler handler, Action action, object token)
        {
            lock (_lock)
            {
                _queue.Add((when, ++_seq, handler, action, token));
                _queue.Sort((a, b) => a.When != b.When ? a.When.CompareTo(b.When) : a.Seq.CompareTo(b.Seq));
                Monitor.PulseAll(_lock);
            }
        }

        internal void Remove(Handler handler, object token)
        {
            lock (_lock)
                _queue.RemoveAll(m => m.Handler == handler && Equals(m.Token, token));
        }

        /// <summary>Runs the next message; false when quit or (for a bounded wait) none came in time.</summary>
        bool Next(int waitMillis, bool bounded = false)
        {
            Action action;
            lock (_lock)
            {
                var deadline = waitMillis == Timeout.Infinite ? long.MaxValue : SystemClock.UptimeMillis() + waitMillis;
                while (true)
                {
                    if (_quit)
                        return false;
                    var now = SystemClock.UptimeMillis();
                    if (_queue.Count > 0 && _queue[0].When <= now)
                    {
                        action = _queue[0].Action;
                        _queue.RemoveAt(0);
                        break;
                    }
                    var wake = _queue.Count > 0 ? Math.Min(_queue[0].When, deadline) : deadline;
                    if (now >= deadline && bounded)
                        return false;
                    Monitor.Wait(_lock, wake == long.MaxValue ? Timeout.Infinite : (int)Math.Max(1, wake - now));
                }
            }
            action();
            return true;
        }
    }

    [Register("android/os/Handler", DoNotGenerateAcw = true)]
    public class Handler : Java.Lang.Object
    {
        public Handler() : this(Looper.MyLooper() ?? throw new InvalidOperationException("Can't create handler inside thread that has not called Looper.Prepare()"))
        {
        }

        public Handler(Looper looper)
        {
            Looper = looper;
        }

        public Looper Looper { get; }

        public bool Post(Action action) => PostAtTime(action, action, SystemClock.UptimeMillis());
        public bool Post(Java.Lang.IRunnable r) => PostAtTime(r.Run, r, SystemClock.UptimeMillis());
        public bool PostDelayed(Action action, long delayMillis) => PostAtTime(action, action, SystemClock.UptimeMillis() + Math.Max(0, delayMillis));
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) => PostAtTime(r.Run, r, SystemClock.UptimeMillis() + Math.Max(0, delayMillis));

        bool PostAtTime(Action action, object token, long when)
        {
            Looper.Enqueue(when, this, action, token);
            // Always true here, even after Quit. Android returns false when the message cannot be
            // queued, as when the looper is quitting.
            return true;
        }

        public void RemoveCallbacks(Java.Lang.IRunnable r) => Looper.Remove(this, r);
        public void RemoveCallbacks(Action action) => Looper.Remove(this, action);
    }

    [Register("android/os/PowerManager", DoNotGenerateAcw = true)]
    public sealed class PowerManager : Java.Lang.Object
    {
    }
}
