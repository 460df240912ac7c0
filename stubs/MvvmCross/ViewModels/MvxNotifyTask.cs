// Stand-in for MvvmCross (not served here): fire-and-forget task whose exception is caught and
// logged instead of thrown.
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Logging;

namespace MvvmCross.ViewModels
{
    public sealed class MvxNotifyTask
    {
        private MvxNotifyTask(Task task)
        {
            Task = task;
            TaskCompleted = WatchAsync(task);
        }

        /// <summary>
        /// The task itself; it may fault.
        /// </summary>
        public Task Task { get; }

        /// <summary>
        /// Ends when the task ends, and never faults.
        /// </summary>
        public Task TaskCompleted { get; }

        public Exception Exception => Task.Exception?.InnerException;

        public static MvxNotifyTask Create(Func<Task> asyncAction)
        {
            Task task;
            try
            {
                task = asyncAction();
            }
            catch (Exception e)
            {
                task = Task.FromException(e);
            }

            return new MvxNotifyTask(task);
        }

        private static async Task WatchAsync(Task task)
        {
            try
            {
                await task;
            }
            catch (Exception e)
            {
                MvxLogHost.GetLog(nameof(MvxNotifyTask)).LogError(e, "Exception in a notify task");
            }
        }
    }
}
