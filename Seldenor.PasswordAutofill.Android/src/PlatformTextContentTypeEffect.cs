/*
 * Tags the native EditText behind a Forms entry for Android autofill when the entry carries a
 * TextContentTypeEffect, and undoes it later. OnAttached saves the field's ImportantForAutofill in
 * a field, sets it to Yes and adds the user-name or password hint. OnDetached clears the hints and
 * puts the saved value back. Both do nothing below API 26 or when the control is not an EditText.
 */
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Seldenor.PasswordAutofill.Core;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("BrineVio")]
[assembly: ExportEffect(typeof(Seldenor.PasswordAutofill.Android.PlatformTextContentTypeEffect), "TextContentTypeEffect")]

namespace Seldenor.PasswordAutofill.Android
{
    /// <summary>
    /// Android side of TextContentTypeEffect: gives the native EditText the autofill hint of its
    /// content (user name or password), so the autofill service can fill and save the login.
    /// </summary>
    public class PlatformTextContentTypeEffect : PlatformEffect
    {
        /// <summary>
        /// Set by OnAttached and read back by OnDetached.
        /// </summary>
        private ImportantForAutofill _oldImportantForAutofill;

        protected override void OnAttached()
        {
            // Autofill hints exist from API 26 on.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O || !(Control is EditText editText))
                return;

            // The routing effect on the element holds the settings; the first
            // TextContentTypeEffect found is used.
            var effect = (TextContentTypeEffect)Element.Effects.FirstOrDefault(e => e is TextContentTypeEffect);
            if (effect == null)
                return;

            _oldImportantForAutofill = editText.ImportantForAutofill;
            // Yes makes the service consider this field.
            editText.ImportantForAutofill = ImportantForAutofill.Yes;

            switch (effect.Type)
            {
                case TextContentType.Username:
                    editText.SetAutofillHints(global::Android.Views.View.AutofillHintUsername);
                    break;

                case TextContentType.Password:
                    editText.SetAutofillHints(global::Android.Views.View.AutofillHintPassword);
                    break;
            }
        }

        protected override void OnDetached()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O || !(Control is EditText editText))
                return;

            // Null removes the hints set in OnAttached.
            editText.SetAutofillHints(null);
            editText.ImportantForAutofill = _oldImportantForAutofill;
        }
    }
}
