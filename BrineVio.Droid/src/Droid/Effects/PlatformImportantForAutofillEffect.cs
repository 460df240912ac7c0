/*
 * Copies the shared ImportantForAutofill value from the element's effect onto the native
 * EditText's ImportantForAutofill flag when the effect is attached, and sets that flag back to
 * Auto when it is detached. Both steps return at once unless ApiHelper reports the autofill
 * framework, so devices without it never have the native property touched.
 */
[assembly: Xamarin.Forms.ExportEffect(typeof(BrineVio.Droid.Effects.PlatformImportantForAutofillEffect), "ImportantForAutofillEffect")]

namespace BrineVio.Droid.Effects
{
    using System.Linq;
    using Android.Text;
    using Android.Views;
    using Android.Widget;
    using Helpers;
    using MvvmCross;
    using BrineVio.Core.Views.Effects;
    using ImportantForAutofill = BrineVio.Core.Views.Effects.ImportantForAutofill;
    using View = Android.Views.View;

    [Preserve(AllMembers = true)]
    public class PlatformImportantForAutofillEffect : Xamarin.Forms.Platform.Android.PlatformEffect
    {
        protected override void OnAttached()
        {
            if (!ApiHelper.HasAutofillFramework)
            {
                return;
            }

            var effect = (ImportantForAutofillEffect)Element.Effects.FirstOrDefault(e => e is ImportantForAutofillEffect);

            if (effect == null)
            {
                return;
            }

            // Only EditText controls are changed. With any other native control the effect has no
            // result.
            var editText = Control as EditText;
            if (editText == null)
            {
                return;
            }

            // Each shared member maps to the Android member of the same name. A value outside
            // these five cases leaves the current setting as it is.
            switch (effect.Value)
            {
                case ImportantForAutofill.Auto:
                    editText.ImportantForAutofill = global::Android.Views.ImportantForAutofill.Auto;
                    break;
                case ImportantForAutofill.No:
                    editText.ImportantForAutofill = global::Android.Views.ImportantForAutofill.No;
                    break;
                case ImportantForAutofill.NoExcludeDescendants:
                    editText.ImportantForAutofill = global::Android.Views.ImportantForAutofill.NoExcludeDescendants;
                    break;
                case ImportantForAutofill.Yes:
                    editText.ImportantForAutofill = global::Android.Views.ImportantForAutofill.Yes;
                    break;
                case ImportantForAutofill.YesExcludeDescendants:
                    editText.ImportantForAutofill = global::Android.Views.ImportantForAutofill.YesExcludeDescendants;
                    break;
            }
        }

        protected override void OnDetached()
        {
            if (!ApiHelper.HasAutofillFramework)
            {
                return;
            }

            if (Control is EditText editText)
            {
                // Detaching always restores Auto, whatever value was applied on attach, not the
                // value the control had before.
                editText.ImportantForAutofill = global::Android.Views.ImportantForAutofill.Auto;
            }
        }
    }
}
