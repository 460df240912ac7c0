/*
 * Extends the Forms Entry renderer for ExtendedEntry. OnElementChanged hooks the EditText's touch
 * and text events when there is no previous element and subscribes to the element's
 * ForceUnfocusRequested. It then applies the return key, the underline and the end button.
 * OnElementPropertyChanged reapplies only the parts a changed property affects. The end button is
 * a bitmap drawable in the EditText's right compound-drawable slot, rebuilt by UpdateButton
 * whenever its state or colour changes. The touch handler catches taps on it. _isPasswordShown is
 * shared by the touch handler, which toggles it, and the eye glyph, which draws it.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Seldenor.FormsKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;
using APaint = Android.Graphics.Paint;

[assembly: ExportRenderer(typeof(ExtendedEntry), typeof(Seldenor.FormsKit.Android.ExtendedEntryRenderer))]

namespace Seldenor.FormsKit.Android
{
    /// <summary>
    /// Entry renderer for ExtendedEntry: sets the keyboard's return key, shows or removes the
    /// underline (tinted with TintColor), draws the clear or show-password button at the end of
    /// the field and handles taps on it, and drops the focus on ForceUnfocus.
    /// </summary>
    public class ExtendedEntryRenderer : EntryRenderer
    {
        /// <summary>
        /// Side of the end button in dp; it is converted to pixels for each bitmap.
        /// </summary>
        private const int ButtonSizeDp = 24;

        /// <summary>
        /// The EditText's original background, kept so UpdateUnderline can restore it.
        /// </summary>
        private Drawable _underline;
        /// <summary>
        /// Whether the password is shown in clear. It is reset for a new element and when Button or
        /// IsPassword changes.
        /// </summary>
        private bool _isPasswordShown;

        /// <summary>
        /// Called by the app's setup so this assembly is loaded and its renderer export is seen.
        /// </summary>
        public static void Init()
        {
        }

        public ExtendedEntryRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Throws InvalidCastException if Element is a plain Entry rather than an ExtendedEntry.
        /// </summary>
        private ExtendedEntry ExtendedElement => (ExtendedEntry)Element;

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Unsubscribes from the old element first, so a replaced element no longer unfocuses
            // this control.
            if (e.OldElement is ExtendedEntry oldEntry)
                oldEntry.ForceUnfocusRequested -= Handle_ForceUnfocusRequested;

            // Control is created by base.OnElementChanged. A plain Entry gets none of the
            // extensions.
            if (Control == null || !(e.NewElement is ExtendedEntry newEntry))
                return;

            if (e.OldElement == null)
            {
                // The platform's underline is the EditText background; it is kept to be shown
                // again when HasUnderline is switched back on.
                _underline = Control.Background;
                Control.Touch += Handle_ControlTouch;
                Control.TextChanged += Handle_ControlTextChanged;
            }

            newEntry.ForceUnfocusRequested += Handle_ForceUnfocusRequested;
            // A new element starts with the password hidden.
            _isPasswordShown = false;

            UpdateReturnKeyType();
            UpdateUnderline();
            UpdateButton();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null)
                return;

            // The base renderer has already applied ReturnType. For Next or Done,
            // UpdateReturnKeyType overrides it; other values leave the base choice in place.
            if (e.PropertyName == ExtendedEntry.ReturnKeyTypeProperty.PropertyName || e.PropertyName == Entry.ReturnTypeProperty.PropertyName)
            {
                UpdateReturnKeyType();
            }
            else if (e.PropertyName == ExtendedEntry.HasUnderlineProperty.PropertyName)
            {
                UpdateUnderline();
            }
            else if (e.PropertyName == ExtendedEntry.TintColorProperty.PropertyName)
            {
                // The tint goes into both the underline tint list and the button bitmap, whose
                // colour is baked in, so both are rebuilt.
                UpdateUnderline();
                UpdateButton();
            }
            else if (e.PropertyName == ExtendedEntry.ButtonProperty.PropertyName || e.PropertyName == Entry.IsPasswordProperty.PropertyName)
            {
                // The base renderer has just set the input type again, so the password is hidden.
                _isPasswordShown = false;
                UpdateButton();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks the element and the EditText before the base disposal.
                if (Element is ExtendedEntry entry)
                    entry.ForceUnfocusRequested -= Handle_ForceUnfocusRequested;

                if (Control != null)
                {
                    Control.Touch -= Handle_ControlTouch;
                    Control.TextChanged -= Handle_ControlTextChanged;
                }
            }

            base.Dispose(disposing);
        }

        private void UpdateReturnKeyType()
        {
            // Any other ReturnKeyTypes value leaves ImeOptions as it is.
            switch (ExtendedElement.ReturnKeyType)
            {
                case ExtendedEntry.ReturnKeyTypes.Next:
                    Control.ImeOptions = ImeAction.Next;
                    break;

                case ExtendedEntry.ReturnKeyTypes.Done:
                    Control.ImeOptions = ImeAction.Done;
                    break;
            }
        }

        private void UpdateUnderline()
        {
            if (!ExtendedElement.HasUnderline)
            {
                // A null background removes the underline.
                Control.SetBackground(null);
                return;
            }

            Control.SetBackground(_underline);
            // With the Default tint, BackgroundTintList is left untouched.
            if (!ExtendedElement.TintColor.IsDefault)
                Control.BackgroundTintList = ColorStateList.ValueOf(ExtendedElement.TintColor.ToAndroid());
        }

        private void UpdateButton()
        {
            Drawable button = null;

            // Any other Button value leaves the drawable null, which removes the end button.
            switch (ExtendedElement.Button)
            {
                case ExtendedEntry.ExtendedEntryButton.Clear:
                    // Nothing to clear in an empty field.
                    if (!string.IsNullOrEmpty(Control.Text))
                        button = CreateButtonDrawable(DrawClearGlyph);
                    break;

                case ExtendedEntry.ExtendedEntryButton.ShowPassword:
                    button = CreateButtonDrawable(DrawShowPasswordGlyph);
                    break;
            }

            // Puts the button in the right slot, which Handle_ControlTouch reads back as
            // CompoundDrawables[2].
            Control.SetCompoundDrawablesWithIntrinsicBounds(null, null, button, null);
        }

        private void Handle_ControlTextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            // The clear button depends on whether the text is empty, so it is rebuilt on every
            // text change.
            if (ExtendedElement?.Button == ExtendedEntry.ExtendedEntryButton.Clear)
                UpdateButton();
        }

        private void Handle_ControlTouch(object sender, global::Android.Views.View.TouchEventArgs e)
        {
            // Touches outside the button go on to the EditText (focus, cursor).
            e.Handled = false;

            var button = Control.CompoundDrawables[2];
            if (button == null || !Control.Enabled)
                return;

            // The hit area runs from the button's left edge to the view's right edge, padding
            // included; for example, width 600, right padding 30 and a 66 px button accept x >=
            // 504.
            var buttonLeft = Control.Width - Control.PaddingRight - button.Bounds.Width();
            if (e.Event.GetX() < buttonLeft)
                return;

            // Down and Move inside the area are also consumed, so the EditText neither takes focus
            // nor moves the cursor there; the action runs only on Up.
            e.Handled = true;
            if (e.Event.Action != MotionEventActions.Up)
                return;

            switch (ExtendedElement.Button)
            {
                case ExtendedEntry.ExtendedEntryButton.Clear:
                    ((IElementController)Element).SetValueFromRenderer(Entry.TextProperty, string.Empty);
                    break;

                case ExtendedEntry.ExtendedEntryButton.ShowPassword:
                    _isPasswordShown = !_isPasswordShown;
                    // Switches between visible and hidden password text, keeping the text class.
                    Control.InputType = _isPasswordShown
                        ? InputTypes.ClassText | InputTypes.TextVariationVisiblePassword
                        : InputTypes.ClassText | InputTypes.TextVariationPassword;
                    // Puts the cursor at the end of the text after the type switch.
                    Control.SetSelection(Control.Text.Length);
                    // Rebuilt so the eye is drawn crossed out or plain to match the new state.
                    UpdateButton();
                    break;
            }
        }

        private void Handle_ForceUnfocusRequested(object sender, EventArgs e)
        {
            if (Control == null)
                return;

            // Forms may already count the entry as unfocused while the EditText still has the
            // focus and the keyboard, so both are dropped here.
            Control.ClearFocus();
            // The keyboard is hidden for the control's window token. A null manager is skipped.
            var inputMethodManager = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
            inputMethodManager?.HideSoftInputFromWindow(Control.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// The button as a bitmap of ButtonSizeDp square, drawn in TintColor (grey without one).
        /// </summary>
        private Drawable CreateButtonDrawable(Action<Canvas, APaint, float> drawGlyph)
        {
            // Converts dp to pixels; for example, 24 dp at density 3 gives 72 px and a 6 px stroke
            // (size / 12).
            var size = (int)Context.ToPixels(ButtonSizeDp);
            var bitmap = Bitmap.CreateBitmap(size, size, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);

            var paint = new APaint(PaintFlags.AntiAlias);
            paint.Color = ExtendedElement.TintColor.IsDefault ? AColor.Gray : ExtendedElement.TintColor.ToAndroid();
            paint.StrokeWidth = size / 12f;
            paint.StrokeCap = APaint.Cap.Round;
            paint.SetStyle(APaint.Style.Stroke);

            drawGlyph(canvas, paint, size);

            // A new bitmap is made on each call; none is cached.
            return new BitmapDrawable(Resources, bitmap);
        }

        private void DrawClearGlyph(Canvas canvas, APaint paint, float size)
        {
            // Two diagonals from 25% to 75% of the side form an X.
            canvas.DrawLine(size * 0.25f, size * 0.25f, size * 0.75f, size * 0.75f, paint);
            canvas.DrawLine(size * 0.75f, size * 0.25f, size * 0.25f, size * 0.75f, paint);
        }

        private void DrawShowPasswordGlyph(Canvas canvas, APaint paint, float size)
        {
            // An eye; crossed out while the password is shown, to offer hiding it again.
            canvas.DrawOval(new RectF(size * 0.1f, size * 0.28f, size * 0.9f, size * 0.72f), paint);
            // The pupil is filled, then the style goes back to Stroke for the slash.
            paint.SetStyle(APaint.Style.Fill);
            canvas.DrawCircle(size * 0.5f, size * 0.5f, size * 0.12f, paint);
            paint.SetStyle(APaint.Style.Stroke);

            if (_isPasswordShown)
                canvas.DrawLine(size * 0.15f, size * 0.85f, size * 0.85f, size * 0.15f, paint);
        }
    }
}
