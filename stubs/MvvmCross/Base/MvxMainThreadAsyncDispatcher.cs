// Stand-in for MvvmCross (not served here): running work on the UI thread. The platform part says
// what the UI thread is (MvvmCross.Forms hands on to Xamarin.Forms' Device).
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Logging;

namespace MvvmCross.Base
{
    public interface IMvxMainThreadAsyncDispatcher
    {
        /// <summary>
        /// Runs the action at once when already on the UI thread, otherwise queues it there. The task
        /// ends when the action has run.
        /// </summary>
        Task ExecuteOnMainThreadAsync(Action action);

        Task ExecuteOnMainThreadAsync(Func<Task> action);
    }

    public abstract class MvxMainThreadAsyncDispatcher : IMvxMainThreadAsyncDispatcher
    {
        public abstract bool IsOnMainThread { get; }

        protected abstract void BeginInvokeOnMainThread(Action action);

        public Task ExecuteOnMainThreadAsync(Action action)
        {
            return ExecuteOnMainThreadAsync(() =>
            {
                action();
                return Task.CompletedTask;
            });
        }

        public Task ExecuteOnMainThreadAsync(Func<Task> action)
        {
            if (IsOnMainThread)
            {
                return Run(action);
            }

            var completion = new TaskCompletionSource<object>();
            BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await Run(action);
                    completion.TrySetResult(null);
                }
                catch (Exception e)
                {
                    completion.TrySetException(e);
                }
            });
            return completion.Task;
        }

        private static async Task Run(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (Exception e)
            {
                // Callers often do not await; the error is logged so it is not lost, then passed on.
                MvxLogHost.GetLog(nameof(MvxMainThreadAsyncDispatcher)).LogError(e, "Exception on the main thread");
                throw;
            }
        }
    }

    /// <summary>
    /// Used by MvvmCross' own classes: the registered dispatcher, or inline when none is registered.
    /// </summary>
    internal static class MvxMainThread
    {
        public static Task Run(Action action)
        {
            if (Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve(out IMvxMainThreadAsyncDispatcher dispatcher))
            {
                return dispatcher.ExecuteOnMainThreadAsync(action);
            }

            action();
            return Task.CompletedTask;
        }
    }

    public static class MvxDelegateExtensions
    {
        public static void Raise(this EventHandler eventHandler, object sender)
        {
            eventHandler?.Invoke(sender, EventArgs.Empty);
        }
    }
}
