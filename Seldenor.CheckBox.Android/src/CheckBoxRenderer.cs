using System.ComponentModel;
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FormsCheckBox = Seldenor.CheckBox.Core.CheckBox;

[assembly: ExportRenderer(typeof(FormsCheckBox), typeof(Seldenor.CheckBox.Android.CheckBoxRenderer))]

namespace Seldenor.CheckBox.Android
{
    /// <summary>
    /// Shows the Forms CheckBox as a native check box drawn in the element's colours. A click on
    /// the native box toggles it, and the new state is written to IsToggled; a disabled box does
    /// not take clicks.
    /// </summary>
    public class CheckBoxRenderer : ViewRenderer<FormsCheckBox, CheckBoxView>
    {
        /// <summary>
        /// Called by the app's setup so this assembly is loaded and its renderer export is seen.
        /// </summary>
        public static void Init()
        {
        }

        public CheckBoxRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FormsCheckBox> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            if (Control == null)
            {
                var checkBox = new CheckBoxView(Context);
                checkBox.CheckedChange += Handle_CheckedChange;
                SetNativeControl(checkBox);
            }

            UpdateColors();
            Control.Checked = Element.IsToggled;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == FormsCheckBox.IsToggledProperty.PropertyName)
                Control.Checked = Element.IsToggled;
            else if (e.PropertyName == FormsCheckBox.FillColorProperty.PropertyName || e.PropertyName == FormsCheckBox.TintColorProperty.PropertyName)
                UpdateColors();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
                Control.CheckedChange -= Handle_CheckedChange;

            base.Dispose(disposing);
        }

        private void Handle_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (Element != null && Element.IsToggled != e.IsChecked)
                Element.IsToggled = e.IsChecked;
        }

        private void UpdateColors()
        {
            // Without colours the box is drawn like the platform's: a dark frame and a white mark.
            Control.FillColor = Element.FillColor.ToAndroid(Xamarin.Forms.Color.FromRgb(0x44, 0x44, 0x44));
            Control.TintColor = Element.TintColor.ToAndroid(Xamarin.Forms.Color.White);
            Control.Invalidate();
        }
    }
}
