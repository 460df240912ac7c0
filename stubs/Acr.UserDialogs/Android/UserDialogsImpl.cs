// Stand-in for Acr.UserDialogs (not served here): the Android implementation. Alerts, confirms and action sheets
// are Android alert dialogs on the top activity (the host lists Dialog.Showing and presses their buttons or
// items); the loading overlay is a dialog without buttons; a toast is a text bar laid over the bottom of the
// activity's window for its duration.
using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Acr.UserDialogs.Fragments;
using AndroidX.AppCompat.App;
using AlertDialog = Android.App.AlertDialog;

namespace Acr.UserDialogs
{
    public class UserDialogsImpl : AbstractUserDialogs
    {
        public const string FragmentTag = "UserDialogs";

        public UserDialogsImpl(Func<Activity> getTopActivity)
        {
            TopActivityFunc = getTopActivity;
        }

        protected internal Func<Activity> TopActivityFunc { get; set; }

        Activity TopActivity => TopActivityFunc() ?? throw new InvalidOperationException("There is no activity to show the dialog on.");

        protected override void Present(DialogRequest request)
        {
            var activity = TopActivity;
            var shown = Show(activity, () => CreateDialog(activity, request));
            request.Closed += (s, e) => shown.Dispose();
        }

        /// <summary>
        /// The request's options become the list items; OK is the positive button, the destructive choice the
        /// neutral one and cancel the negative one. Only a dialog with a cancel button can be cancelled (back),
        /// which presses that button.
        /// </summary>
        static Dialog CreateDialog(Activity activity, DialogRequest request)
        {
            var builder = new AlertDialog.Builder(activity)
                .SetTitle(request.Title)
                .SetMessage(request.Message)
                .SetCancelable(request.CancelButton != null);

            var options = request.Buttons.Where(b => b.Role == DialogButtonRole.Option).ToArray();
            if (options.Length > 0)
                builder.SetItems(options.Select(o => o.Text).ToArray(), (s, e) => request.Press(options[e.Which]));

            foreach (var button in request.Buttons)
            {
                var pressed = button;
                switch (button.Role)
                {
                    case DialogButtonRole.Ok:
                        builder.SetPositiveButton(button.Text, (s, e) => request.Press(pressed));
                        break;
                    case DialogButtonRole.Destructive:
                        builder.SetNeutralButton(button.Text, (s, e) => request.Press(pressed));
                        break;
                    case DialogButtonRole.Cancel:
                        builder.SetNegativeButton(button.Text, (s, e) => request.Press(pressed));
                        break;
                }
            }

            var dialog = builder.Create();
            if (request.CancelButton != null)
                dialog.CancelEvent += (s, e) => request.Press(request.CancelButton);
            return dialog;
        }

        protected override IDisposable PresentLoading(string title, MaskType? maskType)
        {
            var activity = TopActivity;
            return Show(activity, () => new AlertDialog.Builder(activity)
                .SetMessage(title)
                .SetCancelable(false)
                .Create());
        }

        protected override IDisposable PresentToast(ToastConfig config)
        {
            var activity = TopActivity;
            TextView bar = null;
            var removed = false;

            void Remove()
            {
                removed = true;
                (bar?.Parent as ViewGroup)?.RemoveView(bar);
            }

            activity.RunOnUiThread(() =>
            {
                if (removed)
                    return;
                bar = new TextView(activity) { Text = config.Message };
                if (config.MessageTextColor is System.Drawing.Color text)
                    bar.SetTextColor(new Android.Graphics.Color(text.R, text.G, text.B, text.A));
                if (config.BackgroundColor is System.Drawing.Color background)
                    bar.SetBackgroundColor(new Android.Graphics.Color(background.R, background.G, background.B, background.A));
                ((ViewGroup)activity.Window.DecorView).AddView(bar, new FrameLayout.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, GravityFlags.Bottom));
                new Handler(Looper.MainLooper).PostDelayed(Remove, (long)config.Duration.TotalMilliseconds);
            });

            return new DisposableAction(() => activity.RunOnUiThread(Remove));
        }

        /// <summary>Shows a dialog fragment of the given type with the config on the activity; disposing dismisses it.</summary>
        protected virtual IDisposable ShowDialog<TFragment, TConfig>(AppCompatActivity activity, TConfig config)
            where TFragment : AbstractAppCompatDialogFragment<TConfig>, new()
            where TConfig : class, new()
        {
            var fragment = new TFragment { Config = config };
            activity.RunOnUiThread(() => fragment.Show(activity.SupportFragmentManager, FragmentTag));
            return new DisposableAction(() => activity.RunOnUiThread(fragment.Dismiss));
        }

        /// <summary>Builds and shows the dialog on the activity's thread; disposing dismisses it (or stops it being shown).</summary>
        protected virtual IDisposable Show(Activity activity, Func<Dialog> dialogBuilder)
        {
            Dialog dialog = null;
            var dismissed = false;

            activity.RunOnUiThread(() =>
            {
                if (dismissed)
                    return;
                dialog = dialogBuilder();
                dialog.Show();
            });

            return new DisposableAction(() => activity.RunOnUiThread(() =>
            {
                dismissed = true;
                dialog?.Dismiss();
            }));
        }

        sealed class DisposableAction : IDisposable
        {
            Action _action;

            public DisposableAction(Action action) => _action = action;

            public void Dispose()
            {
                _action?.Invoke();
                _action = null;
            }
        }
    }
}
