/*
 * Builds a non-cancelable three-button alert from an ExtendedConfirmConfig, with an AndroidX
 * AppCompat variant and a platform variant that share identical settings. Each button passes its
 * own label to OnExtendedAction, so the callback identifies the pressed button by its text; if two
 * labels are equal, the callback cannot tell those buttons apart.
 */
using Acr.UserDialogs;
using Acr.UserDialogs.Builders;
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using MvvmCross;
using BrineVio.Core.Models.Dialogs;

namespace BrineVio.Droid.Adapters.Dialogs
{
    [Preserve(AllMembers = true)]
    public class ExtendedConfirmBuilder : IAlertDialogBuilder<ExtendedConfirmConfig>
    {
        public Dialog Build(AppCompatActivity activity, ExtendedConfirmConfig config)
            => new AndroidX.AppCompat.App.AlertDialog.Builder(activity, config.AndroidStyleId.GetValueOrDefault())
                .SetCancelable(false)
                .SetMessage(config.Message)
                .SetTitle(config.Title)
                .SetPositiveButton(config.OkText, (s, a) => config.OnExtendedAction.Invoke(config.OkText))
                .SetNegativeButton(config.CancelText, (s, a) => config.OnExtendedAction.Invoke(config.CancelText))
                .SetNeutralButton(config.NeutralButtonText, (s, a) => config.OnExtendedAction.Invoke(config.NeutralButtonText))
                .Create();

        public Dialog Build(Activity activity, ExtendedConfirmConfig config)
            => new Android.App.AlertDialog.Builder(activity, config.AndroidStyleId.GetValueOrDefault())
                .SetCancelable(false)
                .SetMessage(config.Message)
                .SetTitle(config.Title)
                .SetPositiveButton(config.OkText, (s, a) => config.OnExtendedAction.Invoke(config.OkText))
                .SetNegativeButton(config.CancelText, (s, a) => config.OnExtendedAction.Invoke(config.CancelText))
                .SetNeutralButton(config.NeutralButtonText, (s, a) => config.OnExtendedAction.Invoke(config.NeutralButtonText))
                .Create();
    }
}
