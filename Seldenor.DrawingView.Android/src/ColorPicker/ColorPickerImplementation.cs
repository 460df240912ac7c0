using System;
using System.Threading.Tasks;
using AndroidX.Fragment.App;
using Com.Jaredrummler.Android.Colorpicker;
using Color = Android.Graphics.Color;

namespace Seldenor.DrawingView.Android.ColorPicker
{
    /// <summary>
    /// Shows the colour picker dialog on the top activity (the one DrawingViewRenderer.Init
    /// gives). The dialog answers the activity, which must implement IColorPickerDialogListener
    /// and pass the answer on with SetResult or SetDismissed.
    /// </summary>
    public class ColorPickerImplementation : IColorPicker
    {
        private const int DialogId = 0;

        private static readonly object s_lock = new object();

        /// <summary>
        /// The request waiting for the dialog's answer. The activity hands the answer to the
        /// picker registered in the app, which need not be the instance that showed the dialog,
        /// so the request is kept once for the process; only one colour dialog is open at a time.
        /// </summary>
        private static TaskCompletionSource<Color?> s_pendingRequest;

        public Task<Color?> PickColorAsync(Color initialColor)
        {
            if (!(DrawingViewRenderer.TopActivity is FragmentActivity activity))
                throw new InvalidOperationException("The colour picker needs a FragmentActivity on top; call DrawingViewRenderer.Init() first");

            var request = new TaskCompletionSource<Color?>(TaskCreationOptions.RunContinuationsAsynchronously);
            TaskCompletionSource<Color?> previousRequest;
            lock (s_lock)
            {
                previousRequest = s_pendingRequest;
                s_pendingRequest = request;
            }
            // A request the dialog never answered ends without a colour.
            previousRequest?.TrySetResult(null);

            ColorPickerDialog.NewBuilder()
                .SetDialogType(ColorPickerDialog.TypePresets)
                .SetDialogId(DialogId)
                .SetColor(initialColor)
                .SetShowAlphaSlider(false)
                .Show(activity);

            return request.Task;
        }

        /// <summary>
        /// The colour chosen in the dialog.
        /// </summary>
        public void SetResult(Color color)
        {
            Complete(color);
        }

        /// <summary>
        /// The dialog was closed. After a choice this comes too and is then ignored.
        /// </summary>
        public void SetDismissed()
        {
            Complete(null);
        }

        private static void Complete(Color? color)
        {
            TaskCompletionSource<Color?> request;
            lock (s_lock)
            {
                request = s_pendingRequest;
                s_pendingRequest = null;
            }
            request?.TrySetResult(color);
        }
    }
}
