using System;
using Xamarin.Forms;

namespace Seldenor.FormsKit
{
    /// <summary>
    /// Entry with the extras the platform renderer draws: the kind of return key, an optional
    /// underline, a button inside the field (clear or show password) and a tint for cursor and
    /// underline.
    /// </summary>
    public class ExtendedEntry : Entry
    {
        /// <summary>
        /// The return key: Next moves on to the following field, Done closes the keyboard.
        /// </summary>
        public enum ReturnKeyTypes
        {
            Default,
            Next,
            Done
        }

        /// <summary>
        /// The button shown at the end of the field. Clear empties the text, ShowPassword toggles
        /// between hidden and shown password text.
        /// </summary>
        public enum ExtendedEntryButton
        {
            None,
            Clear,
            ShowPassword
        }

        public static readonly BindableProperty ReturnKeyTypeProperty = BindableProperty.Create(nameof(ReturnKeyType),
            typeof(ReturnKeyTypes),
            typeof(ExtendedEntry),
            ReturnKeyTypes.Default);

        public static readonly BindableProperty HasUnderlineProperty = BindableProperty.Create(nameof(HasUnderline),
            typeof(bool),
            typeof(ExtendedEntry),
            false);

        public static readonly BindableProperty ButtonProperty = BindableProperty.Create(nameof(Button),
            typeof(ExtendedEntryButton),
            typeof(ExtendedEntry),
            ExtendedEntryButton.None);

        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor),
            typeof(Color),
            typeof(ExtendedEntry),
            Color.Default);

        public ReturnKeyTypes ReturnKeyType
        {
            get { return (ReturnKeyTypes)GetValue(ReturnKeyTypeProperty); }
            set { SetValue(ReturnKeyTypeProperty, value); }
        }

        public bool HasUnderline
        {
            get { return (bool)GetValue(HasUnderlineProperty); }
            set { SetValue(HasUnderlineProperty, value); }
        }

        public ExtendedEntryButton Button
        {
            get { return (ExtendedEntryButton)GetValue(ButtonProperty); }
            set { SetValue(ButtonProperty, value); }
        }

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }

        /// <summary>
        /// Raised by ForceUnfocus, so the renderer can drop the native focus and hide the keyboard
        /// even when Forms already counts the entry as unfocused.
        /// </summary>
        public event EventHandler ForceUnfocusRequested;

        /// <summary>
        /// Unfocus that also reaches the platform control when Forms' IsFocused is already false.
        /// </summary>
        public void ForceUnfocus()
        {
            Unfocus();
            ForceUnfocusRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
