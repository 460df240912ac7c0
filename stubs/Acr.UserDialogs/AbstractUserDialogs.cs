// Stand-in for Acr.UserDialogs (not served here): the shared part of every implementation. It turns the
// configs into DialogRequests and the async calls into waits on the chosen button; a platform only presents.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public abstract class AbstractUserDialogs : IUserDialogs
    {
        IDisposable _loading;
        readonly object _loadingLock = new object();

        /// <summary>Shows the dialog; the platform watches <see cref="DialogRequest.Closed"/> to take it away.</summary>
        protected abstract void Present(DialogRequest request);

        protected abstract IDisposable PresentToast(ToastConfig config);

        /// <summary>Shows the loading overlay; disposing the result hides it.</summary>
        protected abstract IDisposable PresentLoading(string title, MaskType? maskType);

        public virtual IDisposable Alert(AlertConfig config)
        {
            var request = new DialogRequest(DialogKind.Alert, config.Title, config.Message, new[]
            {
                new DialogButton(config.OkText, DialogButtonRole.Ok, config.OnAction)
            });
            Present(request);
            return request;
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            var config = new AlertConfig { Message = message, Title = title };
            if (okText != null)
                config.OkText = okText;
            return Alert(config);
        }

        public virtual Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            var tcs = new TaskCompletionSource<object>();
            var config = new AlertConfig { Message = message, Title = title, OnAction = () => tcs.TrySetResult(null) };
            if (okText != null)
                config.OkText = okText;
            return WaitAsync(Alert(config), tcs, cancelToken);
        }

        public virtual IDisposable Confirm(ConfirmConfig config)
        {
            var request = new DialogRequest(DialogKind.Confirm, config.Title, config.Message, new[]
            {
                new DialogButton(config.OkText, DialogButtonRole.Ok, () => config.OnAction?.Invoke(true)),
                new DialogButton(config.CancelText, DialogButtonRole.Cancel, () => config.OnAction?.Invoke(false))
            });
            Present(request);
            return request;
        }

        public virtual Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var config = new ConfirmConfig { Message = message, Title = title };
            if (okText != null)
                config.OkText = okText;
            if (cancelText != null)
                config.CancelText = cancelText;
            return ConfirmAsync(config, cancelToken);
        }

        public virtual Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            if (config.OnAction != null)
                throw new ArgumentException("OnAction should not be set as async will not use it");

            var tcs = new TaskCompletionSource<bool>();
            config.OnAction = ok => tcs.TrySetResult(ok);
            return WaitAsync(Confirm(config), tcs, cancelToken);
        }

        public virtual IDisposable ActionSheet(ActionSheetConfig config)
        {
            var buttons = new System.Collections.Generic.List<DialogButton>();
            foreach (var option in config.Options)
                buttons.Add(new DialogButton(option.Text, DialogButtonRole.Option, option.Action));
            if (config.Destructive != null)
                buttons.Add(new DialogButton(config.Destructive.Text, DialogButtonRole.Destructive, config.Destructive.Action));
            if (config.Cancel != null)
                buttons.Add(new DialogButton(config.Cancel.Text, DialogButtonRole.Cancel, config.Cancel.Action));

            var request = new DialogRequest(DialogKind.ActionSheet, config.Title, null, buttons);
            Present(request);
            return request;
        }

        /// <summary>The result is the label of the pressed button (the cancel text for cancel).</summary>
        public virtual Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var tcs = new TaskCompletionSource<string>();
            var config = new ActionSheetConfig { Title = title };
            if (cancel != null)
                config.Cancel = new ActionSheetOption(cancel, () => tcs.TrySetResult(cancel));
            if (destructive != null)
                config.Destructive = new ActionSheetOption(destructive, () => tcs.TrySetResult(destructive));
            foreach (var button in buttons ?? Array.Empty<string>())
            {
                var text = button;
                config.Add(text, () => tcs.TrySetResult(text));
            }
            return WaitAsync(ActionSheet(config), tcs, cancelToken);
        }

        public virtual IDisposable Toast(ToastConfig config) => PresentToast(config);

        /// <summary>One overlay at a time: a second ShowLoading replaces the first, HideLoading removes it.</summary>
        public virtual void ShowLoading(string title = null, MaskType? maskType = null)
        {
            lock (_loadingLock)
            {
                _loading?.Dispose();
                _loading = PresentLoading(title ?? "Loading", maskType);
            }
        }

        public virtual void HideLoading()
        {
            lock (_loadingLock)
            {
                _loading?.Dispose();
                _loading = null;
            }
        }

        /// <summary>Cancelling closes the dialog first, then cancels the task.</summary>
        static async Task<T> WaitAsync<T>(IDisposable dialog, TaskCompletionSource<T> tcs, CancellationToken? cancelToken)
        {
            using (cancelToken?.Register(() =>
            {
                dialog.Dispose();
                tcs.TrySetCanceled();
            }))
                return await tcs.Task.ConfigureAwait(false);
        }
    }
}
