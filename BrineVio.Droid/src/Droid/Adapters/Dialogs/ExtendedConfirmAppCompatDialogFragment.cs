/*
 * Hosts the extended confirm dialog as a fragment and builds it through ExtendedConfirmBuilder. It
 * makes the hardware Back key act as the cancel button: Back reports CancelText to the config's
 * callback and then dismisses the dialog.
 */
using Acr.UserDialogs.Fragments;
using Android.App;
using Android.Content;
using Android.Views;
using MvvmCross;
using BrineVio.Core.Models.Dialogs;

namespace BrineVio.Droid.Adapters.Dialogs
{
    [Preserve(AllMembers = true)]
    public class ExtendedConfirmAppCompatDialogFragment : AbstractAppCompatDialogFragment<ExtendedConfirmConfig>
    {
        protected override void OnKeyPress(object sender, DialogKeyEventArgs args)
        {
            base.OnKeyPress(sender, args);

            if (args.KeyCode != Keycode.Back)
                return;

            // Marks Back as handled so it is not processed any further.
            args.Handled = true;

            Config?.OnExtendedAction?.Invoke(Config?.CancelText);
            Dismiss();
        }

        protected override Dialog CreateDialog(ExtendedConfirmConfig config)
        {
            var builder = new ExtendedConfirmBuilder();
            var dialog = builder.Build(AppCompatActivity!, config);
            return dialog;
        }
    }
}
