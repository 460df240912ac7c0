// Stand-in for Acr.UserDialogs (not served here): a builder of an Android dialog from a config.
using Android.App;
using AndroidX.AppCompat.App;

namespace Acr.UserDialogs.Builders
{
    public interface IAlertDialogBuilder<in T>
    {
    }
}
