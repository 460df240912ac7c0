// Stand-in for MvvmCross (not served here): the presenter an Android setup creates. Only the members the code uses.
using MvvmCross.Presenters;

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }
}
