// Stand-in for Acr.UserDialogs (not served here): the base of a dialog fragment that builds its dialog from a
// config. The dialog's key presses go to OnKeyPress; the fragment is not cancelable by itself.
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;

namespace Acr.UserDialogs.Fragments
{
    public abstract class AbstractAppCompatDialogFragment<T> : AppCompatDialogFragment where T : class
    {
        protected AbstractAppCompatDialogFragment()
        {
            Cancelable = false;
        }

        public T Config { get; set; }

        protected AppCompatActivity AppCompatActivity => Activity as AppCompatActivity;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = CreateDialog(Config);
            dialog.KeyPress += OnKeyPress;
            return dialog;
        }

        protected abstract Dialog CreateDialog(T config);

        /// <summary>A key pressed while the dialog is shown; not handled here.</summary>
        protected virtual void OnKeyPress(object sender, DialogKeyEventArgs args)
        {
        }
    }
}
