/*
 * Android renderer for the extended date picker that lets the element turn the native field's
 * background on and off and aligns its text. On first setup it saves the control's original
 * background. After that, HasUnderline changes either restore that saved drawable or clear the
 * background. Text gravity is built from the element's horizontal and vertical alignment.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using MvvmCross;
using BrineVio.Droid.Helpers;
using System.ComponentModel;
using BrineVio.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(BrineVio.Core.Views.ExtendedDatePicker), typeof(BrineVio.Droid.Renderers.ExtendedDatePickerRenderer))]

namespace BrineVio.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class ExtendedDatePickerRenderer : DatePickerRenderer
    {
        /// <summary>
        /// Guards the one-time capture of the default background, so a later element change cannot
        /// overwrite it with a background that was already cleared.
        /// </summary>
        private bool _isListeningAlready;
        private Drawable _defaultBackground;

        public ExtendedDatePicker ExtendedDatePickerElement
        {
            get { return Element == null ? null : (ExtendedDatePicker)Element; }
        }

        public ExtendedDatePickerRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.DatePicker> e)
        {
            base.OnElementChanged(e);
            if (Control != null && !_isListeningAlready && ApiHelper.HasCompoundDrawablesRelativeWithIntrinsicBounds)
            {
                _isListeningAlready = true;
                // Must run before SetBackground, which may set Control.Background to null; after
                // that, this field is the only copy left to restore from.
                _defaultBackground = Control.Background;
                SetBackground();
            }
            UpdateGravity();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // HasUnderline changes are handled here alone and are not passed on to the base
            // renderer.
            if (e.PropertyName == ExtendedDatePicker.HasUnderlineProperty.PropertyName)
            {
                SetBackground();
            }
            else
                base.OnElementPropertyChanged(sender, e);
        }

        void SetBackground()
        {
            if (ExtendedDatePickerElement.HasUnderline)
            {
                if (Control.Background == null)
                    Control.Background = _defaultBackground;
            }
            else if (Control.Background != null)
                Control.Background = null;
        }

        void UpdateGravity()
        {
            Control.Gravity =
                ExtendedDatePickerElement.HorizontalTextAlignment.ToHorizontalGravityFlags() |
                ExtendedDatePickerElement.VerticalTextAlignment.ToVerticalGravityFlags();
        }

        protected override void Dispose(bool disposing)
        {
            if (_isListeningAlready)
            {
                _isListeningAlready = false;
                _defaultBackground = null;
            }
            base.Dispose(disposing);
        }
    }
}
