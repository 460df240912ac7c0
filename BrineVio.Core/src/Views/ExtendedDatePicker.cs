using Seldenor.FormsKit;
using Xamarin.Forms;

namespace BrineVio.Core.Views
{
    /// <summary>
    /// Extended date picker.
    /// </summary>
    public class ExtendedDatePicker : DatePicker
    {
        /// <summary>
        /// Vertical text alignment.
        /// </summary>
        /// <remarks>
        /// Android-only.
        /// </remarks>
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment),
         typeof(TextAlignment),
         typeof(ExtendedDatePicker),
         TextAlignment.Center);

        /// <summary>
        /// Horizontal text alignment.
        /// </summary>
        /// <remarks>
        /// Android-only.
        /// </remarks>
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment),
         typeof(TextAlignment),
         typeof(ExtendedDatePicker),
         TextAlignment.Center);

        /// <summary>
        /// Does date picker have underline.
        /// </summary>
        /// <remarks>
        /// Android-only.
        /// </remarks>
        public static readonly BindableProperty HasUnderlineProperty = BindableProperty.Create(nameof(HasUnderline),
         typeof(bool),
         typeof(ExtendedDatePicker),
         false);

        /// <summary>
        /// Gets vertical text alignment.
        /// </summary>
        /// <remarks>
        /// Android-only.
        /// </remarks>
        public TextAlignment VerticalTextAlignment
        {
            // Reads Center until something sets it, because that is the default given at
            // registration.
            get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); }
            // The control only stores this value. It has no visible effect unless a platform
            // renderer reads it.
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets horizontal text alignment.
        /// </summary>
        /// <remarks>
        /// Android-only.
        /// </remarks>
        public TextAlignment HorizontalTextAlignment
        {
            // Reads Center until set. The two alignments are independent, so setting one leaves
            // the other at its default.
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        /// <summary>
        /// Does date picker have underline.
        /// </summary>
        /// <remarks>
        /// Android-only.
        /// </remarks>
        public bool HasUnderline
        {
            // Reads false until set, so the picker has no underline unless a binding or setter
            // turns it on.
            get { return (bool)GetValue(HasUnderlineProperty); }
            set { SetValue(HasUnderlineProperty, value); }
        }
    }
}
