/*
 * Hosts a DrawingLayout around a DrawingCanvasView, wires its buttons and the canvas's stroke
 * event to handlers, and copies the Forms element's properties into the native control. The
 * element gets a JPEG writer delegate that draws the canvas and encodes it. Init must run before a
 * renderer is constructed, because the constructor reads the font path at once. Dispose unhooks
 * every handler and releases the picture, and the writer is cleared whenever the element goes
 * away.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Graphics;
using Seldenor.DrawingView.Android.ColorPicker;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FormsDrawingView = Seldenor.DrawingView.Core.DrawingView;

[assembly: ExportRenderer(typeof(FormsDrawingView), typeof(Seldenor.DrawingView.Android.DrawingViewRenderer))]

namespace Seldenor.DrawingView.Android
{
    /// <summary>
    /// Shows the Forms DrawingView: the picture at FilePath, drawn on by touch in the chosen
    /// colour and width, with a bar of buttons to close, undo the last stroke, choose the colour
    /// and the width, and save. The element gets its JPEG writer (JpegSaveInvoker) and hears
    /// whether anything is drawn (IsEmpty).
    /// </summary>
    public class DrawingViewRenderer : ViewRenderer<FormsDrawingView, DrawingLayout>
    {
        /// <summary>
        /// The widths offered, in dp.
        /// </summary>
        private static readonly (string Name, float Width)[] s_penWidths =
        {
            ("Thin", 2),
            ("Medium", 4),
            ("Thick", 8),
            ("Very thick", 16)
        };

        /// <summary>
        /// Shared by all renderers and null until Init runs; each factory is invoked anew whenever
        /// its value is needed.
        /// </summary>
        private static Func<IUserDialogs> s_dialogs;
        private static Func<Activity> s_topActivity;
        private static Func<string> s_fontAwesome;

        /// <summary>
        /// Loaded once per renderer and handed to the layout when the control is created.
        /// </summary>
        private readonly Typeface _typeface;
        private readonly IColorPicker _colorPicker = new ColorPickerImplementation();

        /// <summary>
        /// Must be called before a drawing view is shown: the dialogs (for the width choice and
        /// errors), the activity on top (for the colour dialog) and the path of the FontAwesome
        /// font among the app's assets (for the icons). Each is asked for when it is needed.
        /// </summary>
        public static void Init(Func<IUserDialogs> dialogs, Func<Activity> topActivity, Func<string> fontAwesome)
        {
            s_dialogs = dialogs;
            s_topActivity = topActivity;
            s_fontAwesome = fontAwesome;
        }

        /// <summary>
        /// Null when Init never ran or the factory gives null; the colour picker then throws
        /// InvalidOperationException.
        /// </summary>
        internal static Activity TopActivity => s_topActivity?.Invoke();

        public DrawingViewRenderer(Context context) : base(context)
        {
            // Only the font path is required here; missing dialogs are tolerated by the handlers
            // through their null checks.
            if (s_fontAwesome == null)
            {
                throw new InvalidOperationException("You should call Init() first");
            }

            _typeface = Typeface.CreateFromAsset(context.Assets, s_fontAwesome());
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FormsDrawingView> e)
        {
            base.OnElementChanged(e);

            // The old element's writer is cleared so it cannot reach this control after the
            // element is swapped.
            if (e.OldElement != null)
                e.OldElement.JpegSaveInvoker = null;

            if (e.NewElement == null)
                return;

            // The layout and its handlers are made only once; later element changes reuse them and
            // just re-read the element's values.
            if (Control == null)
            {
                var layout = new DrawingLayout(Context, _typeface);
                layout.CloseButton.Click += Handle_CloseClick;
                layout.UndoButton.Click += Handle_UndoClick;
                layout.ColorButton.Click += Handle_ColorClick;
                layout.WidthButton.Click += Handle_WidthClick;
                layout.SaveButton.Click += Handle_SaveClick;
                layout.Canvas.StrokesChanged += Handle_StrokesChanged;
                SetNativeControl(layout);
            }

            e.NewElement.JpegSaveInvoker = SaveJpegAsync;

            // LoadPicture goes last: SetPicture raises StrokesChanged, so the new element at once
            // hears IsEmpty as true.
            UpdateTintColor();
            UpdateIsBusy();
            UpdatePenColor();
            LoadPicture();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Pen colour and width are not element properties, so only these three are followed.
            if (e.PropertyName == FormsDrawingView.FilePathProperty.PropertyName)
                LoadPicture();
            else if (e.PropertyName == FormsDrawingView.TintColorProperty.PropertyName)
                UpdateTintColor();
            else if (e.PropertyName == FormsDrawingView.IsBusyProperty.PropertyName)
                UpdateIsBusy();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A writer left on the element would reach a disposed canvas.
                if (Element != null)
                    Element.JpegSaveInvoker = null;

                if (Control != null)
                {
                    Control.CloseButton.Click -= Handle_CloseClick;
                    Control.UndoButton.Click -= Handle_UndoClick;
                    Control.ColorButton.Click -= Handle_ColorClick;
                    Control.WidthButton.Click -= Handle_WidthClick;
                    Control.SaveButton.Click -= Handle_SaveClick;
                    Control.Canvas.StrokesChanged -= Handle_StrokesChanged;
                    // Recycles the current bitmap and clears the strokes; the StrokesChanged it
                    // raises reaches no handler, since the handler was already removed.
                    Control.Canvas.SetPicture(null);
                }
            }

            base.Dispose(disposing);
        }

        private void LoadPicture()
        {
            // An empty path gives a blank white sheet, and a file that cannot be decoded shows an
            // alert and falls back to the same blank sheet.
            var filePath = Element.FilePath;
            Bitmap picture = null;

            if (!string.IsNullOrEmpty(filePath))
            {
                picture = BitmapFactory.DecodeFile(filePath);
                if (picture == null)
                    s_dialogs?.Invoke()?.Alert($"The picture {System.IO.Path.GetFileName(filePath)} cannot be opened.");
            }

            Control.Canvas.SetPicture(picture);
        }

        private void UpdateTintColor()
        {
            Control.SetBackgroundColor(Element.TintColor.ToAndroid());
        }

        private void UpdateIsBusy()
        {
            Control.SetBusy(Element.IsBusy);
        }

        private void UpdatePenColor()
        {
            // The colour button shows the pen's colour.
            Control.ColorButton.SetTextColor(Control.Canvas.PenColor);
        }

        private Task SaveJpegAsync(Stream stream, float compressionQuality)
        {
            // The drawing is made now, on the caller's thread; only the encoding runs in the
            // background. The quality is given from 0 to 1.
            var drawing = Control.Canvas.CreateDrawingBitmap();
            // For example, 0.85 becomes 85, 1.3 is clamped to 1 and becomes 100, and -0.2 becomes
            // 0.
            var quality = (int)Math.Round(Math.Clamp(compressionQuality, 0f, 1f) * 100);

            // The bitmap is recycled in the finally whether Compress succeeds or throws; the
            // stream is not closed here.
            return Task.Run(() =>
            {
                try
                {
                    // A false result from Compress becomes a faulted task carrying the
                    // IOException.
                    if (!drawing.Compress(Bitmap.CompressFormat.Jpeg, quality, stream))
                        throw new IOException("The drawing could not be written as JPEG");
                }
                finally
                {
                    drawing.Recycle();
                }
            });
        }

        private void Handle_StrokesChanged(object sender, EventArgs e)
        {
            // The canvas raises this on each touch-down, undo and picture change, so IsEmpty turns
            // false at the first touch.
            Element?.SetIsEmpty(Control.Canvas.IsEmpty);
        }

        private void Handle_CloseClick(object sender, EventArgs e)
        {
            Element?.InvokeClose();
        }

        private void Handle_SaveClick(object sender, EventArgs e)
        {
            Element?.InvokeSave();
        }

        private void Handle_UndoClick(object sender, EventArgs e)
        {
            Control.Canvas.Undo();
        }

        /// <summary>
        /// This is async void, so any exception is caught and shown as an alert, for instance when
        /// no FragmentActivity is on top.
        /// </summary>
        private async void Handle_ColorClick(object sender, EventArgs e)
        {
            try
            {
                var color = await _colorPicker.PickColorAsync(Control.Canvas.PenColor);
                // A null colour means the dialog closed without a choice; Control is checked again
                // because it may be gone once the wait ends.
                if (color == null || Control == null)
                    return;

                Control.Canvas.PenColor = color.Value;
                UpdatePenColor();
            }
            catch (Exception ex)
            {
                s_dialogs?.Invoke()?.Alert(ex.Message);
            }
        }

        private async void Handle_WidthClick(object sender, EventArgs e)
        {
            // Without dialogs the button does nothing.
            var dialogs = s_dialogs?.Invoke();
            if (dialogs == null)
                return;

            var names = Array.ConvertAll(s_penWidths, w => w.Name);
            // Cancel returns "Cancel", which matches no name, so the loop leaves the width
            // unchanged.
            var chosen = await dialogs.ActionSheetAsync(null, "Cancel", null, null, names);
            if (Control == null)
                return;

            // Choosing "Thick" sets 8 dp; the canvas turns that into picture pixels only at the
            // next touch-down, so existing strokes keep their width.
            foreach (var penWidth in s_penWidths)
            {
                if (penWidth.Name == chosen)
                    Control.Canvas.PenWidth = penWidth.Width;
            }
        }
    }
}
