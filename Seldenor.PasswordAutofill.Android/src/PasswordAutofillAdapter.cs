using Android.Content;
using Android.OS;
using Android.Views.Autofill;
using Seldenor.PasswordAutofill.Core;

namespace Seldenor.PasswordAutofill.Android
{
    /// <summary>
    /// Android's autofill service (API 26 and up) for the current activity. Older systems have no
    /// autofill framework, so Commit does nothing there.
    /// </summary>
    public class PasswordAutofillAdapter : IPasswordAutofillAdapter
    {
        public void Commit()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;

            // The manager belongs to the activity that shows the login form; without an activity
            // there is no form to commit.
            var activity = Xamarin.Essentials.Platform.CurrentActivity;
            var autofillManager = activity?.GetSystemService(Context.AutofillManagerService) as AutofillManager;
            autofillManager?.Commit();
        }
    }
}
