// Stand-in for Acr.UserDialogs (not served here): an implementation for a host without Android. It keeps the
// open dialogs, the toasts shown and the loading overlay where the host (a screen stand-in or a test) reads
// them and presses buttons.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public class HostUserDialogs : AbstractUserDialogs
    {
        readonly List<DialogRequest> _open = new List<DialogRequest>();
        readonly List<ToastConfig> _toasts = new List<ToastConfig>();

        /// <summary>Dialogs shown and not yet closed, the newest last.</summary>
        public IReadOnlyList<DialogRequest> Open
        {
            get { lock (_open) return _open.ToArray(); }
        }

        /// <summary>Every toast shown, oldest first.</summary>
        public IReadOnlyList<ToastConfig> Toasts
        {
            get { lock (_toasts) return _toasts.ToArray(); }
        }

        /// <summary>Title of the loading overlay, or null when none is shown.</summary>
        public string LoadingTitle { get; private set; }

        public event EventHandler Changed;

        protected override void Present(DialogRequest request)
        {
            lock (_open)
                _open.Add(request);
            request.Closed += (s, e) =>
            {
                lock (_open)
                    _open.Remove(request);
                Changed?.Invoke(this, EventArgs.Empty);
            };
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override IDisposable PresentToast(ToastConfig config)
        {
            lock (_toasts)
                _toasts.Add(config);
            Changed?.Invoke(this, EventArgs.Empty);
            return new Disposer(() => { });
        }

        protected override IDisposable PresentLoading(string title, MaskType? maskType)
        {
            LoadingTitle = title;
            Changed?.Invoke(this, EventArgs.Empty);
            return new Disposer(() =>
            {
                LoadingTitle = null;
                Changed?.Invoke(this, EventArgs.Empty);
            });
        }

        sealed class Disposer : IDisposable
        {
            Action _action;

            public Disposer(Action action) => _action = action;

            public void Dispose()
            {
                _action?.Invoke();
                _action = null;
            }
        }
    }
}
