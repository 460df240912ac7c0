/*
 * Shows confirm dialogs with extended actions on Android, built on the Acr.UserDialogs base
 * implementation. Confirm uses an AppCompat dialog fragment when the top activity is an
 * AppCompatActivity, and otherwise builds a plain dialog with ExtendedConfirmBuilder. ConfirmAsync
 * wraps Confirm by putting its own OnExtendedAction callback on the config, which completes a task
 * with the chosen action's string. Cancelling the token closes the dialog and cancels that task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AndroidX.AppCompat.App;
using MvvmCross;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Dialogs;

namespace BrineVio.Droid.Adapters.Dialogs
{
    [Preserve(AllMembers = true)]
    public class ExtendedUserDialogsAdapter : UserDialogsImpl, IExtendedUserDialogs
    {
        public ExtendedUserDialogsAdapter(Func<Android.App.Activity> getTopActivity) : base(getTopActivity)
        {

        }

        /// <summary>
        /// Both callbacks must be unset because this method writes OnExtendedAction on the caller's
        /// config. Passing the same config object to a second call therefore fails the second check
        /// with ArgumentException.
        /// </summary>
        public async Task<string> ConfirmAsync(ExtendedConfirmConfig config, CancellationToken? cancelToken = null)
        {
            var tcs = new TaskCompletionSource<string>();
            if (config.OnAction != null)
                throw new ArgumentException("OnAction should not be set as async will not use it");
            if (config.OnExtendedAction != null)
                throw new ArgumentException("OnExtendedAction should not be set as async will not use it");

            // TrySetResult ignores a result that arrives after the task was already cancelled,
            // instead of throwing.
            config.OnExtendedAction = result => tcs.TrySetResult(result);
            var disp = Confirm(config);
            // With no token, ctReg is null, which the using statement accepts. The registration is
            // released once the await finishes.
            var ctReg = cancelToken?.Register(() => Cancel(disp, tcs));
            using (ctReg)
                return await tcs.Task;
        }

        public IDisposable Confirm(ExtendedConfirmConfig config)
        {
            // The top activity is resolved on every call, so the dialog attaches to whichever
            // activity is on top at that moment.
            var activity = this.TopActivityFunc();
            if (activity is AppCompatActivity compat)
                return this.ShowDialog<ExtendedConfirmAppCompatDialogFragment, ExtendedConfirmConfig>(compat, config);

            return Show(activity, () =>
            {
                var builder = new ExtendedConfirmBuilder();
                return builder.Build(activity, config);
            });
        }

        /// <summary>
        /// The dialog is disposed first so it closes. TrySetCanceled makes the awaiting
        /// ConfirmAsync throw TaskCanceledException, and does nothing if a result was already set.
        /// </summary>
        protected static void Cancel<TResult>(IDisposable disp, TaskCompletionSource<TResult> tcs)
        {
            disp.Dispose();
            tcs.TrySetCanceled();
        }
    }
}
