// Stand-in for the colour picker Java library binding (Com.Jaredrummler.Android.Colorpicker; not available here):
// a dialog that offers preset colours (as #AARRGGBB items) and tells the listener, or the activity when it is one.
// Only the members the code uses.
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using AndroidX.Fragment.App;

namespace Com.Jaredrummler.Android.Colorpicker
{
    /// <summary>
    /// Offers only the fixed preset list, shown as an alert dialog. The dialog type and
    /// alpha-slider settings are ignored. The listener is always the host activity, so an activity
    /// that does not implement the interface gets no callbacks.
    /// </summary>
    [Register("com/jaredrummler/android/colorpicker/ColorPickerDialogListener", "", "")]
    public interface IColorPickerDialogListener : IJavaObject
    {
        void OnColorSelected(int dialogId, int color);
        void OnDialogDismissed(int dialogId);
    }

    [Register("com/jaredrummler/android/colorpicker/ColorPickerDialog", DoNotGenerateAcw = true)]
    public class ColorPickerDialog : DialogFragment
    {
        public const int TypePresets = 1;

        static readonly int[] DefaultPresets =
        {
            unchecked((int)0xFF000000), unchecked((int)0xFFFFFFFF), unchecked((int)0xFFF44336), unchecked((int)0xFF4CAF50),
            unchecked((int)0xFF2196F3), unchecked((int)0xFFFFEB3B), unchecked((int)0xFFFF9800), unchecked((int)0xFF9C27B0),
            unchecked((int)0xFF795548), unchecked((int)0xFF9E9E9E),
        };

        int _dialogId;
        int _color;
        readonly int[] _presets = DefaultPresets;

        public static Builder NewBuilder() => new Builder();

        IColorPickerDialogListener Listener => Activity as IColorPickerDialogListener;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var items = Array.ConvertAll(_presets, c => "#" + ((uint)c).ToString("X8") + (c == _color ? " (current)" : ""));
            return new AlertDialog.Builder(Activity)
                .SetTitle("Select a colour")
                .SetItems(items, (s, e) => Listener?.OnColorSelected(_dialogId, _presets[e.Which]))
                .Create();
        }

        public override void OnDismiss(global::Android.Content.IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            Listener?.OnDialogDismissed(_dialogId);
        }

        public class Builder : Java.Lang.Object
        {
            readonly ColorPickerDialog _dialog = new ColorPickerDialog();

            public Builder SetDialogType(int dialogType) => this;
            public Builder SetDialogId(int dialogId) { _dialog._dialogId = dialogId; return this; }
            public Builder SetColor(int color) { _dialog._color = color; return this; }
            public Builder SetShowAlphaSlider(bool showAlphaSlider) => this;

            public void Show(FragmentActivity activity) => _dialog.Show(activity.SupportFragmentManager, "color-picker-dialog");
        }
    }
}
