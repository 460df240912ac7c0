// Stand-in for the Android main thread as Xamarin.Forms uses it (Android is not available here): the host's
// one UI thread runs Android.OS.Looper.MainLooper (the stand-in's message queue); this class is the host's
// handle on it. Forms' main-thread dispatch and timers post to it, and a SynchronizationContext installed on
// that thread brings async continuations back to it, as on Android.
using System;
using System.Threading;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class StandInLooper
    {
        Thread _thread;
        Handler _handler;

        /// <summary>The loop of the app's main thread.</summary>
        public static StandInLooper Main { get; } = new StandInLooper();

        /// <summary>The main thread (the one that prepared the loop), or null before that.</summary>
        public Thread Thread => _thread;

        public bool IsMainThread => _thread != null && Thread.CurrentThread == _thread;

        Handler Handler => _handler ?? throw new InvalidOperationException("The main loop is not prepared: call StandInLooper.Main.Prepare() on the UI thread first.");

        /// <summary>
        /// Makes the calling thread the main thread (once; Android.OS.Looper.MainLooper is prepared on it if it
        /// is not yet) and installs the loop's SynchronizationContext there.
        /// </summary>
        public void Prepare()
        {
            if (_thread == null)
            {
                lock (this)
                {
                    if (_thread == null)
                    {
                        Looper main = Looper.MainLooper;
                        _thread = main.Thread;
                        _handler = new Handler(main);
                    }
                }
            }

            if (IsMainThread && !(SynchronizationContext.Current is LooperSynchronizationContext))
                SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
        }

        /// <summary>Queues the action to run on the main thread after the work queued before it.</summary>
        public void Post(Action action) => Handler.Post(action);

        /// <summary>Queues the action to run on the main thread once the delay has passed.</summary>
        public void PostDelayed(Action action, TimeSpan delay) => Handler.PostDelayed(action, (long)Math.Ceiling(delay.TotalMilliseconds));

        /// <summary>Removes the queued runs of this action (posted through this class) that have not run yet.</summary>
        public void Remove(Action action) => Handler.RemoveCallbacks(action);

        /// <summary>Runs the loop on the main thread until <see cref="Quit"/>; after that the loop is over.</summary>
        public void Run()
        {
            Prepare();
            ThrowIfNotMainThread();
            Looper.Loop();
        }

        /// <summary>Ends the loop for good (the app is finishing).</summary>
        public void Quit() => Looper.MainLooper.Quit();

        /// <summary>
        /// Runs the loop, delayed items included as they fall due, until the condition holds or the timeout passes;
        /// returns whether the condition held.
        /// </summary>
        public bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            Prepare();
            ThrowIfNotMainThread();
            DateTime end = DateTime.UtcNow + timeout;
            while (true)
            {
                Looper.MainLooper.RunPending(0);
                if (condition())
                    return true;

                TimeSpan left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                    return false;

                // Waits a short slice for the next item, then checks the condition again.
                Looper.MainLooper.RunPending((int)Math.Max(1, Math.Min(left.TotalMilliseconds, 5)));
                if (condition())
                    return true;
            }
        }

        /// <summary>Runs the loop for the given time, including the delayed items that fall due in it.</summary>
        public void RunFor(TimeSpan time) => RunUntil(() => false, time);

        void ThrowIfNotMainThread()
        {
            if (!IsMainThread)
                throw new InvalidOperationException("The main loop runs only on the thread that prepared it.");
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly StandInLooper _looper;

            public LooperSynchronizationContext(StandInLooper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsMainThread)
                {
                    d(state);
                    return;
                }

                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    _looper.Post(() =>
                    {
                        try { d(state); }
                        catch (Exception e) { error = e; }
                        finally { done.Set(); }
                    });
                    done.Wait();
                    if (error != null)
                        throw new AggregateException(error);
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
