// Stand-in for Xamarin.Forms' Android control renderers (not usable here): each shows its Forms element through
// a plain Android widget that mirrors the element's properties, and passes what the user does on the widget
// (typing, clicking, toggling, editor actions) back to the element.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AButton = Android.Widget.Button;
using ATextChangedEventArgs = Android.Text.TextChangedEventArgs;
using AProgressBar = Android.Widget.ProgressBar;
using ASwitch = Android.Widget.Switch;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    static class TextViewExtensions
    {
        public static GravityFlags ToGravity(TextAlignment horizontal, TextAlignment vertical)
        {
            GravityFlags h = horizontal == TextAlignment.Center ? GravityFlags.CenterHorizontal
                : horizontal == TextAlignment.End ? GravityFlags.End : GravityFlags.Start;
            GravityFlags v = vertical == TextAlignment.Center ? GravityFlags.CenterVertical
                : vertical == TextAlignment.End ? GravityFlags.Bottom : GravityFlags.Top;
            return h | v;
        }

        /// <summary>
        /// The element's font family is not applied, so the text always uses the default typeface;
        /// Xamarin.Forms also loads the family the element names.
        /// </summary>
        public static void UpdateFont(this TextView view, double fontSize, FontAttributes attributes)
        {
            view.SetTextSize(ComplexUnitType.Sp, (float)fontSize);
            TypefaceStyle style = (attributes & FontAttributes.Bold) != 0
                ? ((attributes & FontAttributes.Italic) != 0 ? TypefaceStyle.BoldItalic : TypefaceStyle.Bold)
                : ((attributes & FontAttributes.Italic) != 0 ? TypefaceStyle.Italic : TypefaceStyle.Normal);
            view.SetTypeface(Typeface.Default, style);
        }

        public static void UpdateTextColor(this TextView view, Color color)
        {
            // A colour set back to Default leaves the widget's last colour in place; Xamarin.Forms
            // restores the widget's original text colours in that case.
            if (!color.IsDefault)
                view.SetTextColor(color.ToAndroid());
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            if (Control == null)
                SetNativeControl(new TextView(Context));

            UpdateText();
            Control.UpdateFont(Element.FontSize, Element.FontAttributes);
            Control.UpdateTextColor(Element.TextColor);
            UpdateGravity();
            UpdateLineBreakMode();
            UpdatePadding();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null)
                return;

            if (e.PropertyName == Label.TextProperty.PropertyName || e.PropertyName == Label.FormattedTextProperty.PropertyName
                || e.PropertyName == Label.TextTransformProperty.PropertyName)
                UpdateText();
            else if (e.PropertyName == Label.FontSizeProperty.PropertyName || e.PropertyName == Label.FontAttributesProperty.PropertyName)
                Control.UpdateFont(Element.FontSize, Element.FontAttributes);
            else if (e.PropertyName == Label.TextColorProperty.PropertyName)
                Control.UpdateTextColor(Element.TextColor);
            else if (e.PropertyName == Label.HorizontalTextAlignmentProperty.PropertyName || e.PropertyName == Label.VerticalTextAlignmentProperty.PropertyName)
                UpdateGravity();
            else if (e.PropertyName == Label.LineBreakModeProperty.PropertyName || e.PropertyName == Label.MaxLinesProperty.PropertyName)
                UpdateLineBreakMode();
            else if (e.PropertyName == Label.PaddingProperty.PropertyName)
                UpdatePadding();
        }

        void UpdateText()
        {
            // Formatted text is flattened to the spans' plain text, so the colours, fonts and
            // decorations of single spans are lost; Xamarin.Forms renders each span with its own
            // style.
            string text = Element.FormattedText != null
                ? string.Concat(Element.FormattedText.Spans.Select(s => s.Text))
                : Element.UpdateFormsText(Element.Text, Element.TextTransform);
            Control.Text = text ?? string.Empty;
            ((IVisualElementController)Element).NativeSizeChanged();
        }

        void UpdateGravity()
        {
            Control.Gravity = TextViewExtensions.ToGravity(Element.HorizontalTextAlignment, Element.VerticalTextAlignment);
        }

        void UpdateLineBreakMode()
        {
            switch (Element.LineBreakMode)
            {
                case LineBreakMode.NoWrap:
                    Control.SetMaxLines(1);
                    Control.Ellipsize = null;
                    break;
                case LineBreakMode.HeadTruncation:
                    Control.SetMaxLines(1);
                    Control.Ellipsize = TextUtils.TruncateAt.Start;
                    break;
                case LineBreakMode.MiddleTruncation:
                    Control.SetMaxLines(1);
                    Control.Ellipsize = TextUtils.TruncateAt.Middle;
                    break;
                case LineBreakMode.TailTruncation:
                    Control.SetMaxLines(Element.MaxLines > 0 ? Element.MaxLines : 1);
                    Control.Ellipsize = TextUtils.TruncateAt.End;
                    break;
                default:
                    Control.SetMaxLines(Element.MaxLines > 0 ? Element.MaxLines : int.MaxValue);
                    Control.Ellipsize = null;
                    break;
            }
        }

        void UpdatePadding()
        {
            Thickness padding = Element.Padding;
            Control.SetPadding((int)Context.ToPixels(padding.Left), (int)Context.ToPixels(padding.Top),
                (int)Context.ToPixels(padding.Right), (int)Context.ToPixels(padding.Bottom));
        }
    }

    /// <summary>
    /// Only text, font and text colour are mirrored here; the button's image, border, corner radius
    /// and padding, which Xamarin.Forms renders, are ignored.
    /// </summary>
    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            if (Control == null)
            {
                var button = new AButton(Context);
                button.Click += HandleClick;
                SetNativeControl(button);
            }

            UpdateText();
            Control.UpdateFont(Element.FontSize, Element.FontAttributes);
            Control.UpdateTextColor(Element.TextColor);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null)
                return;

            if (e.PropertyName == Button.TextProperty.PropertyName || e.PropertyName == Button.TextTransformProperty.PropertyName)
                UpdateText();
            else if (e.PropertyName == Button.FontSizeProperty.PropertyName || e.PropertyName == Button.FontAttributesProperty.PropertyName)
                Control.UpdateFont(Element.FontSize, Element.FontAttributes);
            else if (e.PropertyName == Button.TextColorProperty.PropertyName)
                Control.UpdateTextColor(Element.TextColor);
        }

        void UpdateText()
        {
            Control.Text = Element.UpdateFormsText(Element.Text, Element.TextTransform) ?? string.Empty;
            ((IVisualElementController)Element).NativeSizeChanged();
        }

        void HandleClick(object sender, EventArgs e)
        {
            if (Element == null || !Element.IsEnabled)
                return;
            // All three events go out together on the click; Xamarin.Forms sends Pressed and
            // Released as the touch goes down and up, and Clicked on the click.
            var controller = (IButtonController)Element;
            controller.SendPressed();
            controller.SendReleased();
            controller.SendClicked();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
                Control.Click -= HandleClick;
            base.Dispose(disposing);
        }
    }

    /// <summary>Base of the text-input renderers: text typed on the EditText goes to the element and back.</summary>
    public abstract class EditTextRendererBase<TElement> : ViewRenderer<TElement, EditText> where TElement : View
    {
        bool _updatingText;

        protected EditTextRendererBase(Context context) : base(context)
        {
        }

        protected abstract BindableProperty TextProperty { get; }

        protected virtual EditText CreateNativeControl() => new EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            if (Control == null)
            {
                EditText editText = CreateNativeControl();
                editText.TextChanged += HandleTextChanged;
                editText.EditorAction += HandleEditorAction;
                editText.FocusChange += HandleFocusChange;
                SetNativeControl(editText);
            }

            UpdateText();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control != null && e.PropertyName == TextProperty.PropertyName)
                UpdateText();
        }

        protected void UpdateText()
        {
            string text = (string)Element.GetValue(TextProperty) ?? string.Empty;
            if (Control.Text == text)
                return;
            _updatingText = true;
            try
            {
                Control.Text = text;
                Control.SetSelection(text.Length);
            }
            finally
            {
                _updatingText = false;
            }
        }

        void HandleTextChanged(object sender, ATextChangedEventArgs e)
        {
            if (_updatingText || Element == null)
                return;
            ((IElementController)Element).SetValueFromRenderer(TextProperty, Control.Text);
        }

        void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (Element == null)
                return;
            OnEditorAction(e.ActionId);
            e.Handled = true;
        }

        /// <summary>The keyboard's action key (done, next, search ...) was pressed.</summary>
        protected abstract void OnEditorAction(ImeAction action);

        void HandleFocusChange(object sender, AView.FocusChangeEventArgs e)
        {
            if (Element != null)
                ((IElementController)Element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.HasFocus);
        }

        protected override void OnFocusChangeRequested(VisualElement.FocusRequestArgs e)
        {
            if (e.Focus)
                e.Result = Control.RequestFocus();
            else
            {
                Control.ClearFocus();
                e.Result = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                Control.TextChanged -= HandleTextChanged;
                Control.EditorAction -= HandleEditorAction;
                Control.FocusChange -= HandleFocusChange;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The element's MaxLength, placeholder colour, character spacing and clear button are not
    /// applied here; Xamarin.Forms applies each of them to the widget.
    /// </summary>
    public class EntryRenderer : EditTextRendererBase<Entry>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        protected override BindableProperty TextProperty => Entry.TextProperty;

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            Control.Hint = Element.Placeholder;
            Control.UpdateFont(Element.FontSize, Element.FontAttributes);
            Control.UpdateTextColor(Element.TextColor);
            UpdateInputType();
            UpdateReturnType();
            UpdateReadOnly();
            Control.Gravity = TextViewExtensions.ToGravity(Element.HorizontalTextAlignment, Element.VerticalTextAlignment);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null)
                return;

            if (e.PropertyName == Entry.PlaceholderProperty.PropertyName)
                Control.Hint = Element.Placeholder;
            else if (e.PropertyName == Entry.IsPasswordProperty.PropertyName || e.PropertyName == InputView.KeyboardProperty.PropertyName)
                UpdateInputType();
            else if (e.PropertyName == Entry.ReturnTypeProperty.PropertyName)
                UpdateReturnType();
            else if (e.PropertyName == InputView.IsReadOnlyProperty.PropertyName)
                UpdateReadOnly();
            else if (e.PropertyName == Entry.TextColorProperty.PropertyName)
                Control.UpdateTextColor(Element.TextColor);
            else if (e.PropertyName == Entry.FontSizeProperty.PropertyName || e.PropertyName == Entry.FontAttributesProperty.PropertyName)
                Control.UpdateFont(Element.FontSize, Element.FontAttributes);
            else if (e.PropertyName == Entry.HorizontalTextAlignmentProperty.PropertyName || e.PropertyName == Entry.VerticalTextAlignmentProperty.PropertyName)
                Control.Gravity = TextViewExtensions.ToGravity(Element.HorizontalTextAlignment, Element.VerticalTextAlignment);
        }

        void UpdateInputType()
        {
            InputTypes type;
            Keyboard keyboard = Element.Keyboard;
            if (keyboard == Keyboard.Numeric)
                type = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal | InputTypes.NumberFlagSigned;
            else if (keyboard == Keyboard.Telephone)
                type = InputTypes.ClassPhone;
            else if (keyboard == Keyboard.Email)
                type = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
            else
                type = InputTypes.ClassText;

            if (Element.IsPassword)
                type = (type & InputTypes.ClassNumber) == InputTypes.ClassNumber && keyboard == Keyboard.Numeric
                    ? type | InputTypes.TextVariationPassword
                    : InputTypes.ClassText | InputTypes.TextVariationPassword;

            Control.InputType = type;
        }

        void UpdateReturnType()
        {
            switch (Element.ReturnType)
            {
                case ReturnType.Go:
                    Control.ImeOptions = ImeAction.Go;
                    break;
                case ReturnType.Next:
                    Control.ImeOptions = ImeAction.Next;
                    break;
                case ReturnType.Search:
                    Control.ImeOptions = ImeAction.Search;
                    break;
                case ReturnType.Send:
                    Control.ImeOptions = ImeAction.Send;
                    break;
                default:
                    Control.ImeOptions = ImeAction.Done;
                    break;
            }
        }

        void UpdateReadOnly()
        {
            Control.Focusable = !Element.IsReadOnly;
            Control.FocusableInTouchMode = !Element.IsReadOnly;
        }

        protected override void OnEditorAction(ImeAction action)
        {
            ((IEntryController)Element).SendCompleted();
        }
    }

    /// <summary>
    /// The search bar is a plain EditText here, with no search icon or clear button; Xamarin.Forms
    /// shows it through Android's SearchView.
    /// </summary>
    public class SearchBarRenderer : EditTextRendererBase<SearchBar>
    {
        public SearchBarRenderer(Context context) : base(context)
        {
        }

        protected override BindableProperty TextProperty => SearchBar.TextProperty;

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            Control.Hint = Element.Placeholder;
            Control.ImeOptions = ImeAction.Search;
            Control.UpdateTextColor(Element.TextColor);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // After creation only Placeholder changes are followed; the text colour is set once,
            // and font and alignment are never applied, while Xamarin.Forms follows all of them.
            if (Control != null && e.PropertyName == SearchBar.PlaceholderProperty.PropertyName)
                Control.Hint = Element.Placeholder;
        }

        protected override void OnEditorAction(ImeAction action)
        {
            ((ISearchBarController)Element).OnSearchButtonPressed();
        }
    }

    /// <summary>
    /// The element's OnColor and ThumbColor are not applied; Xamarin.Forms tints the switch with
    /// them.
    /// </summary>
    public class SwitchRenderer : ViewRenderer<Switch, ASwitch>
    {
        public SwitchRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Switch> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            if (Control == null)
            {
                var toggle = new ASwitch(Context);
                toggle.CheckedChange += HandleCheckedChange;
                SetNativeControl(toggle);
            }

            Control.Checked = Element.IsToggled;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control != null && e.PropertyName == Switch.IsToggledProperty.PropertyName)
                Control.Checked = Element.IsToggled;
        }

        void HandleCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (Element != null && Element.IsToggled != e.IsChecked)
                ((IElementController)Element).SetValueFromRenderer(Switch.IsToggledProperty, e.IsChecked);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
                Control.CheckedChange -= HandleCheckedChange;
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A date picker shown as a text field holding the formatted date. The stand-in has no date dialog: a date
    /// typed into the field (in the current culture, or ISO yyyy-MM-dd) becomes the element's date.
    /// </summary>
    public abstract class DatePickerRendererBase<TControl> : ViewRenderer<DatePicker, TControl> where TControl : EditText
    {
        bool _updatingText;

        protected DatePickerRendererBase(Context context) : base(context)
        {
        }

        protected abstract TControl CreateNativeControl();

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            if (Control == null)
            {
                TControl editText = CreateNativeControl();
                editText.TextChanged += HandleTextChanged;
                SetNativeControl(editText);
            }

            UpdateDate();
            Control.UpdateFont(Element.FontSize, Element.FontAttributes);
            Control.UpdateTextColor(Element.TextColor);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null)
                return;

            if (e.PropertyName == DatePicker.DateProperty.PropertyName || e.PropertyName == DatePicker.FormatProperty.PropertyName)
                UpdateDate();
            else if (e.PropertyName == DatePicker.TextColorProperty.PropertyName)
                Control.UpdateTextColor(Element.TextColor);
            else if (e.PropertyName == DatePicker.FontSizeProperty.PropertyName || e.PropertyName == DatePicker.FontAttributesProperty.PropertyName)
                Control.UpdateFont(Element.FontSize, Element.FontAttributes);
        }

        void UpdateDate()
        {
            _updatingText = true;
            try
            {
                Control.Text = Element.Date.ToString(string.IsNullOrEmpty(Element.Format) ? "d" : Element.Format, CultureInfo.CurrentCulture);
            }
            finally
            {
                _updatingText = false;
            }
            ((IVisualElementController)Element).NativeSizeChanged();
        }

        void HandleTextChanged(object sender, ATextChangedEventArgs e)
        {
            if (_updatingText || Element == null)
                return;

            string text = Control.Text;
            if (DateTime.TryParseExact(text, new[] { Element.Format ?? "d", "yyyy-MM-dd" }, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date)
                || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                ((IElementController)Element).SetValueFromRenderer(DatePicker.DateProperty, date.Date);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
                Control.TextChanged -= HandleTextChanged;
            base.Dispose(disposing);
        }
    }

    public class DatePickerRenderer : DatePickerRendererBase<EditText>
    {
        public DatePickerRenderer(Context context) : base(context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context) { Focusable = true, FocusableInTouchMode = false };
    }

    public class ImageRenderer : ViewRenderer<Image, ImageView>
    {
        ImageSource _loading;

        public ImageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            if (Control == null)
                SetNativeControl(new ImageView(Context));

            UpdateAspect();
            UpdateSourceAsync();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null)
                return;

            if (e.PropertyName == Image.SourceProperty.PropertyName)
                UpdateSourceAsync();
            else if (e.PropertyName == Image.AspectProperty.PropertyName)
                UpdateAspect();
        }

        void UpdateAspect()
        {
            Control.SetScaleType(Element.Aspect == Aspect.Fill ? ImageView.ScaleType.FitXy
                : Element.Aspect == Aspect.AspectFill ? ImageView.ScaleType.CenterCrop : ImageView.ScaleType.FitCenter);
        }

        async void UpdateSourceAsync()
        {
            ImageSource source = Element.Source;
            _loading = source;
            var controller = (IImageController)Element;
            controller.SetIsLoading(true);
            Bitmap bitmap = null;
            try
            {
                bitmap = await LoadBitmapAsync(source);
            }
            catch (Exception)
            {
                // An image that cannot be loaded leaves the view empty, as on the device.
            }

            if (Element == null || _loading != source)
                return;
            Control.SetImageBitmap(bitmap);
            controller.SetIsLoading(false);
            ((IVisualElementController)Element).NativeSizeChanged();
        }

        /// <summary>Loads the picture through the image source handler registered for the source.</summary>
        protected virtual async Task<Bitmap> LoadBitmapAsync(ImageSource source)
        {
            IImageSourceHandler handler = source == null ? null : Xamarin.Forms.Internals.Registrar.Registered.GetHandlerForObject<IImageSourceHandler>(source);
            return handler == null ? null : await handler.LoadImageAsync(source, Context);
        }
    }

    /// <summary>
    /// The element's Color is not applied to the bar; Xamarin.Forms tints the progress bar with it.
    /// </summary>
    public class ActivityIndicatorRenderer : ViewRenderer<ActivityIndicator, AProgressBar>
    {
        public ActivityIndicatorRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ActivityIndicator> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            if (Control == null)
                SetNativeControl(new AProgressBar(Context) { Indeterminate = true });

            UpdateIsRunning();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control != null && e.PropertyName == ActivityIndicator.IsRunningProperty.PropertyName)
                UpdateIsRunning();
        }

        void UpdateIsRunning()
        {
            Control.Visibility = Element.IsRunning ? ViewStates.Visible : ViewStates.Invisible;
        }
    }
}
